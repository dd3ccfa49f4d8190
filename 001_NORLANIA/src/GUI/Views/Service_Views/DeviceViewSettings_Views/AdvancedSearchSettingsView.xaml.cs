using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of AdvancedSearchSettingsViewModel: the search settings, with their pending-change marks and undo.
    /// </summary>
    public partial class AdvancedSearchSettingsView : UserControl
    {
        public AdvancedSearchSettingsView()
        {
            InitializeComponent();
        }
    }
}
