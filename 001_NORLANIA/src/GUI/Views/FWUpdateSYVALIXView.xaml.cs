using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of FWUpdateSYVALIXViewModel: the firmware update of the selected devices, its progress and failed devices.
    /// </summary>
    public partial class FWUpdateSYVALIXView : UserControl
    {
        public FWUpdateSYVALIXView()
        {
            InitializeComponent();
        }
    }
}
