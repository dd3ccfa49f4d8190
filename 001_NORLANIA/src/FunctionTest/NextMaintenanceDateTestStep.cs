/*
 * Lets the user write a new next-maintenance date to the device. Activate seeds NewMaintenanceDate
 * from the tested device when the list is not empty and marks the step skippable.
 * WriteTheNewlySetDate queues the date write and a last-service update as one group with 2
 * retries. Deactivate queues a disconnect of the beacon in maintenance mode before calling the
 * base.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Windows;

namespace NORLANIA.FunctionTest
{
    public class NextMaintenanceDateTestStep : TestStep
    {
        private Prilano2Store _prilano2Store;
        private TestStepStore _testStepStore;

        /// <summary>
        /// Reported as date. It starts at DateTime.MinValue and is read by
        /// NextMaintenanceDateCommand, which is given this step.
        /// </summary>
        [TestStepJsonReportStoreAttr("date")]
        public DateTime NewMaintenanceDate { get; set; } = DateTime.MinValue;

        public NextMaintenanceDateTestStep() : base(TranslationSource.Instance["xf240_next_maintenance_date"])
        {
            _prilano2Store = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        public override void Activate()
        {
            base.Activate();

            // With an empty list the date keeps its previous value, which is DateTime.MinValue on
            // first use.
            if (_prilano2Store.List.Count > 0)
            {
                NewMaintenanceDate = _testStepStore.ActiveTestedPrilano.NextServiceDate.Date;
            }
            State = TestState.ACTIVE_SKIPPABLE;
            _prilano2Store.Update();
        }

        /// <summary>
        /// Next passes the step without requiring a write.
        /// </summary>
        public override void ButtonNext()
        {
            State = TestState.PASSED;
        }

        public async void WriteTheNewlySetDate()
        {
            // A second click while a write is running returns early, so only one write group is
            // queued at a time.
            if (State == TestState.ACTIVE_BUSY)
            {
                return;
            }
            State = TestState.ACTIVE_BUSY;
            Console.WriteLine("Updating Maintenance date clicked...");
            _testStepStore.UpdateEvent();
            try
            {
                // If the awaited group throws, the step fails with a message.
                await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new NextMaintenanceDateCommand(this)).Add(new UpdateLastServiceDateCommand(_testStepStore.ActiveTestedPrilano)).Retrys(2));
                State = TestState.PASSED;
                _testStepStore.UpdateEvent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TranslationSource.Instance["xf245_next_maintenance_date_error"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
                State = TestState.FAILED;
                _testStepStore.UpdateEvent();
            }
        }

        public override void Deactivate()
        {
            // Queued without awaiting and before base.Deactivate runs.
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new DisconnectBeaconInMaintenanceModeCommand(_testStepStore.ActiveTestedPrilano,_prilano2Store)).Retrys(2));
            base.Deactivate();
        }
    }
}
