using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of InspectionDialogViewModel: the recall inspection of the selected device.
    /// </summary>
    public partial class InspectionDialogView : UserControl
    {
        public InspectionDialogView()
        {
            InitializeComponent();
        }
    }
}
