/*
 * Gives the display segment step its pass and fail buttons. Each composite command records the
 * verdict on the active step and then advances the store to the next step.
 */
using System.Windows.Input;
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class DisplaySegmentViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        public ICommand SetNextTestStepVisibleCommand { get; }

        public ICommand SetPassedCommand { get; }
        public ICommand SetFailedCommand { get; }

        public ICommand FailPressedCommand { get; }
        public ICommand PassPressedCommand { get; }

        public DisplaySegmentViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            SetNextTestStepVisibleCommand = new ProxyCommand(SetNextTestStepVisibleCommandCallback);

            SetPassedCommand = new ProxyCommand(SetPassedCommandCallback);
            SetFailedCommand = new ProxyCommand(SetFailedCommandCallback);   

            // The state command is listed before the advance. The verdict must be written while
            // the step is still ActiveTestStep, because NextTestStep moves the store on.
            FailPressedCommand = new MultiCommandCommand(new ICommand[] { SetFailedCommand, SetNextTestStepVisibleCommand });
            PassPressedCommand = new MultiCommandCommand(new ICommand[] { SetPassedCommand, SetNextTestStepVisibleCommand });
        }

        private void SetNextTestStepVisibleCommandCallback(object parameter)
        {
            _testStepStore.NextTestStep();
        }

        /// <summary>
        /// There is no type check here: whatever step is active receives the state.
        /// </summary>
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
