/*
 * Finds the device under test by watching the Prilano2Store list grow. Activate records the list
 * count, enables the BLE stick and waits. It then polls until the count changes and takes the last
 * entry as the store's ActiveTestedPrilano. Next it queues a DeviceInfoCommand group with 3
 * retries and runs the recall checks, which throw to reach Activate's catch. Deactivate sets
 * AbortTest, which ends the polling loop, and queues a scanning-disable group.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using NORLANIA.license;
using NORLANIA.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace NORLANIA.FunctionTest
{
    public class DeviceInfoTestStep : TestStep
    {
        /// <summary>
        /// The device list whose count decides when a new device has appeared.
        /// </summary>
        private readonly Prilano2Store _prilanoStore;
        /// <summary>
        /// Shared step store; it receives the tested device, the state updates, and the stop call
        /// on failure.
        /// </summary>
        private TestStepStore _testStepStore;
        /// <summary>
        /// Holds the inspected and recall-affected device lists that
        /// CheckNeedsInspectionOrIsAffected queries.
        /// </summary>
        private ContextStore _contextStore;

        public DeviceInfoTestStep()
            : base(TranslationSource.Instance["xf080_device_info"])
        {
            _prilanoStore = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
            _contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
        }

        /// <summary>
        /// Baseline list count taken at the start of Activate, before the stick is enabled.
        /// </summary>
        private int _foundBarrysInRoom;
        /// <summary>
        /// Cleared by Activate, set by Deactivate, and read only inside the wait loop.
        /// </summary>
        private bool AbortTest;

        public async override void Activate()
        {
            base.Activate();
            // Cleared here so that a Deactivate from an earlier run does not end this run's wait
            // loop at once.
            AbortTest = false;
            try
            {
                // Taking the baseline before enabling the stick lets the wait loop treat any
                // change from it as the device arriving.
                _foundBarrysInRoom = _prilanoStore.List.Count;
                Console.WriteLine("Barrys found in room: " + _foundBarrysInRoom.ToString());

                // Enable device
                try
                {
                    await SYVALIXCommandHandler.Instance.Enqueue(new EnableBLEStickCommand(true));
                }
                catch
                {
                    // If enabling the stick throws, the step fails at once without waiting for the
                    // list.
                    State = TestState.FAILED;
                    _testStepStore.UpdateEvent();
                    return;
                }

                await Task.Delay(3000);//Maximum 3 sec till device off
                // The list is polled every 300 ms. Any change in count ends the loop, a drop
                // included. An abort ends it with FAILED but without UpdateEvent.
                while (_prilanoStore.List.Count == _foundBarrysInRoom)
                {
                    //Wait for new mac to be added to list by receiver thread
                    await Task.Delay(300);
                    Console.WriteLine("Wait for mac to be added to list by receiver thread");
                    if (AbortTest)
                    {
                        State = TestState.FAILED;
                        return;
                    }
                }
                // For example, with a baseline of 2, a count of 4 means two new entries, so the
                // step cannot tell which device is under test and fails. A count of 3 continues.
                if (_prilanoStore.List.Count > _foundBarrysInRoom + 1)
                {
                    MessageBox.Show(TranslationSource.Instance["xf083_device_info_error"]);
                    State = TestState.FAILED;
                    _testStepStore.UpdateEvent();
                    return;
                }
                // The count can only be 0 here if it fell from a non-zero baseline, and then there
                // is no entry to take below.
                if (_prilanoStore.List.Count == 0)
                {
                    State = TestState.FAILED;
                    _testStepStore.UpdateEvent();
                    return;
                }
                // The newest entry, last in the list, becomes the device under test for this and
                // later steps.
                _testStepStore.ActiveTestedPrilano = _prilanoStore.List[_prilanoStore.List.Count - 1];

                // Check device info
                await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new DeviceInfoCommand(this)).Retrys(3));
                // Runs only after the info group completes. A throw from it skips the PASSED state
                // and lands in the catch.
                CheckNeedsInspectionOrIsAffected();

                // Check if the serial check is passed is not really necessary since no error will be thrown if the serial is flawed, just MessageBoxes.
                State = TestState.PASSED;
                // A Family of 0 makes the store apply ChangeForBdevice before the update event is
                // raised.
                if (_testStepStore.ActiveTestedPrilano.Family == 0)
                {
                    _testStepStore.ChangeForBdevice();
                }
                _testStepStore.UpdateEvent();
            }
            catch (Exception ex)
            {
                // For a device whose SelfTest flag is set, no message is shown. The step still
                // fails, and StopButtonClicked is called on the store.
                if (!_testStepStore.ActiveTestedPrilano.SelfTest)
                {
                    MessageBox.Show(TranslationSource.Instance["xf084_device_info_error2"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                State = TestState.FAILED;
                _testStepStore.StopButtonClicked();
            }
        }

        /// <summary>
        /// Returns without any check when the licensed recall setting is enabled, when the serial
        /// is null or empty, or when it does not start with "24". Otherwise it shows a message and
        /// throws if the serial is not in the inspected list. It also does so if
        /// DeviceAffectedWithoutNewServiceInList is true for the serial and the date part of
        /// NextServiceDate.
        /// </summary>
        private void CheckNeedsInspectionOrIsAffected()
        {
            if (SettingsManager.IsSettingEnabled[LicensedSettings.CAN_TEST_RECALL_AFFECTED_DEVICES])
            {
                return;
            }
            string serial = _testStepStore.ActiveTestedPrilano.SerialNumber;
            if(string.IsNullOrEmpty(serial))
            {
                return;
            }
            // For example, serial 24017 goes on to the list checks, while 23017 returns unchecked.
            if(!serial.StartsWith("24"))
            {
                return;
            }
            if (!_contextStore.InspectedDeviceInList(serial))
            {
                MessageBox.Show(TranslationSource.Instance["xf086_recall_requires_inspection_error"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // The exception is what fails the step, through the catch in Activate.
                throw new Exception("Device needs to be inspected first.");
            }
            if (_contextStore.DeviceAffectedWithoutNewServiceInList(serial, _testStepStore.ActiveTestedPrilano.NextServiceDate.Date))
            {
                MessageBox.Show(TranslationSource.Instance["xf087_recall_affected_device_error"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                throw new Exception("Device is affected by the recall and is not allowed to be tested.");
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            AbortTest = true;//Need this for the while loop inside Activate to break when device is turned off during activation
            // The group is queued without awaiting, so Deactivate returns before scanning is
            // disabled, and this method does not see the group's outcome.
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new ScanningDisableCommand()).Retrys(3));
        }
    }
}
