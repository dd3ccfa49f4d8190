/*
 * Records the operator's verdict on a switch-off function test step. Pass and fail buttons write
 * PASSED or FAILED to the active step held by the shared TestStepStore, then advance that store to
 * the next step.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// SwitchOffViewModel connects test step switch off action outcomes with the actual function test software
    /// </summary>
    public class SwitchOffViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;
        /// <summary>
        /// Dereference later binded "switch off" action outcomes
        /// </summary>
        /// <param name="testStepStore">Processing instance</param>
        public SwitchOffViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);
            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);
            // Each pressed command lists the state command before the advance. If the order were
            // swapped, NextTestStep would change ActiveTestStep first and the verdict would land
            // on the following step.
            FailPressedCommand = new MultiCommandCommand(SetFailedCommand, SetNextTestStepVisibleCommand);
            PassPressedCommand = new MultiCommandCommand(SetPassedCommand, SetNextTestStepVisibleCommand);
        }

        public ICommand SetNextTestStepVisibleCommand { get; }
        public ICommand SetPassedCommand { get; }
        public ICommand SetFailedCommand { get; }
        public ICommand FailPressedCommand { get; }
        public ICommand PassPressedCommand { get; }

        private void SetNextTestStepVisibleCommandCallback(object parameter)
        {
            _testStepStore.NextTestStep();
        }

        private void SetFailedCommandCallback(object parameter)
        {
            // The verdict goes to whatever step is active when this runs, so it must run before
            // NextTestStep.
            _testStepStore.ActiveTestStep.State = TestState.FAILED;
        }

        private void SetPassedCommandCallback(object parameter)
        {
            _testStepStore.ActiveTestStep.State = TestState.PASSED;
        }

        /// <summary>
        /// The constructor subscribes to no store event, so there is nothing to detach here before
        /// the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
