using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of GroupCheckDistanceViewModel: the group check distance, with its pending-change mark and undo.
    /// </summary>
    public partial class GroupCheckDistanceView : UserControl
    {
        public GroupCheckDistanceView()
        {
            InitializeComponent();
        }
    }
}
