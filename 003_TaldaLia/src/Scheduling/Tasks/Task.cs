/*
 * Provides the base for scheduled tasks and several tasks that each act on one beacon or, with no
 * target, on every device. A caller runs a task through Execute. Execute attaches an optional
 * observer, calls the subclass's ExecuteTask, and turns any exception into Result.Exception before
 * reporting completion with the collected substeps. Subclasses send device commands through
 * ExecuteCommand, which passes a timeout and a retry count to the command. They report progress
 * through UpdateProgress, which notifies the observer only when the whole-number percentage
 * changes. The beacon tasks set their priority in the constructor and mostly stop at the first
 * result other than Success, ignoring results only in their repeated sends.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    /// <summary>
    /// Holds the scheduling data (owner, start time, interval, priority) and the progress state for
    /// one run; the observer and substep list exist only while Execute is running.
    /// </summary>
    abstract class Task : ITask
    {
        /// <summary>
        /// Timeout and retry count used by the one-argument ExecuteCommand overload.
        /// </summary>
        protected const int CommandTimeoutDefault = 300;
        protected const int CommandRetryDefault = 8;

        /// <summary>
        /// Only None is declared, so every task built through the default constructor carries no
        /// options.
        /// </summary>
        [Flags]
        protected enum Options
        {
            None = 0
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly Options options;

        private object owner = null;

        private ITaskObserver observer = null;
        /// <summary>
        /// The start time is kept in UTC.
        /// </summary>
        private DateTime startTime = DateTime.Now.ToUniversalTime();
        /// <summary>
        /// TimeSpan.MinValue is the initial interval until a caller sets IntervalSpan.
        /// </summary>
        private TimeSpan intervalSpan = TimeSpan.MinValue;
        private TaskPriorities priority = TaskPriorities.Medium;
        protected int progressIndex = 0;
        /// <summary>
        /// Starts at 1 so the percentage division has a non-zero divisor before any UpdateProgress
        /// call.
        /// </summary>
        protected int progressCount = 1;
        private int progressPercent = 0;
        private List<Substep> substeps = null;

        protected Task() : this(Options.None)
        {
        }

        protected Task(Options options)
        {
            this.options = options;
        }

        /// <summary>
        /// True only when every bit in expectedOptions is set; asking for None always returns true.
        /// </summary>
        private bool HasOption(Options expectedOptions)
        {
            return (options & expectedOptions) == expectedOptions;
        }

        public object Owner
        {
            set { owner = value; }
            get { return owner; }
        }

        public DateTime StartTime
        {
            set { startTime = value; }
            get { return startTime; }
        }

        public TimeSpan IntervalSpan
        {
            set { intervalSpan = value; }
            get { return intervalSpan; }
        }

        public TaskPriorities Priority
        {
            set { priority = value; }
            get { return priority; }
        }

        public int ProgressIndex
        {
            get
            {
                return progressIndex;
            }
        }

        public int ProgressCount
        {
            get
            {
                return progressCount;
            }
        }

        public int ProgressPercent
        {
            get
            {
                return progressPercent;
            }
        }

        /// <summary>
        /// The observer sees Start and then Completed exactly once per call, because ExecuteTask
        /// exceptions are caught and logged instead of propagating.
        /// </summary>
        public Result Execute(Task parentTask, ITaskObserver observer)
        {
            this.observer = observer;
            // A fresh list per run, so substeps from an earlier run never reach this run's
            // Completed call.
            substeps = new List<Substep>();

            if (observer != null)
                observer.Start(this);

            Log.Debug("Task '" + ToString() + "' start");
            Result result;
            try
            {
                result = ExecuteTask();
            }
            catch (Exception e)
            {
                Log.Warn("Task '" + ToString() + "' exception", e);
                result = Result.Exception;
            }
            Log.DebugFormat("Task '{0}' complete ({1})", ToString(), result);

            if (observer != null)
                observer.Completed(this, result, substeps);

            // Cleared after Completed has received the list, so any UpdateProgress call with a
            // substep must happen inside Execute.
            substeps = null;
            this.observer = null;
            return result;
        }

        public Result Execute(Task parentTask)
        {
            return Execute(parentTask, null);
        }

        protected abstract Result ExecuteTask();

        protected Result ExecuteCommand(ICommand command)
        {
            return ExecuteCommand(command, CommandTimeoutDefault, CommandRetryDefault);
        }

        /// <summary>
        /// The Result comes straight from the command, so callers decide for themselves whether a
        /// failure ends the task.
        /// </summary>
        protected Result ExecuteCommand(ICommand command, int timeout, int retry)
        {
            return command.Execute(timeout, retry);
        }

        protected void UpdateProgress(int index, int count)
        {
            UpdateProgress(index, count, null);
        }

        /// <summary>
        /// Stores index and count as given. The substep is recorded whenever it is non-null, even
        /// when no notification follows.
        /// </summary>
        protected void UpdateProgress(int index, int count, Substep substep)
        {
            progressIndex = index;
            progressCount = count;
            if (substep != null)
            {
                substeps.Add(substep);
            }

            // Integer division truncates: index 3 of count 8 gives 300 / 8 = 37. The observer is
            // called only when this value differs from the last stored percent, so an update that
            // stays at 0% sends nothing.
            int percent = ((progressIndex * 100) / progressCount);
            if (progressPercent != percent)
            {
                if (observer != null)
                    observer.Progress(this, progressIndex, progressCount, substep);
                progressPercent = percent;
            }
        }

        /// <summary>
        /// Maps a sub-step position into a slice of a larger scale: index 2 of count 4 with
        /// relativeMax 50 gives 25, then offset 50 makes it 75 of absoluteMax 100.
        /// </summary>
        protected void UpdateProgress(int index, int count, int offset, int relativeMax, int absoluteMax)
        {
            int progressIndex = CalculateProgressIndex(index, count, relativeMax);
            UpdateProgress(progressIndex + offset, absoluteMax);
        }

        protected void UpdateProgress(int index, int count, int offset, int relativeMax, int absoluteMax, Substep substep)
        {
            int progressIndex = CalculateProgressIndex(index, count, relativeMax);
            UpdateProgress(progressIndex + offset, absoluteMax, substep);
        }

        /// <summary>
        /// Multiplies before dividing to keep precision; for example 1 of 3 steps scaled to 100
        /// gives 33.
        /// </summary>
        public static int CalculateProgressIndex(int stepIndex, int stepCount, int relativeCount)
        {
            return (stepIndex * relativeCount) / stepCount;
        }
    }

    /// <summary>
    /// Fixes the target beacon at construction; some subclasses treat a null target as a broadcast.
    /// </summary>
    abstract class TaskBeacon : Task
    {
        private Beacon target;

        public Beacon Target
        {
            get
            {
                return target;
            }
        }

        public TaskBeacon(Beacon target)
        {
            this.target = target;
        }
    }

    class TaskBeaconActivateWLink : TaskBeacon
    {
        /// <summary>
        /// The broadcast is sent this many times, with the delay below between sends.
        /// </summary>
        private const int ActivateWLinkBroadcastRepetitionCount = 2;
        private const int ActivateWLinkBroadcastRepetitionDelay = 250;   // ms

        public TaskBeaconActivateWLink(Beacon target)
                : base(target)
        {
            Priority = TaskPriorities.Highest;
        }

        protected override Result ExecuteTask()
        {
            Result result;

            // uint.MaxValue is the address used when there is no target, which is the case the
            // code treats as a broadcast.
            uint macAddress = Target == null ? uint.MaxValue : Target.MacAddr;
            CommandMeltafenMonActivateWLink command = new CommandMeltafenMonActivateWLink(macAddress, CommandMeltafenMonActivateWLink.WLinkActivities.Active8Min);
            if (Target == null)
            {
                // In the broadcast case each send's result is ignored, so the task reports Success
                // regardless.
                for (int n = 0; n < ActivateWLinkBroadcastRepetitionCount; n++)
                {
                    // There is no wait before the first send, only between sends.
                    if (n > 0)
                        Thread.Sleep(ActivateWLinkBroadcastRepetitionDelay);

                    ExecuteCommand(command);
                }
            }
            else
            {
                // A single device reuses the delay constant as its timeout and gets one retry;
                // any failure is passed back.
                result = ExecuteCommand(command, ActivateWLinkBroadcastRepetitionDelay, 1);
                if (result != Result.Success)
                    return result;
            }

            return Result.Success;
        }

        public override string ToString()
        {
            if (Target == null)
                return MultiLang.ml.ml_string(468, "Activate W-Link broadcast");
            else
                return MultiLang.ml.ml_string(469, "Activate W-Link of Prilano") + " '" + Target.BeaconID + "'";
        }
    }

    /// <summary>
    /// Chooses one of two set-up commands for the beacon, depending on newDongle.
    /// </summary>
    class TaskBeaconAddDevice : TaskBeacon
    {
        private bool newDongle;

        public TaskBeaconAddDevice(Beacon target, bool newDongle)
            : base(target)
        {
            Priority = TaskPriorities.High;
            this.newDongle = newDongle;
        }

        protected override Result ExecuteTask()
        {
            Result result;
            // Both branches use this longer timeout and higher retry count instead of the class
            // defaults.
            int commandTimeout = 1000;
            int commandRetry = 30;

            // Without a new dongle, the beacon is put into a temporary W-Link mode with the
            // RegionEu setting; with one, a CommandDI is sent to the beacon instead.
            if (!newDongle)
            {
                CommandMeltafenMonWLinkModeTemporary commandMeltafenMonWLinkModeTemporary = new CommandMeltafenMonWLinkModeTemporary(Target.MacAddr, BeaconConfig.WLinkModes.RegionEu);
                result = ExecuteCommand(commandMeltafenMonWLinkModeTemporary, commandTimeout, commandRetry);
                if (result != Result.Success)
                    return result;
            }
            else
            {
                CommandDI commandDIWaitTime = new CommandDI(Target.MacAddr);
                result = ExecuteCommand(commandDIWaitTime, commandTimeout, commandRetry);
                if (result != Result.Success)
                    return result;
            }

            return Result.Success;
        }

        public override string ToString()
        {
            return MultiLang.ml.ml_string(470, "Manually add a Prilano") + " '" + Target.BeaconID + "'";
        }
    }

    /// <summary>
    /// Sets the device type to Init, then issues a burst of reset commands; a null target uses the
    /// same broadcast address as the W-Link activation.
    /// </summary>
    class TaskBeaconChangeMacTypeForJapanDevices : TaskBeacon
    {
        public TaskBeaconChangeMacTypeForJapanDevices(Beacon target)
                : base(target)
        {
            Priority = TaskPriorities.Highest;
        }

        protected override Result ExecuteTask()
        {
            Result result;

            uint macAddress = Target == null ? uint.MaxValue : Target.MacAddr;

            CommandMeltafenMonSetDeviceType commandMeltafenMonSetDeviceTypeInit = new CommandMeltafenMonSetDeviceType(macAddress, DeviceType.Init);
            // Only this step can fail the task; if it does not succeed, no reset is sent.
            result = ExecuteCommand(commandMeltafenMonSetDeviceTypeInit, 60, 20);
            if (result != Result.Success)
                return result;

            //Send reset command.
            CommandMeltafenMonReset commandReset = new CommandMeltafenMonReset(macAddress);

            //Send reset command five times, ignoring failures.
            for (int i = 0; i < 5; i++)
            {
                result = ExecuteCommand(commandReset);
                // Waits briefly after each reset, including the last, before the task returns.
                Thread.Sleep(30);
            }

            return Result.Success;
        }
    }

    /// <summary>
    /// Clears device logs chosen by bits in dataSelection; other bits are ignored by this task.
    /// </summary>
    class TaskBeaconClearInformation : TaskBeacon
    {
        private uint dataSelection;

        public uint DataSelection
        {
            get
            {
                return dataSelection;
            }
        }

        public TaskBeaconClearInformation(Beacon target, uint dataSelection)
                : base(target)
        {
            this.dataSelection = dataSelection;
            Priority = TaskPriorities.High;
        }

        protected override Result ExecuteTask()
        {
            Result result;

            // Each selected clear runs in a fixed order, service log before vital log. A failure
            // in the first skips the second.
            if ((dataSelection & 2048u) != 0)
            {
                CommandMeltafenMonClearServiceLog commandMeltafenMonClearServiceLog = new CommandMeltafenMonClearServiceLog(Target.MacAddr);
                result = ExecuteCommand(commandMeltafenMonClearServiceLog);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & 4096u) != 0)
            {
                CommandMeltafenMonClearVitalLog commandMeltafenMonClearVitalLog = new CommandMeltafenMonClearVitalLog(Target.MacAddr);
                result = ExecuteCommand(commandMeltafenMonClearVitalLog);
                if (result != Result.Success)
                    return result;
            }

            // Also reached when neither bit is set, in which case no command is sent.
            return Result.Success;
        }

        public override string ToString()
        {
            return MultiLang.ml.ml_string(471, "Erase information of Prilano") + " '" + Target.BeaconID + "'";
        }
    }
}
