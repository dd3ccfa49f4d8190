using System;
using System.Threading;
using TaldaLia.Device;
using TaldaLia.Predefines;
using TaldaLia.Protocol;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    /// <summary>
    /// Runs one part of the function test of a beacon sitting on the tester and enters the
    /// measured values into the test result, whose setters judge them against its limits. The
    /// tester (power supply, ADC, receive and transmit antennas, microphone, frequency counter) is
    /// addressed as MacAddressTester, the beacon over W-Link by its MAC. All waits use the times of
    /// the limit set in milliseconds. Parts that need the operator (display pattern, covering the
    /// light sensor, keys, switching off) drive the beacon and wait; the visual checks are the
    /// operator's alone.
    /// </summary>
    class TaskBeaconFunctionTest : TaskBeacon
    {
        internal enum Parts
        {
            Startup, SelfTest, Current, MinVoltage, MaxVoltage, Environment, Antenna, AntennaTx, Frequency,
            DisplayPattern, Backlight, LightSensor, LightSensorCovered, SenderLed, KeyBoard, Speaker, EarPhone,
            Compass, Batteries, CrashDump, Switchoff, UpdateNextService
        }

        private const uint Tester = MeltafenMonProtocol.MacAddressTester;
        private const int SelfTestTimeout = 12000;
        /// <summary>
        /// This is the pause between polls in the key and switch-off loops, in milliseconds.
        /// </summary>
        private const int PollInterval = 200;

        private readonly Parts part;
        private readonly BeaconFunctionTestResult functionTestResult;
        private readonly ManualResetEvent abortEvent = new ManualResetEvent(false);

        public Parts Part { get { return part; } }
        public BeaconFunctionTestResult FunctionTestResult { get { return functionTestResult; } }

        public TaskBeaconFunctionTest(Beacon target, Parts part, BeaconFunctionTestResult functionTestResult)
            : base(target)
        {
            this.part = part;
            this.functionTestResult = functionTestResult;
            this.Priority = TaskPriorities.High;
        }

        /// <summary>
        /// Stops the part at its next command or wait. The results still running become Aborted.
        /// </summary>
        public void Abort()
        {
            abortEvent.Set();
        }

        /// <summary>
        /// WaitOne(0) tests the event without blocking. The event is never reset, so once Abort is
        /// called, every later command and wait of this task is skipped.
        /// </summary>
        private bool Aborted { get { return abortEvent.WaitOne(0); } }

        private LimitSet Limits { get { return functionTestResult.actualLimits; } }

        protected override Result ExecuteTask()
        {
            Result result = ExecutePart();
            // Aborted is checked after the part, whatever the part returned. An aborted test
            // always ends as None, with the overall result set to Aborted.
            if (Aborted)
            {
                functionTestResult.TestOverAllResult = BeaconFunctionTestResult.TestResults.Aborted;
                return Result.None;
            }
            return result;
        }

        /// <summary>
        /// An aborted test sends nothing more and gives None.
        /// </summary>
        private Result Run(ICommand command, int timeout = CommandTimeoutDefault, int retry = CommandRetryDefault)
        {
            // Restore commands also go through Run. After an abort, the tester and beacon stay in
            // whatever state the part had reached.
            if (Aborted)
                return Result.None;
            return ExecuteCommand(command, timeout, retry);
        }

        /// <summary>
        /// False when the test was aborted during the wait.
        /// </summary>
        private bool Wait(int milliseconds)
        {
            // WaitOne returns true as soon as the event is set, so an Abort ends the wait early
            // and the caller gets false.
            return !abortEvent.WaitOne(milliseconds);
        }

        private Result ReadAdc(uint macAddr, CommandMeltafenMonReadADC.AdcSources source, out ushort value)
        {
            CommandMeltafenMonReadADC command = new CommandMeltafenMonReadADC(macAddr, source);
            Result result = Run(command);
            // AdcResult is read even when the command failed. Callers use the value only on
            // Success.
            value = command.AdcResult;
            return result;
        }

        private Result ReadMagnitude(out ushort value)
        {
            CommandMeltafenMonReadMagnitude command = new CommandMeltafenMonReadMagnitude(Tester);
            Result result = Run(command);
            value = command.Magnitude;
            return result;
        }

        private Result ExecutePart()
        {
            switch (part)
            {
                case Parts.Startup: return ExecuteStartup();
                case Parts.SelfTest: return ExecuteSelfTest();
                case Parts.Current: return ExecuteCurrent();
                case Parts.MinVoltage: return ExecuteVoltage(CommandMeltafenMonDutVoltage.VoltageLevels.Level_05, true);
                case Parts.MaxVoltage: return ExecuteVoltage(CommandMeltafenMonDutVoltage.VoltageLevels.Level_10, false);
                case Parts.Environment: return ExecuteEnvironment();
                case Parts.Antenna: return ExecuteAntenna();
                case Parts.AntennaTx: return ExecuteAntennaTx();
                case Parts.Frequency: return ExecuteFrequency();
                case Parts.DisplayPattern: return ExecuteDisplayPattern();
                case Parts.Backlight: return ExecuteBacklight();
                case Parts.LightSensor: return ExecuteLightSensor();
                case Parts.LightSensorCovered: return ExecuteLightSensorCovered();
                case Parts.SenderLed: return ExecuteSenderLed();
                case Parts.KeyBoard: return ExecuteKeyBoard();
                case Parts.Speaker: return ExecuteSpeaker();
                case Parts.EarPhone: return ExecuteEarPhone();
                case Parts.Compass: return ExecuteCompass();
                case Parts.Batteries: return ExecuteBatteries();
                case Parts.CrashDump: return ExecuteCrashDump();
                case Parts.Switchoff: return ExecuteSwitchoff();
                case Parts.UpdateNextService: return ExecuteUpdateNextService();
            }
            // Any Parts value not handled above gives ErrorNotAllowed.
            return Result.ErrorNotAllowed;
        }

        /// <summary>
        /// Powers the beacon from the tester at nominal voltage and waits the power cycle time. A
        /// beacon that then answers over W-Link has started; its firmware must not be outdated.
        /// </summary>
        private Result ExecuteStartup()
        {
            Result result = Run(new CommandMeltafenMonTesterSetDeviceType(Tester, BeaconConfig.DevType.MELTAFEN));
            if (result != Result.Success)
                return result;
            result = Run(new CommandMeltafenMonDutVoltage(Tester, CommandMeltafenMonDutVoltage.VoltageLevels.Level_0E));
            if (result != Result.Success)
                return result;
            // The version request comes only after the tester's power cycle time plus the W-Link
            // switch time.
            if (!Wait(Limits.TesterPowerCycleTime + Limits.WlinkSwitchTime))
                return Result.None;

            CommandMeltafenMonVersion version = new CommandMeltafenMonVersion(Target.MacAddr);
            result = Run(version);
            functionTestResult.DeviceStartup = BeaconFunctionTestResult.BoolToTestResult(result == Result.Success);
            // Both judgements come from the same version request. A beacon that does not answer
            // fails start-up and W-Link visibility together, and later fields stay unset.
            functionTestResult.WlinkVisible = BeaconFunctionTestResult.BoolToTestResult(result == Result.Success);
            if (result != Result.Success)
                return result;
            functionTestResult.BeaconSwVersion = version.SwVersion;
            functionTestResult.BeaconHwVersion = version.HwVersion;
            functionTestResult.Firmware = BeaconFunctionTestResult.BoolToTestResult(!Target.isFirmwareOutdated());
            // The firmware is judged only after the beacon has answered. The part's result is the
            // result of enabling test mode.
            return Run(new CommandMeltafenMonSetTestModeEnable(Target.MacAddr, CommandMeltafenMonSetTestModeEnable.EnableDisables.Enable));
        }

        private Result ExecuteSelfTest()
        {
            CommandMeltafenMonSelfTest command = new CommandMeltafenMonSelfTest(Target.MacAddr, false);
            // The self-test has its own timeout of 12000 ms and is run with a retry count of 0.
            Result result = Run(command, SelfTestTimeout, 0);
            if (result == Result.Success)
                functionTestResult.SelfTestValue = command.BeaconSelfTestResult;
            return result;
        }

        /// <summary>
        /// The supply current the tester measures with the beacon at nominal voltage.
        /// </summary>
        private Result ExecuteCurrent()
        {
            Result result = Run(new CommandMeltafenMonDutVoltage(Tester, CommandMeltafenMonDutVoltage.VoltageLevels.Level_0E));
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.EnvironmentMeasureTime))
                return Result.None;
            ushort current;
            result = ReadAdc(Tester, CommandMeltafenMonReadADC.AdcSources.AD_CON_DUT_CURRENT, out current);
            if (result == Result.Success)
                functionTestResult.CurrentValue = current;
            return result;
        }

        /// <summary>
        /// At the lowest or highest supply level the beacon reports its battery level and antenna
        /// readings; then the supply returns to nominal.
        /// </summary>
        private Result ExecuteVoltage(CommandMeltafenMonDutVoltage.VoltageLevels level, bool min)
        {
            Result result = Run(new CommandMeltafenMonDutVoltage(Tester, level));
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.TesterPowerCycleTime))
                return Result.None;
            CommandMeltafenMonBatteryLevel battery = new CommandMeltafenMonBatteryLevel(Target.MacAddr);
            result = Run(battery);
            CommandMeltafenMonAntennaTest antenna = new CommandMeltafenMonAntennaTest(Target.MacAddr);
            // The antenna is read only after a good battery reading. The values are stored only
            // when both reads succeeded.
            if (result == Result.Success)
                result = Run(antenna);
            if (result == Result.Success)
            {
                if (min)
                {
                    functionTestResult.MinVoltageValue = (short)battery.BatteryLevel;
                    functionTestResult.MinVoltageXAntTxValue = antenna.AntennaValue.xAntennaTx;
                }
                else
                {
                    functionTestResult.MaxVoltageValue = (short)battery.BatteryLevel;
                    functionTestResult.MaxVoltageXAntTxValue = antenna.AntennaValue.xAntennaTx;
                }
            }
            Result restore = Run(new CommandMeltafenMonDutVoltage(Tester, CommandMeltafenMonDutVoltage.VoltageLevels.Level_0E));
            // The measurement's own failure is reported before a failure of the restore. The
            // restore is sent even when the readings failed.
            return result != Result.Success ? result : restore;
        }

        /// <summary>
        /// The field the beacon receives on each axis with no transmitter near (the receive gain,
        /// not given anywhere, is the plainest: Gain0).
        /// </summary>
        private Result ExecuteEnvironment()
        {
            functionTestResult.Environment = BeaconFunctionTestResult.TestResults.Running;
            // axis++ walks from AntennaX to AntennaZ, so the enum values for X, Y and Z must stay
            // consecutive.
            for (CommandMeltafenMonReceiveContinuous.AntennaDirections axis = CommandMeltafenMonReceiveContinuous.AntennaDirections.AntennaX;
                 axis <= CommandMeltafenMonReceiveContinuous.AntennaDirections.AntennaZ; axis++)
            {
                Result result = Run(new CommandMeltafenMonReceiveContinuous(Target.MacAddr, axis, CommandMeltafenMonReceiveContinuous.RxGains.Gain0));
                if (result != Result.Success)
                    return result;
                if (!Wait(Limits.EnvironmentMeasureTime))
                    return Result.None;
                CommandMeltafenMonReadMagnitude magnitude = new CommandMeltafenMonReadMagnitude(Target.MacAddr);
                result = Run(magnitude);
                if (result != Result.Success)
                    return result;
                switch (axis)
                {
                    case CommandMeltafenMonReceiveContinuous.AntennaDirections.AntennaX: functionTestResult.EnvironmentValueX = magnitude.Magnitude; break;
                    case CommandMeltafenMonReceiveContinuous.AntennaDirections.AntennaY: functionTestResult.EnvironmentValueY = magnitude.Magnitude; break;
                    // Only AntennaZ is left here, since the loop ends after it.
                    default: functionTestResult.EnvironmentValueZ = magnitude.Magnitude; break;
                }
            }
            return Run(new CommandMeltafenMonNormalOperation(Target.MacAddr));
        }

        /// <summary>
        /// The tester transmits; the beacon reports what its three receive antennas pick up.
        /// </summary>
        private Result ExecuteAntenna()
        {
            Result result = Run(new CommandMeltafenMonSendContinuous(Tester));
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.EnvironmentMeasureTime))
                return Result.None;
            CommandMeltafenMonAntennaTest antenna = new CommandMeltafenMonAntennaTest(Target.MacAddr);
            result = Run(antenna);
            if (result == Result.Success)
            {
                functionTestResult.AntennaXAntRxValue = antenna.AntennaValue.xAntennaRx;
                functionTestResult.AntennaYAntRxValue = antenna.AntennaValue.yAntennaRx;
                functionTestResult.AntennaZAntRxValue = antenna.AntennaValue.zAntennaRx;
            }
            Result restore = Run(new CommandMeltafenMonNormalOperation(Tester));
            return result != Result.Success ? result : restore;
        }

        /// <summary>
        /// The beacon transmits; the tester receives it on its three antennas and compares each
        /// magnitude with its own stored reference level.
        /// </summary>
        private Result ExecuteAntennaTx()
        {
            // The three tester reference levels are read first. Any failure there ends the part
            // before the beacon is set to transmit.
            ushort[] reference = new ushort[3];
            for (int antenna = 0; antenna < 3; antenna++)
            {
                CommandMeltafenMonGetTesterReferenceLevel command = new CommandMeltafenMonGetTesterReferenceLevel(Tester, antenna);
                Result referenceResult = Run(command);
                if (referenceResult != Result.Success)
                    return referenceResult;
                reference[antenna] = command.AntennaValue;
            }
            functionTestResult.TesterReferenceLevelRx = reference[0];
            functionTestResult.TesterReferenceLevelRy = reference[1];
            functionTestResult.TesterReferenceLevelRz = reference[2];

            Result result = Run(new CommandMeltafenMonTransmitMode(Target.MacAddr));
            ushort[] measured = new ushort[3];
            // The loop stops at the first failure. The X, Y and Z values are stored only when all
            // three axes succeeded.
            for (int axis = 0; axis < 3 && result == Result.Success; axis++)
            {
                // The indices 0, 1 and 2 are cast straight to AntennaDirections and fill measured
                // in the same order.
                result = Run(new CommandMeltafenMonReceiveContinuous(Tester, (CommandMeltafenMonReceiveContinuous.AntennaDirections)axis, CommandMeltafenMonReceiveContinuous.RxGains.Gain0));
                if (result == Result.Success && !Wait(Limits.EnvironmentMeasureTime))
                    return Result.None;
                if (result == Result.Success)
                    result = ReadMagnitude(out measured[axis]);
            }
            if (result == Result.Success)
            {
                functionTestResult.AntennaXAntTxValue = measured[0];
                functionTestResult.AntennaYAntTxValue = measured[1];
                functionTestResult.AntennaZAntTxValue = measured[2];
            }
            // Both sides go back to normal operation. Only the beacon's result counts toward the
            // return value.
            Run(new CommandMeltafenMonNormalOperation(Tester));
            Result restore = Run(new CommandMeltafenMonNormalOperation(Target.MacAddr));
            return result != Result.Success ? result : restore;
        }

        /// <summary>
        /// The beacon sends continuously and the tester counts its transmit frequency.
        /// </summary>
        private Result ExecuteFrequency()
        {
            Result result = Run(new CommandMeltafenMonSendContinuous(Target.MacAddr));
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.FrequencyMeasureTime))
                return Result.None;
            CommandMeltafenMonFrequencyCounter counter = new CommandMeltafenMonFrequencyCounter(Tester);
            result = Run(counter);
            if (result == Result.Success)
                functionTestResult.FrequencyValue = counter.FreqCounted;
            Result restore = Run(new CommandMeltafenMonNormalOperation(Target.MacAddr));
            return result != Result.Success ? result : restore;
        }

        /// <summary>
        /// Shows the checkerboard; the operator judges it and sets the result.
        /// </summary>
        private Result ExecuteDisplayPattern()
        {
            functionTestResult.DisplayPattern = BeaconFunctionTestResult.TestResults.Running;
            return Run(new CommandMeltafenMonDisplayTest(Target.MacAddr, CommandMeltafenMonDisplayTest.DisplayTestScreens.CheckerboardPattern));
        }

        /// <summary>
        /// The supply current with the LCD backlight off and then on; the result judges the rise.
        /// </summary>
        private Result ExecuteBacklight()
        {
            ushort off, on;
            Result result = MeasureSwitchedCurrent(new CommandMeltafenMonSwitchLcdIllumination(Target.MacAddr, BeaconConfig.Switchs.Off),
                                                   new CommandMeltafenMonSwitchLcdIllumination(Target.MacAddr, BeaconConfig.Switchs.On),
                                                   new CommandMeltafenMonSwitchLcdIllumination(Target.MacAddr, BeaconConfig.Switchs.Off), out off, out on);
            if (result == Result.Success)
            {
                functionTestResult.BacklightOffValue = off;
                functionTestResult.BacklightOnValue = on;
            }
            return result;
        }

        /// <summary>
        /// The same for the SEND control LED.
        /// </summary>
        private Result ExecuteSenderLed()
        {
            ushort off, on;
            Result result = MeasureSwitchedCurrent(new CommandMeltafenMonSwitchTxLed(Target.MacAddr, BeaconConfig.Switchs.Off),
                                                   new CommandMeltafenMonSwitchTxLed(Target.MacAddr, BeaconConfig.Switchs.On),
                                                   new CommandMeltafenMonSwitchTxLed(Target.MacAddr, BeaconConfig.Switchs.Off), out off, out on);
            if (result == Result.Success)
            {
                functionTestResult.SenderLedOffValue = off;
                functionTestResult.SenderLedOnValue = on;
            }
            return result;
        }

        private Result MeasureSwitchedCurrent(ICommand switchOff, ICommand switchOn, ICommand switchOffAgain, out ushort off, out ushort on)
        {
            // The outs are zeroed so that every early return leaves them assigned. Callers store
            // them only on Success.
            off = on = 0;
            Result result = Run(switchOff);
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.EnvironmentMeasureTime))
                return Result.None;
            result = ReadAdc(Tester, CommandMeltafenMonReadADC.AdcSources.AD_CON_DUT_CURRENT, out off);
            if (result != Result.Success)
                return result;
            result = Run(switchOn);
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.EnvironmentMeasureTime))
                return Result.None;
            result = ReadAdc(Tester, CommandMeltafenMonReadADC.AdcSources.AD_CON_DUT_CURRENT, out on);
            // The switch-off at the end uses its own command instance, and it runs even when the
            // on-reading failed.
            Result restore = Run(switchOffAgain);
            return result != Result.Success ? result : restore;
        }

        /// <summary>
        /// Ambient light at the tester and at the uncovered beacon sensor; the operator then
        /// covers the sensor for LightSensorCovered.
        /// </summary>
        private Result ExecuteLightSensor()
        {
            functionTestResult.LightSensor = BeaconFunctionTestResult.TestResults.Running;
            Result result = Run(new CommandMeltafenMonAmbientLightDetectorControl(Target.MacAddr, BeaconConfig.Switchs.On));
            if (result != Result.Success)
                return result;
            if (!Wait(Limits.EnvironmentMeasureTime))
                return Result.None;
            ushort environment, free;
            // The tester's ambient brightness is read from HW_ADC_AMB_BRIGHT, and the beacon's own
            // sensor from AD_CON_AMB_BRIGHT.
            result = ReadAdc(Tester, CommandMeltafenMonReadADC.AdcSources.HW_ADC_AMB_BRIGHT, out environment);
            if (result != Result.Success)
                return result;
            functionTestResult.LightSensorEnvironmentValue = environment;
            result = ReadAdc(Target.MacAddr, CommandMeltafenMonReadADC.AdcSources.AD_CON_AMB_BRIGHT, out free);
            if (result == Result.Success)
                functionTestResult.LightSensorFreeValue = free;
            return result;
        }

        private Result ExecuteLightSensorCovered()
        {
            // No command is sent before this wait. The light detector is still on from
            // LightSensor, which must run first. The detector is switched off here at the end.
            if (!Wait(Limits.EnvironmentMeasureTime))
                return Result.None;
            ushort covered;
            Result result = ReadAdc(Target.MacAddr, CommandMeltafenMonReadADC.AdcSources.AD_CON_AMB_BRIGHT, out covered);
            if (result == Result.Success)
                functionTestResult.LightSensorCoveredValue = covered;
            Result restore = Run(new CommandMeltafenMonAmbientLightDetectorControl(Target.MacAddr, BeaconConfig.Switchs.Off));
            return result != Result.Success ? result : restore;
        }

        /// <summary>
        /// Polls the beacon's keys and switch until the operator has pressed every key and moved
        /// the switch to SEARCH and SEND, or the button timeout has passed.
        /// </summary>
        private Result ExecuteKeyBoard()
        {
            bool left = false, right = false, mark = false, search = false, send = false;
            // A PrilanoB does not need left and right to end the poll early. All other models need
            // both.
            bool sidekeys = Target.Model != DeviceModel.PrilanoB;
            DateTime end = DateTime.Now.AddMilliseconds(Limits.ButtonTimeoutTime);
            functionTestResult.KeyBoard = BeaconFunctionTestResult.TestResults.Running;
            // The loop ends when every needed input has been seen or the deadline passes. A
            // timeout is still Success, and the flags record what was seen.
            while (DateTime.Now < end && !(mark && search && send && (left && right || !sidekeys)))
            {
                CommandMeltafenMonReadPort port = new CommandMeltafenMonReadPort(Target.MacAddr);
                Result result = Run(port);
                if (result != Result.Success)
                    return result;
                // The |= keeps an input once it has been seen, so a key only has to be caught
                // pressed in one poll.
                left |= port.ButtonUpPressed;
                right |= port.ButtonDownPressed;
                mark |= port.ButtonMarkPressed;
                search |= port.SwitchPositionSearch;
                send |= port.SwitchPositionSend;
                if (!Wait(PollInterval))
                    return Result.None;
            }
            functionTestResult.KeyBoardLeftValue = left;
            functionTestResult.KeyBoardRightValue = right;
            functionTestResult.KeyBoardMarkValue = mark;
            functionTestResult.KeyBoardSearchValue = search;
            functionTestResult.KeyBoardSendValue = send;
            // The RxSwitch result is the same as the SEARCH position having been seen.
            functionTestResult.RxSwitch = search;
            return Result.Success;
        }

        private Result ExecuteSpeaker()
        {
            ushort ambient, tone;
            // The speaker is heard through the MIC source and keeps its ambient value. The
            // earphone uses HEADSET and does not store the ambient value.
            Result result = MeasureTone(CommandMeltafenMonCodecSource.CodecSources.MIC, Limits.SpeakerMeasureTime, out ambient, out tone);
            if (result == Result.Success)
            {
                functionTestResult.SpeakerAmbientValue = ambient;
                functionTestResult.SpeakerValue = tone;
            }
            return result;
        }

        private Result ExecuteEarPhone()
        {
            ushort ambient, tone;
            Result result = MeasureTone(CommandMeltafenMonCodecSource.CodecSources.HEADSET, Limits.EarPhoneMeasureTime, out ambient, out tone);
            if (result == Result.Success)
                functionTestResult.EarPhoneValue = tone;
            return result;
        }

        /// <summary>
        /// The tester listens on the given source, first to the silence, then to a test tone of the
        /// beacon.
        /// </summary>
        private Result MeasureTone(CommandMeltafenMonCodecSource.CodecSources source, int measureTime, out ushort ambient, out ushort tone)
        {
            ambient = tone = 0;
            Result result = Run(new CommandMeltafenMonCodecSource(Tester, source));
            if (result == Result.Success)
                result = Run(new CommandMeltafenMonCodecOn(Tester, BeaconConfig.Switchs.On));
            if (result == Result.Success)
                result = ReadMagnitude(out ambient);
            if (result == Result.Success)
                result = Run(new CommandMeltafenMonMakeTone(Target.MacAddr, CommandMeltafenMonMakeTone.ToneTypes.BTYPE_TEST, CommandMeltafenMonMakeTone.ToneVolumes.BVOL_4, 1));
            if (result == Result.Success && !Wait(measureTime))
                return Result.None;
            if (result == Result.Success)
                result = ReadMagnitude(out tone);
            Result restore = Run(new CommandMeltafenMonCodecOn(Tester, BeaconConfig.Switchs.Off));
            return result != Result.Success ? result : restore;
        }

        private Result ExecuteCompass()
        {
            CommandMeltafenMonGetCompassState command = new CommandMeltafenMonGetCompassState(Target.MacAddr);
            Result result = Run(command);
            if (result == Result.Success)
                functionTestResult.CompassValue = command.CompassState == BeaconInformation.CompassStates.CalibrationStateValid;
            return result;
        }

        /// <summary>
        /// With the tester supply off the beacon runs on its own batteries and reports their
        /// voltage.
        /// </summary>
        private Result ExecuteBatteries()
        {
            Result result = Run(new CommandMeltafenMonDutVoltage(Tester, CommandMeltafenMonDutVoltage.VoltageLevels.PowerOff));
            if (result != Result.Success)
                return result;
            CommandMeltafenMonBatteryLevel battery = new CommandMeltafenMonBatteryLevel(Target.MacAddr);
            result = Run(battery);
            // This part stores BatteryVoltage, while the voltage parts store BatteryLevel.
            if (result == Result.Success)
                functionTestResult.BatteriesValue = (short)battery.BatteryVoltage;
            return result;
        }

        private Result ExecuteCrashDump()
        {
            CommandMeltafenMonCrashDump command = new CommandMeltafenMonCrashDump(Target.MacAddr);
            Result result = Run(command);
            if (result == Result.Success)
                functionTestResult.BeaconCrashDumpList = command.CrashDumpList;
            return result;
        }

        /// <summary>
        /// Leaves test mode and waits until the operator has switched the beacon off: it then
        /// stops answering.
        /// </summary>
        private Result ExecuteSwitchoff()
        {
            Result result = Run(new CommandMeltafenMonSetTestModeEnable(Target.MacAddr, CommandMeltafenMonSetTestModeEnable.EnableDisables.Disable));
            if (result != Result.Success)
                return result;
            DateTime end = DateTime.Now.AddMilliseconds(Limits.ButtonTimeoutTime);
            bool switchedOff = false;
            functionTestResult.Switchoff = BeaconFunctionTestResult.TestResults.Running;
            while (!switchedOff && DateTime.Now < end)
            {
                // Only a timeout counts as switched off. Any other error keeps the poll going
                // until the deadline.
                switchedOff = Run(new CommandMeltafenMonVersion(Target.MacAddr)) == Result.ErrorTimeout;
                if (!Wait(PollInterval))
                    return Result.None;
            }
            // The part gives Success even when the beacon kept answering. SwitchoffValue records
            // the outcome.
            functionTestResult.SwitchoffValue = switchedOff;
            return Result.Success;
        }

        /// <summary>
        /// Writes the next service date (the service interval of the limits, in months, after
        /// today's service) and adds the service to the beacon's service log.
        /// </summary>
        private Result ExecuteUpdateNextService()
        {
            // AddMonths keeps the day of the month but clamps it to the month's length. For
            // example, the 31st plus one month in a 30-day month gives the 30th.
            DateTime next = functionTestResult.ActualServiceDateTime.AddMonths(Limits.DeviceServiceInterval);
            Result result = Run(new CommandMeltafenMonSetNextServiceDate(Target.MacAddr, next));
            if (result != Result.Success)
                return result;
            // The next service date is stored only after the beacon has accepted it.
            functionTestResult.NextServiceDateTime = next;
            ushort testerId;
            // When the serial number is not a number from 0 to 65535, TryParse leaves testerId at
            // 0.
            ushort.TryParse(functionTestResult.TesterSerialNumber, out testerId);
            // Without a self-test value, because the part was not run or failed, the log gets
            // BeaconSelfTestResult(0).
            BeaconSelfTestResult selfTest = functionTestResult.SelfTestValue ?? new BeaconSelfTestResult(0);
            return Run(new CommandMeltafenMonAddServiceLog(Target.MacAddr, functionTestResult.ActualServiceDateTime, selfTest, testerId, 0));
        }

        public override string ToString()
        {
            return MultiLang.ml.ml_string(570, "Tested device") + " '" + Target.BeaconID + "': " + part;
        }
    }
}
