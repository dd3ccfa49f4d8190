using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of MainMenuVisibilitiesViewModel: the device's main menu entries, with their pending-change marks and undo.
    /// </summary>
    public partial class MainMenuVisibilitiesView : UserControl
    {
        public MainMenuVisibilitiesView()
        {
            InitializeComponent();
        }
    }
}
