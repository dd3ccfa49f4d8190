using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.LatestDeviceInfo_Views
{
    /// <summary>
    /// View of LatestDeviceInfoViewModel: the stored dates and latest comment of the loaded serial number.
    /// </summary>
    public partial class LatestDeviceInfoView : UserControl
    {
        public LatestDeviceInfoView()
        {
            InitializeComponent();
        }
    }
}
