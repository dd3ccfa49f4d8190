/*
 * Waits for the device under test to start. Activate enables the BLE stick, pauses 2 s, and sets
 * the DUT voltage with argument 1 and 3 retries. It then polls every 500 ms while this step stays
 * the store's active step, queuing a DeviceStartupCommand given this step when the handler is
 * empty. The loop passes the step once DeviceOnTester is true. Deactivate queues a
 * scanning-disable group.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using NORLANIA.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace NORLANIA.FunctionTest
{
    public class DeviceStartupTestStep : TestStep
    {
        private TestStepStore _testStepStore;

        /// <summary>
        /// The flag the wait loop watches; it is reported as device_present.
        /// </summary>
        [TestStepJsonReportStoreAttr("device_present")]
        public bool DeviceOnTester { get; set; } = false;

        public DeviceStartupTestStep() : base(TranslationSource.Instance["xf070_device_startup"])
        {
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        public async override void Activate()
        {
            base.Activate();
            // Reset so that a true value left from an earlier activation does not pass the step at
            // once.
            DeviceOnTester = false;

            // Enable BLE Stick
            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(new EnableBLEStickCommand(true));
            }
            catch
            {
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
                return;
            }

            await Task.Delay(2000);
            // Configure Tester for DUT-Sends
            try
            {
                // A failure to set the voltage fails the step with a tester-problem message before
                // any startup polling starts.
                await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new SetDutVoltageCommand(1)).Retrys(3));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during setting DUT voltage: " + ex.ToString());
                MessageBox.Show(TranslationSource.Instance["xd161_err_info_message_tester_problem"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
                return;
            }

            // Wait for device to start up
            try
            {
                // If another step becomes active, the loop ends with State left as it was, and no
                // PASSED or FAILED is set.
                while (_testStepStore.ActiveTestStep is DeviceStartupTestStep)
                {
                    // A startup command is queued only when the handler's Count is 0, so polling
                    // does not stack commands on top of each other.
                    if (!DeviceOnTester && SYVALIXCommandHandler.Instance.Count == 0)
                    {
                        await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new DeviceStartupCommand(this)));
                    }
                    if (DeviceOnTester)
                    {
                        State = TestState.PASSED;
                        _testStepStore.UpdateEvent();
                        break;
                    }
                    await Task.Delay(500);
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the loop, including one from the queued startup command,
                // fails the step with a message.
                Console.WriteLine("Error during device startup: " + ex.ToString());
                MessageBox.Show(TranslationSource.Instance["xd162_err_info_message_switch_to_send"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
                return;
            }
            await Task.Delay(500);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Queued without awaiting, after base.Deactivate.
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new ScanningDisableCommand()).Retrys(3));
        }
    }
}
