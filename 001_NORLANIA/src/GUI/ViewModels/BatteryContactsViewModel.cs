/*
 * Backs the pass/fail prompt for the battery contacts step. Each button sets the store's active
 * step to PASSED or FAILED and then asks the store for the next step, composed from three
 * single-purpose commands. The view model only relays clicks to TestStepStore and keeps no state
 * of its own.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class BatteryContactsViewModel : ViewModelBase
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

        public BatteryContactsViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);

            // The arguments put the verdict before NextTestStep. Assuming MultiCommandCommand runs
            // its commands in the order passed, the state is written to the step the operator just
            // judged, not to its successor.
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
            // This dereferences ActiveTestStep directly, so a step must be active when Fail is
            // pressed.
            _testStepStore.ActiveTestStep.State = TestState.FAILED;
        }
        void SetPassedCommandCallback(object parameter)
        {
            // PASSED is written to whichever step is active at the moment of the call, which is
            // why this must run before the advance.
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
