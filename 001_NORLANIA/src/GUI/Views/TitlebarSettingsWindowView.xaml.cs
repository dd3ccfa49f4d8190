using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of TitlebarSettingsWindowViewModel: the settings window title and its close button.
    /// </summary>
    public partial class TitlebarSettingsWindowView : UserControl
    {
        public TitlebarSettingsWindowView()
        {
            InitializeComponent();
        }
    }
}
