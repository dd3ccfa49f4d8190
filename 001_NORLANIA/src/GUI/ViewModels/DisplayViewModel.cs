/*
 * Backs the pass/fail prompt for the display step. PassPressedCommand and FailPressedCommand each
 * set a verdict on TestStepStore's active step and then advance the store. The view model keeps no
 * state beyond the store reference.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class DisplayViewModel : ViewModelBase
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

        public DisplayViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);

            // The verdict command is listed first. When the commands run in that order, the
            // current step receives FAILED before NextTestStep moves the store on.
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
            // ActiveTestStep must not be null here; the setter is called on it directly.
            _testStepStore.ActiveTestStep.State = TestState.FAILED;
        }
        void SetPassedCommandCallback(object parameter)
        {
            // This writes to the step that is active at call time, which is why it has to run
            // ahead of the advance.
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
