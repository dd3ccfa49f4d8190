using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of SettingsWindowViewModel: the current page of the settings window.
    /// </summary>
    public partial class SettingsWindowView : UserControl
    {
        public SettingsWindowView()
        {
            InitializeComponent();
        }
    }
}
