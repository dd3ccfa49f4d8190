/*
 * Checks that the tester itself is ready before a device is tested, and throws at the first check
 * that fails. In order, it runs the tester self-test, switches the DUT supply off, sets the device
 * type and reads three reference levels. It then measures ambient light and noise and confirms
 * that no device sits on the tester. Each measured value is written both to the test step and to
 * Tester2Store.CurrentTester2. Both fixture LEDs are switched on only when every check passes.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class InitializeTestEnvironmentCommand : ProtocolCommandBase
    {
        private InitializeTestEnvironmentTestStep _initializeTestEnvironmentTestStep;
        private Tester2Store _tester2Store;
        private LimitsStore _limitsStore;

        public InitializeTestEnvironmentCommand(InitializeTestEnvironmentTestStep initializeTestEnvironmentTestStep)
        {
            _initializeTestEnvironmentTestStep = initializeTestEnvironmentTestStep;
            _tester2Store = App.ServiceManager.RequestServiceOfType<Tester2Store>();
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
        }

        public override void Execute()
        {
            Console.WriteLine("Initialize test environment...");
            // A failed tester self-test throws before the DUT supply or any reference is touched.
            _initializeTestEnvironmentTestStep.SelfTestPass = new SelfTestTesterCommand().Read();

            if (!_initializeTestEnvironmentTestStep.SelfTestPass)
            {
                throw new Exception();
            }
            
            new SetDutVoltageCommand(0).Execute();
            new SetDeviceTypeCommand().Execute();

            // Each reference is read by a parameter id, packed into four bytes by BitConverter in
            // the machine's byte order.
            byte[] reference_x = BitConverter.GetBytes(333u);
            _initializeTestEnvironmentTestStep.ReferenceLevelRX = new ReadParameterTesterCommand(reference_x).Read();
            _tester2Store.CurrentTester2.ReferenceLevelRX = _initializeTestEnvironmentTestStep.ReferenceLevelRX;

            byte[] reference_y = BitConverter.GetBytes(334u);
            _initializeTestEnvironmentTestStep.ReferenceLevelRY = new ReadParameterTesterCommand(reference_y).Read();
            _tester2Store.CurrentTester2.ReferenceLevelRY = _initializeTestEnvironmentTestStep.ReferenceLevelRY;

            byte[] reference_z = BitConverter.GetBytes(335u);
            _initializeTestEnvironmentTestStep.ReferenceLevelRZ = new ReadParameterTesterCommand(reference_z).Read();
            _tester2Store.CurrentTester2.ReferenceLevelRZ = _initializeTestEnvironmentTestStep.ReferenceLevelRZ;

            // All three references are read and stored before this check. A zero in RX therefore
            // still leaves RY and RZ stored in Tester2Store when the exception is thrown.
            if (
                _initializeTestEnvironmentTestStep.ReferenceLevelRX == 0 || 
                _initializeTestEnvironmentTestStep.ReferenceLevelRY == 0 ||
                _initializeTestEnvironmentTestStep.ReferenceLevelRZ == 0)
            {
                throw new Exception();
            }

            // read ambient light
            _initializeTestEnvironmentTestStep.AmbientLight = new ReadAmbientLightTesterCommand().Execute();
            _tester2Store.CurrentTester2.AmbientLight = _initializeTestEnvironmentTestStep.AmbientLight;

            // Both bounds are exclusive: a reading equal to the minimum or to the maximum fails.
            if (_initializeTestEnvironmentTestStep.AmbientLight <= _limitsStore.CurrentLimits.LightSensorEnvironmentValueMin ||
                _initializeTestEnvironmentTestStep.AmbientLight >= _limitsStore.CurrentLimits.LightSensorEnvironmentValueMax)
            {
                throw new Exception();
            }
            
            // read ambient noise
            _initializeTestEnvironmentTestStep.AmbientNoise = new ReadAmbientNoiseTesterCommand().Execute();
            _tester2Store.CurrentTester2.AmbientNoise = _initializeTestEnvironmentTestStep.AmbientNoise;

            // Ambient noise must stay below SpeakerValueMin, the same limit SpeakerCommand uses as
            // its lowest accepted volume. A noise level equal to that limit already fails.
            if (_initializeTestEnvironmentTestStep.AmbientNoise >= _limitsStore.CurrentLimits.SpeakerValueMin)
            {
                throw new Exception();
            }

            // Device on tester?
            _initializeTestEnvironmentTestStep.DeviceOnTester =
                new CheckDeviceOnTesterCommand(true).Execute();

            // Built with true, the check switches the DUT supply on and off by itself. A device
            // found present fails the step, because the tester must be empty at this point.
            if (_initializeTestEnvironmentTestStep.DeviceOnTester)
            {
                throw new Exception();
            }

            // Light up LEDs to indicate the test environment has passed
            new SetTesterLEDCommand(RegisterTester2LEDPort.DUT_PWR_LED, true).Execute();
            // ReadAmbientLightTesterCommand switched both LEDs off. On any failure above they stay
            // off, and only a full pass turns them back on.
            new SetTesterLEDCommand(RegisterTester2LEDPort.PC_PWR_LED, true).Execute();
            Console.WriteLine("Initialize test environment... - end");
        }
    }
}
