using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of DeviceSettingsCollectionViewModel: the navigation entries, the setting panels, the
    /// controls bar and the recall inspection dialog of the selected devices.
    /// </summary>
    public partial class DeviceSettingsCollectionView : UserControl
    {
        public DeviceSettingsCollectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the panel's mouse-entered command, which the panel carries in its Tag.
        /// </summary>
        private void OnPanelMouseEnter(object sender, MouseEventArgs e)
        {
            (((FrameworkElement)sender).Tag as ICommand)?.Execute(null);
        }

        /// <summary>
        /// Scrolls the panel that the navigation entry names in its Tag into view.
        /// </summary>
        private void OnNavigationEntryClick(object sender, RoutedEventArgs e)
        {
            (((FrameworkElement)sender).Tag as FrameworkElement)?.BringIntoView();
        }
    }
}
