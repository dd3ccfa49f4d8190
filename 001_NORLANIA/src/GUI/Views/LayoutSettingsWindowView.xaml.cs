using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of LayoutSettingsWindowViewModel: title bar, navigation bar and the open settings page.
    /// </summary>
    public partial class LayoutSettingsWindowView : UserControl
    {
        public LayoutSettingsWindowView()
        {
            InitializeComponent();
        }
    }
}
