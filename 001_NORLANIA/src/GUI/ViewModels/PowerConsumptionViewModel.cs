/*
 * Tells the power-consumption view whether the store's active step is a PowerConsumptionTestStep
 * waiting in its skippable state. IsActiveSkippable is re-raised whenever the TestStepStore
 * reports a step change, and Dispose detaches that handler.
 */
using System.Timers;
using NORLANIA.Prilano;
using NORLANIA.GUI.ViewModels;
using NORLANIA.Stores;
using NORLANIA.FunctionTest;

namespace NORLANIA.GUI.ViewModels
{
    public class PowerConsumptionViewModel : ViewModelBase
    {
        NORLANIA.Stores.TestStepStore _testStepStore;

        public bool IsActiveSkippable
        {
            get
            {
                // A null ActiveTestStep fails the type check, so the && stops before State is
                // read.
                return _testStepStore.ActiveTestStep is PowerConsumptionTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
            }
        }

        public PowerConsumptionViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        private void _testStepStore_CurrentTestStepChanged()
        {
            OnPropertyChanged(nameof(IsActiveSkippable));
        }

        public override void Dispose()
        {
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
