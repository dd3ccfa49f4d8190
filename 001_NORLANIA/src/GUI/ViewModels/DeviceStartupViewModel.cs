/*
 * Handles the operator reporting that the device will not turn on. It asks the store to stop the
 * function test and then marks the device startup steps as failed, so their recorded state
 * reflects the problem.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class DeviceStartupViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        TestStepStore _testStepStore;
        #endregion

        #region ICommands

        public System.Windows.Input.ICommand TurnOnProblemPressedCommand { get; }

        #endregion

        #region CONSTRUCTOR

        public DeviceStartupViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            TurnOnProblemPressedCommand = new ProxyCommand(TurnOnProblemPressedCommandCallback);
        }
        #endregion

        #region METHODS
        void TurnOnProblemPressedCommandCallback(object parameter)
        {
            // The stop request is issued before any step state is rewritten.
            _testStepStore.StopButtonClicked();

            // This walks the store's whole List, not just the active step, so every
            // DeviceStartupTestStep ends up FAILED. Steps of other types keep whatever state they
            // had.
            foreach (TestStep tester in _testStepStore.List)
            {
                //match every device startup step to FAILED state
                if (tester is DeviceStartupTestStep)
                {
                    ((DeviceStartupTestStep)tester).State = TestState.FAILED;
                }
            }

        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion
    }
}
