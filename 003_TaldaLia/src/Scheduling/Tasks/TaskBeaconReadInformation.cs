/*
 * Reads a chosen set of data items from one beacon, sending one command per item, and gathers the
 * answers into a single BeaconInformation. When the task runs, the wanted items are fixed as a bit
 * mask built from the target's UpdateData, the forced bits and the prohibited bits. Each bit then
 * gates one command, and some items are read only when fullData is true. Commands run in a fixed
 * order because later steps use earlier answers: the mode and RX-time branches check the software
 * version just read, and the date checks use the serial number just read. The first failing
 * command ends the run with its result, leaving the fields filled so far in Information, and Sleep
 * pauses between commands only for the US region.
 */
namespace TaldaLia.Scheduling.Tasks
{
    using log4net;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Device;
    using static TaldaLia.Device.DongleConfig;
    using Scheduling.Commands;

    /// <summary>
    /// TaskBeaconReadInformation reads the information of the beacon to the given address
    /// </summary>
    class TaskBeaconReadInformation : TaskBeacon
    {
        /// <summary>Logger instance</summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>Read selection bits</summary>
        private uint dataSelection;
        /// <summary>Force read selection bits</summary>
        private uint forceDataSelection;
        /// <summary>Prohibit read selection bits</summary>
        private uint prohibitDataSelection;
        /// <summary>Structure received via task</summary>
        private BeaconInformation information;
        /// <summary>Wlink macs</summary>
        private WlinkMacs wlinkRegion;
        /// <summary>Full data flag</summary>
        private bool fullData;

        /// <summary>
        /// Gets the read selection.
        /// </summary>
        /// <value>The read selection.</value>
        public uint DataSelection
        {
            // Returns zero until ExecuteTask runs, because the mask is computed there and not in
            // the constructor. Afterwards it holds the final mask, including the clearing applied
            // for Unknown and PrilanoB models.
            get
            {
                return this.dataSelection;
            }
        }

