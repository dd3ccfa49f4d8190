/*
 * Tells the view whether the ambient light sensor step is active and skippable. The value is
 * checked again each time the store switches steps.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    public class AmbientLightSensorViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        public bool IsActiveSkippable
        {
            get
            {
                if (_testStepStore.ActiveTestStep is AmbientLightSensorTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE) return true;
                return false;
            }
        }

        public AmbientLightSensorViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        /// <summary>
        /// Only a step switch raises the change; a state change within the same step appears only
        /// when the view next reads the property.
        /// </summary>
        private void _testStepStore_CurrentTestStepChanged()
        {
            OnPropertyChanged(nameof(IsActiveSkippable));
        }

        public override void Dispose()
        {
            // Unsubscribing here ends the store's reference to this view model.
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
