/*
 * Records on the step whether a device is on the tester, then waits 200 ms. It uses the check that
 * does not switch the DUT supply.
 */
using NORLANIA.FunctionTest;

namespace NORLANIA.HID.Commands
{
    public class DeviceStartupCommand : ProtocolCommandBase
    {
        private DeviceStartupTestStep _deviceStartupTestStep;

        public DeviceStartupCommand(DeviceStartupTestStep deviceStartupTestStep)
        {
            _deviceStartupTestStep = deviceStartupTestStep;
        }

        public override void Execute()
        {
            // Access to device?
            _deviceStartupTestStep.DeviceOnTester = new CheckDeviceOnTesterCommand(false).Execute();

            new DelayCommand(200).Execute();
        }
    }
}
