/*
 * Copies the operator's comment text into the active comment-and-observation test step as it
 * changes, then signals the store.
 */
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class CommentAndObservationViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty, so setting an empty string first does nothing.
        /// </summary>
        private string _testOperatorComment = "";
        private TestStepStore _testStepStore;

        public CommentAndObservationViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
        }
        public string TestOperatorComment
        {
            get
            {
                return _testOperatorComment;
            }
            set
            {
                if (_testOperatorComment != value)
                {
                    _testOperatorComment = value;
                    OverrideCurrentCommentTestStep(value);
                }
            }
        }

        /// <summary>
        /// When another step is active, the text is kept only in this view model and is not written
        /// anywhere.
        /// </summary>
        private void OverrideCurrentCommentTestStep(string comment)
        {
            var currentTestStep = _testStepStore.ActiveTestStep;

            if (currentTestStep is CommentAndObservationTestStep)
            {
                var commentAndObservationTestStepTestStep = currentTestStep as CommentAndObservationTestStep;

                commentAndObservationTestStepTestStep.Comment = comment;
                // UpdateEvent lets the store's listeners see the new comment.
                _testStepStore.UpdateEvent();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
