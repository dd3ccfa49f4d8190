using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// VoltageTestViewModel connects the function test software with voltage test outcomes
    /// </summary>
    public class VoltageTestViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        /// <summary>
        /// Creates an event handler to connect all received voltages measured to the actual function test software.
        /// </summary>
        /// <param name="testStepStore"></param>
        public VoltageTestViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
            // This is undone in Dispose. Otherwise the store holds a reference to this view model.
            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        private void _testStepStore_CurrentTestStepChanged()
        {
            // The value is derived from the store on every read, so a step change is the moment to
            // re-raise it.
            OnPropertyChanged("IsActiveSkippable");
        }

        /// <summary>
        /// True if the active test step is the voltage test step and it is currently skippable.
        /// </summary>
        public bool IsActiveSkippable
        {
            get
            {
                // A null or non-voltage active step gives false without State being touched.
                return _testStepStore.ActiveTestStep is VoltageTestTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
            }
        }

        public override void Dispose()
        {
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
