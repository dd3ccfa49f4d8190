using System;
using System.Collections.Generic;


namespace TaldaLia.Scheduling.Tasks {
   /// <summary>
   /// Interface of all tasks.
   /// </summary>
   interface ITask {
      /// <summary>
      /// The owner of this task.
      /// </summary>
      object Owner { get; set; }

      /// <summary>
      /// The starting time of this task. By default, a task will be started immediately when
      /// this value is set to DateTime.MinValue.
      /// </summary>
      DateTime StartTime { get; set; }

      /// <summary>
      /// The interval length of this task.
      /// </summary>
      TimeSpan IntervalSpan { get; set; }

      /// <summary>
      /// The priority of this task within its priority queue.
      /// </summary>
      TaskPriorities Priority { get; set; }

      /// <summary>
      /// For an executed task, the index of the currently processed substep. This shall be
      /// in the range from 0 (included) up to ProgressCount (excluded). If the task has
      /// not been executed yet or execution has completed, this index should be the index
      /// for the unprocessed substep.
      /// </summary>
      int ProgressIndex { get; }

      /// <summary>
      /// For an executed task, the number of processed substeps. If the task has
      /// not been executed by now, the value should be 0.
      /// </summary>
      int ProgressCount { get; }

      /// <summary>
      /// For an executed task, the percentage of the total work that is complete,
      /// expressed as a whole number from 0 to 100.
      /// </summary>
      int ProgressPercent { get; }

      /// <summary>
      /// Executes the task.
      /// </summary>
      /// <param name="parentTask">The parent of the task to be executed.</param>
      /// <param name="observer">Observer class for the execution of this task.</param>
      /// <returns>Result of the task execution.</returns>
      Result Execute(Task parentTask, ITaskObserver observer);
   }


   /// <summary>
   /// Interface of classes observing task execution
   /// </summary>
   interface ITaskObserver {
      /// <summary>
      /// Informs about task start.
      /// </summary>
      /// <param name="task">The task that has been started.</param>
      void Start(ITask task);

      /// <summary>
      /// Informs about task progress.
      /// </summary>
      /// <param name="task">The task that has been started.</param>
      /// <param name="index">The current substep.</param>
      /// <param name="count">The total number of substeps.</param>
      void Progress(ITask task, int index, int count, Substep substep);

      /// <summary>
      /// Informs about task completion.
      /// </summary>
      /// <param name="task">The task that has been completed.</param>
      /// <param name="result">The result of the task execution.</param>
      /// <param name="substeps">Substeps of task execution.</param>
      void Completed(ITask task, Result result, IEnumerable<Substep> substeps);
   }


   /// <summary>
   /// Enumeration of all task priorities
   /// </summary>
   enum TaskPriorities {
      /// <summary>
      /// Lowest is pinned to 0, so it is also the default value of the enum: a Priority that was
      /// never assigned, or a zero cast to TaskPriorities, reads as Lowest.
      /// </summary>
      Lowest = 0,
      /// <summary>
      /// The following members take consecutive implicit values 1 to 6, so numeric order matches
      /// priority order from Lowest up to Highest. Inserting or reordering a member shifts the
      /// values of all later ones, which changes any priority stored or compared as an integer.
      /// </summary>
      VeryLow,
      Low,
      Medium,
      High,
      VeryHigh,
      /// <summary>
      /// Highest has the value 6, the largest defined; casts from larger integers still compile but
      /// match no named member.
      /// </summary>
      Highest
   }
}
