/*
 * Exposes whether the active test step is the antenna step in ACTIVE_SKIPPABLE. Every step change
 * in the store makes the view read the flag again.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    public class AntennaViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        public bool IsActiveSkippable
        {
            get
            {
                // Both parts must hold: an antenna step in any other state, or any other step,
                // gives false.
                if (_testStepStore.ActiveTestStep is AntennaTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE) return true;
                return false;
            }
        }

        public AntennaViewModel(TestStepStore testStepStore)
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
            // Removing the handler ends the store's reference to this view model.
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
