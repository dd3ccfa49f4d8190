/*
 * Lets the operator pick the service procedure for the tested device and exposes the overall test
 * result as a pair of flags. Each button callback stores its TestProcedure in _testProcedure and
 * calls SetProcedureSelected. SetProcedureSelected passes the choice to the active step only when
 * that step is a ProcedureTestStep. Both result flags are re-raised on every TestStepStore step
 * change, and Dispose detaches that handler.
 */
using System.Windows.Input;
using NORLANIA.Stores;
using NORLANIA.GUI.Commands;
using NORLANIA.FunctionTest;

namespace NORLANIA.GUI.ViewModels
{
    public class ProcedureViewModel : ViewModelBase
    {
        TestStepStore _testStepStore;
        /// <summary>
        /// Holds the last procedure chosen; it is read only by SetProcedureSelected, right after a
        /// callback sets it.
        /// </summary>
        TestProcedure _testProcedure;

        public ICommand NonePressedCommand { get; }
        public ICommand WarrantyExchangePressedCommand { get; }
        public ICommand PrilanoServicePressedCommand { get; }
        public ICommand ExchangeWithinWarrantyCoveragePressedCommand { get; }
        public ICommand ExchangeOutsideWarrantyCoveragePressedCommand { get; }

        /// <summary>
        /// True only when the store's result is PASSED; false without a store.
        /// </summary>
        public bool TestExecutedWithNoError
        {
            get
            {
                if (_testStepStore == null)
                {
                    return false;
                }
                if (_testStepStore.GetTestResult() == TestState.PASSED)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The complement of TestExecutedWithNoError: any result other than PASSED, or a missing
        /// store, gives true, so exactly one of the two flags is set.
        /// </summary>
        public bool TestExecutedWithError
        {
            get
            {
                if (_testStepStore == null)
                {
                    return true;
                }
                if (_testStepStore.GetTestResult() == TestState.PASSED)
                {
                    return false;
                }
                return true;
            }
        }

        public ProcedureViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;

            NonePressedCommand = new ProxyCommand(NonePressedCommandCallback);
            PrilanoServicePressedCommand = new ProxyCommand(PrilanoServicePressedCommandCallback);
            WarrantyExchangePressedCommand = new ProxyCommand(WarrantyExchangePressedCommandCallback);
            ExchangeWithinWarrantyCoveragePressedCommand = new ProxyCommand(ExchangeWithinWarrantyCoveragePressedCommandCallback);
            ExchangeOutsideWarrantyCoveragePressedCommand = new ProxyCommand(ExchangeOutsideWarrantyCoveragePressedCommandCallback);

            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        /// <summary>
        /// Public, though used here only as the event handler. It raises both flags because a
        /// single result read feeds both of them.
        /// </summary>
        public void _testStepStore_CurrentTestStepChanged()
        {
            OnPropertyChanged(nameof(TestExecutedWithNoError));
            OnPropertyChanged(nameof(TestExecutedWithError));
        }

        private void NonePressedCommandCallback(object parameter)
        {
            _testProcedure = TestProcedure.NONE;
            SetProcedureSelected();
        }
        private void PrilanoServicePressedCommandCallback(object parameter)
        {
            _testProcedure = TestProcedure.PRILANO_SERVICE;
            SetProcedureSelected();
        }
        private void WarrantyExchangePressedCommandCallback(object parameter)
        {
            _testProcedure = TestProcedure.WARRANTY_EXCHANGE;
            SetProcedureSelected();
        }

        private void ExchangeWithinWarrantyCoveragePressedCommandCallback(object parameter)
        {
            _testProcedure = TestProcedure.EXCHANGE_WITHIN_WARRANTY;
            SetProcedureSelected();
        }

        private void ExchangeOutsideWarrantyCoveragePressedCommandCallback(object parameter)
        {
            _testProcedure = TestProcedure.EXCHANGE_OUTSIDE_WARRANTY;
            SetProcedureSelected();
        }

        private void SetProcedureSelected()
        {
            TestStep testStep = _testStepStore.ActiveTestStep;
            // Presses while another step is active are ignored. The procedure is assigned before
            // ProcedureSelected so that the step sees the new choice when it reacts.
            if (testStep is ProcedureTestStep)
            {
                ProcedureTestStep procedureTestStep = (ProcedureTestStep)testStep;
                procedureTestStep.TestProcedure = _testProcedure;
                procedureTestStep.ProcedureSelected();
            }
        }

        public override void Dispose()
        {
            // Detaching the handler stops the store from raising events on a disposed view model
            // and from keeping it reachable.
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
