/*
 * Backs the main navigation bar. It provides commands that navigate home or to the device settings
 * view, and flags that tell which entry is selected and whether navigation is disabled. The device
 * list and the settings overview both use deviceSettingsNavigationService and are told apart only
 * by IsDeviceViewSettingsMode in the configurations store. The flags are recomputed when the
 * NavigationStore reports a new current view model.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class NavigationBarViewModel : ViewModelBase
    {
        #region fields
        private readonly NORLANIAConfigurationsStore _configurationsStore;
        private NavigationStore _navigationStore;
        #endregion
        #region commands
        public ICommand DisplayDeviceSettingsViewModeCommand { get; }
        public ICommand HideDeviceSettingsViewModeCommand { get; }
        public ICommand NavigateHomeCommand { get; }
        public ICommand NavigateDeviceListCommand { get; }
        public ICommand NavigateDeviceSettingsCommand { get; }
        #endregion

        #region properties
        /// <summary>
        /// Requires the NavigationStore's current view model to be a LayoutViewModel. For any other
        /// type the cast gives null and reading ContentViewModel throws; the next two properties
        /// share this requirement.
        /// </summary>
        public bool IsHomeViewSelected => ((_navigationStore.CurrentViewModel as LayoutViewModel).ContentViewModel is HomeViewModel) ? true : false;
        /// <summary>
        /// Both overviews show DeviceSettingsViewModel, so the mode flag decides which one counts
        /// as selected: false means device overview, true means settings overview.
        /// </summary>
        public bool IsDeviceOverviewSelected => ((_navigationStore.CurrentViewModel as LayoutViewModel).ContentViewModel is DeviceSettingsViewModel) &&
            _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode == false;
        public bool IsSettingsOverviewSelected => ((_navigationStore.CurrentViewModel as LayoutViewModel).ContentViewModel is DeviceSettingsViewModel) &&
            _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode == true;
        /// <summary>
        /// True unless the content is a FunctionTestViewModel or add-devices mode is on. For
        /// example, with HomeViewModel shown and IsAddDevicesMode false, it returns true. Unlike
        /// the selection flags, ?. makes a non-layout current view model count as "not a function
        /// test".
        /// </summary>
        public bool IsViewNavigationDisabled
        {
            get
            {
                LayoutViewModel layoutViewModel = _navigationStore.CurrentViewModel as LayoutViewModel;
                return !(layoutViewModel?.ContentViewModel is FunctionTestViewModel) &&
                    !_configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode;
            }
        }
        #endregion

        public NavigationBarViewModel(NORLANIAConfigurationsStore configurationsStore, INavigationService homeNavigationService, INavigationService deviceSettingsNavigationService, NavigationStore navigationStore)
        {
            _navigationStore = navigationStore;
            _configurationsStore = configurationsStore;

            DisplayDeviceSettingsViewModeCommand = new ProxyCommand(DisplayDeviceSettingsViewModeCommandCallback);
            HideDeviceSettingsViewModeCommand = new ProxyCommand(HideDeviceSettingsViewModeCommandCallback);
            NavigateHomeCommand = new NavigateCommand(homeNavigationService);
            // The mode is set before navigating. When the navigation change event fires, the
            // handler below then reads the new IsDeviceViewSettingsMode while recomputing the
            // selection flags.
            NavigateDeviceListCommand = new MultiCommandCommand(new ICommand[] { HideDeviceSettingsViewModeCommand, new NavigateCommand(deviceSettingsNavigationService) });
            NavigateDeviceSettingsCommand = new MultiCommandCommand(new ICommand[] { DisplayDeviceSettingsViewModeCommand, new NavigateCommand(deviceSettingsNavigationService) });

            _navigationStore.CurrentViewModelChanged += _navigationStore_CurrentViewModelChanged;
            OnPropertyChanged(nameof(IsViewNavigationDisabled));
        }

        /// <summary>
        /// Only a navigation change triggers these notifications. Changing IsDeviceViewSettingsMode
        /// or IsAddDevicesMode on its own raises none of them here.
        /// </summary>
        private void _navigationStore_CurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(IsHomeViewSelected));
            OnPropertyChanged(nameof(IsDeviceOverviewSelected));
            OnPropertyChanged(nameof(IsSettingsOverviewSelected));
            OnPropertyChanged(nameof(IsViewNavigationDisabled));
        }

        #region commands callback
        /// <summary>
        /// Add-devices mode is cleared in both callbacks, so entering either overview leaves that
        /// mode.
        /// </summary>
        private void DisplayDeviceSettingsViewModeCommandCallback(object parameter)
        {
            _configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = false;
            _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = true;
        }

        private void HideDeviceSettingsViewModeCommandCallback(object parameter)
        {
            _configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = false;
            _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = false;
        }
        #endregion

        public override void Dispose()
        {
            _navigationStore.CurrentViewModelChanged -= _navigationStore_CurrentViewModelChanged;
            base.Dispose();
        }
    }
}
