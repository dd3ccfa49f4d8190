/*
 * Backs the function test's control bar. Next and Stop forward the click to TestStepStore, and
 * when the store then reports that the test is no longer running, the view is sent home through
 * the injected navigation service. Flags derived from the active step's type and state decide
 * which buttons are offered, and all of them are re-announced on each CurrentTestStepChanged
 * event.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.Models;
using NORLANIA.Stores;
using System.Windows.Forms;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class ControlsBarFunctionTestViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        TestStepStore _testStepStore;

        #endregion

        #region ICommands
        /// <summary>
        /// Command, that causes the next ActiveTestStep in Sequencer / TestStepStore to be set ACTIVE
        /// </summary>
        public ICommand NextTestStepCommand { get; }
        /// <summary>
        /// Command to navigate to the current test step
        /// </summary>
        public ICommand NavigateFunctionTestViewCommand { get; }
        /// <summary>
        /// Command to navigate to the desired home view
        /// </summary>
        ICommand NavigateHomeViewCommand { get; }
        /// <summary>
        /// Command, that will stop the function test (sets state on STOPPED) -> causes result report
        /// </summary>
        public ICommand StopFunctionTestCommand { get; }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Shows, that the actual test step is skippable (shows skip button)
        /// </summary>
        public bool IsTestStepSkippable
        {
            get
            {
                // A null ActiveTestStep yields false rather than a NullReferenceException.
                if (_testStepStore.ActiveTestStep != null)
                {
                    return _testStepStore.ActiveTestStep.State == TestState.ACTIVE_SKIPPABLE;
                }
                else
                {
                    return false;
                }

            }
        }
        public bool IsNotAlreadyStopped
        {
            get => true;
        }

        /// <summary>
        /// This tests the FinishingTestSteps type. IsNotFinishingTestStep is its exact negation, so
        /// a null active step makes this flag false and that one true.
        /// </summary>
        public bool IsFinishingTestStep
        {
            get => _testStepStore.ActiveTestStep is FinishingTestSteps;
        }

        public bool IsNotFinishingTestStep
        {
            get => !(_testStepStore.ActiveTestStep is FinishingTestSteps);
        }
        /// <summary>
        /// This tests FinishTestStep, a different type from FinishingTestSteps, and is true for any
        /// other step, null included.
        /// </summary>
        public bool IsNotLastTestStep
        {
            get => !(_testStepStore.ActiveTestStep is FinishTestStep);
        }
        #endregion

        #region CONSTRUCTORS

        public ControlsBarFunctionTestViewModel(TestStepStore testStepStore, INavigationService homeViewNavigationService)
        {
            _testStepStore = testStepStore;

            NextTestStepCommand = new ProxyCommand(NavigateNextTestStepCommandCallback);
            StopFunctionTestCommand = new ProxyCommand(StopFunctionTestCommandCallback);

            // The home navigation is private and runs only from the two callbacks below.
            NavigateHomeViewCommand = new MultiCommandCommand(new NavigateCommand(homeViewNavigationService));

            _testStepStore.CurrentTestStepChanged += OnPropertyCurrentTestStepChanged;
        }
        /// <summary>
        /// Every derived flag is raised on each step change, because any of them may flip.
        /// </summary>
        void OnPropertyCurrentTestStepChanged()
        {
            OnPropertyChanged("IsNotAlreadyStopped");
            OnPropertyChanged("IsTestStepSkippable");
            OnPropertyChanged("IsFinishingTestStep");
            OnPropertyChanged("IsNotFinishingTestStep");
            OnPropertyChanged("IsNotLastTestStep");
        }
        #endregion
        #region METHODS
        void NavigateNextTestStepCommandCallback(object parameter)
        {
            _testStepStore.NextButtonClicked();
            
            // This is checked after NextButtonClicked, so it sees the state after the click. If
            // that click ended the run, IsFunctionTestRunning is false and the view returns home.
            if (!_testStepStore.IsFunctionTestRunning)
            {
                NavigateHomeViewCommand.Execute(parameter);
            }
         

        }
        void StopFunctionTestCommandCallback(object parameter)
        {
            _testStepStore.StopButtonClicked();

            // This is the same post-click check as for Next. The operator stays on the test while
            // the store still reports it running.
            if (!_testStepStore.IsFunctionTestRunning)
            {
                NavigateHomeViewCommand.Execute(parameter);
            }

        }

        #endregion

        #region Dispose
        public override void Dispose()
        {
            // This mirrors the subscription made in the constructor.
            _testStepStore.CurrentTestStepChanged -= OnPropertyCurrentTestStepChanged;
            base.Dispose();
        }
        #endregion

    }
}
