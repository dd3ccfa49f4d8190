using System;


namespace TaldaLia.Scheduling.Tasks {
   /// <summary>
   /// Event data of a task's progress.
   /// </summary>
   class TaskProgressEventArgs: EventArgs {
      public TaskProgressEventArgs(ITask task, int index, int count, Substep substep) {
         Task = task;
         Index = index;
         Count = count;
         Substep = substep;
      }

      public ITask Task { get; private set; }

      public int Index { get; private set; }

      public int Count { get; private set; }

      public Substep Substep { get; private set; }
   }
}
