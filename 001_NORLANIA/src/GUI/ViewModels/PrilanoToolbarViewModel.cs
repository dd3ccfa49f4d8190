using NORLANIA.Commands;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// Prilano Toolbar view model. This class connects user interface with the actual NORLANIA code. (underlying program)
    /// 
    /// Separates responsibilities so that the actual system can process the actions and convey the outcomes back to the user interface for user to view.
    /// </summary>
    public class PrilanoToolbarViewModel : ViewModelBase
    {
        private Prilano2Store _prilanoStore;
        private MergedPrilano2Store _merged;
        private readonly BLEStickStore _bleStickStore;
        private NavigationStore _navigationStore;
        private readonly NORLANIAConfigurationsStore _configurationStore;

        /// <summary>
        /// Creation of the Prilano Toolbar View Model event, which connects underlying system to the user interface. Event contains actions that
        /// would used to call function which would affect various Prilano actions, hence the action toolbar for Prilano.
        /// </summary>
        /// <param name="configurationStore"></param>
        /// <param name="prilano2Store"></param>
        /// <param name="selectedPrilanoStore"></param>
        /// <param name="bleStickStore"></param>
        /// <param name="navigationStore"></param>
        /// <param name="deviceSettingsNavigationService"></param>
        public PrilanoToolbarViewModel(NORLANIAConfigurationsStore configurationStore, Prilano2Store prilano2Store, MergedPrilano2Store selectedPrilanoStore, BLEStickStore bleStickStore, NavigationStore navigationStore, INavigationService deviceSettingsNavigationService)
        {
            _configurationStore= configurationStore;
            _prilanoStore = prilano2Store;
            _merged = selectedPrilanoStore;
            _bleStickStore = bleStickStore;
            _navigationStore = navigationStore;
            NavigateConnectDeviceCommand = new ProxyCommand(NavigateConnectDeviceCommandCallback);
            ScanDeviceCommand = new ProxyCommand(ScanDeviceCommandCallback);
            // The commands are listed as: enter add-devices mode, start scanning, then navigate.
            // ScanDeviceCommandCallback is async void, so it returns at its first await, and the
            // navigation does not wait for the dongle.
            ConnectDeviceCommand = new MultiCommandCommand(NavigateConnectDeviceCommand, ScanDeviceCommand, new NavigateCommand(deviceSettingsNavigationService));
            DisconnectDeviceCommand = new ProxyCommand(DisconnectDeviceCommandCallback);
            RefreshDeviceCommand = new ProxyCommand(RefreshDeviceCommandCalback);
            RestartDeviceCommand = new ProxyCommand(RestartDeviceCommandCallback);
            IdentifyDeviceCommand = new ProxyCommand(IdentifyDeviceCommandCallback);
            RemoveDeviceFromListCommand = new ProxyCommand(RemoveDeviceFromListCommandCallback);
            // These four subscriptions are all removed in Dispose.
            _navigationStore.CurrentViewModelChanged += ViewChangedEvent;
            _prilanoStore.CurrentPrilano2Changed += _prilanoStore_CurrentPrilano2Changed;
            _bleStickStore.CurrentBLEStickChanged += IsDongleConnected;
            _merged.OnChanged += _selectedPrilanoStore_OnChanged;
        }

        private void _selectedPrilanoStore_OnChanged()
        {
            // Both properties depend on the selection size. IsAddEnabled does not, so it is not
            // raised here.
            OnPropertyChanged(nameof(IsPrilanoToolbarEnabled));
            OnPropertyChanged(nameof(IsRemoveEnabled));
        }

        /// <summary>
        /// Despite its name, this is an event handler. It raises the properties that read
        /// CurrentBLEStick.init_ok.
        /// </summary>
        private void IsDongleConnected()
        {
            OnPropertyChanged(nameof(IsAddEnabled));
            // The toolbar needs init_ok as well as a selection, so a dongle change must refresh it
            // too.
            OnPropertyChanged(nameof(IsPrilanoToolbarEnabled));
        }
        private void ViewChangedEvent()
        {
            // Visibility depends only on the current view model of the navigation store.
            OnPropertyChanged(nameof(AreToolbarButtonsVisible));
        }

        private void _prilanoStore_CurrentPrilano2Changed()

        {
            // The device list count feeds both properties. Example: removing the last device turns
            // both false.
            OnPropertyChanged(nameof(IsPrilanoToolbarEnabled));
            OnPropertyChanged(nameof(IsRemoveEnabled));
        }

        /// <summary>
        /// Open connect device settings command from the user interface. When this command is called this command convey an instruction to enter the device configurations mode.
        /// </summary>
        public ICommand NavigateConnectDeviceCommand { get; }

        /// <summary>
        /// Scan device settings command from the user interface. When this command is called this command convey an instruction to put the BLE dongle state in series of
        /// action, in which the BLE dongle will enable LE Stick in non-maintenance mode, which is read setting mode, and then scan for Prilano devices. (Note: Maintenance mode is 
        /// where setting configuration can be changed and implemented).
        /// </summary>
        public ICommand ScanDeviceCommand { get; }

        /// <summary>
        /// Connect device command from the user interface. When this command is called this command convey an instruction to change the configurations when 
        /// user clicked the connect devices.
        /// </summary>
        public ICommand ConnectDeviceCommand { get; }

        /// <summary>
        /// Disconnect devices command from the user interface. When this command is called this command convey an instruction to disconnect 
        /// all Prilano that sends setting data back to the application.
        /// </summary>
        public ICommand DisconnectDeviceCommand { get; }

        /// <summary>
        /// Refresh devices command from the user interface. When this command is called this command convey an instruction to refresh Prilano setting values,
        /// either when user changed any setting, or went back from a different page back to this settings page.
        /// </summary>
        public ICommand RefreshDeviceCommand { get; }

        /// <summary>
        /// Restart devices command from the user interface. When this command is called this command convey an instruction to restart Prilano that was just rescue
        /// or when user changed rescue options button directly. By restarting the Prilano it stops sending back rescue data and goes back to implementing
        /// and sending normal device states.
        /// </summary>
        public ICommand RestartDeviceCommand { get; }

        /// <summary>
        /// Identify devices command from the user interface. When this command is called this command convey an instruction to signal the Prilanos
        /// change light between RED and GREEN lights with one quick time HIGH and LOW buzzer sound.
        /// </summary>
        public ICommand IdentifyDeviceCommand { get; }

        /// <summary>
        /// Remove devices command from the user interface. When this command is called this command convey an instruction to disconnect
        /// selected Prilano from the list, by clicking the remove devices button.
        /// </summary>
        public ICommand RemoveDeviceFromListCommand { get; }

        /// <summary>
        ///  If BLE stick connection is ready, enable/disable Add Devices toolbar button based on the current mode, i.e. stop being able to add devices when 
        ///  current mode is in non-device add mode.
        /// </summary>
        public bool IsAddEnabled { get => _bleStickStore.CurrentBLEStick.init_ok && !_configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode; }

        /// <summary>
        /// I)  There is selected Prilano AND
        /// II) BLE stick connection is ready AND
        /// III)Current mode is NOT the default/undefined mode (eg. while Prilano is buried)
        /// ENABLE in this case. Otherwise DISABLE other Prilano options.
        /// </summary>
        public bool IsPrilanoToolbarEnabled { get => _bleStickStore.CurrentBLEStick.init_ok && _prilanoStore.List.Count > 0 && !_configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode && _merged.Merged.List.Count > 0; }

        /// <summary>
        /// I)  There is selected Prilano AND
        /// II) If Prilano is talking with the software in maintenance mode current mode is NOT the default/undefined mode (eg. while Prilano is buried)
        /// ENABLE in this case. Otherwise DISABLE other Prilano options.
        /// </summary>
        public bool IsRemoveEnabled { get => _prilanoStore.List.Count > 0 && !_configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode && _merged.Merged.List.Count > 0; }

        /// <summary>
        /// Make sure that the Prilano toolbar is not visible in the test step accordingly and specifically when 
        /// in the first two home page menu and function test main menu.
        /// </summary>
        public bool AreToolbarButtonsVisible
        {
            get
            {
                LayoutViewModel layoutViewModel = _navigationStore.CurrentViewModel as LayoutViewModel;
                // && binds tighter than ||. The result is true when the current view is not a
                // LayoutViewModel, or when its content is neither Home nor FunctionTest. Example:
                // a layout showing HomeViewModel gives false.
                return layoutViewModel == null || !(layoutViewModel.ContentViewModel is HomeViewModel) && !(layoutViewModel.ContentViewModel is FunctionTestViewModel);
            }
        }

        /// <summary>
        /// Callback command from add devices user interface button. The actual callback instructs the user interface to refresh and render additional contents base on the configurations.
        /// </summary>
        /// <param name="obj"></param>
        private void NavigateConnectDeviceCommandCallback(object obj)
        {
            // Both flags are set here, so the settings view and add-devices mode are not on
            // together after this call.
            _configurationStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = false;
            _configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = true;
        }

        /// <summary>
        /// Callback command from scan user interface button. This callback instructs user interface to set BLE dongle stick in scanning mode (non-maintenance mode)
        /// to receive the device readings.
        /// </summary>
        /// <param name="parameter"></param>
        public async void ScanDeviceCommandCallback(object parameter)
        {
            Console.WriteLine("Scan device started");
            // Awaiting inside try keeps an exception from escaping this async void method. Such an
            // exception would otherwise be rethrown on the dispatcher.
            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(new EnableBLEStickCommand(true));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Callback command from disconnect user interface button. This callback instructs user interface to disconnect all the selected Prilano instances that are connected.
        /// </summary>
        /// <param name="parameter"></param>
        public void DisconnectDeviceCommandCallback(object parameter)
        {
            add_disconnect_commands_to_queue();
            
        }

        /// <summary>
        /// Callback command from refresh user interface button. This callback instructs user interface to read all settings again, disconnect and connect again
        /// to each connected Prilano, read all settings by sending commands again, then the underlying working system should used stored setting readings and update
        /// user interface to reflect current setting values.
        /// 
        /// Since the Prilanos could be sending setting state values it could be possible that after used connt again and re-read setting values, send back setting
        /// values to the user interface fields. The earlier values are updated or refreshed.
        /// </summary>
        /// <param name="parameter"></param>
        public void RefreshDeviceCommandCalback(object parameter)
        {
            add_refresh_commands_to_queue();
        }

        /// <summary>
        /// Callback command from restart user interface button. This callback instructs user interface from rescue mode to normal device reading mode, where
        /// Prilano sends actual current state settings readings.
        /// </summary>
        /// <param name="parameter"></param>
        public void RestartDeviceCommandCallback(object parameter)
        {
            add_restart_commands_to_queue();
        }

        /// <summary>
        /// Callback command from identifier user interface button. This callback instructs user interface to let user find connected Prilano by changing it's color 
        /// lights with one quick time HIGH and LOW buzzer HIGH heard from the Prilano.
        /// </summary>
        /// <param name="parameter"></param>
        public void IdentifyDeviceCommandCallback(object parameter)
        {
            // One command group is sent per selected device. An empty selection sends nothing.
            foreach(Prilano2 b in _merged.List)
            {
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new IdentifyDeviceCommand(b)).Retrys(2));
            }
        }

        /// <summary>
        /// Callback command from remove user interface button. This callback instructs user interface to remove the currently selected Prilano .
        /// </summary>
        /// <param name="parameter"></param>
        public void RemoveDeviceFromListCommandCallback(object parameter)
        {
            // MessageBox.Show blocks until the user answers. Devices are removed only on Yes.
            if (MessageBox.Show(TranslationSource.Instance["xg101_info_message_kick_1"] + "\n\n" + TranslationSource.Instance["xg102_info_message_kick_2"], TranslationSource.Instance["xg071_warning"], MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                var count = _merged.Merged.List.Count;
                if (count > 0)
                {
                    // Indices run from last to first (a count of 3 gives 2, 1, 0). If a removal
                    // shortens the list, the entries not yet visited keep their positions.
                    for (var i = count; i > 0; i--)
                    {
                        
                        _prilanoStore.RemoveDevice(_merged.List[i - 1]);
                    }
                }
            }
        }
        
        /// <summary>
        /// Add commands to queue to ask hardware or underlying system disconnect all connected Prilano based on selected lists
        /// </summary>
        private void add_disconnect_commands_to_queue()
        {
            var count = _merged.Merged.List.Count;
            if (count > 0)
            {
                // This walks backwards in the same way as the removal loop. Each disconnect also
                // receives _prilanoStore.
                for (var i = count; i > 0; i--)
                {
                    // Each device gets its own group with Retrys(2), so one failing device does
                    // not hold the others in one group.
                    SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new DisconnectBeaconInMaintenanceModeCommand(_merged.List[i - 1], _prilanoStore)).Retrys(2));
                }
            }
        }

        /// <summary>
        /// Add command to queue for hardware or underlying system connect all and readALL settings from all connected Prilano
        /// </summary>
        private void add_refresh_commands_to_queue()
        {
            // This only enqueues commands, so the list is not modified while it is being iterated.
            foreach (Prilano2 b in _merged.List)
            {
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new ConnectToAndReadAllCommand(b)).Retrys(2));
            }
        }

        /// <summary>
        /// Add command to queue for hardware or underlying system to restart all connected Prilanos back to normal mode
        /// </summary>
        private void add_restart_commands_to_queue()
        {
            foreach (Prilano2 b in _merged.List)
            {
                // One restart group is queued per selected device, each with Retrys(2).
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new RestartDeviceCommand(b)).Retrys(2));
            }
        }

        /// <summary>
        /// This mirrors the four subscriptions from the constructor. If one is missing, the
        /// corresponding store keeps this view model alive.
        /// </summary>
        public override void Dispose()
        {
            _bleStickStore.CurrentBLEStickChanged -= IsDongleConnected;
            _prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
            _navigationStore.CurrentViewModelChanged -= ViewChangedEvent;
            _merged.OnChanged -= _selectedPrilanoStore_OnChanged;
            base.Dispose();
        }
    }
}
