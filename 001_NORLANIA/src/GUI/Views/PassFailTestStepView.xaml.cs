namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// Shared view of the steps the operator judges: the step's texts and the pass and fail buttons.
    /// </summary>
    public partial class PassFailTestStepView : TestStepViewBase
    {
        public PassFailTestStepView()
        {
            InitializeComponent();
        }
    }
}
