/*
 * Exposes one flag telling the button-down panel whether the active step is a ButtonDownTestStep
 * that may currently be skipped. The flag is re-announced every time the store reports a change of
 * current step.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class ButtonDownViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        TestStepStore _testStepStore;

        /// <summary>
        /// The type test is false for a null ActiveTestStep, so the &amp;&amp; never reaches State
        /// in that case.
        /// </summary>
        public bool IsActiveSkippable { get =>
           _testStepStore.ActiveTestStep is ButtonDownTestStep &&
           _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
        }

        #endregion
        public ButtonDownViewModel(TestStepStore testStepStore)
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
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
        #endregion
    }
}
