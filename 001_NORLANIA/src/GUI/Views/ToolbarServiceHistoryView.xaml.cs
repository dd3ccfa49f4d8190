using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of ToolbarServiceHistoryViewModel: the actions on the loaded device's history.
    /// </summary>
    public partial class ToolbarServiceHistoryView : UserControl
    {
        public ToolbarServiceHistoryView()
        {
            InitializeComponent();
        }
    }
}
