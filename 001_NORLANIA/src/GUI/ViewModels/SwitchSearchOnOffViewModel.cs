using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// SwitchSearchOnOffViewModel connects the function test software with the switch search on or off action outcomes
    /// </summary>
    public class SwitchSearchOnOffViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        /// <summary>
        /// Creates an event handler to connect switch search on or off to the actual function test software.
        /// </summary>
        /// <param name="testStepStore"></param>
        public SwitchSearchOnOffViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
            // The store keeps this handler, and with it this view model, until Dispose removes it.
            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        private void _testStepStore_CurrentTestStepChanged()
        {
            // IsActiveSkippable is computed, so it is raised again each time the store moves to
            // another step.
            OnPropertyChanged("IsActiveSkippable");
        }

        /// <summary>
        /// True if the active test step is the switch search on/off test step and it is currently skippable.
        /// </summary>
        public bool IsActiveSkippable
        {
            get
            {
                // This is false when the active step is null or of another type. `is` fails on
                // null, and && then skips reading State.
                return _testStepStore.ActiveTestStep is SwitchSearchOnOffTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
            }
        }

        public override void Dispose()
        {
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
