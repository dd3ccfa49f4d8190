using System;
using System.Collections.Generic;
using System.Threading;
using TaldaLia.Scheduling;
using TaldaLia.Scheduling.Tasks;
using Xunit;

namespace Tests.TaldaLia
{
    // The scheduler runs the queued tasks one at a time on its worker: due tasks by priority,
    // cyclic tasks again after their interval, and reports each run through its events.
    public class SchedulerTests
    {
        /// <summary>
        /// Logs under a lock because the scheduler's worker writes while the test reads.
        /// </summary>
        private class RecordingTask : Task
        {
            private readonly List<string> log;
            private readonly string name;
            private readonly Func<Result> body;

            public RecordingTask(List<string> log, string name, TaskPriorities priority, Func<Result> body = null)
            {
                this.log = log;
                this.name = name;
                this.body = body;
                Priority = priority;
            }

            protected override Result ExecuteTask()
            {
                lock (log)
                    log.Add(name);
                return body == null ? Result.Success : body();
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Bounded at 10 s: a stuck scheduler fails the final assertion instead of hanging the
            // run.
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        [Fact]
        public void DueTasksRunByPriorityAndEachRunIsReported()
        {
            List<string> log = new List<string>();
            List<string> events = new List<string>();
            ManualResetEvent release = new ManualResetEvent(false);
            using (Scheduler scheduler = new Scheduler())
            {
                scheduler.TaskStarted += (s, e) => { lock (events) events.Add("start " + e.Task.Priority); };
                scheduler.TaskCompleted += (s, e) => { lock (events) events.Add("done " + e.Task.Priority + " " + e.Result); };

                // The blocker holds the worker until every other task is queued, so the run order
                // comes from priority alone.
                scheduler.Add(new RecordingTask(log, "blocker", TaskPriorities.Lowest, () => { release.WaitOne(); return Result.Success; }));
                WaitFor(() => log.Count == 1);
                scheduler.Add(new RecordingTask(log, "low", TaskPriorities.Low));
                // Not due for an hour, so it never runs despite the highest priority.
                scheduler.Add(new RecordingTask(log, "later", TaskPriorities.Highest) { StartTime = DateTime.UtcNow.AddHours(1) });
                scheduler.Add(new RecordingTask(log, "high", TaskPriorities.High, () => Result.ErrorTimeout));
                // A thrown exception is reported as Result.Exception and the worker goes on.
                scheduler.Add(new RecordingTask(log, "medium", TaskPriorities.Medium, () => { throw new InvalidOperationException(); }));
                release.Set();

                WaitFor(() => log.Count == 4);
                // Gives the future task time to show it does not run early.
                Thread.Sleep(200);
                Assert.Equal(new[] { "blocker", "high", "medium", "low" }, log);
                // A start and a done event for each of the four runs: events[3] is the second
                // run's done, events[5] the third's.
                WaitFor(() => events.Count == 8);
                Assert.Equal("done High ErrorTimeout", events[3]);
                Assert.Equal("done Medium Exception", events[5]);
            }
        }

        [Fact]
        public void CyclicTaskRunsAgainUntilRemovedAndOneShotTaskOnce()
        {
            List<string> log = new List<string>();
            using (Scheduler scheduler = new Scheduler())
            {
                // A nonzero IntervalSpan makes the task cyclic.
                RecordingTask cyclic = new RecordingTask(log, "cyclic", TaskPriorities.Low) { IntervalSpan = TimeSpan.FromMilliseconds(50) };
                scheduler.Add(cyclic);
                scheduler.Add(new RecordingTask(log, "once", TaskPriorities.Lowest));
                WaitFor(() => log.FindAll(n => n == "cyclic").Count >= 3);

                scheduler.Remove(cyclic);
                // Removing null is tolerated.
                scheduler.Remove(null);
                // Lets a run already under way finish before the count is taken.
                Thread.Sleep(200);
                int runs = log.Count;
                Thread.Sleep(300);
                Assert.Equal(runs, log.Count);
                Assert.Single(log.FindAll(n => n == "once"));
            }
        }

        [Fact]
        public void ClearDropsQueuedTasks()
        {
            List<string> log = new List<string>();
            ManualResetEvent release = new ManualResetEvent(false);
            using (Scheduler scheduler = new Scheduler())
            {
                // Cyclic at 10 ms: after Clear it does not run again once released, and the queued
                // task never starts.
                scheduler.Add(new RecordingTask(log, "blocker", TaskPriorities.Highest, () => { release.WaitOne(); return Result.Success; }) { IntervalSpan = TimeSpan.FromMilliseconds(10) });
                WaitFor(() => log.Count == 1);
                scheduler.Add(new RecordingTask(log, "queued", TaskPriorities.Low));
                scheduler.Clear();
                release.Set();
                Thread.Sleep(300);
                Assert.Equal(new[] { "blocker" }, log);
            }
        }
    }
}
