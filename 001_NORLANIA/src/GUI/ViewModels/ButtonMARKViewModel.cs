/*
 * Gives the MARK button panel the same kind of flag. IsActiveSkippable is true only while the
 * store's active step is a ButtonMARKTestStep in the ACTIVE_SKIPPABLE state, and bindings are
 * refreshed on each current-step change.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class ButtonMARKViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        TestStepStore _testStepStore;

        public bool IsActiveSkippable
        {
            get =>
           _testStepStore.ActiveTestStep is ButtonMARKTestStep &&
           _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
        }

        #endregion
        public ButtonMARKViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;

        }
        void _testStepStore_CurrentTestStepChanged()
        {
            OnPropertyChanged("IsActiveSkippable");
        }

        #region Dispose
        public override void Dispose()
        {
            // Removing the handler drops the store's reference to this view model; otherwise the
            // store keeps calling it after disposal.
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
        #endregion
    }
}
