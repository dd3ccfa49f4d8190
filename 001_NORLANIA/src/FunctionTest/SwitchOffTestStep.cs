/*
 * Test step that switches a device off and passes once a disconnect is seen. Activate sends
 * switch-off commands once a second while a SwitchOffTestStep is the active step, and Deactivate
 * disables scanning.
 */
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Stores;
using NORLANIA.Util;
using System.Threading.Tasks;

namespace NORLANIA.FunctionTest
{
    public class SwitchOffTestStep : TestStep
    {
        private LimitsStore _limitsStore;
        private TestStepStore _testStepStore;
        private NORLANIA.Stores.Prilano2Store _prilano2Store;

        /// <summary>
        /// Activate checks this flag after each SwitchOffCommand; the step reaches PASSED only once
        /// the flag is true.
        /// </summary>
        public bool DeviceDisconnected { get; set; }

        public SwitchOffTestStep() : base(TranslationSource.Instance["xf250_switch_off"])
        {
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
            this._prilano2Store = App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.Prilano2Store>();

        }


        public override async void Activate()
        {
            base.Activate();
            _prilano2Store.ClearMacShutdownHistory();

            if(_testStepStore.ActiveTestedPrilano.Family == 1)
            {
                await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new DisconnectBeaconCommand()));
            }
            

            // Checked again after the awaited beacon disconnect, since the active step may have
            // changed by then. Errors while enabling the BLE stick are ignored.
            if (_testStepStore.ActiveTestStep is SwitchOffTestStep)
            {
                try
                {
                    await SYVALIXCommandHandler.Instance.Enqueue(new NORLANIA.Commands.EnableBLEStickCommand(true));
                }
                catch { }
            }

            try
            {
                // Leaves without setting any state once another step type becomes active.
                while (_testStepStore.ActiveTestStep is SwitchOffTestStep)
                {
                    await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new SwitchOffCommand(this)));

                    if (DeviceDisconnected == true)
                    {
                        // SYVALIXShutdownTime is used as milliseconds; any fraction is cut off by the
                        // int cast.
                        await Task.Delay((int)_limitsStore.CurrentLimits.SYVALIXShutdownTime);
                        State = TestState.PASSED;
                        _testStepStore.UpdateEvent();
                        return;
                    }

                    // Without a disconnect, the command is sent again after one second.
                    await Task.Delay(1000);
                }
            }
            //In case of shutdown, it may be possible to not receive a response
            catch (System.Exception)
            {
                // Any exception in the loop or the delays ends the step as FAILED and notifies
                // listeners through UpdateEvent.
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
            }
        }

        public override void Deactivate()
        {
            // This call is not awaited, so base.Deactivate runs at once while the scanning-disable
            // command waits in the queue with three retries.
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new NORLANIA.Commands.ScanningDisableCommand()).Retrys(3));

            base.Deactivate();
        }
    }
}
