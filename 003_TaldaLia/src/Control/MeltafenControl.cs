/*
 * Coordinates a USB dongle, a HID tester and the beacons they reach by queuing work on one
 * Scheduler and reacting to each task's result when it finishes. Most public methods wrap a single
 * task and enqueue it. OnTaskCompletedHandler then dispatches on the finished task's exact type,
 * finds the target beacon again by MAC in the active list, and updates its information,
 * configuration, last activity and required user actions, sometimes queuing follow-up reads. The
 * Search property switches between collecting devices the dongle reports and periodic per-beacon
 * polling, whose interval UpdateCyclicBeaconTasks scales with list size. Dongle indications,
 * monitor resets and FTDI errors arrive through singleton protocol events and become mode changes
 * or FatalErrorEvent notifications.
 */
using log4net;
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.FTDI;
using TaldaLia.HID;
using TaldaLia.Protocol;
using TaldaLia.Scheduling;
using TaldaLia.Scheduling.Tasks;
using static TaldaLia.Setup;
using System;
using System.Collections;
using System.Reflection;
using System.Threading;

namespace TaldaLia.Control
{
    class MeltafenControl : IDisposable
    {
        /// <summary>
        /// Reads Setup.Configuration on every access instead of caching it, so each task created
        /// here gets the current region and options.
        /// </summary>
        private static Configuration Configuration => Setup.Configuration;
        /// <summary>
        /// Logger keyed by this class, found through reflection on the current method's declaring
        /// type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Signature of FatalErrorEvent handlers; FatalError raises the event with one of the
        /// FatalErrors values after logging it.
        /// </summary>
        public delegate void FatalErrorDelegate(FatalErrors fatalError);
        public event FatalErrorDelegate FatalErrorEvent;
        /// <summary>
        /// Started, progress and completed events are re-raised from the scheduler with the
        /// original sender and arguments. TaskCompletedEvent fires only after this class has
        /// applied the result to its own beacon, dongle and tester state.
        /// </summary>
        public event EventHandler<TaskStartedEventArgs> TaskStartedEvent;
        public event EventHandler<TaskProgressEventArgs> TaskProgressEvent;
        public event EventHandler<TaskCompletedEventArgs> TaskCompletedEvent;
        /// <summary>
        /// DongleReset comes from a monitor reset. DongleRead comes from an FTDI read error or a
        /// failed dongle information or configuration read. DongleWrite and DongleStatus come from
        /// FTDI errors. DongleNoFw and TesterNoFw come from ErrorNoFW task results.
        /// </summary>
        internal enum FatalErrors { DongleReset, DongleRead, DongleWrite, DongleStatus, DongleNoFw, TesterRead, TesterNoFw }
        /// <summary>
        /// Single queue for every task this class creates; its completion event drives
        /// OnTaskCompletedHandler.
        /// </summary>
        private readonly Scheduler scheduler;
        /// <summary>
        /// Beacons currently known. Its AddEvent and RemoveEvent are wired to OnAddHandler and
        /// OnRemoveHandler, which own each beacon's periodic tasks.
        /// </summary>
        private readonly BeaconList activeBeaconList;
        public BeaconList ActiveBeaconList { get { return activeBeaconList; } }
        /// <summary>
        /// UpdateDongleTester sets this to true when it queues a dongle firmware update. The update
        /// task receives this controller, and nothing in this class sets the flag back to false.
        /// </summary>
        public bool IsUpdateRunningDongle
        {
            get
            {
                return isUpdateRunningDongle;
            }
            set
            {
                isUpdateRunningDongle = value;
            }
        }

        /// <summary>
        /// Tester counterpart of IsUpdateRunningDongle, set by UpdateDongleTester for any name
        /// other than "Stick".
        /// </summary>
        public bool IsUpdateRunningTester
        {
            get
            {
                return isUpdateRunningTester;
            }
            set
            {
                isUpdateRunningTester = value;
            }
        }
        private bool isUpdateRunningDongle;
        private bool isUpdateRunningTester;

        /// <summary>
        /// Created unsignalled in the constructor. As an AutoResetEvent, each Set releases a single
        /// waiter and then resets. Nothing in this class calls Set on it.
        /// </summary>
        private AutoResetEvent usbDeviceAttachedEvent;
        public AutoResetEvent UsbDeviceAttachedEvent { get { return usbDeviceAttachedEvent; } }

        /// <summary>
        /// The dongle and tester objects live as long as the controller. Completion handlers fill
        /// them in place from read tasks rather than replacing them.
        /// </summary>
        private readonly Dongle activeDongle;

        public Dongle ActiveDongle { get { return activeDongle; } }
        private readonly Tester activeTester;

        public Tester ActiveTester { get { return activeTester; } }

        /// <summary>
        /// Function test tasks that have not completed yet, kept so BeaconFunctionTestAbort can
        /// reach them. Every access in this class locks the list itself.
        /// </summary>
        private readonly ArrayList beaconFunctionTestTaskList;

        /// <summary>
        /// While true, the dongle's device reports are collected into the beacon list, and the
        /// Search setter removes periodic information reads.
        /// </summary>
        private bool search;
        /// <summary>
        /// When true, each add indication received during search also queues a MAC type change task
        /// for the reported device.
        /// </summary>
        private bool japUpdate;

        public bool JapUpdate { get { return this.japUpdate; } set { this.japUpdate = value; } }

