/*
 * Records an operator comment as a closing step: it becomes skippable on activation and passes
 * when Next is pressed, whatever the comment holds.
 */
using NORLANIA.FileHandling;
using NORLANIA.Models;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest {
    public class CommentAndObservationTestStep: FinishingTestSteps {
        [TestStepJsonReportStoreAttr("msg")]
        public string? Comment { get; set;}

        public CommentAndObservationTestStep() : base(TranslationSource.Instance["xf280_comment_and_observation"]) { }
        
        public override void Activate() {
            base.Activate();
            State = TestState.ACTIVE_SKIPPABLE;
        }
      
        public override void ButtonNext() {
            State = TestState.PASSED;
        }
    }
}
