/*
 * Measures a device under test through the dongle protocol: receive-antenna levels, antenna
 * self-test levels, ambient light with the sensor open and covered, and battery data. It also
 * switches the display chess pattern, LCD illumination, TX LED and transmission mode, checks a
 * button and sounds a beep. The low-level commands share one pattern: install a pulse rule that
 * matches the start of a reply against a fixed byte prefix, send a request on the controller-in
 * channel, then wait with a timeout and store the reply in Result. If the send fails, the rule is
 * reset and Result is not assigned. The test commands chain these with delays, average readings or
 * keep their maxima, and write the values onto test-step objects. They throw when a value is zero
 * or outside limits from LimitsStore.
 */
using NORLANIA.Stores;
using NORLANIA.FileHandling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Measures the three receive axes twice, first in transmission mode 0 as the environment
    /// reading and then in mode 2 as the SYVALIX reading, and fails the step by throwing on a zero or
    /// out-of-limit value.
    /// </summary>
    public class AntennaCommand : ProtocolCommandBase
    {
        /// <summary>
        /// Readings are written onto this step as soon as each axis is measured, so values taken
        /// before a throw stay on it.
        /// </summary>
        NORLANIA.FunctionTest.AntennaTestStep _antennaTestStep;
        /// <summary>
        /// Supplies ReferenceLevelRX, RY and RZ, the levels the SYVALIX readings are judged
        /// against.
        /// </summary>
        NORLANIA.Stores.Tester2Store _tester2Store;
        /// <summary>
        /// Read through CurrentLimits at every use, so whatever limits are current while Execute
        /// runs are the ones applied, not those current at construction.
        /// </summary>
        NORLANIA.Stores.LimitsStore _limitsStore;
        public AntennaCommand(NORLANIA.FunctionTest.AntennaTestStep antennaTestStep)
        {
            _antennaTestStep = antennaTestStep;
            // Both stores are resolved once here from the service manager and reused for the whole
            // Execute.
            _tester2Store = NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.Tester2Store>();
            _limitsStore = NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.LimitsStore>();
        }
        
public override void Execute()
  {
    System.Console.WriteLine("Antenna...");
    // Codec off and source 0 come before the switch to transmission mode 0. Each mode change in
    // this method is followed by a fixed 500 ms pause before an antenna is configured.
    new CodecOnCommand(false).Execute();
    new CodecSourceCommand(0).Execute();
    new SetTransmissionModeCommand(0).Execute();
    new DelayCommand(500).Execute();
    // Antenna 11 fills the X field, 12 the Y field and 13 the Z field. Before each of them the
    // codec is switched off again, and after it the EnvironmentMeasureTime delay runs before any
    // reading is taken.
    new SetAndConfigureReceiveAntennaCommand(11, 3).Execute();
    new DelayCommand(this._limitsStore.CurrentLimits.EnvironmentMeasureTime).Execute();
    // Each axis gets a fresh Average fed with three ReadMagnitudeCommand readings, so readings of
    // different axes never mix. Only its ValueInt is kept.
    Average average1 = new Average(0);
    for (int index = 0; index < 3; ++index)
    {
      int magnitudeCommand = new ReadMagnitudeCommand().Read();
      average1.push(magnitudeCommand);
    }
    this._antennaTestStep.AntennaRX_Environment_X_Value = average1.ValueInt;
    new CodecOnCommand(false).Execute();
    new SetAndConfigureReceiveAntennaCommand(12, 3).Execute();
    new DelayCommand(this._limitsStore.CurrentLimits.EnvironmentMeasureTime).Execute();
    Average average2 = new Average(0);
    for (int index = 0; index < 3; ++index)
    {
      int magnitudeCommand = new ReadMagnitudeCommand().Read();
      average2.push(magnitudeCommand);
    }
    this._antennaTestStep.AntennaRX_Environment_Y_Value = average2.ValueInt;
    new CodecOnCommand(false).Execute();
    new SetAndConfigureReceiveAntennaCommand(13, 3).Execute();
    new DelayCommand(this._limitsStore.CurrentLimits.EnvironmentMeasureTime).Execute();
    Average average3 = new Average(0);
    for (int index = 0; index < 3; ++index)
    {
      int magnitudeCommand = new ReadMagnitudeCommand().Read();
      average3.push(magnitudeCommand);
    }
    this._antennaTestStep.AntennaRX_Environment_Z_Value = average3.ValueInt;
    // A zero on any axis fails the step before the maxima are looked at. The environment pass has
    // only upper limits and no minimum.
    if (this._antennaTestStep.AntennaRX_Environment_X_Value == 0 || this._antennaTestStep.AntennaRX_Environment_Y_Value == 0 || this._antennaTestStep.AntennaRX_Environment_Z_Value == 0)
      throw new Exception();
    // A throw here happens while the device is still in transmission mode 0, because mode 1 is
    // only set after the SYVALIX readings.
    if (this._antennaTestStep.AntennaRX_Environment_X_Value > this._limitsStore.CurrentLimits.AntennaXEnvironmentValueMax || this._antennaTestStep.AntennaRX_Environment_Y_Value > this._limitsStore.CurrentLimits.AntennaYEnvironmentValueMax || this._antennaTestStep.AntennaRX_Environment_Z_Value > this._limitsStore.CurrentLimits.AntennaZEnvironmentValueMax)
      throw new Exception();
    // The SYVALIX pass uses the same antenna order and settle delay as the environment pass, but with
    // mode 2 and a second antenna argument of 0 instead of 3.
    new SetTransmissionModeCommand(2).Execute();
    new DelayCommand(500).Execute();
    new CodecOnCommand(false).Execute();
    new SetAndConfigureReceiveAntennaCommand(11, 0).Execute();
    new DelayCommand(this._limitsStore.CurrentLimits.EnvironmentMeasureTime).Execute();
    Average average4 = new Average(0);
    for (int index = 0; index < 3; ++index)
    {
      int magnitudeCommand = new ReadMagnitudeCommand().Read();
      average4.push(magnitudeCommand);
    }
    this._antennaTestStep.AntennaRX_SYVALIX_X_Value = average4.ValueInt;
    new CodecOnCommand(false).Execute();
    new SetAndConfigureReceiveAntennaCommand(12, 0).Execute();
    new DelayCommand(this._limitsStore.CurrentLimits.EnvironmentMeasureTime).Execute();
    Average average5 = new Average(0);
    for (int index = 0; index < 3; ++index)
    {
      int magnitudeCommand = new ReadMagnitudeCommand().Read();
      average5.push(magnitudeCommand);
    }
    this._antennaTestStep.AntennaRX_SYVALIX_Y_Value = average5.ValueInt;
    new CodecOnCommand(false).Execute();
    new SetAndConfigureReceiveAntennaCommand(13, 0).Execute();
    new DelayCommand(this._limitsStore.CurrentLimits.EnvironmentMeasureTime).Execute();
    Average average6 = new Average(0);
    for (int index = 0; index < 3; ++index)
    {
      int magnitudeCommand = new ReadMagnitudeCommand().Read();
      average6.push(magnitudeCommand);
    }
    this._antennaTestStep.AntennaRX_SYVALIX_Z_Value = average6.ValueInt;
    // Mode 1 is set and all six values are printed before any SYVALIX check. A throw below
    // therefore leaves the device in mode 1, with the full log already written.
    new SetTransmissionModeCommand(1).Execute();
    new DelayCommand(500).Execute();
    System.Console.WriteLine("Antenna environment x: " + this._antennaTestStep.AntennaRX_Environment_X_Value.ToString());
    System.Console.WriteLine("Antenna environment y: " + this._antennaTestStep.AntennaRX_Environment_Y_Value.ToString());
    System.Console.WriteLine("Antenna environment z: " + this._antennaTestStep.AntennaRX_Environment_Z_Value.ToString());
    System.Console.WriteLine("Antenna SYVALIX x: " + this._antennaTestStep.AntennaRX_SYVALIX_X_Value.ToString());
    System.Console.WriteLine("Antenna SYVALIX y: " + this._antennaTestStep.AntennaRX_SYVALIX_Y_Value.ToString());
    System.Console.WriteLine("Antenna SYVALIX z: " + this._antennaTestStep.AntennaRX_SYVALIX_Z_Value.ToString());
    System.Console.WriteLine("Antenna... - end");
    // A zero on any SYVALIX axis throws before the expected values are computed.
    if (this._antennaTestStep.AntennaRX_SYVALIX_X_Value == 0 || this._antennaTestStep.AntennaRX_SYVALIX_Y_Value == 0 || this._antennaTestStep.AntennaRX_SYVALIX_Z_Value == 0)
      throw new Exception();
    int expectedX;
    int expectedY;
    int expectedZ;
    // ReferenceLevelRX alone picks the offset set for all three axes: below 20000 the Old offsets
    // apply, at 20000 or above the current ones. Example: ReferenceLevelRX 25000 and
    // AntennaXOffsetValue 1000 give expectedX 24000.
    if (this._tester2Store.CurrentTester2.ReferenceLevelRX < 20000)
    {
      expectedX = this._tester2Store.CurrentTester2.ReferenceLevelRX - this._limitsStore.CurrentLimits.AntennaXOffsetValueOld;
      expectedY = this._tester2Store.CurrentTester2.ReferenceLevelRY - this._limitsStore.CurrentLimits.AntennaYOffsetValueOld;
      expectedZ = this._tester2Store.CurrentTester2.ReferenceLevelRZ - this._limitsStore.CurrentLimits.AntennaZOffsetValueOld;
    }
    else
    {
      expectedX = this._tester2Store.CurrentTester2.ReferenceLevelRX - this._limitsStore.CurrentLimits.AntennaXOffsetValue;
      expectedY = this._tester2Store.CurrentTester2.ReferenceLevelRY - this._limitsStore.CurrentLimits.AntennaYOffsetValue;
      expectedZ = this._tester2Store.CurrentTester2.ReferenceLevelRZ - this._limitsStore.CurrentLimits.AntennaZOffsetValue;
    }
    // Each axis passes only within expected minus delta to expected plus delta, with both ends
    // allowed. With expectedX 24000 and AntennaXDelta 500, X must lie in 23500..24500, so 23499 or
    // 24501 throws.
    int antennaXdelta = this._limitsStore.CurrentLimits.AntennaXDelta;
    int antennaYdelta = this._limitsStore.CurrentLimits.AntennaYDelta;
    int antennaZdelta = this._limitsStore.CurrentLimits.AntennaZDelta;
    if (this._antennaTestStep.AntennaRX_SYVALIX_X_Value < expectedX - antennaXdelta || this._antennaTestStep.AntennaRX_SYVALIX_X_Value > expectedX + antennaXdelta || this._antennaTestStep.AntennaRX_SYVALIX_Y_Value < expectedY - antennaYdelta || this._antennaTestStep.AntennaRX_SYVALIX_Y_Value > expectedY + antennaYdelta || this._antennaTestStep.AntennaRX_SYVALIX_Z_Value < expectedZ - antennaZdelta || this._antennaTestStep.AntennaRX_SYVALIX_Z_Value > expectedZ + antennaZdelta)
      throw new Exception();
  }
    }
    
    /// Command to test antenna
    public class TestAntennasCommand : ProtocolCommandBase
    {
        /// <summary>
        /// Sent unchanged on every Execute; no constructor or method writes into it.
        /// </summary>
        private static readonly byte[] testAntennasByteArray = new byte[]
        {
            (byte) 14,
            (byte) 0
        };
        /// <summary>
        /// A reply is accepted when its first two bytes equal these two.
        /// </summary>
        private static readonly byte[] testAntennasRule = new byte[]
        {
            (byte) 14,
            (byte) 6
        };

        /// <summary>
        /// Set only by the WaitForReceive callback. After a failed send it is never assigned.
        /// </summary>
        public byte[] Result { get; set; }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand TestAntennas");
            // The rule copies as many leading bytes of each received frame as the rule is long and
            // compares them. Array.Copy throws if a frame is shorter than the rule.
            protocol.SetPulseRule(received =>
            {
                int length = TestAntennasCommand.testAntennasRule.Length;
                byte[] destinationArray = new byte[length];
                Array.Copy(received, 0, destinationArray, 0, length);
                return Enumerable.SequenceEqual<byte>(destinationArray, TestAntennasCommand.testAntennasRule);
            });
            // On a failed send the pulse rule is reset, so it is not left installed, and only a
            // console line reports the failure. No exception is raised.
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, TestAntennasCommand.testAntennasByteArray, (byte) TestAntennasCommand.testAntennasByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
                protocol.WaitForReceive(3000, data => this.Result = data);
        }

        /// <summary>
        /// Builds and executes its own new command instead of using this instance, so the caller's
        /// Result is left untouched. It returns three 16-bit values taken from byte offsets 2, 4
        /// and 6 of the reply.
        /// </summary>
        public ushort[] Read()
        {
            ushort[] numArray = new ushort[3];
            TestAntennasCommand testAntennasCommand = new TestAntennasCommand();
            testAntennasCommand.Execute();
            // If that send failed, Result is null and BitConverter.ToUInt16 throws
            // ArgumentNullException.
            numArray[0] = BitConverter.ToUInt16(testAntennasCommand.Result, 2);
            numArray[1] = BitConverter.ToUInt16(testAntennasCommand.Result, 4);
            numArray[2] = BitConverter.ToUInt16(testAntennasCommand.Result, 6);
            return numArray;
        }
    }
    
    /// <summary>
    /// Runs the antenna test five times and keeps the largest level per axis on the step, failing
    /// when any axis maximum is zero.
    /// </summary>
    public class AntennaSelfTestCommand : ProtocolCommandBase
    {
        NORLANIA.FunctionTest.AntennaSelfTestTestStep _antennaSelfTestTestStep;
        public AntennaSelfTestCommand(NORLANIA.FunctionTest.AntennaSelfTestTestStep antennaSelfTestTestStep)
        {
            _antennaSelfTestTestStep = antennaSelfTestTestStep;
        }
        public override void Execute()
        {
            Console.WriteLine("Antenna self test...");
            ushort[] send = new ushort[3];
            for (int i = 0; i < 5; i++)
            {      
                send = new TestAntennasCommand().Read();
                // Math.Max compares against the value already on the step, not against zero.
                // Example: a step starting at 0 with X readings 0, 120, 95, 0, 110 ends with 120.
                _antennaSelfTestTestStep.DSP_LEVEL_X_Value = Math.Max(_antennaSelfTestTestStep.DSP_LEVEL_X_Value, send[0]);
                _antennaSelfTestTestStep.DSP_LEVEL_Y_Value = Math.Max(_antennaSelfTestTestStep.DSP_LEVEL_Y_Value, send[1]);
                _antennaSelfTestTestStep.DSP_LEVEL_Z_Value = Math.Max(_antennaSelfTestTestStep.DSP_LEVEL_Z_Value, send[2]);
            }

            Console.WriteLine("DSP LEVEL RX X: " + _antennaSelfTestTestStep.DSP_LEVEL_X_Value.ToString());
            Console.WriteLine("DSP LEVEL RX Y: " + _antennaSelfTestTestStep.DSP_LEVEL_Y_Value.ToString());
            Console.WriteLine("DSP LEVEL RX Z: " + _antennaSelfTestTestStep.DSP_LEVEL_Z_Value.ToString());
            Console.WriteLine("Antenna self test... - end");

            // Because only maxima are kept, a single nonzero reading per axis across the five runs
            // is enough to pass.
            if (_antennaSelfTestTestStep.DSP_LEVEL_X_Value == 0 || _antennaSelfTestTestStep.DSP_LEVEL_Y_Value == 0 || _antennaSelfTestTestStep.DSP_LEVEL_Z_Value == 0)
            {
                throw new Exception();
            }
        }
    }

    /// Command to read the battery data
    public class ReadBatteryDataCommand : ProtocolCommandBase
    {
        /// <summary>
        /// Request bytes, sent unchanged on every Execute.
        /// </summary>
        private static readonly byte[] readBatteryDataByteArray = new byte[]
        {
            (byte) 20,
            (byte) 0
        };
        /// <summary>
        /// The reply must start with exactly these two bytes to be accepted.
        /// </summary>
        private static readonly byte[] readBatteryDataRule = new byte[]
        {
            (byte) 20,
            (byte) 3
        };

        public byte[] Result { get; set; }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand BatteryData");
            protocol.SetPulseRule(received =>
            {
                int length = ReadBatteryDataCommand.readBatteryDataRule.Length;
                byte[] destinationArray = new byte[length];
                Array.Copy(received, 0, destinationArray, 0, length);
                return Enumerable.SequenceEqual<byte>(destinationArray, ReadBatteryDataCommand.readBatteryDataRule);
            });
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, ReadBatteryDataCommand.readBatteryDataByteArray, (byte) ReadBatteryDataCommand.readBatteryDataByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
                protocol.WaitForReceive(3000, data => this.Result = data);
        }

        /// <summary>
        /// Like TestAntennasCommand.Read, it runs a fresh command rather than this one.
        /// </summary>
        public ushort Read()
        {
            ReadBatteryDataCommand batteryDataCommand = new ReadBatteryDataCommand();
            batteryDataCommand.Execute();
            // Returns the 16-bit value at offset 2, just past the two-byte prefix. A failed send
            // leaves Result null, and this line then throws.
            return BitConverter.ToUInt16(batteryDataCommand.Result, 2);
        }
    }
    
    public class AmbientLightSensorCoveredCommand : ProtocolCommandBase
    {
        NORLANIA.FunctionTest.AmbientLightSensorCoveredTestStep _ambientLightSensorCoveredTestStep;
        NORLANIA.Stores.LimitsStore _limitsStore;
        NORLANIA.Stores.TestStepStore _testStepStore;
        public AmbientLightSensorCoveredCommand(NORLANIA.FunctionTest.AmbientLightSensorCoveredTestStep ambientLightSensorCoveredTestStep)
        {
            _ambientLightSensorCoveredTestStep = ambientLightSensorCoveredTestStep;
            // Zeroed at construction, so before Execute stores a new average the step does not
            // show an earlier covered value.
            _ambientLightSensorCoveredTestStep.AmbientLightDeviceCoveredValue = 0;
            _limitsStore = NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.LimitsStore>();
            _testStepStore = NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.TestStepStore>();
        }
        
        public override void Execute()
        {
            Console.WriteLine("Ambient light sensor...");
            // The open reference is fetched first, so a missing open-light step throws before any
            // device command is sent.
            ushort openAmbientLightValue = GetOpenAmbientLightMeasurement();
            // Same setup as the open measurement: TX LED off, chess pattern on, LCD illumination
            // off, mode 0, then one second of waiting. Only the chess pattern and the mode are
            // reverted afterwards.
            new SetTxLedCommand(false).Execute();
            new SetDisplayChessCommand(true).Execute();
            new SetLCDIllumCommand(false).Execute();
            new SetTransmissionModeCommand(0).Execute();
            new DelayCommand(1000).Execute();

            Average average = new Average(0);
            // Fifteen readings are taken from ADC source 7. Readings 0 to 3 are printed as ignored
            // and the other eleven are averaged, whereas the open measurement discards only three.
            for (int i = 0; i < 15; i++)
            {
                int value = GetAdcValueCommand.Transmit(7);
                if (i > 3)
                {
                    Console.WriteLine("light value " + value.ToString());
                    average.push(value);
                }
                else
                {
                    Console.WriteLine("light value " + value.ToString() + " (ignored)");
                }
            }
            // Stored before the comparison, so the value stays on the step when the check throws.
            _ambientLightSensorCoveredTestStep.AmbientLightDeviceCoveredValue = average.ValueInt;
            new SetDisplayChessCommand(false).Execute();
            new SetTransmissionModeCommand(1).Execute();

            Console.WriteLine("Max ambient light covered value: " + _ambientLightSensorCoveredTestStep.AmbientLightDeviceCoveredValue.ToString());
            Console.WriteLine("Ambient light sensor... - end");

            // Fails when the covered average is above the open value divided by
            // LightSensorCoveredFactor. Example: open 3000 with factor 4 gives 750, so a covered
            // average of 800 throws and 750 passes.
            if (_ambientLightSensorCoveredTestStep.AmbientLightDeviceCoveredValue > openAmbientLightValue)
            {
                throw new Exception("Ambient Light Sensor (covered) test failed");
            }
        }

        /// <summary>
        /// Scans TestStepStore.List and uses the first AmbientLightSensorTestStep it finds. It
        /// reads whatever value that step currently holds, so the open measurement has to run
        /// earlier for the result to mean anything.
        /// </summary>
        public ushort GetOpenAmbientLightMeasurement()
        {
            foreach (var step in _testStepStore.List)
            {
                if (step is NORLANIA.FunctionTest.AmbientLightSensorTestStep ambientLightSensorStep)
                {
                    // The open value is cast to ushort before the division, and the quotient is
                    // cast to ushort again. Example: 3000 divided by factor 2 gives 1500.
                    return (ushort)((ushort)ambientLightSensorStep.AmbientLightDeviceValue / _limitsStore.CurrentLimits.LightSensorCoveredFactor);
                }
            }

            // Reached only when the list holds no AmbientLightSensorTestStep.
            throw new Exception("No Open Ambient Light test found.");
        }
    }
    
    public class GetAdcValueCommand : ProtocolCommandBase
    {
        /// <summary>
        /// Written into both static arrays at index 2 when Execute runs, not at construction.
        /// </summary>
        private readonly byte _adc_source;
        /// <summary>
        /// Static and shared by all instances. Index 2 is overwritten by each Execute.
        /// </summary>
        private static readonly byte[] getAdcValueByteArray = new byte[]
        {
            (byte) 2,
            (byte) 1,
            (byte) 0
        };
        /// <summary>
        /// The reply prefix. Its index 2 is also replaced with the source, so only a reply echoing
        /// the requested source matches.
        /// </summary>
        private static readonly byte[] getAdcValueRule = new byte[]
        {
            (byte) 2,
            (byte) 3,
            (byte) 0
        };

        public byte[] Result { get; set; }

        public GetAdcValueCommand(byte adc_source)
        {
            // Constructor: Save the transmitted paramaters here.
            this._adc_source = adc_source;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            // Both arrays are updated just before the rule is installed and the request is sent.
            // Because every instance shares them, two of these commands must not run interleaved.
            GetAdcValueCommand.getAdcValueRule[2] = this._adc_source;
            GetAdcValueCommand.getAdcValueByteArray[2] = this._adc_source;
            Console.WriteLine("");
            // *** 1. command [GetAdcValue], set wait receive answer [IN] ***
            protocol.SetPulseRule(received =>
            {
                int length = GetAdcValueCommand.getAdcValueRule.Length;
                byte[] destinationArray = new byte[length];
                Array.Copy(received, 0, destinationArray, 0, length);
                return Enumerable.SequenceEqual<byte>(destinationArray, GetAdcValueCommand.getAdcValueRule);
            });
            // *** 2. send command request[GetAdcValue] ***
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, GetAdcValueCommand.getAdcValueByteArray, (byte) GetAdcValueCommand.getAdcValueByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
                // *** 3. Wait Receive answer [IN] ***
                protocol.WaitForReceive(3000, data => this.Result = data);
        }

        /// <summary>
        /// Convenience path used by the ambient light tests: it builds, executes and decodes in one
        /// call.
        /// </summary>
        public static ushort Transmit(byte adc_source)
        {
            GetAdcValueCommand getAdcValueCommand = new GetAdcValueCommand(adc_source);
            getAdcValueCommand.Execute();
            // Reads the 16-bit value at offset 3, right after the three-byte prefix. A failed send
            // leaves Result null, and this line then throws.
            return BitConverter.ToUInt16(getAdcValueCommand.Result, 3);
        }
    }
        
    public class AmbientLightSensorCommand : ProtocolCommandBase
    {
        NORLANIA.FunctionTest.AmbientLightSensorTestStep _ambientLightSensorTestStep;
        NORLANIA.Stores.LimitsStore _limitsStore;
        NORLANIA.Stores.TestStepStore _testStepStore;
        public AmbientLightSensorCommand(NORLANIA.FunctionTest.AmbientLightSensorTestStep ambientLightSensorTestStep)
        {
            _ambientLightSensorTestStep = ambientLightSensorTestStep;
            _limitsStore = NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.LimitsStore>();
            _testStepStore = NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.TestStepStore>();
        }
        
/// <summary>
/// Measures ambient light with the sensor open. The stored value is later read by
/// AmbientLightSensorCoveredCommand as its reference.
/// </summary>
public override void Execute()
  {
    Console.WriteLine("Ambient light sensor...");
    new SetTxLedCommand(false).Execute();
    new SetDisplayChessCommand(true).Execute();
    new SetLCDIllumCommand(false).Execute();
    new SetTransmissionModeCommand(0).Execute();
    new DelayCommand(1000).Execute();
    Average average = new Average(0);
    // Fifteen readings: indices 0 to 2 are printed as ignored, and the remaining twelve go into
    // the average.
    for (int index = 0; index < 15; ++index)
    {
      int adcValueCommand = GetAdcValueCommand.Transmit((byte) 7);
      if (index > 2)
      {
        Console.WriteLine("light value " + adcValueCommand.ToString());
        average.push(adcValueCommand);
      }
      else
        Console.WriteLine("light value " + adcValueCommand.ToString() + " (ignored)");
    }
    // Stored before the limit check, so the covered test can still read it after this step fails.
    this._ambientLightSensorTestStep.AmbientLightDeviceValue = average.ValueInt;
    new SetDisplayChessCommand(false).Execute();
    new SetTransmissionModeCommand(1).Execute();
    Console.WriteLine("Max ambient light value: " + this._ambientLightSensorTestStep.AmbientLightDeviceValue.ToString());
    Console.WriteLine("Ambient light sensor... - end");
    // PRILANO_2 uses the _2 minimum and every other family the _S2 minimum. Both share the same
    // maximum.
    if (this._testStepStore.ActiveTestedPrilano.Family == Prilano.PrilanoFamily.PRILANO_2)
    {
      // Both bounds allow equality. Example: with minimum 500 and maximum 4000, readings of 500
      // and 4000 pass while 499 and 4001 throw.
      if (this._ambientLightSensorTestStep.AmbientLightDeviceValue < this._limitsStore.CurrentLimits.LightSensorSYVALIXMinValue_2 || this._ambientLightSensorTestStep.AmbientLightDeviceValue > this._limitsStore.CurrentLimits.LightSensorSYVALIXMaxValue)
        throw new Exception();
    }
    else if (this._ambientLightSensorTestStep.AmbientLightDeviceValue < this._limitsStore.CurrentLimits.LightSensorSYVALIXMinValue_S2 || this._ambientLightSensorTestStep.AmbientLightDeviceValue > this._limitsStore.CurrentLimits.LightSensorSYVALIXMaxValue)
      throw new Exception();
  }
    }
    
    /// Command to read the self-test result
    public class ReadSelfTestCommand : ProtocolCommandBase
    {
        private static readonly byte[] selfTestByteArray = new byte[]
        {
            (byte) 24,
            (byte) 1,
            (byte) 0
        };
        /// <summary>
        /// Four bytes long, but the pulse rule compares only the first two. Bytes 2 and 3 of the
        /// reply carry the result read by Read.
        /// </summary>
        private static readonly byte[] selfTestRule = new byte[]
        {
            (byte) 24,
            (byte) 2,
            (byte) 0,
            (byte) 0
        };

        public byte[] Result { get; set; }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand ReadSelfTest");
            protocol.SetPulseRule(received =>
            {
                // Subtracting 2 limits the match to the two-byte prefix, so replies with any
                // result bytes are accepted.
                int length = ReadSelfTestCommand.selfTestRule.Length - 2;
                byte[] destinationArray = new byte[length];
                Array.Copy(received, 0, destinationArray, 0, length);
                return Enumerable.SequenceEqual<byte>(destinationArray, ReadSelfTestCommand.selfTestRule.Take(length));
            });
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, ReadSelfTestCommand.selfTestByteArray, (byte) ReadSelfTestCommand.selfTestByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
                protocol.WaitForReceive(3000, data => this.Result = data);
        }

        /// <summary>
        /// Runs a fresh command and returns true only when reply bytes 2 and 3 are both zero. Any
        /// nonzero byte gives false.
        /// </summary>
        public bool Read()
        {
            ReadSelfTestCommand readSelfTestCommand = new ReadSelfTestCommand();
            readSelfTestCommand.Execute();
            // A failed send leaves Result null, and indexing it then throws
            // NullReferenceException.
            return readSelfTestCommand.Result[2] == 0 && readSelfTestCommand.Result[3] == 0;
        }
    }
    
    /// The DisplayChessCommand enables or disables the chess pattern on the display.
    public class SetDisplayChessCommand : ProtocolCommandBase
    {
        public byte[] Result { get; set; }
        
        /// <summary>
        /// Static. The constructor writes 1 or 0 into index 2, so the byte sent is the one set by
        /// the most recently constructed instance.
        /// </summary>
        private static readonly byte[] displayChessByteArray = new byte[]
        {
            (byte)41,
            (byte)1,
            (byte)0
        };

        /// <summary>
        /// Never changed by the constructor, so the same three-byte reply is required whether the
        /// pattern is switched on or off.
        /// </summary>
        private static readonly byte[] displayChessRule = new byte[]
        {
            (byte)41,
            (byte)1,
            (byte)0
        };
        
        /// <summary>
        /// Writes into the shared request array, which is why Execute should follow construction
        /// directly, as every caller here does.
        /// </summary>
        public SetDisplayChessCommand(bool enable)
        {
            if (enable)
            {
                displayChessByteArray[2] = 1;
            }
            else
            {
                displayChessByteArray[2] = 0;
            }
        }

        /// <summary>
        /// The same send-and-wait pattern, but here an explicit return ends the method after a
        /// failed send.
        /// </summary>
        public override void Execute()
        {
            IProtocol protocol = (IProtocol)ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand DisplayChess");
            protocol.SetPulseRule(received =>
            {
                int size = displayChessRule.Length;
                byte[] cmp = new byte[size];
                Array.Copy(received, 0, cmp, 0, size);
                return cmp.SequenceEqual(displayChessRule);
            });
            // The length byte is taken from the request array, which is three bytes long.
            if(!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, displayChessByteArray, (byte)displayChessByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
                return;
            }

            protocol.WaitForReceive(3000, data => this.Result = data);
        }
    }

    