        public bool Search
        {
            get
            {
                return this.search;
            }
            set
            {

                // Acts only on a real change, so setting the same value again neither re-reads the
                // device list nor recreates the poll tasks.
                if (this.search != value)
                {
                    this.search = value;
                    if (this.search)
                    {
                        // Turning search on stops polling every non-virtual beacon. Its read task
                        // is removed from the scheduler and set to null, so later code treats the
                        // beacon as having no poll task.
                        log.InfoFormat("Serach On");
                        foreach (Beacon beacon in this.activeBeaconList)
                        {
                            if (!beacon.IsVirtual)
                            {
                                this.scheduler.Remove(beacon.TaskReadInformation);
                                beacon.TaskReadInformation = null;
                            }
                        }
                        // An optional reset of the dongle's device list is queued first. Any
                        // exception from the DeleteBDB lookup is ignored, which skips only the
                        // reset.
                        try
                        {
                            if (Configuration.GetBool("/Configuration/Dongle/DeleteBDB"))
                            {
                                this.scheduler.Add(new TaskDongleResetDeviceList());
                            }
                        }
                        catch
                        {
                        }
                        // The result arrives in OnTaskCompletedHandler, which adds the reported
                        // devices only if search is still on at that point.
                        this.scheduler.Add(new TaskDongleReadDeviceList());
                    }
                    else
                    {
                        log.InfoFormat("Search Off");
                        // Turning search off gives each non-virtual beacon a fresh read task
                        // repeating every 30 s. The old task is removed first, so no beacon holds
                        // two poll tasks.
                        foreach (Beacon beacon in this.activeBeaconList)
                        {
                            if (!beacon.IsVirtual)
                            {
                                this.scheduler.Remove(beacon.TaskReadInformation);
                                this.scheduler.Add(beacon.TaskReadInformation = new TaskBeaconReadInformation(beacon, 0x2006, 0, Configuration.WLinkRegionDongle, Configuration.GetFullBeaconData) { IntervalSpan = new TimeSpan(0, 0, 30) });
                            }
                        }
                        // Rescales all the new intervals by list size, so 30 s remains only for
                        // lists of ten or fewer beacons.
                        this.UpdateCyclicBeaconTasks();
                    }
                }
            }
        }

        /// <summary>
        /// Wires the scheduler, the beacon list and three process-wide singletons to this
        /// instance's handlers before any task is queued. From then on the singletons hold
        /// references to this controller.
        /// </summary>
        public MeltafenControl()
        {
            beaconFunctionTestTaskList = new ArrayList();
            this.search = false;
            this.scheduler = new Scheduler();
            this.activeBeaconList = new BeaconList(true);
            this.activeDongle = new Dongle();
            this.activeTester = new Tester();
            this.scheduler.TaskStarted += this.OnTaskStartedHandler;
            this.scheduler.TaskProgress += this.OnTaskProgressHandler;
            this.scheduler.TaskCompleted += this.OnTaskCompletedHandler;
            this.activeBeaconList.AddEvent += this.OnAddHandler;
            this.activeBeaconList.RemoveEvent += this.OnRemoveHandler;
            this.activeBeaconList.ModifyEvent += this.OnModifyHandler;
            DongleCommandProtocol.Instance().ReceiveDcCommandEvent += this.OnReceiveDcCommandHandler;
            MeltafenMonProtocol.Instance().ReceiveMeltafenMonCommandEvent += this.OnReceiveMeltafenMonCommandHandler;
            FtdiDriver.Instance().FtdiErrorEvent += this.OnFtdiErrorHandler;
            this.usbDeviceAttachedEvent = new AutoResetEvent(false);
        }

        public bool OpenCommunication()
        {
            try
            {
                // Tries to connect the tester up to 100 times in a row. On the first success it
                // queues the tester information read, waits one second and returns true. If every
                // attempt fails, or ConnectTester throws, it returns false; a thrown exception is
                // logged at Info level.
                for (int counter = 0; counter < 100; counter++)
                {
                    if (HidWrapper.Instance().ConnectTester())
                    {
                        scheduler.Add(new TaskTesterReadInformation());
                        Thread.Sleep(1000);
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                log.Info("OpenCommunication Failed", exception);
            }
            return false;
        }

        public void CloseCommunication()
        {
            // All queued tasks are dropped first, then the FTDI dongle is closed.
            this.scheduler.Clear();
            FtdiDriver.Instance().CloseDongle();
            // The HID side is closed on a one-shot timer 100 ms later; a period of -1 disables
            // repeats. The lambda captures the timer variable so the callback can dispose its own
            // timer. Callers, Dispose included, return before the HID close runs.
            Timer timer = null;
            timer = new Timer((obj) =>
            {
                HidWrapper.Instance().Close();
                HidWrapper.Instance().HidDriverInstanceTester.Close();
                timer.Dispose();
            }, null, 100, -1);
        }

        /// <summary>
        /// Thin wrappers: each queues one task and returns at once. Results arrive later through
        /// OnTaskCompletedHandler and TaskCompletedEvent.
        /// </summary>
        public void WriteDongleInformation(Dongle.LicenceTypes licence)
        {
            this.scheduler.Add(new TaskDongleWriteInformation(licence));
        }

        public void WriteDongleConfiguration(DongleConfig configuration, uint dataSelection)
        {
            this.scheduler.Add(new TaskDongleWriteConfiguration(configuration, dataSelection));
        }

        public void SetDongleBootMode(DongleConfig.WlinkBootMode mode)
        {
            this.scheduler.Add(new TaskDongleSetBootMode(mode));
        }

        /// <summary>
        /// Beacon operations reset LastActivity to Nothing before queuing. The matching completion
        /// branch later sets the outcome, so an older result is not shown while the new task is
        /// pending.
        /// </summary>
        public void WriteBeaconConfiguration(Beacon beacon, BeaconConfig configuration, uint dataSelection)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            this.scheduler.Add(new TaskBeaconWriteConfiguration(beacon, configuration, dataSelection));
        }

        public void BeaconAutoConfiguration(Beacon beacon, BeaconAutoConfiguration autoConfiguration)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            this.scheduler.Add(new TaskBeaconAutoConfiguration(beacon, autoConfiguration));
        }

        public void ClearBeaconInformation(Beacon beacon, uint dataSelection)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            this.scheduler.Add(new TaskBeaconClearInformation(beacon, dataSelection));
        }

