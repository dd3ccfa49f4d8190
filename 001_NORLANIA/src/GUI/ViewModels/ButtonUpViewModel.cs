/*
 * Tells the button-up panel whether the active step is a ButtonUpTestStep in the ACTIVE_SKIPPABLE
 * state. The flag is recomputed on read and re-announced whenever TestStepStore raises
 * CurrentTestStepChanged.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class ButtonUpViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        TestStepStore _testStepStore;

        public bool IsActiveSkippable
        {
            get =>
           _testStepStore.ActiveTestStep is ButtonUpTestStep &&
           _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
        }

        #endregion

        public ButtonUpViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        void _testStepStore_CurrentTestStepChanged()
        {
            // The string must match IsActiveSkippable exactly, or bound views are never told to
            // re-read the flag.
            OnPropertyChanged("IsActiveSkippable");
        }
        #region Dispose
        public override void Dispose()
        {
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
        #endregion
    }
}
