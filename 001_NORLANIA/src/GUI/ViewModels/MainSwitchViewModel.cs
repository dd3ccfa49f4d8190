/*
 * Drives the manual pass and fail buttons of a function test through the TestStepStore. Each
 * callback acts on the store's ActiveTestStep or advances the store. Two composite commands chain
 * a result command with the advance command.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using System.Windows.Input;
namespace NORLANIA.GUI.ViewModels
{
    public class MainSwitchViewModel : ViewModelBase
    {
        #region fields
        private Stores.TestStepStore _testStepStore;
        #endregion
        #region commands
        public ICommand SetNextTestStepVisibleCommand { get; }
        public ICommand SetPassedCommand { get; }
        public ICommand SetFailedCommand { get; }
        public ICommand FailPressedCommand { get; }
        public ICommand PassPressedCommand { get; }
        #endregion

        public MainSwitchViewModel(Stores.TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);
            // SetFailedCommand precedes SetNextTestStepVisibleCommand in the array. If
            // NextTestStep ran first, the result would be written to whichever step became active
            // after advancing.
            FailPressedCommand = new MultiCommandCommand(new ICommand[] { SetFailedCommand, SetNextTestStepVisibleCommand });
            PassPressedCommand = new MultiCommandCommand(new ICommand[] { SetPassedCommand, SetNextTestStepVisibleCommand });
        }

        private void SetNextTestStepVisibleCommandCallback(object parameter)
        {
            _testStepStore.NextTestStep();
        }

        private void SetFailedCommandCallback(object parameter)
        {
            _testStepStore.ActiveTestStep.State = TestState.FAILED;
        }

        private void SetPassedCommandCallback(object parameter)
        {
            _testStepStore.ActiveTestStep.State = TestState.PASSED;
        }

        public override void Dispose()
        {          
            base.Dispose();
        }
    }
}
