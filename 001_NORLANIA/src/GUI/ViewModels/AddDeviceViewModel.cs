using NORLANIA.Commands;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System.Linq;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// Add Device view model. This class connects user interface with the actual NORLANIA code. (underlying program)
    /// 
    /// Separates responsibilities so that the actual system can process the actions and convey the outcomes back to the user interface for user to view.
    /// </summary>
    public class AddDeviceViewModel : ViewModelBase
    {
        Prilano2Store _prilano2Store;

        NORLANIAConfigurationsStore _configurationStore;

        /// <summary>
        /// This captures RescueMode once, at construction, and is never refreshed. It records
        /// whether this screen was opened in rescue mode, while _prilano2Store.RescueMode is read
        /// live.
        /// </summary>
        bool _rescueMode;

        /// <summary>
        /// Creation of the Add Device View Model event, which connects  underlying system to the user interface. Event contains action that
        /// would be used to determine when to render or not render Prilano devices to the appropriate device categories, whether it is for
        /// adding or rescuing buried Prilano devices.
        /// </summary>
        /// <param name="prilano2Store"></param>
        /// <param name="norlaniaConfigurationsStore"></param>
        /// <param name="deviceSettingsNavigationService"></param>
        public AddDeviceViewModel(Prilano2Store prilano2Store, NORLANIAConfigurationsStore norlaniaConfigurationsStore, INavigationService deviceSettingsNavigationService)
        {
            _prilano2Store = prilano2Store;
            _configurationStore = norlaniaConfigurationsStore;
            // This must be read before any change to the store, because it is the only record of
            // the mode at entry.
            _rescueMode = _prilano2Store.RescueMode;
            StopSearchingCommand = new ProxyCommand(StopSearchingCommandCallback);
            // Stopping the search comes before navigation, so leaving through this command also
            // disables scanning and resets the modes.
            NavigateDeviceListCommand = new MultiCommandCommand(StopSearchingCommand, new NavigateCommand(deviceSettingsNavigationService));
            // This is removed in Dispose.
            _prilano2Store.CurrentPrilano2Changed += _prilano2Store_CurrentPrilano2Changed;
        }
        
        /// <summary>
        /// Stop searching command from the user interface. When this command is called this command convey an instruction to stop the searching of Prilano devices
        /// from the add devices panel.
        /// </summary>
        public ICommand StopSearchingCommand { get; }

        /// <summary>
        /// Navigate device list command from the user interface. When this command is called this command convey an instruction to navigate to a different device list which
        /// settings cannot be changed. User should be able to only navigate to this page if a Prilano device is buried or setting configuration changing has finished.
        /// </summary>
        public ICommand NavigateDeviceListCommand { get; }

        /// <summary>
        /// Check if Prilanosthat are connected are non rescue mode.
        /// </summary>
        public bool IsNotRescueMode { get => !_rescueMode; }

        /// <summary>
        /// Check if rescue mode device search are visible, by checking if current Prilano is on rescue mode.
        /// </summary>
        public bool IsRescueModeDeviceSearchVisible { get => _prilano2Store.RescueMode; }

        /// <summary>
        /// Check if rescue mode device found are visible, by checking first if current Prilano is not on rescue mode and then if the current rescue mode fag is true.
        /// </summary>
        public bool IsRescueModeDeviceFoundVisible { get => !_prilano2Store.RescueMode && _rescueMode; }

        /// <summary>
        /// Check if device family of S is visible in the UI, by checking first if current Prilano's device family is type 1 (S) and then if it's not rescue mode.
        /// </summary>
        public bool IsDeviceFamilySVisible { get => (_prilano2Store.DeviceFamily == 1) && !_rescueMode; }

        /// <summary>
        /// Check if device family of B is visible in the UI, by checking first if current Prilano's device family is type 0 (B) and then if it's not rescue mode.
        /// </summary>
        public bool IsDeviceFamilyBVisible { get => (_prilano2Store.DeviceFamily == 0) && !_rescueMode; }

        /// <summary>
        /// Check if device family of None is visible in the UI, by checking first if current Prilano's device family is type -1 and then if it's not rescue mode.
        /// </summary>
        public bool IsDeviceFamilyNoneVisible { get => (_prilano2Store.DeviceFamily == -1) && !_rescueMode; }

        /// <summary>
        /// Current Prilano two change action event handler, in which when a content from the user interface that is subscribed to be updated and rendered,
        /// would be updated again.
        /// </summary>
        private void _prilano2Store_CurrentPrilano2Changed()
        {
            // All six flags are raised together because each one reads the store or the captured
            // flag. Example: opened in rescue mode, then the store clears RescueMode; the search
            // view hides and the found view shows. IsNotRescueMode depends only on the captured
            // field and does not change here.
            OnPropertyChanged(nameof(IsNotRescueMode));
            OnPropertyChanged(nameof(IsRescueModeDeviceSearchVisible));
            OnPropertyChanged(nameof(IsRescueModeDeviceFoundVisible));
            OnPropertyChanged(nameof(IsDeviceFamilySVisible));
            OnPropertyChanged(nameof(IsDeviceFamilyBVisible));
            OnPropertyChanged(nameof(IsDeviceFamilyNoneVisible));
        }

        /// <summary>
        /// Callback command from stop searching user interface button. The actual callback leaves the add devices mode, switches back to the device
        /// settings view, clears rescue mode and finally sends the HID command to disable scanning.
        /// </summary>
        /// <param name="parameter"></param>
        public void StopSearchingCommandCallback(object parameter)
        {
            // Both configuration flags are flipped together. This leaves add-devices mode and
            // returns to the device settings view.
            _configurationStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = false;
            _configurationStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = true;
            // This clears the live flag only. _rescueMode still holds the value captured at
            // construction.
            _prilano2Store.RescueMode = false;
            // The command is enqueued and not awaited, so the UI state above has already changed
            // even if the scanning command later fails. The group is built with Retrys(3).
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new ScanningDisableCommand()).Retrys(3));
        }

        /// <summary>
        /// This unsubscribes the handler added in the constructor before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            _prilano2Store.CurrentPrilano2Changed -= _prilano2Store_CurrentPrilano2Changed;
            base.Dispose();
        }
    }
}
