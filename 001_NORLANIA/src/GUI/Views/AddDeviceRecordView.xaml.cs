using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of AddDeviceRecordViewModel: a new service record for a serial number, with its optional dates.
    /// </summary>
    public partial class AddDeviceRecordView : UserControl
    {
        public AddDeviceRecordView()
        {
            InitializeComponent();
        }
    }
}
