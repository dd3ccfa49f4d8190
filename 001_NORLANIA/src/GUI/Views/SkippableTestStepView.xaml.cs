namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// Shared view of the measuring steps: the step's texts and a hint once a failed try lets the step be skipped.
    /// </summary>
    public partial class SkippableTestStepView : TestStepViewBase
    {
        public SkippableTestStepView()
        {
            InitializeComponent();
        }
    }
}
