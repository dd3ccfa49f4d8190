using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of DeviceStartupViewModel: start-up message and the button reporting that the device does not switch on.
    /// </summary>
    public partial class DeviceStartupView : UserControl
    {
        public DeviceStartupView()
        {
            InitializeComponent();
        }
    }
}
