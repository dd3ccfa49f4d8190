using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of FirmwareViewModel: installed and latest firmware, and the firmware update.
    /// </summary>
    public partial class FirmwareView : UserControl
    {
        public FirmwareView()
        {
            InitializeComponent();
        }
    }
}
