/*
 * Shows the firmware version of the merged device selection next to the latest known version and
 * opens the update dialog through an injected navigation service. Display properties read the
 * merged store on every get. Changes in the merged store or the BLE stick store raise
 * PropertyChanged for the properties that depend on them. The update command checks the selection
 * and the command queue before navigating.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NORLANIA.GUI.ViewModels
{
    public class FirmwareViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged;
        private readonly BLEStickStore _bleStickStore;
        private INavigationService _openModalNavigationService;
        
        public ICommand UpdateDeviceCommand { get; }
        
        #region 'FirmwareVersion'
        /// <summary>
        /// The latest version comes from DeviceInfoAndFWChecker, not from any store, so no event
        /// here refreshes it.
        /// </summary>
        public string LatestFirmwareVersion => DeviceInfoAndFWChecker.Latest_FirmwareVersionWithSVN.ToString();
        public string SelectedFirmwareVersion
        {
            get
            {
                // A version that is undefined or has Major 0 is shown as "-".
                if (_merged.Merged.FirmwareVersionWithSVN.Defined &&
                     _merged.Merged.FirmwareVersionWithSVN.Value.Major != 0)
                    return _merged.Merged.FirmwareVersionWithSVN.Value.ToString();

                return "-";
            }
        }
        public SolidColorBrush SelectedFirmwareVersionColor
        {
            get
            {
                // Red marks a real version that differs from the latest one. The "-" case
                // (undefined or Major 0) stays black, as does a matching version.
                if (_merged.Merged.FirmwareVersionWithSVN.Defined && 
                    _merged.Merged.FirmwareVersionWithSVN.Value.Major != 0 &&
                    !_merged.Merged.FirmwareVersionWithSVN.Value.Equals(DeviceInfoAndFWChecker.Latest_FirmwareVersionWithSVN))
                    return new SolidColorBrush(Colors.Red);

                return new SolidColorBrush(Colors.Black);
            }
        }
        #endregion
        
        /// <summary>
        /// Enabled only when the BLE stick initialised, DeviceInfoAndFWChecker accepts the merged
        /// versions, and all selected devices are ready. Either store changing re-raises this flag.
        /// </summary>
        public bool IsUpdateButtonEnabled => _bleStickStore.CurrentBLEStick.init_ok && DeviceInfoAndFWChecker.are_versions_supported(_merged) && _merged.AreAllPrilanoStatusIconReady();

        public FirmwareViewModel(MergedPrilano2Store merged, BLEStickStore bleStickStore, INavigationService openModalNavigationService)
        {
            _merged = merged;
            _bleStickStore = bleStickStore;
            _openModalNavigationService = openModalNavigationService;
            
            UpdateDeviceCommand = new ProxyCommand(UpdateDeviceCommandCallback);
            
            _merged.OnChanged += _merged_OnChanged;
            _bleStickStore.CurrentBLEStickChanged += _bleStickStore_CurrentBLEStickChanged;
        }

        private void _bleStickStore_CurrentBLEStickChanged()
        {
            OnPropertyChanged(nameof(IsUpdateButtonEnabled));
        }

        private void UpdateDeviceCommandCallback(object parameter)
        {
            // With nothing selected, a translated error is shown and no dialog opens.
            if (_merged.Merged.List.Count == 0)
            {
                MessageBox.Show(TranslationSource.Instance["xd011_firmware_error"]);
                return;
            }

            // The update dialog opens only when SYVALIXCommandHandler has no queued commands.
            // Otherwise a fixed, untranslated message is shown.
            if (SYVALIXCommandHandler.Instance.Count == 0)
            {
                _openModalNavigationService.Navigate();
            }
            else
            {
                MessageBox.Show("Pending Commands");
            }
        }
        /// <summary>
        /// All three properties read _merged, so each merged change refreshes them together.
        /// </summary>
        private void _merged_OnChanged()
        {
            OnPropertyChanged(nameof(SelectedFirmwareVersion));
            OnPropertyChanged(nameof(SelectedFirmwareVersionColor));
            OnPropertyChanged(nameof(IsUpdateButtonEnabled));
        }

        public override void Dispose()
        {
            _merged.OnChanged -= _merged_OnChanged;
            _bleStickStore.CurrentBLEStickChanged -= _bleStickStore_CurrentBLEStickChanged;
            
            base.Dispose();
        }
    }
}
