/*
 * Tells the speaker test view whether the running speaker test step can be skipped, raising that
 * flag again whenever the test step store reports a new current step. The handler is detached in
 * Dispose.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class SpeakerViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;

        public bool IsActiveSkippable
        {
            get
            {
                // Both parts must hold, so another step type in ACTIVE_SKIPPABLE, or a speaker
                // step in any other state, gives false.
                return _testStepStore.ActiveTestStep is SpeakerTestStep && _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
            }
        }

        public SpeakerViewModel(TestStepStore testStepStore)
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
