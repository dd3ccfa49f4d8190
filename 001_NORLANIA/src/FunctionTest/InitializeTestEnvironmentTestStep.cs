/*
 * Checks the tester and its surroundings before a run. InitAndTestEnvironmentForProblems queues
 * one InitializeTestEnvironmentCommand, given this step, with Retrys(1). The properties below hold
 * the self-test result, device presence, reference levels, ambient light and noise that the
 * failure branch reads. On success the step passes unless it is ABORTED. On failure one message is
 * chosen in a fixed order, StopButtonClicked is called, and the step fails unless it is ABORTED.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace NORLANIA.FunctionTest
{
    public class InitializeTestEnvironmentTestStep : TestStep
    {
        private LimitsStore _limitsStore;
        private TestStepStore _testStepStore;

        /// <summary>
        /// These values start at false or 0 and are reported under the keys shown. The failure
        /// branch reads them after the command has thrown.
        /// </summary>
        [TestStepJsonReportStoreAttr("selftest")]
        public bool SelfTestPass { get; set; } = false;
        [TestStepJsonReportStoreAttr("present")]
        public bool DeviceOnTester { get; set; } = false;
        [TestStepJsonReportStoreAttr("ref_r_x")]
        public ushort ReferenceLevelRX { get; set; } = 0;
        [TestStepJsonReportStoreAttr("ref_r_y")]
        public ushort ReferenceLevelRY { get; set; } = 0;
        [TestStepJsonReportStoreAttr("ref_r_z")]
        public ushort ReferenceLevelRZ { get; set; } = 0;
        [TestStepJsonReportStoreAttr("light")]
        public int AmbientLight { get; set; } = 0;
        [TestStepJsonReportStoreAttr("noise")]
        public int AmbientNoise { get; set; } = 0;

        public InitializeTestEnvironmentTestStep() : base(TranslationSource.Instance["xf010_initialize_test_environment"])
        {
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        public async override void Activate()
        {
            base.Activate();
            // Awaited, so Activate finishes only after the check, though its own callers cannot
            // await an async void method.
            await InitAndTestEnvironmentForProblems();
        }

        public async Task InitAndTestEnvironmentForProblems()
        {
            Console.WriteLine("Check environment...");
            // UpdateEvent is raised once before the command is queued.
            _testStepStore.UpdateEvent();

            //The next 3 lines are only for resetting the Tester
            CommandGroup setTesterIntoNonINTERFLEXmode = new CommandGroup();
            setTesterIntoNonINTERFLEXmode.Add(new InitializeTestEnvironmentCommand(this));
            setTesterIntoNonINTERFLEXmode.Retrys(1);

            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(setTesterIntoNonINTERFLEXmode);
                // An ABORTED state set while the command ran is kept rather than overwritten with
                // PASSED.
                if (State != TestState.ABORTED)
                {
                    State = TestState.PASSED;
                    _testStepStore.UpdateEvent();
                }
            }
            catch (Exception ex)
            {
                // The first matching cause decides the single message shown, so a failed self test
                // hides every other cause.
                if (!SelfTestPass)
                {
                    MessageBox.Show(TranslationSource.Instance["xf012_initialize_test_environment_error"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (AmbientNoise >= _limitsStore.CurrentLimits.SpeakerValueMin)
                {
                    MessageBox.Show(TranslationSource.Instance["xf013_initialize_test_environment_error2"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (DeviceOnTester)
                {
                    MessageBox.Show(TranslationSource.Instance["xf014_initialize_test_environment_error3"] + "\r\n\r\n" + TranslationSource.Instance["xf015_initialize_test_environment_error4"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (AmbientLight <= _limitsStore.CurrentLimits.LightSensorEnvironmentValueMin)
                {
                    // The light bounds here are inclusive, so light equal to
                    // LightSensorEnvironmentValueMin already counts as too dark, and light equal
                    // to the maximum counts as too bright.
                    MessageBox.Show(TranslationSource.Instance["xf002_too_dark"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (AmbientLight >= _limitsStore.CurrentLimits.LightSensorEnvironmentValueMax)
                {
                    MessageBox.Show(TranslationSource.Instance["xf003_too_bright"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (ReferenceLevelRX == 0 || ReferenceLevelRY == 0 || ReferenceLevelRZ == 0)
                {
                    // Any reference axis at 0 shows this message. If no branch matches, no message
                    // is shown but the run is still stopped.
                    MessageBox.Show(TranslationSource.Instance["xd163_err_info_message_tester_no_reference"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // Called on every failure, whichever message was shown.
                _testStepStore.StopButtonClicked();

                // Workaround for sending tester into non INTERFLEX device - The state of the testStep mustn't be changed to failed, else the testStepViewEvent won't trigger
                if (State != TestState.ABORTED)
                {
                    State = TestState.FAILED;
                }
            }


        }
    }
}