/// <summary>
/// Switches LCD illumination by sending a three-byte request whose last byte the constructor sets.
/// The expected reply prefix is fixed.
/// </summary>
public class SetLCDIllumCommand : ProtocolCommandBase
{
 public byte[] Result { get; set; }
 
 private static readonly byte[] lcdIllumByteArray = new byte[]
 {
  (byte)19,
  (byte)1,
  (byte)0,
 };

 private static readonly byte[] lcdIllumRule = new byte[]
 {
  (byte)19,
  (byte)1,
  (byte)0,
 };
 
 /// <summary>
 /// Modifies the static request array shared by all instances. Only the reply rule stays constant.
 /// </summary>
 public SetLCDIllumCommand(bool enable)
 {
  if (enable)
  {
   lcdIllumByteArray[2] = 1; //ON
  }
  else
  {
   lcdIllumByteArray[2] = 0; //OFF
  }
 }

 /// <summary>
 /// Waits up to 3000 ms for a reply beginning with the lcdIllumRule bytes. A failed send returns at
 /// once, leaving Result null.
 /// </summary>
 public override void Execute()
 {
  IProtocol protocol = (IProtocol)ProtocolDongle.Instance;
  Console.WriteLine("SYVALIXCommand SetLCDIllum");
  protocol.SetPulseRule(received =>
  {
   int size = lcdIllumRule.Length;
   byte[] cmp = new byte[size];
   Array.Copy(received, 0, cmp, 0, size);
   return cmp.SequenceEqual(lcdIllumRule);
  });
  if(!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, lcdIllumByteArray, (byte)lcdIllumByteArray.Length))
  {
   protocol.ResetPulseRule();
   Console.WriteLine("Command could not be send. - " + this.ToString());
   return;
  }

