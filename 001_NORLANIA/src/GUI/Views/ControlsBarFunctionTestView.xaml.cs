using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of ControlsBarFunctionTestViewModel: stop, next and finish buttons of the function test.
    /// </summary>
    public partial class ControlsBarFunctionTestView : UserControl
    {
        public ControlsBarFunctionTestView()
        {
            InitializeComponent();
        }
    }
}
