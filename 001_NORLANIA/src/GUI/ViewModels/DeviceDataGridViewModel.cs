/*
 * Backs the device grid. It shows the known devices from Prilano2Store and maps the grid selection
 * into the merged store. It also exposes enable and visibility flags from the BLE stick, the
 * add-devices mode, the selection and licensed settings. Device commands queue one CommandGroup
 * per selected device, with 2 retries, on the shared SYVALIXCommandHandler. ConnectDeviceCommand
 * chains add-mode navigation, a stick scan and a view navigation. Store events refresh the flags,
 * and Dispose removes those handlers.
 */
using NORLANIA.Commands;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class DeviceDataGridViewModel : ViewModelBase
    {
        private NORLANIAConfigurationsStore _configurationStore;
        private readonly Prilano2Store _prilanoStore;
        private readonly MergedPrilano2Store _merged;
        private readonly BLEStickStore _bleStickStore;

        public ICommand NavigateConnectDeviceCommand { get; }
        public ICommand ScanDeviceCommand { get; }
        public ICommand ConnectDeviceCommand { get; }

        public ICommand DisconnectDeviceCommand { get; }

        public ICommand RefreshDeviceCommand { get; }
        public ICommand RestartDeviceCommand { get; }
        public ICommand IdentifyDeviceCommand { get; }
        public ICommand RemoveDeviceFromListCommand { get; }

        /// <summary>
        /// Bound straight to the store's collection, so devices added to or removed from the store
        /// show up without extra notifications.
        /// </summary>
        public ObservableCollection<Prilano2> Prilanoes => _prilanoStore.List;
        /// <summary>
        /// On an overlap, for example old {A,B} and new {B,C}, only Merged.List is emptied before B
        /// and C are added. A disjoint selection such as old {A} and new {C} goes through
        /// ClearDevices instead.
        /// </summary>
        public IList SelectedDeviceList
        {
            get => _merged.List;
            set
            {
                if (new_selection_intersects_old_selection(value.Cast<Prilano2>().ToList()))
                {
                    _merged.Merged.List.Clear();
                }
                else
                {
                    _merged.ClearDevices();
                }
                foreach (Prilano2 item in value)
                {
                    _merged.AddDevice(item);
                }
            }
        }

        /// <summary>
        /// Adding needs an initialised stick and is blocked while add-devices mode is already on.
        /// </summary>
        public bool IsAddEnabled => _bleStickStore.CurrentBLEStick.init_ok && !_configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode;

        /// <summary>
        /// Also needs at least one known device and a non-empty selection, so toolbar actions
        /// always have a target.
        /// </summary>
        public bool IsPrilanoToolbarEnabled => _bleStickStore.CurrentBLEStick.init_ok && _prilanoStore.List.Count > 0 && !_configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode && _merged.Merged.List.Count > 0;

        /// <summary>
        /// Unlike the toolbar, removal does not need the stick, because it only edits the local
        /// list.
        /// </summary>
        public bool IsRemoveEnabled => 
            _prilanoStore.List.Count > 0 
            && !_configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode
            && _merged.Merged.List.Count > 0;
        
        /// <summary>
        /// Intersect uses Prilano2's default equality.
        /// </summary>
        private bool new_selection_intersects_old_selection(IList<Prilano2> value) => value.Intersect(_merged.Merged.List).ToList().Any();

        /// <summary>
        /// Dark and silent mode columns are shown only for the S family and only when licensed.
        /// </summary>
        public bool IsDeviceFamilyS => _prilanoStore.DeviceFamily == (uint)Family.PrilanoS;
        public bool IsManufacturingDateVisible => SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_MANUFACTURING_DATE];
        public bool IsDarkModeVisible => SettingsManager.IsSettingEnabled[LicensedSettings.DARK_MODE] && IsDeviceFamilyS;
        public bool IsSilentModeVisible => SettingsManager.IsSettingEnabled[LicensedSettings.SILENT_MODE] && IsDeviceFamilyS;
        public bool IsVoiceGuidanceVisible => SettingsManager.IsSettingEnabled[LicensedSettings.VOICE_GUIDANCE];

        public bool IsSerialNumberSupplyVisible => SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_SERIALNUMBER_SUPPLY];

        public DeviceDataGridViewModel(NORLANIAConfigurationsStore norlaNiaConfigurationsStore, Prilano2Store prilanoStore, MergedPrilano2Store mergedStore, BLEStickStore bleStickStore, INavigationService deviceSettingsNavigationService)
        {
            _configurationStore = norlaNiaConfigurationsStore;
            _prilanoStore = prilanoStore;
            _merged = mergedStore;
            _bleStickStore = bleStickStore;

            NavigateConnectDeviceCommand = new ProxyCommand(NavigateConnectDeviceCommandCallback);
            ScanDeviceCommand = new ProxyCommand(ScanDeviceCommandCallback);
            // Runs the three commands in this order: set add-devices mode, start the scan, then
            // navigate.
            ConnectDeviceCommand = new MultiCommandCommand(NavigateConnectDeviceCommand, ScanDeviceCommand, new NavigateCommand(deviceSettingsNavigationService));

            DisconnectDeviceCommand = new ProxyCommand(DisconnectDeviceCommandCallback);

            RefreshDeviceCommand = new ProxyCommand(RefreshDeviceCommandCalback);
            RestartDeviceCommand = new ProxyCommand(RestartDeviceCommandCallback);
            IdentifyDeviceCommand = new ProxyCommand(IdentifyDeviceCommandCallback);
            RemoveDeviceFromListCommand = new ProxyCommand(RemoveDeviceFromListCommandCallback);

            // Each handler raises only the flags that depend on that store.
            _prilanoStore.CurrentPrilano2Changed += _prilanoStore_CurrentPrilano2Changed;
            _bleStickStore.CurrentBLEStickChanged += IsDongleConnected;
            _merged.OnChanged += _merged_OnChanged;

        }

        private void _merged_OnChanged()
        {
            OnPropertyChanged(nameof(IsPrilanoToolbarEnabled));
            OnPropertyChanged(nameof(IsRemoveEnabled));
        }

        private void IsDongleConnected ()
        {
            OnPropertyChanged(nameof(IsAddEnabled));
            OnPropertyChanged(nameof(IsPrilanoToolbarEnabled));
        }

        private void _prilanoStore_CurrentPrilano2Changed()
        {
            OnPropertyChanged(nameof(IsPrilanoToolbarEnabled));
            OnPropertyChanged(nameof(IsRemoveEnabled));
        }

        /// <summary>
        /// Entering add-devices mode turns off Add, the toolbar and Remove, since all three check
        /// IsAddDevicesMode.
        /// </summary>
        private void NavigateConnectDeviceCommandCallback (object obj)
        {
            _configurationStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = false;
            _configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = true;
        }

        /// <summary>
        /// Async void; because every exception is swallowed below, a failed scan leaves no visible
        /// error.
        /// </summary>
        public async void ScanDeviceCommandCallback(object parameter)
        {
            Console.WriteLine("Scan device started");
            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(new EnableBLEStickCommand(true));
            }
            catch
            {
                // the error from an unsuccesfull initialization of the dongle will be catched in this exception
            }
        }

        public void DisconnectDeviceCommandCallback(object parameter)
        {
            add_disconnect_commands_to_queue();
        }

        public void RefreshDeviceCommandCalback(object parameter)
        {
            add_refresh_commands_to_queue();
        }

        public void RestartDeviceCommandCallback(object parameter)
        {
            add_restart_commands_to_queue();
        }

        /// <summary>
        /// Each selected device gets its own group with 2 retries.
        /// </summary>
        public void IdentifyDeviceCommandCallback(object parameter)
        {
            foreach (var barry in _merged.List)
            {
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new IdentifyDeviceCommand(barry)).Retrys(2));
            }
        }

        /// <summary>
        /// Asks for confirmation and then removes the selected devices from the store, starting
        /// from the last index.
        /// </summary>
        public void RemoveDeviceFromListCommandCallback(object parameter)
        {
            if (MessageBox.Show(TranslationSource.Instance["xg101_info_message_kick_1"] + "\n\n" + TranslationSource.Instance["xg102_info_message_kick_2"], TranslationSource.Instance["xg071_warning"], MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                int count = _merged.Merged.List.Count;
                if (count > 0)
                {
                    // Walks down from the end, so if removing a device also shrinks the selection,
                    // the indices still to be visited stay valid.
                    for (int i = count; i > 0; --i)
                    {
                        _prilanoStore.RemoveDevice(_merged.List[i - 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the selection from the end down, like removal, and passes the store to each
        /// disconnect command.
        /// </summary>
        private void add_disconnect_commands_to_queue ()
        {
            int count = _merged.Merged.List.Count;
            if (count > 0)
            {
                for (int i = count; i > 0; --i)
                {
                    SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new DisconnectBeaconInMaintenanceModeCommand(_merged.List[i-1], _prilanoStore)).Retrys(2));
                }
            }
        }

        private void add_refresh_commands_to_queue ()
        {
            // Each device is reconnected and fully read back.
            foreach (var barry in _merged.List)
            {
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new ConnectToAndReadAllCommand(barry)).Retrys(2));
            }
        }

        private void add_restart_commands_to_queue ()
        {
            foreach (var barry in _merged.List)
            {
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new RestartDeviceCommand(barry)).Retrys(2));
            }
        }

        /// <summary>
        /// Removes all three event handlers so the stores no longer refer to this instance.
        /// </summary>
        public override void Dispose ()
        {
            _prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
            _bleStickStore.CurrentBLEStickChanged -= IsDongleConnected;
            _merged.OnChanged -= _merged_OnChanged;
            base.Dispose();
        }
    }
}
