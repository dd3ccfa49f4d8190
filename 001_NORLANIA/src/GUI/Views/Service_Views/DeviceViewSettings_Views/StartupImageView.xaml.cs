using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of StartupImageViewModel: the start-up image and text of the selected devices, with undo.
    /// </summary>
    public partial class StartupImageView : UserControl
    {
        public StartupImageView()
        {
            InitializeComponent();
        }
    }
}
