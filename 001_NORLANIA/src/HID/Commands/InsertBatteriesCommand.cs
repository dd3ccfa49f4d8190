using NORLANIA.FunctionTest;

namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Checks at the current DUT voltage, without a power cycle, whether the device is still on the
    /// tester.
    /// </summary>
    public class InsertBatteriesCommand : ProtocolCommandBase
    {
        private InsertBatteriesTestStep _insertBatteriesTestStep;

        public InsertBatteriesCommand(InsertBatteriesTestStep insertBatteriesTestStep)
        {
            _insertBatteriesTestStep = insertBatteriesTestStep;
        }

        public override void Execute()
        {
            _insertBatteriesTestStep.DeviceOnTester = new CheckDeviceOnTesterCommand(false).Execute();
        }
    }
}
