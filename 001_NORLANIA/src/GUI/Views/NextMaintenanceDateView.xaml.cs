using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of NextMaintenanceDateViewModel: the date on the device, the presets, the calendar and update.
    /// </summary>
    public partial class NextMaintenanceDateView : UserControl
    {
        public NextMaintenanceDateView()
        {
            InitializeComponent();
        }
    }
}
