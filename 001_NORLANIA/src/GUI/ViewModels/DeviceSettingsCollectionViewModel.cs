/*
 * Backs a device settings page: it exposes one child view model per settings section, tracks which
 * navigation entry the mouse last entered, and derives selection, device family, license and
 * inspection-dialog flags from three stores. The stores report changes through events subscribed
 * in the constructor. Each handler only raises PropertyChanged for the flags that read that store,
 * so bindings call the getters again. The mouse-enter commands all write one shared field and then
 * refresh all nine checked flags together. Dispose detaches the three handlers and disposes every
 * child view model, so this object owns their lifetime.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.GUI.Util;
using NORLANIA.license;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    public class DeviceSettingsCollectionViewModel : ViewModelBase
    {
        /// <summary>
        /// The injected stores: the current device (family), the merged selection of devices, and
        /// the context holding inspection lists and settings.
        /// </summary>
        private readonly Prilano2Store _prilanoStore;
        private readonly MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;
        
        /// <summary>
        /// The one navigation entry last entered by the mouse; each ...Checked property compares
        /// against it, so at most one of them is true at a time.
        /// </summary>
        private NavMenuDeviceSettings _checkedNavMenuDeviceSetting;
        
        /// <summary>
        /// Child view models for each settings section, injected and exposed for binding; Dispose
        /// below disposes all of them.
        /// </summary>
        public InspectionDialogViewModel InspectionDialogViewModel { get; }
        public StartupImageViewModel StartupImageViewModel { get; }
        public FirmwareViewModel FirmwareViewModel { get; }
        public LanguageViewModel LanguageViewModel { get; }
        public VoiceGuidanceViewModel VoiceGuidanceViewModel { get; }
        public AdvancedSearchSettingsViewModel AdvancedSearchSettingsViewModel { get; }
        public GroupCheckDistanceViewModel GroupCheckDistanceViewModel { get; }
        public SettingsMenuVisibilitiesViewModel SettingsMenuVisibilitiesViewModel { get; }
        public MainMenuVisibilitiesViewModel MainMenuVisibilitiesViewModel { get; }
        public ServiceViewModel ServiceViewModel { get; }
        public ControlsBarDeviceSettingsViewModel ControlsBarDeviceSettingsViewModel { get; }

        /// <summary>
        /// Bound to mouse-enter on the navigation entries; each one marks its own entry as the
        /// checked one.
        /// </summary>
        public ICommand MouseEnteredFirmwareCommand { get; }
        public ICommand MouseEnteredStartupImageCommand { get; }
        public ICommand MouseEnteredDisplayLanguageCommand { get; }
        public ICommand MouseEnteredVoiceGuidanceCommand { get; }
        public ICommand MouseEnteredAdvancedSearchSettingsCommand { get; }
        public ICommand MouseEnteredGroupCheckDistanceCommand { get; }
        public ICommand MouseEnteredSettingsMenuVisibilitiesCommand { get; }
        public ICommand MouseEnteredMainMenuVisibilitiesCommand { get; }
        public ICommand MouseEnteredServiceCommand { get; }

        /// <summary>
        /// Both selection flags come from the merged store's list and are raised together in
        /// OnCurrentMergedPrilano2Changed, so they always stay opposite.
        /// </summary>
        public bool IsDeviceSelected => _merged.List.Count > 0;
        public bool IsNoDeviceSelected => _merged.List.Count == 0;
        public bool IsDeviceFamilyS => _prilanoStore.DeviceFamily == DeviceFamilyEnum.S;
        public bool IsDeviceFamilyB => _prilanoStore.DeviceFamily == DeviceFamilyEnum.B;
        /// <summary>
        /// Each check below can end the evaluation, and only two paths return true. Either the
        /// serial is not in the inspected list, or it is listed, affected for the merged next
        /// service date, and not acknowledged. Example: a ready device with serial "24..." that is
        /// not in the inspected list shows the dialog at once.
        /// </summary>
        public bool IsInspectionDialogVisible
        {
            get
            {
                // Because of short-circuit evaluation, Merged.SerialNumber is never read while no
                // device is selected.
                if (!IsDeviceSelected || !_merged.Merged.SerialNumber.Defined)
                    return false;

                // The dialog stays hidden until every selected device reports its status icon as
                // ready.
                if (!_merged.AreAllPrilanoStatusIconReady())
                    return false;

                var serialNumber = _merged.Merged.SerialNumber.Value;

                if (String.IsNullOrEmpty(serialNumber))
                    return false;

                // Only serials beginning with "24" can reach the remaining checks; any other
                // serial never shows the dialog.
                if (!serialNumber.StartsWith("24"))
                    return false;
                
                // A serial missing from the inspected list shows the dialog without consulting the
                // service date or the acknowledgement.
                if (!_contextStore.InspectedDeviceInList(serialNumber))
                    return true;

                // For a listed serial, the merged next service date, taken without its time part,
                // decides whether the device still counts as affected; if it does not, the dialog
                // stays hidden.
                if (!_contextStore.DeviceAffectedWithoutNewServiceInList(serialNumber,
                    _merged.Merged.NextServiceDate.Value.Date))
                    return false;

                // An acknowledged device is never shown the dialog again by this property.
                if (_contextStore.DeviceAcknowledged(serialNumber))
                    return false;

                return true;
            }
        }
        
        /// <summary>
        /// These flags read the static SettingsManager directly. No PropertyChanged is raised for
        /// them in this class, so the view sees a new value only when the binding is evaluated
        /// again.
        /// </summary>
        public bool CanChangeVoiceGuidance => SettingsManager.IsSettingEnabled[LicensedSettings.VOICE_GUIDANCE];
        public bool CanChangeSettingsMenuVisibilities => SettingsManager.IsSettingEnabled[LicensedSettings.SETTINGS_MENU_VISIBILITIES];
        public bool CanChangeMainMenuVisibilities => SettingsManager.IsSettingEnabled[LicensedSettings.MAIN_MENU_VISIBILITIES];

        public bool FirmwareChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.Firmware;
        public bool StartupImageChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.StartupImage;
        public bool DisplayLanguageChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.DisplayLanguage;
        public bool VoiceGuidanceChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.VoiceGuidance;
        public bool AdvancedSearchSettingsChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.AdvancedSearchSettings;
        public bool GroupCheckDistanceChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.GroupCheckDistance;
        public bool SettingsMenuVisibilitiesChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.SettingsMenuVisibilities;
        public bool MainMenuVisibilitiesChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.MainMenuVisibilities;
        public bool ServiceChecked => _checkedNavMenuDeviceSetting == NavMenuDeviceSettings.Service;

        /// <summary>
        /// Stores and child view models are assigned first and the event subscriptions are made
        /// last, once every field the handlers read has been set.
        /// </summary>
        public DeviceSettingsCollectionViewModel(Prilano2Store prilano2Store,
            MergedPrilano2Store mergedPrilano2Store,
            ContextStore contextStore,
            InspectionDialogViewModel inspectionDialogViewModel,
            StartupImageViewModel startupImageViewModel,
            FirmwareViewModel firmwareViewModel,
            LanguageViewModel languageViewModel,
            VoiceGuidanceViewModel voiceGuidanceViewModel,
            AdvancedSearchSettingsViewModel advancedSearchSettingsViewModel,
            GroupCheckDistanceViewModel groupCheckDistanceViewModel,
            SettingsMenuVisibilitiesViewModel settingsMenuVisibilitiesViewModel,
            MainMenuVisibilitiesViewModel mainMenuVisibilitiesViewModel,
            ServiceViewModel serviceViewModel,
            ControlsBarDeviceSettingsViewModel controlsBarDeviceSettingsViewModel)
        {
            _prilanoStore = prilano2Store;
            _merged = mergedPrilano2Store;
            _contextStore = contextStore;

            InspectionDialogViewModel = inspectionDialogViewModel;
            StartupImageViewModel = startupImageViewModel;
            FirmwareViewModel = firmwareViewModel;
            LanguageViewModel = languageViewModel;
            VoiceGuidanceViewModel = voiceGuidanceViewModel;
            AdvancedSearchSettingsViewModel = advancedSearchSettingsViewModel;
            GroupCheckDistanceViewModel = groupCheckDistanceViewModel;
            SettingsMenuVisibilitiesViewModel = settingsMenuVisibilitiesViewModel;
            MainMenuVisibilitiesViewModel = mainMenuVisibilitiesViewModel;
            ServiceViewModel = serviceViewModel;
            ControlsBarDeviceSettingsViewModel = controlsBarDeviceSettingsViewModel;
            
            MouseEnteredFirmwareCommand = new ProxyCommand(MouseEnteredFirmwareCommandCallback);
            MouseEnteredStartupImageCommand = new ProxyCommand(MouseEnteredStartupImageCommandCallback);
            MouseEnteredDisplayLanguageCommand = new ProxyCommand(MouseEnteredDisplayLanguageCommandCallback);
            MouseEnteredVoiceGuidanceCommand = new ProxyCommand(MouseEnteredVoiceGuidanceCommandCallback);
            MouseEnteredAdvancedSearchSettingsCommand = new ProxyCommand(MouseEnteredAdvancedSearchSettingsCommandCallback);
            MouseEnteredGroupCheckDistanceCommand = new ProxyCommand(MouseEnteredGroupCheckDistanceCommandCallback);
            MouseEnteredSettingsMenuVisibilitiesCommand = new ProxyCommand(MouseEnteredSettingsMenuVisibilitiesCommandCallback);
            MouseEnteredMainMenuVisibilitiesCommand = new ProxyCommand(MouseEnteredMainMenuVisibilitiesCommandCallback);
            MouseEnteredServiceCommand = new ProxyCommand(MouseEnteredServiceCommandCallback);

            _merged.OnChanged += OnCurrentMergedPrilano2Changed;
            _prilanoStore.CurrentPrilano2Changed += OnCurrentPrilano2Changed;

            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        /// <summary>
        /// Only the inspection flag reads _contextStore, so it is the only property raised here.
        /// </summary>
        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsInspectionDialogVisible));
        }

        /// <summary>
        /// The command parameter is ignored by every mouse-enter callback; only the fixed entry
        /// matters.
        /// </summary>
        private void MouseEnteredFirmwareCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.Firmware;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredStartupImageCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.StartupImage;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredDisplayLanguageCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.DisplayLanguage;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredVoiceGuidanceCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.VoiceGuidance;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredAdvancedSearchSettingsCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.AdvancedSearchSettings;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredGroupCheckDistanceCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.GroupCheckDistance;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredSettingsMenuVisibilitiesCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.SettingsMenuVisibilities;
            UpdateAllNavMenuIsChecked();
        }

        private void MouseEnteredMainMenuVisibilitiesCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.MainMenuVisibilities;
            UpdateAllNavMenuIsChecked();
        }
        
        private void MouseEnteredServiceCommandCallback(object obj)
        {
            _checkedNavMenuDeviceSetting = NavMenuDeviceSettings.Service;
            UpdateAllNavMenuIsChecked();
        }
        
        /// <summary>
        /// All nine flags are raised because the previously checked entry is not remembered and
        /// must turn false, while the new one turns true.
        /// </summary>
        private void UpdateAllNavMenuIsChecked()
        {
            OnPropertyChanged(nameof(FirmwareChecked));
            OnPropertyChanged(nameof(StartupImageChecked));
            OnPropertyChanged(nameof(DisplayLanguageChecked));
            OnPropertyChanged(nameof(VoiceGuidanceChecked));
            OnPropertyChanged(nameof(AdvancedSearchSettingsChecked));
            OnPropertyChanged(nameof(GroupCheckDistanceChecked));
            OnPropertyChanged(nameof(SettingsMenuVisibilitiesChecked));
            OnPropertyChanged(nameof(MainMenuVisibilitiesChecked));
            OnPropertyChanged(nameof(ServiceChecked));
        }
        
        /// <summary>
        /// These are the three properties that read _merged; the inspection flag is raised here too
        /// because it depends on the merged serial number, readiness and next service date.
        /// </summary>
        private void OnCurrentMergedPrilano2Changed()
        {
            OnPropertyChanged(nameof(IsDeviceSelected));
            OnPropertyChanged(nameof(IsNoDeviceSelected));
            OnPropertyChanged(nameof(IsInspectionDialogVisible));
        }

        /// <summary>
        /// The family flags follow _prilanoStore's current device, not the merged selection.
        /// </summary>
        private void OnCurrentPrilano2Changed()
        {
            OnPropertyChanged(nameof(IsDeviceFamilyS));
            OnPropertyChanged(nameof(IsDeviceFamilyB));
        }

        /// <summary>
        /// Handlers are removed first so the stores stop holding and calling this object. The
        /// children are disposed next, and base cleanup runs last.
        /// </summary>
        public override void Dispose()
        {
            _merged.OnChanged -= OnCurrentMergedPrilano2Changed;
            _prilanoStore.CurrentPrilano2Changed -= OnCurrentPrilano2Changed;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            
            InspectionDialogViewModel.Dispose();
            StartupImageViewModel.Dispose();
            FirmwareViewModel.Dispose();
            LanguageViewModel.Dispose();
            VoiceGuidanceViewModel.Dispose();
            AdvancedSearchSettingsViewModel.Dispose();
            GroupCheckDistanceViewModel.Dispose();
            SettingsMenuVisibilitiesViewModel.Dispose();
            MainMenuVisibilitiesViewModel.Dispose();
            ServiceViewModel.Dispose();
            ControlsBarDeviceSettingsViewModel.Dispose();
            
            base.Dispose();
        }
    }
}
