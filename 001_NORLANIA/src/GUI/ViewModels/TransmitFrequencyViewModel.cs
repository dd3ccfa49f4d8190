using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// TransmitFrequencyViewModel connects the function test software with the transmit frequency setting action outcomes
    /// </summary>
    public class TransmitFrequencyViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        /// <summary>
        /// Creates an event handler to connect transmit frequency setting status to the actual function test software.
        /// </summary>
        /// <param name="testStepStore"></param>
        public TransmitFrequencyViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
            // This subscription is paired with the removal in Dispose. Without that removal the
            // store keeps this instance alive.
            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        private void _testStepStore_CurrentTestStepChanged()
        {
            // The property has no backing field and depends on the active step, so every step
            // change must raise it.
            OnPropertyChanged("IsActiveSkippable");
        }

        /// <summary>
        /// True if the active test step is the transmit frequency test step and it is currently skippable.
        /// </summary>
        public bool IsActiveSkippable
        {
            get
            {
                // This returns false for a null or different step. The type check short-circuits
                // before State is read.
                return _testStepStore.ActiveTestStep is TransmitFrequencyTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
            }
        }

        public override void Dispose()
        {
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
