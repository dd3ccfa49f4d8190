/*
 * Drives the pass/fail prompt for the battery compartment step. Pass and Fail each write a verdict
 * to the store's active test step and then advance the store to the next step. Only the
 * TestStepStore is used, and no event is subscribed, so Dispose has nothing of its own to release.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class BatteryCompartmentViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        TestStepStore _testStepStore;

        #endregion

        #region ICommands

        public ICommand SetNextTestStepVisibleCommand { get; }
        public ICommand SetPassedCommand { get; }
        public ICommand SetFailedCommand { get; }

        public ICommand FailPressedCommand { get; }
        public ICommand PassPressedCommand { get; }

        #endregion

        #region CONSTRUCTOR

        public BatteryCompartmentViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            // The three single-action commands stay public, so a view can bind to advancing or to
            // setting a verdict on its own as well as to the combined buttons.
            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);

            // The verdict command is passed before the advance command. If MultiCommandCommand
            // runs them in the order given, the FAILED state lands on the step being judged rather
            // than on the one that follows it.
            FailPressedCommand = new MultiCommandCommand(SetFailedCommand, SetNextTestStepVisibleCommand);
            PassPressedCommand = new MultiCommandCommand(SetPassedCommand, SetNextTestStepVisibleCommand);
        }
        #endregion

        #region METHODS
        void SetNextTestStepVisibleCommandCallback(object parameter)
        {
            _testStepStore.NextTestStep();
        }
        void SetFailedCommandCallback(object parameter)
        {
            // This requires the store's ActiveTestStep to be non-null at the moment the button is
            // pressed.
            _testStepStore.ActiveTestStep.State = TestState.FAILED;
        }
        void SetPassedCommandCallback(object parameter)
        {
            _testStepStore.ActiveTestStep.State = TestState.PASSED;
        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion
    }
}
