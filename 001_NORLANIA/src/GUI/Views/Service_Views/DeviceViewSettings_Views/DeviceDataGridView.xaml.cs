using System.Collections;
using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of DeviceDataGridViewModel: the known devices, their commands, and the selection that
    /// MergedPrilano2Store follows.
    /// </summary>
    public partial class DeviceDataGridView : UserControl
    {
        public DeviceDataGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands a copy of the selected rows to SelectedDeviceList through the two-way Tag binding.
        /// A new list every time, so the binding always sees a changed value.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Devices.SetCurrentValue(TagProperty, new ArrayList(Devices.SelectedItems));
        }
    }
}
