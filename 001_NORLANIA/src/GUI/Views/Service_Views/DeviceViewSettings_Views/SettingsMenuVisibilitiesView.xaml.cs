using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of SettingsMenuVisibilitiesViewModel: the device's settings menu entries, with their pending-change marks and undo.
    /// </summary>
    public partial class SettingsMenuVisibilitiesView : UserControl
    {
        public SettingsMenuVisibilitiesView()
        {
            InitializeComponent();
        }
    }
}
