/*
 * Runs the check with the ambient light sensor covered. Activate resets the step, the start button
 * hands in the view model and starts an attempt, and each attempt enqueues one command to the
 * device handler. A command that completes passes the step. A command that throws reverts the view
 * model, shows a message, and leaves the step skippable or fails it, depending on how many
 * attempts were made.
 */
using System;
using System.Windows;
using NORLANIA.FileHandling;
using NORLANIA.GUI.ViewModels;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest {
    public class AmbientLightSensorCoveredTestStep: TestStep {
        private TestStepStore                       _testStepStore;
        private AmbientLightSensorCoveredViewModel? _viewmodel = null;

        public AmbientLightSensorCoveredTestStep(): base(TranslationSource.Instance["xf180_ambient_light_sensor_covered"]) { 
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        /// <summary>
        /// The measured value carries the report attribute under the key light_value.
        /// </summary>
        [TestStepJsonReportStoreAttr("light_value")]
        public int AmbientLightDeviceCoveredValue;

        /// <summary>
        /// Resets the counter and the guard so that a reactivated step starts again at attempt one,
        /// and drops the view model from an earlier run.
        /// </summary>
        public override void Activate() {
            base.Activate();
            State                = TestState.ACTIVE_BUSY;
            attempt_going_on     = false;
            attempt_nr           = 0;
            _viewmodel           = null;
        }

        public void StartButtonPress(AmbientLightSensorCoveredViewModel viewmodel) {
            _viewmodel = viewmodel;
            make_attempt();
        }

        //only one make_attempt is allowed at any time
        private bool  attempt_going_on = false;
        private int   attempt_nr       = 0;
        /// <summary>
        /// This is async void, so callers do not wait for it. While one attempt is awaiting its
        /// command, the guard turns any further press into a no-op.
        /// </summary>
        private async void make_attempt() {
            if (!attempt_going_on) {
                attempt_going_on = true;
                attempt_nr++;
                try {
                    await SYVALIXCommandHandler.Instance.Enqueue(new AmbientLightSensorCoveredCommand(this));
                    // The result is applied only if the step was not aborted in the meantime and a
                    // step of this type is still active.
                    if (State != TestState.ABORTED && _testStepStore.ActiveTestStep is AmbientLightSensorCoveredTestStep) {
                        State = TestState.PASSED;
                    }
                }
                catch(Exception) {
                    _viewmodel?.Revert();
                    if (State != TestState.ABORTED && _testStepStore.ActiveTestStep is AmbientLightSensorCoveredTestStep) {
                        MessageBox.Show(TranslationSource.Instance["xf003_too_bright"]);
                        // For example, the first and second failures leave the step skippable,
                        // while the third failure (attempt_nr 3) or any later one fails the step.
                        if (attempt_nr > 0 && attempt_nr <= 2) {
                            State = TestState.ACTIVE_SKIPPABLE;
                        }
                        if (attempt_nr > 2) {
                            State = TestState.FAILED;
                        }
                    }
                } 
                finally {
                    // Because this runs in finally, listeners see the new state and the guard is
                    // released on success and on failure alike.
                    _testStepStore.UpdateEvent();
                    attempt_going_on = false;
                }
            }
        }

        public override void Deactivate() {
            base.Deactivate();
            _viewmodel?.Revert();
        }
    }
}