        public void WriteBeaconInformation(Beacon beacon, BeaconInformation information, uint dataSelection)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            this.scheduler.Add(new TaskBeaconWriteInformation(beacon, information, dataSelection));
        }

        /// <summary>
        /// The task is recorded before it is queued, so an abort issued right after this call still
        /// finds it.
        /// </summary>
        public void BeaconFunctionTestStart(Beacon beacon, TaskBeaconFunctionTest.Parts part, BeaconFunctionTestResult functionTestResult)
        {
            TaskBeaconFunctionTest taskBeaconFunctionTest = new TaskBeaconFunctionTest(beacon, part, functionTestResult);
            lock(this.beaconFunctionTestTaskList)
            {
                this.beaconFunctionTestTaskList.Add(taskBeaconFunctionTest);
            }
            this.scheduler.Add(taskBeaconFunctionTest);
        }

        /// <summary>
        /// Calls Abort on every recorded test. An entry leaves the list only when its completion
        /// arrives in OnTaskCompletedHandler, which takes the same lock.
        /// </summary>
        public void BeaconFunctionTestAbort()
        {
            lock (this.beaconFunctionTestTaskList)
            {
                foreach (TaskBeaconFunctionTest taskBeaconFunctionTest in this.beaconFunctionTestTaskList)
                {
                    taskBeaconFunctionTest.Abort();
                }
            }
        }

        public void UpdateBeacon(Beacon beacon, BeaconFirmware firmware)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            // The update task receives the current dongle region, the dongle's firmware-downgrade
            // licence check and this controller.
            this.scheduler.Add(new TaskBeaconUpdate(beacon, firmware, Configuration.WLinkRegionDongle, this.activeDongle.LicenceCheckFirmwareDowngrade,this));
        }

        public void UpdateDongleTester(string name, BeaconFirmware firmware)
        { 
            // The name "Stick" selects the dongle update; any other name, null included, selects
            // the tester update. The matching IsUpdateRunning flag is set before the task is
            // queued.
            if (name == "Stick")
            {
                IsUpdateRunningDongle = true;
                this.scheduler.Add(new TaskDongleUpdate(0, firmware, this));
                
            }
            else
            {
                IsUpdateRunningTester = true;
                this.scheduler.Add(new TaskTesterUpdate(0xAFAFAFAF, firmware, this));
            }
        }

        public void DownloadPicture(Beacon beacon, BeaconPicture picture)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            this.scheduler.Add(new TaskBeaconPictureDownload(beacon, picture));
        }

        public void StartTesterSelftest()
        {

            // The self test runs against a newly built blank Beacon, not one from the active list.
            // OnTaskCompletedHandler has no branch for it, so its result only reaches
            // TaskCompletedEvent.
            this.scheduler.Add(new TaskTesterSelftest(new Beacon(), ActiveTester));
        }

        public void ResetBeacon(Beacon beacon)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            // The beacon's local state is reset right away, before the reset task is queued. No
            // completion branch handles TaskBeaconReset; only TaskCompletedEvent reports its
            // result.
            beacon.Reset();
            this.scheduler.Add(new TaskBeaconReset(beacon));
        }

        public void RefreshBeacon(Beacon beacon)
        {
            beacon.LastActivity = Beacon.LastActivities.Nothing;
            // A one-off read with no interval, separate from the beacon's periodic
            // TaskReadInformation. It uses the same 0x2006 and 0 arguments as polling but always
            // requests full data.
            this.scheduler.Add(new TaskBeaconReadInformation(beacon, 0x2006, 0, Configuration.WLinkRegionDongle, true));
        }

        public void AddBeaconManually(Beacon beacon, bool newDongle)
        {
            // With newDongle, the boot mode task is queued ahead of the add task.
            if (newDongle)
            {
                this.scheduler.Add(new TaskDongleSetBootMode(DongleConfig.WlinkBootMode.DongleBootEnabled));
            }
            this.scheduler.Add(new TaskBeaconAddDevice(beacon, newDongle));
            // If the list raises AddEvent here, OnAddHandler has just given the beacon a read task
            // with no interval. Outside search, that task is removed and replaced by one repeating
            // every 30 s, and all intervals are rescaled. During search the task is left as it is.
            this.activeBeaconList.Add(beacon);
            if (!search)
            {
                this.scheduler.Remove(beacon.TaskReadInformation);
                this.scheduler.Add(beacon.TaskReadInformation = new TaskBeaconReadInformation(beacon, 0x2006, 0, Configuration.WLinkRegionDongle, Configuration.GetFullBeaconData) { IntervalSpan = new TimeSpan(0, 0, 30) });
                this.UpdateCyclicBeaconTasks();
            }
        }

        private void FatalError(FatalErrors fatalError)
        {
            // Logs at Fatal level before notifying subscribers; with no subscriber, only the log
            // entry remains.
            log.Fatal("FATAL ERROR (" + fatalError.ToString() + ")");
            this.FatalErrorEvent?.Invoke(fatalError);
        }

        private void HandleBeaconReadResult(Beacon beacon, ITask task, Result result)
        {
            // Passes true for RestartCommunication exactly when the result is ErrorTimeout; any
            // other result, success included, passes false.
            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.RestartCommunication, result == Result.ErrorTimeout);
        }

        private void HandleBeaconWriteResult(Beacon beacon, ITask task, Result result)
        {
            // A beacon that is already sending has SwitchToSend withdrawn whatever the result. A
            // beacon that is not sending gets SwitchToSend only on ErrorResponse; other results
            // leave it unchanged.
            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.RestartCommunication, result == Result.ErrorTimeout);
            if (beacon.Sending)
            {
                beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.SwitchToSend, false);
            }
            else
            {
                if (result == Result.ErrorResponse)
                {
                    beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.SwitchToSend, true);
                }
            }
        }

        private void UpdateCyclicBeaconTasks()
        {
            TimeSpan intervalSpan;
            // Spreads polling as the list grows. Up to ten beacons, each is read every 30 s; above
            // that, the interval is 3 s per beacon, so 11 beacons give 33 s and 20 give 60 s.
            // Beacons without a read task, such as virtual ones added through OnAddHandler, are
            // skipped.
            if (this.activeBeaconList.Count > 10)
            {
                intervalSpan = TimeSpan.FromSeconds(3 * this.activeBeaconList.Count);
            }
            else
            {
                intervalSpan = new TimeSpan(0, 0, 30);
            }
            foreach (Beacon beacon in this.activeBeaconList)
            {
                if (beacon.TaskReadInformation != null)
                {
                    beacon.TaskReadInformation.IntervalSpan = intervalSpan;
                }
            }
        }

        private void OnAddHandler(Beacon addedBeacon)
        {
            // Only add read and activate tasks for non virtual cards
            if (!addedBeacon.IsVirtual)
            {
                // Activation repeats every 6 minutes until a read including bit 0x8 shows
                // broadcast activation works for this model and version; the read branch then
                // removes the task.
                this.scheduler.Add(addedBeacon.TaskActivateWLink = new TaskBeaconActivateWLink(addedBeacon) { IntervalSpan = new TimeSpan(0, 6, 0) });

                // This first information read has no interval. The Search setter and
                // AddBeaconManually replace it with a periodic one when search is off.
                this.scheduler.Add(addedBeacon.TaskReadInformation = new TaskBeaconReadInformation(addedBeacon, 0x0000000a, 0xfffffff5, Configuration.WLinkRegionDongle, Configuration.GetFullBeaconData));
            }
        }

        private void OnRemoveHandler(Beacon removedBeacon)
        {
            // Removes whichever periodic tasks the beacon still holds and nulls them, so a later
            // re-add starts clean. The remaining beacons' intervals are then rescaled.
            if (removedBeacon.TaskReadInformation != null)
            {
                this.scheduler.Remove(removedBeacon.TaskReadInformation);
                removedBeacon.TaskReadInformation = null;
            }
            if (removedBeacon.TaskActivateWLink != null)
            {
                this.scheduler.Remove(removedBeacon.TaskActivateWLink);
                removedBeacon.TaskActivateWLink = null;
            }
            this.UpdateCyclicBeaconTasks();
        }

        private void OnModifyHandler(Beacon modifiedBeacon)
        {
        }

        private void OnTaskStartedHandler(object source, TaskStartedEventArgs e)
        {
            this.TaskStartedEvent?.Invoke(source, e);
        }

        private void OnTaskProgressHandler(object source, TaskProgressEventArgs e)
        {
            this.TaskProgressEvent?.Invoke(source, e);
        }

        private void OnTaskCompletedHandler(object source, TaskCompletedEventArgs e)
        {
            // Dispatch compares exact runtime types, so a subclass of one of these tasks matches
            // no branch. Each beacon branch finds the beacon again by the task target's MAC, and a
            // result for a beacon no longer listed is dropped. Subscribers are notified last,
            // after the state below is updated.
            if (e.Task.GetType() == typeof(TaskDongleReadDeviceList))
            {
                // Device list results count only while search is still on. Each MAC becomes a
                // Beacon; unknown models and MACs already listed are skipped.
                if (search == true)
                {
                    for (int i = 0; i < ((TaskDongleReadDeviceList)e.Task).MacAddrArray.Length; i++)
                    {
                        Beacon device = new Beacon(((TaskDongleReadDeviceList)e.Task).MacAddrArray[i]);
                        if ((device.Model != DeviceModel.Unknown) && (activeBeaconList.Search(device.MacAddr) == null))
                        {
                            this.activeBeaconList.Add(device);
                        }
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconReadInformation))
            {
                // Handles periodic polls and one-off refreshes the same way, since both use this
                // task type.
                TaskBeaconReadInformation taskReadInf = (TaskBeaconReadInformation)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskReadInf.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconReadResult(beacon, e.Task, e.Result);
                    if (e.Result == Result.Success)
                    {
                        // If the read covered bit 0x4 and the beacon is in Shutdown, Startup or
                        // Unknown mode, the cached configuration is dropped. The check further
                        // down re-reads it once the mode is neither Unknown nor Shutdown, which
                        // already holds for Startup.
                        if ((taskReadInf.DataSelection & 0x00000004) != 0)
                        {
                            if (taskReadInf.Information.Mode == BeaconInformation.Modes.Shutdown || taskReadInf.Information.Mode == BeaconInformation.Modes.Startup || taskReadInf.Information.Mode == BeaconInformation.Modes.Unknown)
                            {
                                beacon.Configuration = null;
                            }
                        }
                        beacon.Information.Update(taskReadInf.Information, taskReadInf.DataSelection);
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        
                        if ((taskReadInf.DataSelection & 0x00002000) != 0)
                        {
                            // The compass flag changes only when bit 0x2000 was read; it is then
                            // set exactly when the state is CalibrationStateInvalid.
                            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.CalibrateCompass, taskReadInf.Information.CompassState == BeaconInformation.CompassStates.CalibrationStateInvalid);
                        }
                        this.CheckUserActionUpdateFirmware(beacon);
                        // With the licence check on, version checks run only when information bits
                        // 8, 131072 and 262144 are all valid; otherwise the warning is cleared.
                        // With the licence check off, the warning is always cleared.
                        if (this.activeDongle.LicenceCheckShowProductionWarning)
                        {
                            bool showProductionWarning = false;
                            if (beacon.Information.IsValid(8) && beacon.Information.IsValid(131072) && beacon.Information.IsValid(262144))
                            {
                                if (beacon.Model == DeviceModel.PrilanoA)
                                {
                                    // PrilanoA passes from 3.21 on, and at 3.20 only with build
                                    // 820. So 3.20.820 and 4.0.0 pass, while 3.20.700 and 3.19.900
                                    // warn.
                                    if (!(beacon.Information.SwVersion.Major > 3 || (beacon.Information.SwVersion.Major == 3 && beacon.Information.SwVersion.Minor > 20) || (beacon.Information.SwVersion.Major == 3 && beacon.Information.SwVersion.Minor == 20 && beacon.Information.SwVersion.Build == 820)))
                                    {
                                        showProductionWarning = true;
                                    }
                                }
                                else if (beacon.Model == DeviceModel.PrilanoB)
                                {
                                    // PrilanoB passes from 1.1 on, and at 1.0 only with build 805.
                                    // So 1.0.805 passes and 1.0.804 warns.
                                    if (!(beacon.Information.SwVersion.Major > 1 || (beacon.Information.SwVersion.Major == 1 && beacon.Information.SwVersion.Minor > 0) || (beacon.Information.SwVersion.Major == 1 && beacon.Information.SwVersion.Minor == 0 && beacon.Information.SwVersion.Build == 805)))
                                    {
                                        showProductionWarning = true;
                                    }
                                }
                              
                                // Bootloader rules apply to every model, on top of the model
                                // check. Chips not listed here add nothing.
                                switch (beacon.Information.ControllerChip)
                                {
                                    case ControllerChip.CC1100:
                                    case ControllerChip.CC1101:
                                        // CC1100 and CC1101 accept any 2.x, 3.4 or later within
                                        // 3.x, and anything above 3. So 1.x and 3.0 to 3.3 warn.
                                        if (!(beacon.Information.BootloaderVersion.Major == 2 || (beacon.Information.BootloaderVersion.Major == 3 && beacon.Information.BootloaderVersion.Minor >= 4) || beacon.Information.BootloaderVersion.Major > 3))
                                        {
                                            showProductionWarning = true;
                                        }
                                        break;

                                    case ControllerChip.CC115:
                                    case ControllerChip.T420:
                                        // CC115 and T420 warn below 3.4, so unlike the CC110x
                                        // rule, a 2.x bootloader warns here.
                                        if (beacon.Information.BootloaderVersion.Major < 3 || (beacon.Information.BootloaderVersion.Major == 3 && beacon.Information.BootloaderVersion.Minor < 4))
                                        {
                                            showProductionWarning = true;
                                        }
                                        break;
                                }
                            }

                            // A beacon whose valid serial number matches the dongle's golden
                            // device serial never shows the warning, whatever the checks above
                            // found.
                            if (beacon.Information.IsValid(512) && this.ActiveDongle.Configuration.GoldenDeviceSerialNb == beacon.Information.SerialNumber)
                            {
                                showProductionWarning = false;
                            }

                            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.ProductionWarning, showProductionWarning);
                        }
                        else
                        {
                            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.ProductionWarning, false);
                        }

                        // The beacon's activation task is removed when a read including bit 0x8
                        // passes the broadcast check. A later Startup indication queues a new one
                        // in OnReceiveDcCommandHandler.
                        if (((taskReadInf.DataSelection & 0x00000008) != 0) && (beacon.TaskActivateWLink != null))
                        {
                            if (Beacon.CheckActivateWlinkBroadcast(beacon.Model, beacon.Information.SwVersion))
                            {
                                this.scheduler.Remove(beacon.TaskActivateWLink);
                                beacon.TaskActivateWLink = null;
                            }
                        }
                        // Outside search, a configuration read is queued for a beacon that has a
                        // configuration, has none cached, and is in a known mode other than
                        // Shutdown.
                        if (!this.search && beacon.HasConfiguration && beacon.Information.Mode != BeaconInformation.Modes.Unknown && beacon.Information.Mode != BeaconInformation.Modes.Shutdown && beacon.Configuration == null)
                        {
                            TaskBeaconReadConfiguration task = new TaskBeaconReadConfiguration(beacon, Configuration.WLinkRegionDongle);
                            this.scheduler.Add(task);
                        }
                        // Success clears only the read error. Other last-activity values set by
                        // write or update tasks stay visible.
                        if (beacon.LastActivity == Beacon.LastActivities.ReadInformationError)
                        {
                            beacon.LastActivity = Beacon.LastActivities.Nothing;
                        }
                    }
                    else
                    {
                        // A failed read sets the mode to Unknown and drops the configuration. A
                        // later successful read outside search then queues a configuration read
                        // again.
                        beacon.LastActivity = Beacon.LastActivities.ReadInformationError;
                        beacon.Information.Mode = BeaconInformation.Modes.Unknown;
                        beacon.Configuration = null;
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconWriteInformation))
            {
                TaskBeaconWriteInformation taskWriteInfo = (TaskBeaconWriteInformation)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskWriteInfo.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconWriteResult(beacon, e.Task, e.Result);
                    // Bit 0x00200000 in the written selection requests a settings restart and
                    // drops the cached configuration, whatever the write result.
                    if ((taskWriteInfo.DataSelection & 0x00200000) != 0)
                    {
                        beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.RestartSettings, true);
                        beacon.Configuration = null;
                    }
                    if (e.Result == Result.Success)
                    {
                        beacon.Information.Update(taskWriteInfo.Information, taskWriteInfo.DataSelection);
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        beacon.LastActivity = Beacon.LastActivities.WriteInformationSuccess;
                    }
                    else
                    {
                        // On failure, only the fields covered by the selection are invalidated;
                        // the rest of the cached information stays.
                        beacon.Information.Invalidate(taskWriteInfo.DataSelection);
                        beacon.LastActivity = Beacon.LastActivities.WriteInformationFailed;
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconReadConfiguration))
            {
                TaskBeaconReadConfiguration taskReadConfig = (TaskBeaconReadConfiguration)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskReadConfig.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconReadResult(beacon, e.Task, e.Result);
                    if (e.Result == Result.Success)
                    {
                        beacon.Configuration = taskReadConfig.Configuration;
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        if (beacon.LastActivity == Beacon.LastActivities.ReadConfigurationFailed)
                        {
                            beacon.LastActivity = Beacon.LastActivities.Nothing;
                        }
                        // The default-language prompt is not used for PrilanoB.
                        if (beacon.Model != DeviceModel.PrilanoB)
                        {
                            // The language prompt is set when the read configuration still uses
                            // the Default language and cleared otherwise.
                            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.ConfigureLanguage, taskReadConfig.Configuration.Language == BeaconConfig.Languages.Default);
                        }
                    }
                    else
                    {
                        beacon.LastActivity = Beacon.LastActivities.ReadConfigurationFailed;
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconWriteConfiguration))
            {
                TaskBeaconWriteConfiguration taskWriteConfig = (TaskBeaconWriteConfiguration)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskWriteConfig.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconWriteResult(beacon, e.Task, e.Result);
                    if (e.Result == Result.Success)
                    {
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        beacon.Configuration = taskWriteConfig.Configuration;
                        beacon.LastActivity = Beacon.LastActivities.WriteConfigurationSuccess;
                        // Mask 0x802 tests two bits, so a selection containing either 0x2 or 0x800
                        // requests a settings restart.
                        if ((taskWriteConfig.DataSelection & 0x00000802) != 0)
                        {
                            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.RestartSettings, true);
                        }
                    }
                    else
                    {
                        // After a failed write the cached configuration is dropped and read again
                        // from the beacon.
                        beacon.Configuration = null;
                        beacon.LastActivity = Beacon.LastActivities.WriteConfigurationFailed;
                        TaskBeaconReadConfiguration task = new TaskBeaconReadConfiguration(beacon, Configuration.WLinkRegionDongle);
                        this.scheduler.Add(task);
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconAutoConfiguration))
            {
                TaskBeaconAutoConfiguration taskWriteAutoConfig = (TaskBeaconAutoConfiguration)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskWriteAutoConfig.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconWriteResult(beacon, e.Task, e.Result);
                    if (e.Result == Result.Success)
                    {
                        // Auto configuration writes both configuration and information. The
                        // information update uses the bits the auto configuration marks as
                        // validated, and a settings restart is always requested.
                        beacon.Configuration = taskWriteAutoConfig.AutoConfiguration.Configuration;
                        beacon.Information.Update(taskWriteAutoConfig.AutoConfiguration.Information, taskWriteAutoConfig.AutoConfiguration.Information.ValidatedData);
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        beacon.LastActivity = Beacon.LastActivities.WriteConfigurationSuccess;
                        beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.RestartSettings, true);
                    }
                    else
                    {
                        beacon.Configuration = null;
                        beacon.LastActivity = Beacon.LastActivities.WriteConfigurationFailed;
                        TaskBeaconReadConfiguration task = new TaskBeaconReadConfiguration(beacon, Configuration.WLinkRegionDongle);
                        this.scheduler.Add(task);
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconUpdate))
            {
                TaskBeaconUpdate taskUpdate = (TaskBeaconUpdate)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskUpdate.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconWriteResult(beacon, e.Task, e.Result);
                    if (e.Result == Result.Success)
                    {
                        // A successful update resets the beacon's local state first. Any
                        // information the task read back is applied afterwards and the firmware
                        // check is run again, so UpdateFirmware reflects the new version.
                        beacon.Reset();
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        beacon.LastActivity = Beacon.LastActivities.UpdateSuccess;
                        if (taskUpdate.Information != null)
                        {
                            beacon.Information.Update(taskUpdate.Information, taskUpdate.DataSelection);
                            beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                            this.CheckUserActionUpdateFirmware(beacon);
                        }
                    }
                    else
                    {
                        beacon.LastActivity = Beacon.LastActivities.UpdateFailed;
                        if (e.Result == Result.ErrorBattery)
                        {
                            // A battery failure requests battery replacement instead of a retry.
                            beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.ReplaceBatteries, true);
                        }
                    }
                    // RestartUpdate is set for any failure except ErrorNotAllowed and
                    // ErrorBattery, and cleared on success.
                    beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.RestartUpdate, e.Result != Result.Success && e.Result != Result.ErrorNotAllowed && e.Result != Result.ErrorBattery);
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconPictureDownload))
            {
                TaskBeaconPictureDownload taskDownload = (TaskBeaconPictureDownload)e.Task;
                Beacon beacon = this.ActiveBeaconList.Search(taskDownload.Target.MacAddr);
                if (beacon != null)
                {
                    this.HandleBeaconWriteResult(beacon, e.Task, e.Result);
                    if (e.Result == Result.Success)
                    {
                        beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        // A null picture selects the PictureReset activity values; a non-null
                        // picture selects the PictureDownload ones.
                        if (taskDownload.Picture == null)
                        {
                            beacon.LastActivity = Beacon.LastActivities.PictureResetSuccess;
                        }
                        else
                        {
                            beacon.LastActivity = Beacon.LastActivities.PictureDownloadSuccess;
                        }
                    }
                    else
                    {
                        if (taskDownload.Picture == null)
                        {
                            beacon.LastActivity = Beacon.LastActivities.PictureResetFailed;
                        }
                        else
                        {
                            beacon.LastActivity = Beacon.LastActivities.PictureDownloadFailed;
                        }
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconActivateWLink))
            {
                TaskBeaconActivateWLink taskActivate = (TaskBeaconActivateWLink)e.Task;
                // Activation only refreshes the update time, and only on success. A null target
                // skips the lookup.
                if (taskActivate.Target != null)
                {
                    Beacon beacon = this.ActiveBeaconList.Search(taskActivate.Target.MacAddr);
                    if (beacon != null)
                    {
                        if (e.Result == Result.Success)
                        {
                            beacon.LastBeaconInfoUpdateTime = DateTime.Now;
                        }
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconFunctionTest))
            {
                TaskBeaconFunctionTest taskFunctionTest = (TaskBeaconFunctionTest)e.Task;
                // Only the UpdateNextService part copies a value back: the next service date.
                // Whatever the result, the task then leaves the abort list under its lock.
                if (e.Result == Result.Success)
                {
                    if (taskFunctionTest.Part == TaskBeaconFunctionTest.Parts.UpdateNextService)
                    {
                        Beacon beacon = this.ActiveBeaconList.Search(taskFunctionTest.Target.MacAddr);
                        if (beacon != null)
                        {
                            beacon.Information.NextServiceDate = taskFunctionTest.FunctionTestResult.NextServiceDateTime;
                        }
                    }
                }
                lock(this.beaconFunctionTestTaskList)
                {
                    this.beaconFunctionTestTaskList.Remove(taskFunctionTest);
                }
            }
            else if (e.Task.GetType() == typeof(TaskDongleReadInformation))
            {
                TaskDongleReadInformation taskReadInf = (TaskDongleReadInformation)e.Task;
                if (e.Result == Result.Success)
                {
                    // Dongle fields are copied from the task. The licence read from the dongle is
                    // overwritten right away: the licence file value applies, or Organization when
                    // that value is LicenceUnknown.
                    this.activeDongle.Type = taskReadInf.Type;
                    this.activeDongle.DongleSerialNb = taskReadInf.DongleSerialNb;
                    this.activeDongle.DongleSwVersion = taskReadInf.DongleSwVersion;
                    this.activeDongle.DongleServiceDate = taskReadInf.DongleServiceDate;
                    this.activeDongle.Licence = taskReadInf.Licence;
                    if (activeDongle.LicenseFromLicFile == Dongle.LicenceTypes.LicenceUnknown)
                    {
                        this.activeDongle.Licence = Dongle.LicenceTypes.Organization;
                    }
                    else { this.activeDongle.Licence = this.activeDongle.LicenseFromLicFile; }


                            // With automatic region on, a US dongle selects RegionUs and every
                            // other type RegionEu. Tasks created later pick the region up through
                            // Configuration.WLinkRegionDongle.
                            if (Configuration.WLinkRegionAutomatic)
                    {
                        if (this.activeDongle.Type == DeviceType.US)
                        {
                            Configuration.WLinkRegionDongle = DongleConfig.WlinkMacs.RegionUs;
                        }
                        else
                        {
                            Configuration.WLinkRegionDongle = DongleConfig.WlinkMacs.RegionEu;
                        }
                    }
                    // The dongle configuration is read only while none is cached. Its completion
                    // enforces the required settings.
                    if (this.activeDongle.Configuration == null)
                    {
                        TaskDongleReadConfiguration task = new TaskDongleReadConfiguration();
                        this.scheduler.Add(task);
                    }
                }
                else
                {
                    // ErrorNoFW is reported separately; every other failure counts as a dongle
                    // read error.
                    if (e.Result == Result.ErrorNoFW)
                    {
                        this.FatalError(FatalErrors.DongleNoFw);
                    }
                    else
                    {
                        this.FatalError(FatalErrors.DongleRead);
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskDongleReadConfiguration))
            {
                TaskDongleReadConfiguration taskReadConfig = (TaskDongleReadConfiguration)e.Task;
                if (e.Result == Result.Success)
                {
                    // Builds a bit selection of the settings that differ from the required values
                    // and corrects them in the cached configuration: MAC 0x4, channel 0x8 (checked
                    // only for RegionEu), power 0x2, mode 0x1. A wrong region and low power give
                    // 0x4 | 0x2 = 0x6. The write is queued even when the selection stays 0.
                    uint dataSelection = 0;
                    this.activeDongle.Configuration = taskReadConfig.Configuration;

                    DongleConfig.WlinkMacs macRequired = Configuration.WLinkRegionDongle;
                    DongleConfig.WlinkChannels channelRequired = DongleConfig.WlinkChannels.RegionEuNormal;
                    DongleConfig.WlinkPowers powerRequired = DongleConfig.WlinkPowers.High;
                    DongleConfig.Modes modeRequired = DongleConfig.Modes.Normal;

                    if (this.activeDongle.Configuration.WlinkMac != macRequired)
                    {
                        this.activeDongle.Configuration.WlinkMac = macRequired;
                        dataSelection |= 0x00000004;
                    }
                    if ((macRequired == DongleConfig.WlinkMacs.RegionEu) && (this.activeDongle.Configuration.WlinkChannel != channelRequired))
                    {

                        this.activeDongle.Configuration.WlinkChannel = channelRequired;
                        dataSelection |= 0x00000008;
                    }
                    if (this.activeDongle.Configuration.WlinkPower != powerRequired)
                    {
                        this.activeDongle.Configuration.WlinkPower = powerRequired;
                        dataSelection |= 0x00000002;
                    }
                    if (this.activeDongle.Configuration.Mode != modeRequired)
                    {
                        this.activeDongle.Configuration.Mode = modeRequired;
                        dataSelection |= 0x00000001;
                    }
                    this.WriteDongleConfiguration(this.activeDongle.Configuration, dataSelection);
                }
                else
                {
                    // A failed configuration read is also reported as DongleRead.
                    this.FatalError(FatalErrors.DongleRead);
                }
            }
            else if (e.Task.GetType() == typeof(TaskDongleWriteConfiguration))
            {
                TaskDongleWriteConfiguration taskWriteConfig = (TaskDongleWriteConfiguration)e.Task;
                if (e.Result == Result.Success)
                {
                    // After a successful write that included the MAC bit 0x4, the whole beacon
                    // list is cleared.
                    if ((taskWriteConfig.DataSelection & 0x00000004) != 0)
                    {
                        this.activeBeaconList.Clear();
                    }
                }
            }
            else if (e.Task.GetType() == typeof(TaskTesterReadInformation))
            {
                TaskTesterReadInformation taskReadInf = (TaskTesterReadInformation)e.Task;
                // Only ErrorNoFW raises a fatal error for the tester. Other failures leave its
                // fields unchanged and are only forwarded.
                if (e.Result == Result.Success)
                {
                    this.activeTester.TesterSerialNb = taskReadInf.TesterSerialNb;
                    this.activeTester.TesterSwVersion = taskReadInf.TesterSwVersion;
                }
                else if (e.Result == Result.ErrorNoFW)
                {
                    this.FatalError(FatalErrors.TesterNoFw);
                }
            }
            else if (e.Task.GetType() == typeof(TaskBeaconAddDevice))
            {
                // The add-device result changes no state here and is only forwarded below.
                TaskBeaconAddDevice taskAddDevice = (TaskBeaconAddDevice)e.Task;
            }
            this.TaskCompletedEvent?.Invoke(source, e);
        }

        private void CheckUserActionUpdateFirmware(Beacon beacon)
        {
            if (beacon.Information.IsValid(8))// SW Version is valid
            {
                // The flag is set when the firmware is outdated and the beacon is not the golden
                // device. A serial match counts only while the serial number, bit 512, is valid.
                // When the version is not valid, the flag keeps its previous value.
                beacon.RequiredUserActionUpdate(Beacon.RequiredUserActions.UpdateFirmware, (!beacon.Information.IsValid(512) || this.ActiveDongle.Configuration.GoldenDeviceSerialNb != beacon.Information.SerialNumber) && beacon.isFirmwareOutdated());
            }
        }

        private void OnReceiveDcCommandHandler(uint timeStamp, DongleCommandProtocol.DC_COMMAND command, byte[] parameter, byte parameterLength)
        {
            // Handles dongle indications as they arrive: adds during search, mode changes, and
            // removes, which are ignored.
            switch (command)
            {
                case DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_ADD_IND:
                    if (this.search)
                    {
                        // The MAC comes from the first four parameter bytes in the machine's byte
                        // order. Unknown models and MACs already listed are not added.
                        Beacon beacon = new Beacon(BitConverter.ToUInt32(parameter, 0));
                        if ((beacon.Model != DeviceModel.Unknown) && (this.activeBeaconList.Search(beacon.MacAddr) == null))
                        {
                            this.activeBeaconList.Add(beacon);
                        }

                        if (this.japUpdate)        // JAP Version:  MAC has to be switched from A to B for requested devices!!!!
                        {
                            // The MAC change task gets the Beacon built from this indication, even
                            // when that beacon was not added to the list.
                            this.scheduler.Add(new TaskBeaconChangeMacTypeForJapanDevices(beacon));
                        }
                    }
                    break;
                case DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_MODE_IND:
                    // The MAC is read little-endian from bytes 0 to 3 and the new mode from byte
                    // 4. Indications for unlisted MACs are ignored.
                    uint macAddr = ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0);
                    Beacon beacon1 = this.activeBeaconList.Search(macAddr);
                    if (beacon1 != null)
                    {
                        BeaconInformation.Modes mode = (BeaconInformation.Modes)parameter[4];
                        // Entering Startup from any other mode resets the beacon and moves its
                        // activation and information reads forward to now. If activation polling
                        // was already removed, a one-off activation task with no interval is
                        // queued instead.
                        if (beacon1.Information.Mode != BeaconInformation.Modes.Startup && mode == BeaconInformation.Modes.Startup)
                        {
                            beacon1.Reset();
                            if (beacon1.TaskActivateWLink != null)
                            {
                                beacon1.TaskActivateWLink.StartTime = DateTime.Now.ToUniversalTime();
                            }
                            else
                            {
                                this.scheduler.Add(new TaskBeaconActivateWLink(beacon1));
                            }
                            if (beacon1.TaskReadInformation != null)
                            {
                                beacon1.TaskReadInformation.StartTime = DateTime.Now.ToUniversalTime();
                            }
                        }
                        // Leaving Startup also moves the information read forward to now, so the
                        // new state is fetched promptly.
                        if (beacon1.Information.Mode == BeaconInformation.Modes.Startup && mode != BeaconInformation.Modes.Startup && beacon1.TaskReadInformation != null)
                        {
                            beacon1.TaskReadInformation.StartTime = DateTime.Now.ToUniversalTime();
                        }
                        // The mode is stored only after the transition checks, which compare
                        // against the previous value.
                        beacon1.Information.Mode = mode;
                        log.InfoFormat("<-  {0} Mode Indication: {1}", beacon1, mode);
                        if (beacon1.Sending)
                        {
                            beacon1.RequiredUserActionUpdate(Beacon.RequiredUserActions.SwitchToSend, false);
                        }
                    }
                    break;
                case DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_REMOVE_IND:
                    // Do not remove beaons from the list since it may still be detected locally!
                    break;
            }
        }

        private void OnReceiveMeltafenMonCommandHandler(uint timeStamp, uint macAddr, MeltafenMonProtocol.NBVMON_COMMAND command, byte[] parameter, byte parameterLength)
        {
            // Only a reset reported for MAC 0 counts, and it becomes a fatal DongleReset; every
            // other monitor command is ignored here.
            if (macAddr == 0 && command == MeltafenMonProtocol.NBVMON_COMMAND.NBVMON_RESET)
            {
                this.FatalError(FatalErrors.DongleReset);
            }
        }

        private void OnFtdiErrorHandler(FtdiDriver.Errors error)
        {
            // Maps the three FTDI error kinds to their fatal errors; any other value raises
            // nothing.
            switch (error)
            {
                case FtdiDriver.Errors.ReadError:
                    this.FatalError(FatalErrors.DongleRead);
                    break;
                case FtdiDriver.Errors.WriteError:
                    this.FatalError(FatalErrors.DongleWrite);
                    break;
                case FtdiDriver.Errors.StatusError:
                    this.FatalError(FatalErrors.DongleStatus);
                    break;
            }
        }

        public void Dispose()
        {
            // Closes communication before disposing the scheduler. The delayed HID close from
            // CloseCommunication may still run after this returns.
            this.CloseCommunication();
            this.scheduler.Dispose();
        }
    }
}
