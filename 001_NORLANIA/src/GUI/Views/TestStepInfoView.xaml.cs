namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// Shared view of the steps whose view models have no members: the step's texts only.
    /// </summary>
    public partial class TestStepInfoView : TestStepViewBase
    {
        public TestStepInfoView()
        {
            InitializeComponent();
        }
    }
}
