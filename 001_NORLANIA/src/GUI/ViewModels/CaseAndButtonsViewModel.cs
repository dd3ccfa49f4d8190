/*
 * Backs the pass/fail prompt for the case-and-buttons step. The Pass and Fail commands each chain
 * a state change on the store's active step with a move to the next step, and all work goes
 * through the TestStepStore passed to the constructor.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class CaseAndButtonsViewModel : ViewModelBase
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

        public CaseAndButtonsViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);

            // The order of arguments matters. Assuming the commands run in sequence, setting
            // FAILED first marks the step under inspection; reversed, the verdict would hit the
            // next step instead.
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
            // There is no null check here, so ActiveTestStep must be set whenever the Fail or Pass
            // buttons can be pressed.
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
