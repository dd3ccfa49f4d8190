using System;
using System.Collections.Generic;
using System.Threading;

using TaldaLia.Scheduling.Tasks;


namespace TaldaLia.Scheduling {
   /// <summary>
   /// Runs the added tasks one after the other on its own worker thread: of the tasks whose start
   /// time has come, the one with the highest priority first (equal priorities in start time
   /// order, then in the order they were added). A task with an interval is queued again after
   /// each run, the interval after its completion.
   /// </summary>
   class Scheduler: IScheduler, ITaskObserver {
      /// <summary>
      /// Longest wait before the queue is looked at again; callers change the start time of
      /// queued tasks without telling the scheduler.
      /// </summary>
      private const int PollInterval = 100;   // ms

      private readonly object sync = new object();
      private readonly List<ITask> tasks = new List<ITask>();
      private readonly Thread worker;
      private ITask runningTask = null;
      private bool runningTaskRemoved = false;
      private bool disposed = false;

      public event EventHandler<TaskStartedEventArgs> TaskStarted;
      public event EventHandler<TaskProgressEventArgs> TaskProgress;
      public event EventHandler<TaskCompletedEventArgs> TaskCompleted;

      public Scheduler() {
         worker = new Thread(Run);
         worker.Name = "Scheduler";
         worker.IsBackground = true;
         worker.Start();
      }

      public void Add(ITask task) {
         lock (sync) {
            tasks.Add(task);
            Monitor.PulseAll(sync);
         }
      }

      public void Remove(ITask task) {
         lock (sync) {
            tasks.Remove(task);
            if (task != null && task == runningTask)
               runningTaskRemoved = true;
         }
      }

      public void Clear() {
         lock (sync) {
            tasks.Clear();
            runningTaskRemoved = true;
         }
      }

      /// <summary>
      /// Stops the worker; a running task completes first.
      /// </summary>
      public void Dispose() {
         lock (sync) {
            disposed = true;
            tasks.Clear();
            Monitor.PulseAll(sync);
         }
      }

      private void Run() {
         while (true) {
            ITask task;
            lock (sync) {
               while ((task = NextDueTask()) == null) {
                  if (disposed)
                     return;
                  Monitor.Wait(sync, PollInterval);
               }
               tasks.Remove(task);
               runningTask = task;
               runningTaskRemoved = false;
            }

            // Task.Execute turns exceptions into Result.Exception and reports completion itself.
            task.Execute(null, this);

            lock (sync) {
               if (!runningTaskRemoved && !disposed && task.IntervalSpan != TimeSpan.MinValue) {
                  task.StartTime = DateTime.Now.ToUniversalTime() + task.IntervalSpan;
                  tasks.Add(task);
               }
               runningTask = null;
            }
         }
      }

      private ITask NextDueTask() {
         if (disposed)
            return null;
         DateTime now = DateTime.Now.ToUniversalTime();
         ITask next = null;
         foreach (ITask task in tasks) {
            if (task.StartTime > now)
               continue;
            if (next == null || task.Priority > next.Priority || (task.Priority == next.Priority && task.StartTime < next.StartTime))
               next = task;
         }
         return next;
      }

      #region ITaskObserver

      public void Start(ITask task) {
         TaskStarted?.Invoke(this, new TaskStartedEventArgs(task));
      }

      public void Progress(ITask task, int index, int count, Substep substep) {
         TaskProgress?.Invoke(this, new TaskProgressEventArgs(task, index, count, substep));
      }

      public void Completed(ITask task, Result result, IEnumerable<Substep> substeps) {
         TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(task, result, substeps));
      }

      #endregion
   }
}
