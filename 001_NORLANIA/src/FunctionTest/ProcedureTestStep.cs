using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.FileHandling;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    /// <summary>
    /// Lets the user choose a TestProcedure. The step stays ACTIVE_BUSY until ProcedureSelected is
    /// called, unless the overall result is already PASSED.
    /// </summary>
    public class ProcedureTestStep : FinishingTestSteps
    {
        private TestStepStore _testStepStore;

        [TestStepJsonReportStoreAttr("procedure")] public TestProcedure TestProcedure { get; set; }

        public ProcedureTestStep(): base(TranslationSource.Instance["xf260_procedure"])
        {
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        public override void Activate() 
        {
            base.Activate();
            // Step is passed, why would the user need this page after he has passed this step once?
            if(_testStepStore.GetTestResult() == TestState.PASSED)
            {
                State = TestState.ACTIVE_SKIPPABLE;
                return;
            }
            State = TestState.ACTIVE_BUSY;
        }

        // Should be called when the procedure has been selected and the user is able to press "next step".
        public void ProcedureSelected()
        {
            // UpdateEvent is raised after the state change, so listeners read the new state.
            State = TestState.ACTIVE_SKIPPABLE;
            _testStepStore.UpdateEvent();
        }

        public override void ButtonNext()
        {
            State = TestState.PASSED;
        }
    }
}
