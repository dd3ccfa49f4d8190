using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of NavigationBarSettingsWindowViewModel: the settings pages, with the open one marked.
    /// </summary>
    public partial class NavigationBarSettingsWindowView : UserControl
    {
        public NavigationBarSettingsWindowView()
        {
            InitializeComponent();
        }
    }
}
