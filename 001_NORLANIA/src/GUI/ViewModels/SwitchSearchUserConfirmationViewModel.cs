/*
 * Handles the user's pass or fail answer on a switch search test step. Each answer command is a
 * MultiCommandCommand built from a state command and the advance command. They are listed so that
 * the active step in TestStepStore receives its state before NextTestStep moves on; otherwise the
 * state would land on the following step.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class SwitchSearchUserConfirmationViewModel: ViewModelBase
    {
        private TestStepStore _testStepStore;

        public ICommand SetNextTestStepVisibleCommand { get; }
        public ICommand SetPassedCommand { get; }
        public ICommand SetFailedCommand { get; }
        public ICommand PassPressedCommand { get; }
        public ICommand FailPressedCommand { get; }

        public SwitchSearchUserConfirmationViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);
            FailPressedCommand = new MultiCommandCommand(SetFailedCommand, SetNextTestStepVisibleCommand);
            PassPressedCommand = new MultiCommandCommand(SetPassedCommand, SetNextTestStepVisibleCommand);
        }

        private void SetNextTestStepVisibleCommandCallback(object? parameter)
        {
            _testStepStore.NextTestStep();
        }

        private void SetFailedCommandCallback(object? parameter)
        {
            // Both setters write to whatever step is active at that moment, which is why they are
            // listed before the advance command.
            _testStepStore.ActiveTestStep.State = TestState.FAILED;
        }

        private void SetPassedCommandCallback(object? parameter)
        {
            _testStepStore.ActiveTestStep.State = TestState.PASSED;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
