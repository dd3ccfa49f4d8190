using System;
using System.Collections.Generic;


namespace TaldaLia.Scheduling.Tasks {
   /// <summary>
   /// Event data of a completed task.
   /// </summary>
   class TaskCompletedEventArgs: EventArgs {
      public TaskCompletedEventArgs(ITask task, Result result, IEnumerable<Substep> substeps) {
         Task = task;
         Result = result;
         Substeps = substeps;
      }

      public ITask Task { get; private set; }

      public Result Result { get; private set; }

      public IEnumerable<Substep> Substeps { get; private set; }
   }
}
