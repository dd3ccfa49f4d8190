/*
 * Combines the device grid, the settings collection and the add-device view under one parent and
 * exposes two mode flags read from the current configuration in NORLANIAConfigurationsStore. When
 * the store reports a new configuration, both flags are raised again so the view can switch modes.
 */
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class DeviceSettingsViewModel : ViewModelBase
    {
        private readonly NORLANIAConfigurationsStore _configurationsStore;

        public DeviceDataGridViewModel DeviceDataGridViewModel { get; }
        public DeviceSettingsCollectionViewModel DeviceSettingsCollectionViewModel { get; }
        public AddDeviceViewModel AddDeviceViewModel { get; }

        /// <summary>
        /// Both flags read the store's current configuration on every get rather than caching it,
        /// so a raised change always picks up the latest configuration.
        /// </summary>
        public bool IsSettingsMode => _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode;
        public bool IsAddDeviceMode => _configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode;

        public DeviceSettingsViewModel(NORLANIAConfigurationsStore configurationsStore,
            DeviceDataGridViewModel deviceDataGridViewModel,
            DeviceSettingsCollectionViewModel deviceSettingsCollectionViewModel,
            AddDeviceViewModel addDeviceViewModel)
        {
            _configurationsStore = configurationsStore;

            DeviceDataGridViewModel = deviceDataGridViewModel;
            DeviceSettingsCollectionViewModel = deviceSettingsCollectionViewModel;
            AddDeviceViewModel = addDeviceViewModel;
            
            _configurationsStore.CurrentNORLANIAConfigurationsChanged += OnCurrentNORLANIAConfigurationsChanged;
        }

        private void OnCurrentNORLANIAConfigurationsChanged()
        {
            OnPropertyChanged(nameof(IsAddDeviceMode));
            OnPropertyChanged(nameof(IsSettingsMode));
        }

        /// <summary>
        /// Removes the store handler before disposing the grid and settings collection view models,
        /// then runs base cleanup.
        /// </summary>
        public override void Dispose()
        {
            _configurationsStore.CurrentNORLANIAConfigurationsChanged -= OnCurrentNORLANIAConfigurationsChanged;
            
            DeviceDataGridViewModel.Dispose();
            DeviceSettingsCollectionViewModel.Dispose();
            
            base.Dispose();
        }
    }
}
