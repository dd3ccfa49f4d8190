using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of FunctionTestViewModel: step list, the panel of the active step and the controls bar.
    /// </summary>
    public partial class FunctionTestView : UserControl
    {
        public FunctionTestView()
        {
            InitializeComponent();
        }
    }
}
