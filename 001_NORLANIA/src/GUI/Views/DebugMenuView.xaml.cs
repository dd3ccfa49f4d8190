using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of DebugMenuViewModel: the developer menu of the title bar.
    /// </summary>
    public partial class DebugMenuView : UserControl
    {
        public DebugMenuView()
        {
            InitializeComponent();
        }
    }
}
