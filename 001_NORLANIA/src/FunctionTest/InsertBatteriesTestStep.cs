/*
 * Waits for batteries to go into the device under test and then reconnects to it. Activation polls
 * the device handler every 300 ms while DeviceOnTester stays true and this step type is active.
 * When it turns false, the voltage is set to 0, the tested device is removed from the store, the
 * BLE stick is enabled and a change handler is subscribed. When the tested device's MAC shows up
 * as the newest list entry, the handler waits the start-up time, connects with maintenance set,
 * and passes or fails the step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NORLANIA.Commands;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest {

    public class InsertBatteriesTestStep : TestStep {
        private readonly Prilano2Store _prilanoStore;
        private readonly LimitsStore    _limitsStore;
        private TestStepStore _testStepStore;

        /// <summary>
        /// Set by the first matching change event so that later events for the same device do not
        /// start a second connect; Deactivate clears it.
        /// </summary>
        private bool _isFoundAndConnecting = false;

        public InsertBatteriesTestStep(): base(TranslationSource.Instance["xf310_insert_batteries"]) {
            _prilanoStore  = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
            _limitsStore    = App.ServiceManager.RequestServiceOfType<LimitsStore>();
            _testStepStore  = App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        public bool DeviceOnTester {get; set;} = true;

        public async override void Activate() {
            base.Activate();

            try
            {
                // Each poll command receives this step. The loop ends only when DeviceOnTester
                // turns false or a step of another type becomes active, and in the latter case
                // nothing further is done.
                while (DeviceOnTester && _testStepStore.ActiveTestStep is InsertBatteriesTestStep)
                {
                    await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup()
                            .Add(new InsertBatteriesCommand(this))
                        );
                    await Task.Delay(300);
                }

                if (!DeviceOnTester)
                {
                    DeviceNotOnTesterFound();
                }
            }
            catch(Exception)
            {
                // Any failing poll command ends the polling and fails the step.
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
            }
        }

        private async void DeviceNotOnTesterFound()
        {
            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup()
                        .Add(new SetDutVoltageCommand(0))
                    );
            }
            catch
            {
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
                return;
            }

            _prilanoStore.RemoveDevice(_testStepStore.ActiveTestedPrilano);

            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(
                    new EnableBLEStickCommand(true)
                );
            }
            catch
            {
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
                return;
            }

            // The subscription comes last, so a failure in either command above leaves no handler
            // attached.
            _prilanoStore.CurrentPrilano2Changed += _prilanoStore_CurrentPrilano2Changed;
        }

        private async void _prilanoStore_CurrentPrilano2Changed()
        {
            Console.WriteLine("Insert battery test step event!");
            // Only the last list entry is compared with the tested device, byte by byte on the
            // MAC.
            if (_prilanoStore.List.Count > 0
                && _prilanoStore.List[_prilanoStore.List.Count - 1].Mac.SequenceEqual(_testStepStore.ActiveTestedPrilano.Mac)
                && _isFoundAndConnecting == false)
            {
                _isFoundAndConnecting = true;
                // Waits the start-up time from the current limits before connecting.
                await Task.Delay((int)_limitsStore.CurrentLimits.SYVALIXStartUpTime);
                try
                {
                    await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup()
                        .Add(new ConnectToAndSetMaintenanceCommand( _testStepStore.ActiveTestedPrilano ) )
                        .Retrys( 3 )
                    );
                    State = TestState.PASSED;
                    _testStepStore.UpdateEvent();
                }
                catch
                {
                    // The message appears only while this step is still active and the newest
                    // entry's SelfTest flag is false; the step fails in either case.
                    if (this == _testStepStore.ActiveTestStep && !_prilanoStore.List[_prilanoStore.List.Count - 1].SelfTest)
                    {
                        MessageBox.Show(TranslationSource.Instance["xf084_device_info_error2"],
                            TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    State = TestState.FAILED;
                    _testStepStore.UpdateEvent();
                }
            }
        }

        public override void ButtonStop()
        {
            // Unsubscribes and puts the tested device back into the store before stopping the
            // function test as aborted.
            _prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
            _prilanoStore.AddDevice(_testStepStore.ActiveTestedPrilano);
            _testStepStore.StopFunctionTest(TestState.ABORTED);
            base.ButtonStop();
        }

        public override void Deactivate()
        {
            _prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
            _isFoundAndConnecting = false;
            SYVALIXCommandHandler.Instance.Enqueue(
                new CommandGroup()
                .Add(new ScanningDisableCommand())
                .Retrys( 3 )
            );
            base.Deactivate();
        }
    }
}
