using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of DeviceSettingsViewModel: the device list beside the setting panels or the device search.
    /// </summary>
    public partial class DeviceSettingsView : UserControl
    {
        public DeviceSettingsView()
        {
            InitializeComponent();
        }
    }
}
