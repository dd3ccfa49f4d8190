/*
 * Presents the service data of the merged device data, including inventory number, serial number,
 * firmware, dates and operating times. It also provides commands that open the service history
 * window, optionally after the add-device-record navigation. Most enable flags combine a license
 * check from SettingsManager.IsSettingEnabled with the readiness of all devices and, for the
 * history, the server_active setting. Only InventoryNumber can be edited; its edits go into
 * `_merged.Merged` and can be reverted. Store OnChanged refreshes every property, and
 * CurrentSettingsChanged refreshes those that read the context settings. Both subscriptions are
 * removed in Dispose.
 */
using System;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class ServiceViewModel : ViewModelBase
    {
        private readonly Stores.MergedPrilano2Store _merged;
        private readonly Stores.ContextStore _contextStore;
        private readonly WindowNavigationStore _serviceHistoryWindowNavigationStore;

        #region commands
        public ICommand UndoChangesCommand { get; }
        public ICommand CheckServiceWindowAlreadyOpenCommand { get; }
        public ICommand NavigateServiceHistoryCommand { get; }
        public ICommand NavigateAddDeviceRecordCommand { get; }
        public ICommand OpenServiceHistoryWindowCommand { get; }
        public ICommand OpenServiceHistoryWindowWithRecordModalCommand { get; }

        #endregion commands
        #region properties

        public bool AreAllSelectedPrilanoReady
        {
            get { return _merged.AreAllPrilanoStatusIconReady(); }
        }

        /// <summary>
        /// Editing requires both the INVENTORY_NUMBER license flag and every device being ready.
        /// IsInventoryNumberNotEnabled is its exact negation for bindings that need the inverse.
        /// </summary>
        public bool IsInventoryNumberEnabled
        {
            get { return SettingsManager.IsSettingEnabled[LicensedSettings.INVENTORY_NUMBER] && _merged.AreAllPrilanoStatusIconReady(); }
        }
        public bool IsInventoryNumberNotEnabled
        {
            get { return !IsInventoryNumberEnabled; }
        }

        public bool IsServiceHistoryVisible
        {
            get { return SettingsManager.IsSettingEnabled[LicensedSettings.SERVICE_HISTORY_WINDOW]; }
        }

        public bool IsManufacturingDateVisible
        {
            get { return SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_MANUFACTURING_DATE]; }
        }

        public bool IsServiceHistoryEnabled
        {
            get
            {
                return SettingsManager.IsSettingEnabled[LicensedSettings.SERVICE_HISTORY_WINDOW] &&
                    _merged.AreAllPrilanoStatusIconReady() &&
                    _contextStore.Settings.server_active;
            }
        }

        /// <summary>
        /// Same conditions as IsServiceHistoryEnabled, plus a defined serial number.
        /// </summary>
        public bool IsServiceHistoryOpenModalEnabled
        {
            get
            {
                return SettingsManager.IsSettingEnabled[LicensedSettings.SERVICE_HISTORY_WINDOW] &&
                    _merged.AreAllPrilanoStatusIconReady() &&
                    _contextStore.Settings.server_active &&
                    _merged.Merged.SerialNumber.Defined;
            }
        }

        /// <summary>
        /// Uses the same 2 changed / 1 defined / 0 undefined encoding as the main menu view model,
        /// applied to the OwnerMenuVisibility bit of CtlShowMenus.
        /// </summary>
        public int MenuVisibilityState
        {
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Changed ? 2 : (_merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Defined ? 1 : 0); }
        }

        /// <summary>
        /// Only the inventory number is tracked here, matching UndoChangesCommandCallback, which
        /// reverts only that value.
        /// </summary>
        public bool IsClearChangesButtonVisible
        {
            get { return _merged.Merged.InventoryNumber.Changed; }
        }

        public bool IsDeviceDescriptionVisible
        {
            get
            {
                return !_contextStore.Settings.hide_individual_device_descriptions;
            }
        }

        public string InventoryNumber
        {
            get { return _merged.Merged.InventoryNumber.Value; }
            set
            {
                _merged.Merged.InventoryNumber.Value = value;
                _merged.OnManualUpdateWhenChanged();
            }
        }

        /// <summary>
        /// True for zero or one entry in the store's List; only a count above one gives false.
        /// </summary>
        public bool NotSeveralDevicesSelected
        {
            get
            {
                if(_merged.List.Count > 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// With more than one entry in the List, the text box gets no placeholder. Otherwise the
        /// hint comes from the translation source.
        /// </summary>
        public string InventoryNumberPlaceholdertext
        {
            get
            {
                if (_merged.List.Count > 1)
                {
                    return "";
                }
                else
                {
                    return TranslationSource.Instance["xg082_enter_text_here"];
                }
            }
        }

        public string SerialNumber { get { return _merged.Merged.SerialNumber.Value; } }
        public string FirmwareVersion { get { return _merged.Merged.FirmwareVersionWithSVN.Value.ToString(); } }
        public int HardwareIndex { get { return _merged.Merged.HardwareIndex.Value; } }
        /// <summary>
        /// The date is checked against BarryDate.EMPTY before Defined is checked. A non-empty date
        /// is formatted; an empty date gives "N/A" when the value is defined and "-" when it is
        /// not.
        /// </summary>
        public string WarrantyExpirationDate { get { return _merged.Merged.WarrantyExpires.Value.Date != BarryDate.EMPTY.Date ? _merged.Merged.WarrantyExpires.Value.ToString() : (_merged.Merged.WarrantyExpires.Defined ? "N/A" : "-"); } }
        /// <summary>
        /// Here and in the next two dates, an undefined value or one equal to the EMPTY date both
        /// give "-".
        /// </summary>
        public string NextServiceDate { get { return (_merged.Merged.NextServiceDate.Defined && _merged.Merged.NextServiceDate.Value.Date != BarryDate.EMPTY.Date) ? _merged.Merged.NextServiceDate.Value.ToString() : "-"; } }
        public string LastServiceDate { get { return (_merged.Merged.LastServiceDate.Defined && _merged.Merged.LastServiceDate.Value.Date != BarryDate.EMPTY.Date) ? _merged.Merged.LastServiceDate.Value.ToString() : "-"; } }
        public string ManufacturingDate { get { return (_merged.Merged.ManufacturingDate.Defined && _merged.Merged.ManufacturingDate.Value.Date != BarryDate.EMPTY.Date) ? _merged.Merged.ManufacturingDate.Value.ToString() : "-"; } }
        /// <summary>
        /// The value is read as seconds and shown as days, hours and minutes, with seconds dropped.
        /// For example, 93784 s is 1 day, 2 h, 3 min and 4 s, and appears as "1d 02h 03m".
        /// </summary>
        public string TotalOperatingDuration { get { return TimeSpan.FromSeconds(_merged.Merged.TotalOperatingDuration.Value).ToString("d\\d\\ hh\\h\\ mm\\m"); } }
        public string TotalTimeInSearchMode { get { return TimeSpan.FromSeconds(_merged.Merged.TotalTimeInSearchMode.Value).ToString("d\\d\\ hh\\h\\ mm\\m"); } }


        #endregion properties       

        public ServiceViewModel(Stores.MergedPrilano2Store userSettingsPrilanoStore, Stores.ContextStore contextStore, WindowNavigationStore serviceHistoryWindowNavigationStore, INavigationService serviceHistoryWindowNavigationService, INavigationService addDeviceRecordNavigationService)
        {
            _merged = userSettingsPrilanoStore;
            _contextStore = contextStore;
            _serviceHistoryWindowNavigationStore = serviceHistoryWindowNavigationStore;

            // Initialize the undo action command
            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);
            NavigateServiceHistoryCommand = new NavigateCommand(serviceHistoryWindowNavigationService);
            NavigateAddDeviceRecordCommand = new NavigateCommand(addDeviceRecordNavigationService);
            // Initialize the service history window check command
            CheckServiceWindowAlreadyOpenCommand = new ProxyCommand(CheckServiceWindowAlreadyOpenCommandCallback);
            // The close step runs first, so an already open history window is closed before
            // navigation opens it again.
            OpenServiceHistoryWindowCommand = new MultiCommandCommand(new ICommand[] {
                CheckServiceWindowAlreadyOpenCommand,
                NavigateServiceHistoryCommand });
            // After any open window is closed, the add-device-record navigation is listed before
            // the service history navigation.
            OpenServiceHistoryWindowWithRecordModalCommand = new MultiCommandCommand(new ICommand[] {
                CheckServiceWindowAlreadyOpenCommand,
                NavigateAddDeviceRecordCommand,
                NavigateServiceHistoryCommand});

            // Start listening to changes
            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        /// <summary>
        /// Close is called only when the window store holds a view model; otherwise this command
        /// does nothing.
        /// </summary>
        private void CheckServiceWindowAlreadyOpenCommandCallback(object obj)
        {
            if (_serviceHistoryWindowNavigationStore.CurrentViewModel != null)
            {
                _serviceHistoryWindowNavigationStore.Close();
            }
        }

        /// <summary>
        /// These three properties read `_contextStore.Settings`
        /// (hide_individual_device_descriptions or server_active), so a settings change has to
        /// re-announce them.
        /// </summary>
        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
            OnPropertyChanged(nameof(IsServiceHistoryEnabled));
            OnPropertyChanged(nameof(IsServiceHistoryOpenModalEnabled));
        }

        #region command callback

        /// <summary>
        /// Only InventoryNumber is reverted, then the store is notified once.
        /// </summary>
        private void UndoChangesCommandCallback(object parameter)
        {
            _merged.Merged.InventoryNumber.Revert();
            _merged.OnManualUpdateWhenChanged();
        }
        #endregion

        #region methods

        private void _merged_OnChanged()
        {
            UpdateAllProperties();
        }

        /// <summary>
        /// Every merged-data property is re-announced on each store change, because OnChanged does
        /// not say which value changed. A new property that reads `_merged` needs its name added
        /// here.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));

            //Service
            OnPropertyChanged(nameof(IsInventoryNumberEnabled));
            OnPropertyChanged(nameof(IsInventoryNumberNotEnabled));
            OnPropertyChanged(nameof(IsServiceHistoryEnabled));
            OnPropertyChanged(nameof(IsServiceHistoryOpenModalEnabled));
            OnPropertyChanged(nameof(InventoryNumber));
            OnPropertyChanged(nameof(NotSeveralDevicesSelected));
            OnPropertyChanged(nameof(InventoryNumberPlaceholdertext));
            OnPropertyChanged(nameof(SerialNumber));
            OnPropertyChanged(nameof(FirmwareVersion));
            OnPropertyChanged(nameof(HardwareIndex));
            OnPropertyChanged(nameof(WarrantyExpirationDate));
            OnPropertyChanged(nameof(NextServiceDate));
            OnPropertyChanged(nameof(LastServiceDate));
            OnPropertyChanged(nameof(ManufacturingDate));
            OnPropertyChanged(nameof(TotalOperatingDuration));
            OnPropertyChanged(nameof(TotalTimeInSearchMode));

            OnPropertyChanged(nameof(MenuVisibilityState));

            OnPropertyChanged(nameof(IsClearChangesButtonVisible));

            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }
        #endregion methods

        public override void Dispose()
        {
            // Removing both handlers stops the stores from calling into this view model after it
            // is discarded.
            _merged.OnChanged -= _merged_OnChanged;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            base.Dispose();
        }
    }
}