        /// <summary>
        /// Gets the received information.
        /// </summary>
        /// <value>The received information.</value>
        public BeaconInformation Information
        {
            // Returns null until ExecuteTask starts. After a failed command it still returns the
            // partly filled object, so the task result has to be checked before every field is
            // relied on.
            get
            {
                return this.information;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskBeaconReadInformation"/> class.
        /// </summary>
        /// <param name="target">The beacon to read the data from.</param>
        /// <param name="forceDataSelection">Force read selection bits.</param>
        /// <param name="prohibitDataSelection">Prohibit read selection bits.</param>
        /// <param name="wlinkRegion">Beacons region for right dongle region</param>
        /// <param name="fullData">Reading all data, or just a part of it.</param>
        public TaskBeaconReadInformation(Beacon target, uint forceDataSelection, uint prohibitDataSelection, WlinkMacs wlinkRegion, bool fullData)
        : base(target)
        {
            // Stays null until ExecuteTask creates a fresh object, so a task that has not run yet
            // exposes no data.
            this.information = null;
            // The force and prohibit masks are only stored here. They are combined with the
            // target's UpdateData when the task executes, so any change to UpdateData between
            // construction and execution is picked up.
            this.forceDataSelection = forceDataSelection;
            this.prohibitDataSelection = prohibitDataSelection;
            this.wlinkRegion = wlinkRegion;
            this.fullData = fullData;
            // Low priority, whereas the reset task uses Medium.
            base.Priority = TaskPriorities.Low;
        }

        /// <summary>
        /// Executes the task
        /// </summary>
        /// <returns>
        /// Result.Success on success, otherwise a error code
        /// </returns>
        protected override Result ExecuteTask()
        {
            // A new object is created on every run, so executing the task again does not carry
            // over values from an earlier run; fields of items that are not selected keep the
            // defaults of a new BeaconInformation.
            this.information = new BeaconInformation();
            this.information.FullData = fullData;

            // Prohibited bits win over forced ones because the AND NOT is applied after the OR.
            // Example: UpdateData 0x3, force 0x200 and prohibit 0x2 give (0x3 | 0x200) & ~0x2 =
            // 0x201, so only the self test and the serial number are read.
            dataSelection =
                (base.Target.Information.UpdateData | this.forceDataSelection) & ~this.prohibitDataSelection;
            // 0xFFFBDFFF equals ~0x42000. It clears bit 0x2000 (compass state) and bit 0x40000
            // (controller chip), so those two reads are skipped for models reported as Unknown,
            // even when forced.
            if (base.Target.Model == DeviceModel.Unknown) {
                dataSelection &= 0xFFFBDFFF;
            }

            // MELTAFEN-3197
          
            if (base.Target.Model == DeviceModel.PrilanoB)
            {
                // Applies the same mask for the PrilanoB model, so compass state and controller
                // chip are never requested from it either.
                dataSelection &= 0xFFFBDFFF;
            }

            // Logs the mask as eight hex digits, after the model-specific clearing, so the log
            // shows exactly which reads will be attempted.
            log.InfoFormat("{0} - Data selection: {1:X8}", base.Target, this.dataSelection);

            // NOTE
            // beacon self test fails while beacon is moved
            this.Sleep();

            // start self test immediately (low priority)
            if ((this.dataSelection & 0x1u) != 0)
            {
                // The self test is the first command sent, and it gets a 600 ms timeout, just
                // above the 500 ms worst case noted below.
                CommandMeltafenMonSelfTestResult beaconinformationSelftestResult =
                    new CommandMeltafenMonSelfTestResult(base.Target.MacAddr);

                // self test may take between 100ms (success) and 500ms (failure)
                Result result = this.ExecuteCommand(beaconinformationSelftestResult, 600, 6);

                // A failed command ends the whole task with that result. Later items are not
                // attempted, and Information keeps only what was read before the failure.
                if (result != Result.Success)
                {
                    return result;
                }

                this.information.SelfTestResult = beaconinformationSelftestResult.BeaconSelfTestResult;
                log.InfoFormat("{0} - Selftest: {1}", base.Target, beaconinformationSelftestResult.BeaconSelfTestResult.SelfTestResult);
            }


            // Get battery level
            this.Sleep();
            // Together with the call above, these three calls pause 60 ms before the battery read
            // in the US region and do nothing in any other region.
            this.Sleep();
            this.Sleep();

            if ((this.dataSelection & 0x2u) != 0)
            {
                CommandMeltafenMonBatteryLevel beaconinformationBatteryLevel =
                    new CommandMeltafenMonBatteryLevel(base.Target.MacAddr);
                // Uses the default timeout but passes the same third argument, 6, as the self
                // test.
                Result result = this.ExecuteCommand(beaconinformationBatteryLevel, CommandTimeoutDefault, 6);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.BatteryLevel = beaconinformationBatteryLevel.BatteryLevel;
                log.InfoFormat("{0} - Battery Level: {1}", base.Target, beaconinformationBatteryLevel.BatteryLevel);
            }

            // Get battery type
            this.Sleep();

            // The pause after this read happens only when bit 0x80000 is set and the read
            // succeeds; otherwise the bootloader read follows without a pause.
            if ((this.dataSelection & 0x80000u) != 0)
            {
                CommandMeltafenMonBatteryType beaconinformationBatteryType =
                    new CommandMeltafenMonBatteryType(this.Target.MacAddr);
                Result result = this.ExecuteCommand(beaconinformationBatteryType);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.BatteryType = beaconinformationBatteryType.BatteryType;
                log.InfoFormat("{0} - Battery Type: {1}", base.Target, beaconinformationBatteryType.BatteryType);
                this.Sleep();
            }

            // Get bootloader version
            if ((this.dataSelection & 0x20000u) != 0)
            {
                // The bootloader version is read whether or not fullData is set; only the bit
                // decides.
                CommandMeltafenMonGetBootloaderVersion boardGetBootloaderVersion =
                    new CommandMeltafenMonGetBootloaderVersion(this.Target.MacAddr);
                Result result = this.ExecuteCommand(boardGetBootloaderVersion);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.BootloaderVersion = boardGetBootloaderVersion.BootloaderVersion;
                log.InfoFormat("{0} - Bootloader: {1}", base.Target, boardGetBootloaderVersion.BootloaderVersion);
            }

            this.Sleep();

            // Get controller chip
            if (fullData)
            {
                // The controller chip needs both fullData and bit 0x40000. That bit was already
                // cleared for Unknown and PrilanoB models, so those models never get here.
                if ((this.dataSelection & 0x40000u) != 0)
                {
                    CommandMeltafenMonGetControllerChip boardGetControllerChip =
                        new CommandMeltafenMonGetControllerChip(this.Target.MacAddr);
                    Result result = this.ExecuteCommand(boardGetControllerChip);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    this.information.ControllerChip = boardGetControllerChip.ControllerChip;
                    log.InfoFormat("{0} - Controller: {1}", base.Target, boardGetControllerChip.ControllerChip);
                }

                this.Sleep();
            }

            // Get software version
            if ((this.dataSelection & 0x18u) != 0)
            {
                // Either bit 0x8 or bit 0x10 (mask 0x18) triggers this single command, which
                // returns both the software and the hardware version.
                CommandMeltafenMonVersion boardVersion =
                    new CommandMeltafenMonVersion(this.Target.MacAddr);
                Result result = this.ExecuteCommand(boardVersion);

                if (result != Result.Success)
                {
                    return result;
                }

                // backup current hw sw version
                this.information.SwVersion = boardVersion.SwVersion;
                // These values are stored before the mode and RX-time steps, whose checks read
                // this.information.SwVersion. If 0x18 is not selected, that field holds the
                // default of a new object, and only the target's stored version can pass those
                // checks.
                this.information.HwVersion = boardVersion.HwVersion;

                log.InfoFormat("{0} - SW Version: {1}", base.Target, boardVersion.SwVersion.ToExtendedString());
                log.InfoFormat("{0} - HW Version: {1}", base.Target, boardVersion.HwVersion);
                this.Sleep();
            }

            // Get device number
            if ((this.dataSelection & 0x20u) != 0)
            {
                CommandMeltafenMonGetDeviceNb boardGetDeviceNb =
                    new CommandMeltafenMonGetDeviceNb(this.Target.MacAddr);
                Result result = this.ExecuteCommand(boardGetDeviceNb);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.DeviceNumber = boardGetDeviceNb.DeviceNb;
                log.InfoFormat("{0} - Device Number: {1}", base.Target, boardGetDeviceNb.DeviceNb);
                this.Sleep();
            }

            // Get device mode
            if ((this.dataSelection & 0x4u) != 0)
            {
                // The GetMode command is sent when either the freshly read software version or the
                // version already stored on the target passes CheckDataDeviceMode. Otherwise
                // CommandDCModeReq is sent. Both branches write the same Mode field, so callers do
                // not see which command was used.
                if (Beacon.CheckDataDeviceMode(base.Target.Model, this.information.SwVersion)
                    || Beacon.CheckDataDeviceMode(base.Target.Model, base.Target.Information.SwVersion))
                {
                    CommandMeltafenMonGetMode boardGetMode =
                        new CommandMeltafenMonGetMode(this.Target.MacAddr);
                    Result result = this.ExecuteCommand(boardGetMode);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    this.information.Mode = boardGetMode.Mode;
                }
                else
                {
                    // This fallback branch fails the task on error just like the first branch.
                    CommandDCModeReq boardGetMode = new CommandDCModeReq(this.Target.MacAddr);
                    Result result = this.ExecuteCommand(boardGetMode);

                    if (result != Result.Success)
                    {
                        return result;
                    }
                    else
                    {
                        this.information.Mode = boardGetMode.Mode;
                    }
                }

                log.InfoFormat("{0} - Mode: {1}", base.Target, information.Mode);
                this.Sleep();
            }

            // Get serial number
            if ((this.dataSelection & 0x200u) != 0)
            {
                // The serial number must be read before the two date steps, because they pass
                // information.SerialNumber to the restoration check.
                CommandMeltafenMonGetSerialNb boardGetSerialNum =
                    new CommandMeltafenMonGetSerialNb(this.Target.MacAddr);
                Result result = this.ExecuteCommand(boardGetSerialNum);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.SerialNumber = boardGetSerialNum.SerialNb;
                log.InfoFormat("{0} - Serial: {1}", base.Target, boardGetSerialNum.SerialNb);
            }

            this.Sleep();

            // Get warranty date
            if ((this.dataSelection & 0x40u) != 0)
            {
                CommandMeltafenMonGetWarrantyDate beaconinformationGetWarrantyDate =
                    new CommandMeltafenMonGetWarrantyDate(this.Target.MacAddr);
                Result result = this.ExecuteCommand(beaconinformationGetWarrantyDate);

                if (result != Result.Success)
                {
                    return result;
                }

                // Gets the serial number read above. If bit 0x200 was not selected, it gets the
                // default of a new BeaconInformation instead. The date is copied from the command
                // only after this call, so the stored value reflects whatever the call leaves in
                // the command.
                DateRestoreUtil.checkForRestoration(beaconinformationGetWarrantyDate, information.SerialNumber, Target.MacAddr);

                this.information.WarrantyDate = beaconinformationGetWarrantyDate.BeaconWarrantyDate;
                log.InfoFormat("{0} - Warranty: {1}", base.Target, beaconinformationGetWarrantyDate.BeaconWarrantyDate);
            }

            this.Sleep();

            // Get next service date
            if ((this.dataSelection & 0x80u) != 0)
            {
                CommandMeltafenMonGetNextServiceDate beaconinformationGetNextServiceDate =
                    new CommandMeltafenMonGetNextServiceDate(this.Target.MacAddr);
                Result result = this.ExecuteCommand(beaconinformationGetNextServiceDate);

                if (result != Result.Success)
                {
                    return result;
                }

                // Same restoration check and ordering as for the warranty date, applied to the
                // next service date.
                DateRestoreUtil.checkForRestoration(beaconinformationGetNextServiceDate, information.SerialNumber, Target.MacAddr);

                this.information.NextServiceDate = beaconinformationGetNextServiceDate.BeaconNextServiceDate;
                log.InfoFormat("{0} - Service: {1}", base.Target, beaconinformationGetNextServiceDate.BeaconNextServiceDate);
            }

            this.Sleep();

            if (fullData)
            {
                // Get inventory number
                if ((this.dataSelection & 0x100u) != 0)
                {
                    // The inventory number needs fullData and bit 0x100; the pause after it
                    // happens for any fullData run, whether or not the bit is set.
                    CommandMeltafenMonGetInventoryNb boardGetInventoryNum =
                        new CommandMeltafenMonGetInventoryNb(this.Target.MacAddr);
                    Result result = this.ExecuteCommand(boardGetInventoryNum);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    this.information.InventoryNumber = boardGetInventoryNum.InventoryNb;
                    log.InfoFormat("{0} - Inventory: {1}", base.Target, boardGetInventoryNum.InventoryNb);
                }

                this.Sleep();
            }

            // Get beacons region
            if (fullData)
            {
                if ((this.dataSelection & 0x400u) != 0)
                {
                    // Region is read only with fullData and bit 0x400, and the Regions value from
                    // the command is stored unchanged.
                    CommandGetDeviceRegion cmd = new CommandGetDeviceRegion(this.Target.MacAddr);
                    Result result = this.ExecuteCommand(cmd);

                    if (result != Result.Success)
                    {
                        return result;
                    }
                    else
                    {
                        this.information.Region = cmd.Regions;
                        log.InfoFormat("{0} - Region: {1}", base.Target, cmd.Regions);
                    }
                }

                this.Sleep();
            }

            // Get device type
            if ((this.dataSelection & 0x200000u) != 0)
            {
                CommandMeltafenMonGetDeviceType beaconinformationGetDeviceType =
                    new CommandMeltafenMonGetDeviceType(this.Target.MacAddr);
                Result result = this.ExecuteCommand(beaconinformationGetDeviceType);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.Type = beaconinformationGetDeviceType.Type;

                // If the beacon reports Init, a set-type command to JP is sent and its result is
                // ignored. Both information.Type and the log line still show Init as it was read,
                // not the value just set.
                if (information.Type == DeviceType.Init)
                {
                    // MELTAFEN-3122
                    // if beacon is in init-state... txSupport should be checked for right init-state
                    CommandMeltafenMonSetDeviceType cmd = new CommandMeltafenMonSetDeviceType(this.Target.MacAddr, DeviceType.JP);

                    // do not care response, it will change device_nb on any error
                    this.ExecuteCommand(cmd);
                }

                log.InfoFormat("{0} - Type: {1}", base.Target, beaconinformationGetDeviceType.Type);
            }

            this.Sleep();

            // Get beacons service logs
            if (fullData)
            {
                if ((this.dataSelection & 0x800u) != 0)
                {
                    CommandMeltafenMonPrintServiceLog boardPrintServiceLog =
                        new CommandMeltafenMonPrintServiceLog(this.Target.MacAddr);

                    // Uses a 350 ms timeout, in the timeout position that takes
                    // CommandTimeoutDefault elsewhere. The vital log below gets 2000 ms.
                    Result result = this.ExecuteCommand(boardPrintServiceLog, 350, 6);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    // The list from the command is stored as it is, and the loop below writes one
                    // log line per entry with its date and tester.
                    this.information.BeaconServiceLogList = boardPrintServiceLog.BeaconServiceLogList;

                    foreach (BeaconServiceLog logs in boardPrintServiceLog.BeaconServiceLogList)
                    {
                        log.InfoFormat("{0} - Service Log: {1}/{2}", this.Target, logs.ServiceDate, logs.TesterID);
                    }
                }

                this.Sleep();
            }

            // Get beacons vital log
            if (fullData && (this.dataSelection & 0x1000u) != 0)
            {
                CommandMeltafenMonPrintVitalLog boardPrintVitalLog =
                    new CommandMeltafenMonPrintVitalLog(this.Target.MacAddr);

                // 2000 ms is the longest timeout in this task.
                Result result = this.ExecuteCommand(boardPrintVitalLog, 2000, 6);

                if (result != Result.Success)
                {
                    return result;
                }

                this.information.BeaconVitalLogList = boardPrintVitalLog.BeaconVitalLogList;

                foreach (BeaconVitalLog logs in boardPrintVitalLog.BeaconVitalLogList)
                {
                    log.InfoFormat("{0} - Vital Log: {1}/{2}", this.Target, logs.BurialDuration, logs.VitalDuration);
                }
            }

            // Get service user comment
            if (fullData && (this.dataSelection & 0x100000u) != 0)
            {
                // Comment parts are joined with no separator. The loop sends one command per enum
                // value from Comment0 to Comment15, pausing after each. A single failure returns
                // at once, and the partial text is lost because ServiceComment is set only after
                // the loop finishes.
                string total = string.Empty;
                for (CommandGetServiceComment.COMMENTS tmp = CommandGetServiceComment.COMMENTS.Comment0; tmp <= CommandGetServiceComment.COMMENTS.Comment15; tmp++)
                {
                    CommandGetServiceComment beaconinformationServiceComment =
                        new CommandGetServiceComment(this.Target.MacAddr, tmp);

                    Result result = this.ExecuteCommand(beaconinformationServiceComment);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    this.Sleep();

                    total += beaconinformationServiceComment.Comment;
                }
                this.information.ServiceComment = total;
                log.InfoFormat("{0} - Comment: {1}", base.Target, this.information.ServiceComment);
            }

            // Get compass state
            if (fullData)
            {
                // Compass state needs fullData and bit 0x2000. That bit is cleared at the start
                // for Unknown and PrilanoB models.
                if ((this.dataSelection & 0x2000u) != 0)
                {
                    CommandMeltafenMonGetCompassState boardGetCompassState =
                        new CommandMeltafenMonGetCompassState(this.Target.MacAddr);
                    Result result = this.ExecuteCommand(boardGetCompassState);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    this.information.CompassState = boardGetCompassState.CompassState;
                    log.InfoFormat("{0} - Compass: {1}", base.Target, boardGetCompassState.CompassState);
                }

                this.Sleep();
            }

            // Get life time output
            if (fullData)
            {
                // Device life time is read only with fullData and bit 0x4000.
                if ((this.dataSelection & 0x4000u) != 0)
                {
                    CommandMeltafenMonGetDeviceLifeTime cmd =
                        new CommandMeltafenMonGetDeviceLifeTime(base.Target.MacAddr);

                    Result result = this.ExecuteCommand(cmd);

                    if (result != Result.Success)
                    {
                        return result;
                    }

                    this.information.DeviceLifeTime = cmd.DeviceLifeTime;
                    log.InfoFormat("{0} - Life-Time: {1}", base.Target, cmd.DeviceLifeTime);
                }

                this.Sleep();
            }

            // Get rx time output
            if (fullData)
            {
                if ((this.dataSelection & 0x8000u) != 0)
                {
                    // Uses the same version check as the mode step: the version read in this run
                    // or the one already stored on the target.
                    if (Beacon.CheckDataDeviceRxTime(base.Target.Model, this.information.SwVersion)
                        || Beacon.CheckDataDeviceRxTime(base.Target.Model, base.Target.Information.SwVersion))
                    {
                        CommandMeltafenMonGetDeviceRxTime cmd =
                            new CommandMeltafenMonGetDeviceRxTime(base.Target.MacAddr);

                        Result result = this.ExecuteCommand(cmd);

                        if (result != Result.Success)
                        {
                            return result;
                        }
                        this.information.DeviceRxTime = cmd.DeviceRxTime;
                    }
                    else
                    {
                        // When neither version passes the check, zero is stored and logged. A zero
                        // here can therefore mean the check failed as well as a real zero reading.
                        this.information.DeviceRxTime = (uint)0;
                    }

                    log.InfoFormat("{0} - RX-Time: {1}", base.Target, this.information.DeviceRxTime);
                }

                this.Sleep();
            }

            // Success is reached only when every selected and attempted step passed.
            return Result.Success;
        }

        /// <summary>
        /// Pauses 20 ms only when the task was built with WlinkMacs.RegionUs. For any other region
        /// it returns at once, so the many calls cost nothing there. The pause blocks the executing
        /// thread.
        /// </summary>
        private void Sleep()
        {
            // MELTAFEN-9114 -> sleep after each command, because dongle does not send enough response.
            if (wlinkRegion == WlinkMacs.RegionUs)
            {
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Gets a human readable completion information, which describes the task
        /// </summary>
        /// <returns>Task information string</returns>
        public override string ToString()
        {
            // The target's BeaconID is appended, in single quotes, after the task text.
            return MultiLang.ml.ml_string(476, "Read information of Prilano") + " '" + base.Target.BeaconID + "'";
        }
    }
}
