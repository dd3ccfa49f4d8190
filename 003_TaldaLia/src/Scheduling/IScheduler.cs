using System;

using TaldaLia.Scheduling.Tasks;


namespace TaldaLia.Scheduling {
   /// <summary>
   /// Interface of classes implementing a task scheduler
   /// </summary>
   interface IScheduler: IDisposable {
      /// <summary>
      /// Event publishing scheduling start of any task.
      /// </summary>
      event EventHandler<TaskStartedEventArgs> TaskStarted;

      /// <summary>
      /// Event publishing progress of any task.
      /// </summary>
      event EventHandler<TaskProgressEventArgs> TaskProgress;

      /// <summary>
      /// Event publishing completion of any task.
      /// </summary>
      event EventHandler<TaskCompletedEventArgs> TaskCompleted;

      /// <summary>
      /// Adds a task to be scheduled by some worker.
      /// </summary>
      /// <param name="task">The task to be added.</param>
      void Add(ITask task);

      /// <summary>
      /// Removes a previously added task.
      /// </summary>
      /// <param name="task">The task to be removed.</param>
      void Remove(ITask task);

      /// <summary>
      /// Removes all previously added tasks from the scheduler.
      /// </summary>
      void Clear();
   }
}
