/*
 * Drives the display-breakage check's pass and fail buttons. Each button command records a verdict
 * on the store's active test step and then tells the shared TestStepStore to move to the next
 * step. The view model subscribes to no store events, so Dispose only defers to the base class.
 */
using System.Windows.Input;
using NORLANIA.Stores;
using NORLANIA.GUI.Commands;
using NORLANIA.FunctionTest;

namespace NORLANIA.GUI.ViewModels
{
    public class DisplayBreakageViewModel : ViewModelBase
    {
        TestStepStore _testStepStore;

        public ICommand SetNextTestStepVisibleCommand { get; }
        public ICommand SetPassedCommand { get; }
        public ICommand SetFailedCommand { get; }
        public ICommand FailPressedCommand { get; }
        public ICommand PassPressedCommand { get; }

        public DisplayBreakageViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);
            // Each button command is built from the verdict command followed by the advance
            // command. ActiveTestStep is read when the verdict callback runs, so the verdict has
            // to land before NextTestStep moves the store on.
            FailPressedCommand = new MultiCommandCommand(SetFailedCommand, SetNextTestStepVisibleCommand);
            PassPressedCommand = new MultiCommandCommand(SetPassedCommand, SetNextTestStepVisibleCommand);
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
