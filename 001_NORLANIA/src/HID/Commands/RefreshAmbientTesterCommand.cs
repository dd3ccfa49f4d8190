using NORLANIA.Stores;

namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Reads ambient light and noise again, as TesterReadAllCommand does at start-up, and then
    /// ends the reading state of the tester.
    /// </summary>
    public class RefreshAmbientTesterCommand : ProtocolCommandBase
    {
        Tester2Store _tester2Store = null;

        public RefreshAmbientTesterCommand(Tester2Store tester2Store)
        {
            _tester2Store = tester2Store;
        }

        public override void Execute()
        {
            // Ambient light is read before the LED is switched on, and noise is read after it.
            _tester2Store.CurrentTester2.AmbientLight = new ReadAmbientLightTesterCommand().Execute();

            new SetTesterLEDCommand(RegisterTester2LEDPort.DUT_PWR_LED, true).Execute();
            _tester2Store.CurrentTester2.AmbientNoise = new ReadAmbientNoiseTesterCommand().Execute();

            _tester2Store.CurrentTester2.IsReadingAmbient = false;
            _tester2Store.Update();
        }
    }
}
