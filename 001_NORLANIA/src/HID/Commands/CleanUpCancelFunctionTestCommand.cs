using NORLANIA.Commands;
using NORLANIA.Stores;

namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Cuts DUT power first, then sets both fixture LEDs, stops scanning and empties the device
    /// list in Prilano2Store.
    /// </summary>
    public class CleanUpCancelFunctionTestCommand : ProtocolCommandBase
    {
        private Prilano2Store _prilano2Store;

        public CleanUpCancelFunctionTestCommand()
        {
            _prilano2Store = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
        }

        public override void Execute()
        {
            new SetDutVoltageCommand(0).Execute();
            new SetTesterLEDCommand(RegisterTester2LEDPort.DUT_PWR_LED, true).Execute();
            new SetTesterLEDCommand(RegisterTester2LEDPort.PC_PWR_LED, false).Execute();
            new ScanningDisableCommand().Execute();
			_prilano2Store.ClearDevices();
		}
    }
}
