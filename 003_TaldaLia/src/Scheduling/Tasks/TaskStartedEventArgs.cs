using System;


namespace TaldaLia.Scheduling.Tasks {
   /// <summary>
   /// Event data of a started task.
   /// </summary>
   class TaskStartedEventArgs: EventArgs {
      public TaskStartedEventArgs(ITask task) {
         Task = task;
      }

      public ITask Task { get; private set; }
   }
}
