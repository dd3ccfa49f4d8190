using System;


namespace TaldaLia.Scheduling.Commands {
   /// <summary>
   /// Interface of all commands
   /// </summary>
   interface ICommand {
      /// <summary>
      /// Event indicating the start of command execution
      /// </summary>
      event EventHandler<CommandStartedEventArgs> CommandStarted;

      /// <summary>
      /// Event indicating the completion of command execution.
      /// </summary>
      event EventHandler<CommandCompletedEventArgs> CommandCompleted;

      /// <summary>
      /// Executes this command and returns the result.
      /// </summary>
      /// <param name="timeout">The time in ms after which the execution of this command is canceled.</param>
      /// <param name="retry">The number of retries if execution fails.</param>
      Result Execute(int timeout, int retry);
   }
}
