using System;


namespace TaldaLia.Scheduling.Commands {
   /// <summary>
   /// Event data of a started command.
   /// </summary>
   class CommandStartedEventArgs: EventArgs {
      public CommandStartedEventArgs(ICommand command) {
         Command = command;
      }

      public ICommand Command { get; private set; }
   }
}
