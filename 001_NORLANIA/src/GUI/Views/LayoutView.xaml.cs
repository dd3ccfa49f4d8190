using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of LayoutViewModel: the title bar, navigation bar, device toolbar, page and status bar of the main window.
    /// </summary>
    public partial class LayoutView : UserControl
    {
        public LayoutView()
        {
            InitializeComponent();
        }
    }
}