  protocol.WaitForReceive(3000, data => this.Result = data);
 }
}
    
 /// <summary>
 /// Switches the TX LED through the same static request and fixed reply rule pattern as
 /// SetLCDIllumCommand.
 /// </summary>
 public class SetTxLedCommand : ProtocolCommandBase
    {
        public byte[] Result { get; set; }
        
        private static readonly byte[] txLedByteArray = new byte[]
        {
            (byte)18,
            (byte)1,
            (byte)0
        };

        private static readonly byte[] txLedRule = new byte[]
        {
            (byte)18,
            (byte)1,
            (byte)0
        };
        /// <summary>
        /// Like the other switch commands, it mutates shared static state, so construct and execute
        /// together.
        /// </summary>
        public SetTxLedCommand(bool enable)
        {
            if (enable)
            {
                txLedByteArray[2] = 1; //ON
            }
            else
            {
                txLedByteArray[2] = 0; //OFF
            }
        }

        /// <summary>
        /// On success the reply goes into Result. On a failed send the rule is reset and the method
        /// returns.
        /// </summary>
        public override void Execute()
        {
            IProtocol protocol = (IProtocol)ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand txLed");
            protocol.SetPulseRule(received =>
            {
                int size = txLedRule.Length;
                byte[] cmp = new byte[size];
                Array.Copy(received, 0, cmp, 0, size);
                return cmp.SequenceEqual(txLedRule);
            });
            if(!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, txLedByteArray, (byte)txLedByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
                return;
            }

            protocol.WaitForReceive(3000, data => this.Result = data);
        }
    }

    
    /// Set the transmission mode
    public class SetTransmissionModeCommand : ProtocolCommandBase
    {
        /// <summary>
        /// Four bytes: index 2 receives the mode from the constructor, and index 3 stays 0 because
        /// nothing writes it.
        /// </summary>
        private static readonly byte[] transmissionModeByteArray = new byte[]
        {
            (byte) 9,
            (byte) 2,
            (byte) 0,
            (byte) 0
        };
        /// <summary>
        /// A fixed three-byte reply prefix, the same for every mode.
        /// </summary>
        private static readonly byte[] transmissionModeRule = new byte[]
        {
            (byte) 9,
            (byte) 1,
            (byte) 0
        };

        public byte[] Result { get; set; }

        /// <summary>
        /// The mode is written into static state at construction, so the byte sent is the one from
        /// the latest instance built.
        /// </summary>
        public SetTransmissionModeCommand(byte transmissionMode)
        {
            // Constructor: Save the transmitted paramaters here.
            SetTransmissionModeCommand.transmissionModeByteArray[2] = transmissionMode;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand SetTransmissionMode");
            protocol.SetPulseRule(received =>
            {
                int length = SetTransmissionModeCommand.transmissionModeRule.Length;
                byte[] destinationArray = new byte[length];
                Array.Copy(received, 0, destinationArray, 0, length);
                return Enumerable.SequenceEqual<byte>(destinationArray, SetTransmissionModeCommand.transmissionModeRule);
            });
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, SetTransmissionModeCommand.transmissionModeByteArray, (byte) SetTransmissionModeCommand.transmissionModeByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
                protocol.WaitForReceive(3000, data => this.Result = data);
        }
    }

    /// Command to check the button
    public class CheckButtonCommand : ProtocolCommandBase
    {
        /// <summary>
        /// The constructor writes the button into index 2. The remaining bytes are sent as they
        /// stand.
        /// </summary>
        private static readonly byte[] checkButtonByteArray = new byte[]
        {
            (byte) 42,
            (byte) 3,
            (byte) 0,
            (byte) 16, // 0x10
            (byte) 39 // 0x27
        };
        /// <summary>
        /// Index 3 is replaced with the button, so only a reply naming the same button matches.
        /// </summary>
        private static readonly byte[] checkButtonRule = new byte[]
        {
            (byte) 42,
            (byte) 2,
            (byte) 0,
            (byte) 0
        };

        public byte[] Result { get; set; }

        public CheckButtonCommand(byte button)
        {
            // Constructor: Save the transmitted paramaters here.
            CheckButtonCommand.checkButtonByteArray[2] = button;
            // Both static arrays change together, so the request and its expected reply always
            // refer to the same button.
            CheckButtonCommand.checkButtonRule[3] = button;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("SYVALIXCommand CheckButtonCommand");
            protocol.SetPulseRule(received =>
            {
                int length = CheckButtonCommand.checkButtonRule.Length;
                byte[] destinationArray = new byte[length];
                Array.Copy(received, 0, destinationArray, 0, length);
                return Enumerable.SequenceEqual<byte>(destinationArray, CheckButtonCommand.checkButtonRule);
            });
            Console.WriteLine("SYVALIXCommand CheckButtonCommand SEND");
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, CheckButtonCommand.checkButtonByteArray, (byte) CheckButtonCommand.checkButtonByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
            {
                // Waits 10500 ms, much longer than the 3000 ms used by the other commands here.
                protocol.WaitForReceive(10500, data => this.Result = data);
                // Printed after every successful send, whatever the wait produced. Whether a reply
                // arrived shows only in Result.
                Console.WriteLine("SYVALIXCommand CheckButtonCommand SUCCESS");
            }
        }
    }

    public class MakeBeepCommand : ProtocolCommandBase
    {
        /// <summary>
        /// A fixed request; no constructor or method modifies it.
        /// </summary>
        private static readonly byte[] makeBeepByteArray = new byte[]
        {
            (byte) 7,
            (byte) 10,
            (byte) 208,
            (byte) 7,
            (byte) 255, // 0xFF
            (byte) 127, // 0x7F
            (byte) 220,
            (byte) 5,
            (byte) 0,
            (byte) 0,
            (byte) 1,
            (byte) 0
        };

        public MakeBeepCommand()
        {
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            // This rule accepts any received frame, so the first reply after sending is taken.
            protocol.SetPulseRule(received => true);
            // After a successful send it waits up to 3900 ms but passes no handler, so the reply
            // is not stored anywhere.
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, MakeBeepCommand.makeBeepByteArray, (byte) MakeBeepCommand.makeBeepByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + this.ToString());
            }
            else
                protocol.WaitForReceive(3900, null);
        }
    }
}
