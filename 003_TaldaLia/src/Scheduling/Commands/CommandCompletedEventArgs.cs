using System;


namespace TaldaLia.Scheduling.Commands {
   /// <summary>
   /// Event data of a completed command.
   /// </summary>
   class CommandCompletedEventArgs: EventArgs {
      public CommandCompletedEventArgs(ICommand command, Result result) {
         Command = command;
         Result = result;
      }

      public ICommand Command { get; private set; }

      public Result Result { get; private set; }
   }
}
