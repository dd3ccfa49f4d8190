using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of ControlsBarDeviceSettingsViewModel: factory reset, load, save, undo all and apply.
    /// </summary>
    public partial class ControlsBarDeviceSettingsView : UserControl
    {
        public ControlsBarDeviceSettingsView()
        {
            InitializeComponent();
        }
    }
}
