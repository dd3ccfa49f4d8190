/*
 * Holds the observable state of one Prilano2 device for data binding, with most stored properties
 * tied to the Info0, Info1, Info2 or Status bytes their comments name, and each setter raising
 * PropertyChanged only when the value really changes. A separate group of status flags
 * (MaintenanceMode, Activity, SyncProblem, Downloading, Restarting) carries no device data: their
 * setters update private fields and re-raise a change for the computed StatusIcon on every write,
 * equal value or not. The seven menu-visibility getters read bits from the CtlShowMenus bit field
 * by index. The copy constructor builds a new instance from another by running the device-data
 * values through the setters, cloning the MAC array and calling Clone on the bit field, version
 * and date values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices; // For CallerMemberName

namespace NORLANIA.Models
{
    public partial class Prilano2 : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a binding or other listener subscribes, so the setter calls made inside
        /// the constructors raise nothing.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling member, so a bare OnPropertyChanged() inside the
        /// Owner setter reports "Owner". An explicit name is passed only where another property,
        /// StatusIcon, must be re-read.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raw address bytes of the device. They are null after the parameterless constructor and
        /// are never announced through PropertyChanged.
        /// </summary>
        private byte[]? _mac;
        private byte _requiredAction;
        private byte _lastActivity;
        /// <summary>
        /// Starts as an empty string rather than null, as _owner does. The serial, supply and
        /// inventory strings below have no initializer and start as null.
        /// </summary>
        private string _language = "";
        private bool _voiceGuidance;
        private string _owner = "";
        private bool _proSearch;
        private int _audioGuidance;
        private int _fineSearchGuidance;
        private bool _proCheck;
        private bool _autoRevertSearchToSend;
        private int _autoRevertSearchToSendTimeout;
        private bool _vitalData;
        private int _groupCheckDistance;
        private bool _bluetooth;
        private int _factorySettings;

        /// <summary>
        /// Backs VoiceGuidanceUnlock, which is the Info1 byte 13 value.
        /// </summary>
        private bool _voiceGuidanceUnlock;

        /// <summary>
        /// These three menu flags are stored booleans with their own setters. They are separate
        /// from the bits in _ctlShowMenus.
        /// </summary>
        private bool _showGroupCheckMenuVisibility;
        private bool _showSettingsMenuVisibility;
        private bool _showServiceInfoMenuVisibility;

        /// <summary>
        /// Starts as a fresh bit field. The *MenuVisibility getters index its Data with the
        /// constants defined on BarryBitField, so replacing this instance changes what all seven of
        /// them return.
        /// </summary>
        private BarryBitField _ctlShowMenus = new BarryBitField();

        private bool _darkMode;
        private bool _silentMode;
        private int _family;
        private int _deviceType;
        private int _hardwareIndex;
        /// <summary>
        /// Every version and date field starts at the shared EMPTY value of its type. The copy
        /// constructor replaces each one with a Clone of the source's value.
        /// </summary>
        private BarryVersion _firmwareVersionWithSVN = BarryVersion.EMPTY;
        private BarryVersion _bootloaderVersionWithSVN = BarryVersion.EMPTY;
        private BarryVersion _firmwareBLEVersionWithSVN = BarryVersion.EMPTY;
        private BarryVersion _bootloaderBLEVersionWithSVN = BarryVersion.EMPTY;
        private BarryVersion _guiVersion = BarryVersion.EMPTY;
        private BarryVersion _audioVersion = BarryVersion.EMPTY;
        private int _audioVoiceType;
        private int _batteryLevel;
        private int _batteryType;
        private string _serialNumber;
        private string _serialSupply;
        private bool _selfTest;
        private string _inventoryNumber;
        private BarryDate _manufacturingDate = BarryDate.EMPTY;
        private BarryDate _warrantyExpires = BarryDate.EMPTY;
        private BarryDate _nextServiceDate = BarryDate.EMPTY;
        private BarryDate _lastServiceDate = BarryDate.EMPTY;
        private int _totalOperatingDuration;
        private int _totalTimeInSearchMode;

        /// <summary>
        /// MaintenanceMode is the only StatusIcon input with a getter, and StatusIcon reads it
        /// through that property rather than through this field.
        /// </summary>
        private bool _maintenanceMode;

        /// <summary>
        /// Written only by the write-only Activity setter. The SyncProblem setter also clears it
        /// when a sync problem is set to true.
        /// </summary>
        private bool _activity;

        /// <summary>
        /// Written by the SyncProblem setter. Setting Activity to true also sets SyncProblem to
        /// false through the property, so that write raises a second StatusIcon change.
        /// </summary>
        private bool _syncProblem;

        /// <summary>
        /// Downloading and Restarting just store their value and raise StatusIcon. Because
        /// StatusIcon checks them first, either one hides every other status.
        /// </summary>
        private bool _downloading;

        private bool _restarting;

        /// <summary>
        /// The only status flag here with a change-checked setter that notifies under its own name.
        /// StatusIcon does not read it.
        /// </summary>
        private bool _deviceInfoRequested;

        #region Public Properties

        /// <summary>
        /// Plain get and set with no change check and no notification. A binding on Mac will not
        /// see a new array.
        /// </summary>
        public byte[]? Mac{get => _mac; set => _mac = value;}

        // Represents the Icon that will be displayed to the user.
        public string StatusIcon
        {
            // Priority is downloading, then restarting, then the activity branch. With _activity
            // true, a sync problem gives "sync_problem" and maintenance gives
            // "published_with_changes", otherwise "sync". Without activity, a sync problem gives
            // "priority_high" and maintenance gives "done". For example, _activity false,
            // _syncProblem false and MaintenanceMode true give "done".
            get {
                // Checked before restarting, so if both flags are true the result is
                // "downloading".
                if (_downloading) return "downloading";
                if (_restarting) return "restart_alt";
                if (_activity)
                {
                    if (_syncProblem) return "sync_problem";
                    if (MaintenanceMode) return "published_with_changes";
                    return "sync";
                }
                else
                {
                    // A sync problem without activity takes precedence over maintenance.
                    if (_syncProblem) return "priority_high";
                    if (MaintenanceMode) return "done";
                }
                // An empty string means none of the flags apply, so no icon name is produced.
                return "";
            }
        }

        // Info0 Byte 1
        public byte RequiredAction
        {
            // Like every stored property below, the getter returns the backing field. The setter
            // compares first, so writing the same decoded value twice (say RequiredAction = 3 and
            // then 3 again) raises only one change.
            get => _requiredAction;
            set
            {
                if (_requiredAction != value)
                {
                    _requiredAction = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info0 Byte 2
        public byte LastActivity
        {
            get => _lastActivity;
            set
            {
                if (_lastActivity != value)
                {
                    _lastActivity = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info0 Byte 3&4
        public string Language
        {
            get => _language;
            set
            {
                // String != compares contents, so assigning an equal string built elsewhere raises
                // no change.
                if (_language != value)
                {
                    _language = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info0 Byte 5
        public bool VoiceGuidance
        {
            get => _voiceGuidance;
            set
            {
                if (_voiceGuidance != value)
                {
                    _voiceGuidance = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info0 Byte 6-25
        public string Owner
        {
            get => _owner;
            set
            {
                // Owner is compared by contents the same way Language is, so re-applying the same
                // name raises nothing.
                if (_owner != value)
                {
                    _owner = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 1
        public bool ProSearch
        {
            get => _proSearch;
            set
            {
                if (_proSearch != value)
                {
                    _proSearch = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 2&3
        public int AudioGuidance
        {
            get => _audioGuidance;
            set
            {
                if (_audioGuidance != value)
                {
                    _audioGuidance = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 4
        public int FineSearchGuidance
        {
            get => _fineSearchGuidance;
            set
            {
                if (_fineSearchGuidance != value)
                {
                    _fineSearchGuidance = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 5
        public bool ProCheck
        {
            get => _proCheck;
            set
            {
                if (_proCheck != value)
                {
                    _proCheck = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 6
        public bool AutoRevertSearchToSend
        {
            get => _autoRevertSearchToSend;
            set
            {
                if (_autoRevertSearchToSend != value)
                {
                    _autoRevertSearchToSend = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 7
        public int AutoRevertSearchToSendTimeout
        {
            get => _autoRevertSearchToSendTimeout;
            set
            {
                if (_autoRevertSearchToSendTimeout != value)
                {
                    _autoRevertSearchToSendTimeout = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 8
        public bool VitalData
        {
            get => _vitalData;
            set
            {
                if (_vitalData != value)
                {
                    _vitalData = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 10
        public int GroupCheckDistance
        {
            get => _groupCheckDistance;
            set
            {
                if (_groupCheckDistance != value)
                {
                    _groupCheckDistance = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 11
        public bool Bluetooth
        {
            get => _bluetooth;
            set
            {
                if (_bluetooth != value)
                {
                    _bluetooth = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 12
        public int FactorySettings
        {
            get => _factorySettings;
            set
            {
                if (_factorySettings != value)
                {
                    _factorySettings = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info1 Byte 13
        public bool VoiceGuidanceUnlock
        {
            get => _voiceGuidanceUnlock;
            set
            {
                if (_voiceGuidanceUnlock != value)
                {
                    _voiceGuidanceUnlock = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// This stored flag does not read _ctlShowMenus, unlike the seven derived getters above it.
        /// </summary>
        public bool ShowGroupCheckMenuVisibility
        {
            get => _showGroupCheckMenuVisibility;
            set
            {
                if (_showGroupCheckMenuVisibility != value)
                {
                    _showGroupCheckMenuVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool ShowSettingsMenuVisibility
        {
            get => _showSettingsMenuVisibility;
            set
            {
                if (_showSettingsMenuVisibility != value)
                {
                    _showSettingsMenuVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool ShowServiceInfoMenuVisibility
        {
            get => _showServiceInfoMenuVisibility;
            set
            {
                if (_showServiceInfoMenuVisibility != value)
                {
                    _showServiceInfoMenuVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Whether assigning another bit field with the same bits raises a change depends on how
        /// BarryBitField defines != (by reference or by contents).
        /// </summary>
        public BarryBitField CtlShowMenus
        {
            get => _ctlShowMenus;
            set
            {
                // The derived *MenuVisibility getters read the current field on every call, so
                // after this assignment they return the new instance's bits.
                if (_ctlShowMenus != value)
                {
                    _ctlShowMenus = value;
                    OnPropertyChanged();
                }
            }
        }

        // Defined in BarryBitField
        public bool LanguageMenuVisibility => _ctlShowMenus.Data[BarryBitField.LanguageMenuVisibility];
        /// <summary>
        /// Like the getter above it, this is computed on each read from _ctlShowMenus.Data and
        /// holds no value of its own.
        /// </summary>
        public bool VoiceGuidanceMenuVisibility => _ctlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility];
        public bool OwnerMenuVisibility => _ctlShowMenus.Data[BarryBitField.OwnerMenuVisibility];
        public bool AdvancedSearchSettingsMenuVisibility => _ctlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility];
        public bool GroupCheckDistanceMenuVisibility => _ctlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility];
        public bool BluetoothMenuVisibility => _ctlShowMenus.Data[BarryBitField.BluetoothMenuVisibility];
        public bool ResetToFactorySettingsMenuVisibility => _ctlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility];

        // Info2 Byte 11 bit 1 (0x02)
        public bool DarkMode
        {
            get => _darkMode;
            set
            {
                if (_darkMode != value)
                {
                    _darkMode = value;
                    OnPropertyChanged();
                }
            }
        }

        // Info 2 Byte 12 bit 5 (0x20)
        public bool SilentMode
        {
            get => _silentMode;
            set
            {
                if (_silentMode != value)
                {
                    _silentMode = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 23 bit 0-1 (0x01|0x02)
        public int Family
        {
            // Holds the two-bit Family field of Status byte 23, so the values that can be decoded
            // from that byte range from 0 to 3.
            get => _family;
            set
            {
                if (_family != value)
                {
                    _family = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 23 bit 3-4 (0x08|0x10)
        public int DeviceType
        {
            get => _deviceType;
            set
            {
                if (_deviceType != value)
                {
                    _deviceType = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 23 bit 5-7 (0x20|0x40|0x80)
        public int HardwareIndex
        {
            // Three bits are reserved for this in Status byte 23, so decoded values range from 0
            // to 7.
            get => _hardwareIndex;
            set
            {
                if (_hardwareIndex != value)
                {
                    _hardwareIndex = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 24, 25, 26 + SVN
        public BarryVersion FirmwareVersionWithSVN
        {
            get => _firmwareVersionWithSVN;
            set
            {
                // As with CtlShowMenus, this comparison uses BarryVersion's own != and decides
                // whether an equal-valued replacement notifies. The same holds for the other
                // version and date setters.
                if (_firmwareVersionWithSVN != value)
                {
                    _firmwareVersionWithSVN = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 27, 28, 29 + SVN
        public BarryVersion BootloaderVersionWithSVN
        {
            get => _bootloaderVersionWithSVN;
            set
            {
                if (_bootloaderVersionWithSVN != value)
                {
                    _bootloaderVersionWithSVN = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 30, 31, 32 + SVN
        public BarryVersion FirmwareBLEVersionWithSVN
        {
            get => _firmwareBLEVersionWithSVN;
            set
            {
                if (_firmwareBLEVersionWithSVN != value)
                {
                    _firmwareBLEVersionWithSVN = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 33, 34, 35 + SVN
        public BarryVersion BootloaderBLEVersionWithSVN
        {
            get => _bootloaderBLEVersionWithSVN;
            set
            {
                if (_bootloaderBLEVersionWithSVN != value)
                {
                    _bootloaderBLEVersionWithSVN = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 36, 37, 38 + SVN
        public BarryVersion GUIVersion
        {
            get => _guiVersion;
            set
            {
                if (_guiVersion != value)
                {
                    _guiVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 39, 40, 41 + SVN
        public BarryVersion AudioVersion
        {
            get => _audioVersion;
            set
            {
                if (_audioVersion != value)
                {
                    _audioVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 42
        public int AudioVoiceType
        {
            get => _audioVoiceType;
            set
            {
                if (_audioVoiceType != value)
                {
                    _audioVoiceType = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 43
        public int BatteryLevel
        {
            get => _batteryLevel;
            set
            {
                if (_batteryLevel != value)
                {
                    _batteryLevel = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 44
        public int BatteryType
        {
            get => _batteryType;
            set
            {
                if (_batteryType != value)
                {
                    _batteryType = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 45 - 53 -> SerialNumber
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    OnPropertyChanged();
                    // Besides its own name, this setter also raises a change for StatusIcon, so
                    // anything bound to the icon re-reads it whenever the serial number changes.
                    OnPropertyChanged(nameof(StatusIcon));
                }
            }
        }

        // Status Byte 45 - 53 -> SerialSupply
        public string SerialSupply
        {
            get => _serialSupply;
            set
            {
                if (_serialSupply != value)
                {
                    _serialSupply = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 54 bit 0 (0x01)
        public bool SelfTest
        {
            get => _selfTest;
            set
            {
                if (_selfTest != value)
                {
                    _selfTest = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Byte 55 - 74
        public string InventoryNumber
        {
            get => _inventoryNumber;
            set
            {
                if (_inventoryNumber != value)
                {
                    _inventoryNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Bytes 75, 76, 77
        public BarryDate ManufacturingDate
        {
            get => _manufacturingDate;
            set
            {
                if (_manufacturingDate != value)
                {
                    _manufacturingDate = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Bytes 78, 79, 80
        public BarryDate WarrantyExpires
        {
            get => _warrantyExpires;
            set
            {
                if (_warrantyExpires != value)
                {
                    _warrantyExpires = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Bytes 81, 82, 83
        public BarryDate NextServiceDate
        {
            get => _nextServiceDate;
            set
            {
                if (_nextServiceDate != value)
                {
                    _nextServiceDate = value;
                OnPropertyChanged();
                }
            }
        }

        // Status Bytes  84, 85, 86
        public BarryDate LastServiceDate
        {
            get => _lastServiceDate;
            set
            {
                if (_lastServiceDate != value)
                {
                    _lastServiceDate = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Bytes 87, 88, 89, 90
        public int TotalOperatingDuration
        {
            get => _totalOperatingDuration;
            set
            {
                if (_totalOperatingDuration != value)
                {
                    _totalOperatingDuration = value;
                    OnPropertyChanged();
                }
            }
        }

        // Status Bytes 91, 92, 93, 94
        public int TotalTimeInSearchMode
        {
            get => _totalTimeInSearchMode;
            set
            {
                if (_totalTimeInSearchMode != value)
                {
                    _totalTimeInSearchMode = value;
                    OnPropertyChanged();
                }
            }
        }

        // Not a real data
        public bool MaintenanceMode{get{ return _maintenanceMode; } set { _maintenanceMode = value; OnPropertyChanged("StatusIcon"); }}

        // Not a real data
        public bool Activity { set { _activity = value; if (_syncProblem && value == true) SyncProblem = false;  OnPropertyChanged("StatusIcon"); } }

        // Not a real data
        public bool SyncProblem { set { _syncProblem = value; if (_activity && value == true) _activity = false; OnPropertyChanged("StatusIcon"); } }

        // Not a real data
        public bool Downloading { set { _downloading = value;OnPropertyChanged("StatusIcon"); } }

        // Not a real data
        public bool Restarting { set { _restarting = value;OnPropertyChanged("StatusIcon"); } }

        // Not a real data
        public bool DeviceInfoRequested{get{return _deviceInfoRequested;} set { if (_deviceInfoRequested!=value){ _deviceInfoRequested = value; OnPropertyChanged();}}}

        #endregion
        /// <summary>
        /// Leaves Mac null and every other field at its initializer or default.
        /// </summary>
        public Prilano2() {}
        public Prilano2(byte[] mac)
        {
            // Keeps the caller's array itself, not a copy, so later writes into that array show
            // through Mac.
            _mac = mac;
        }

        /// <summary>
        /// Copies the device-data properties of another instance. It does not copy MaintenanceMode,
        /// Activity, SyncProblem, Downloading, Restarting or DeviceInfoRequested, so the new
        /// instance starts with those false and StatusIcon returns "".
        /// </summary>
        public Prilano2(Prilano2 barry) 
        {
            // Array.Clone returns object, hence the cast. It gives a new array holding the same
            // bytes. The ?. keeps _mac null when the source has no address.
            _mac = (byte[])barry.Mac?.Clone();
            // These writes go through the setters, but no listener exists yet, so no events fire.
            // A value equal to the field's initial value simply skips the assignment.
            RequiredAction = barry.RequiredAction;
            LastActivity = barry.LastActivity;
            Language = barry.Language;
            VoiceGuidance = barry.VoiceGuidance;
            Owner = barry.Owner;
            ProSearch = barry.ProSearch;
            AudioGuidance = barry.AudioGuidance;
            FineSearchGuidance = barry.FineSearchGuidance;
            ProCheck = barry.ProCheck;
            AutoRevertSearchToSend = barry.AutoRevertSearchToSend;
            AutoRevertSearchToSendTimeout = barry.AutoRevertSearchToSendTimeout;
            VitalData = barry.VitalData;
            GroupCheckDistance = barry.GroupCheckDistance;
            Bluetooth = barry.Bluetooth;
            FactorySettings = barry.FactorySettings;
            VoiceGuidanceUnlock = barry.VoiceGuidanceUnlock;
            ShowGroupCheckMenuVisibility = barry.ShowGroupCheckMenuVisibility;
            ShowSettingsMenuVisibility = barry.ShowSettingsMenuVisibility;
            ShowServiceInfoMenuVisibility = barry.ShowServiceInfoMenuVisibility;
            // Calls Clone instead of sharing the source's bit field. How deep that copy goes is
            // decided by BarryBitField.Clone.
            CtlShowMenus = barry.CtlShowMenus.Clone();
            DarkMode = barry.DarkMode;
            SilentMode = barry.SilentMode;
            Family = barry.Family;
            DeviceType = barry.DeviceType;
            HardwareIndex = barry.HardwareIndex;
            // Each version and the dates further down get a Clone rather than the source's
            // instance, so reassigning values on one object does not replace them on the other.
            FirmwareVersionWithSVN = barry.FirmwareVersionWithSVN.Clone();
            BootloaderVersionWithSVN = barry.BootloaderVersionWithSVN.Clone();
            FirmwareBLEVersionWithSVN = barry.FirmwareBLEVersionWithSVN.Clone();
            BootloaderBLEVersionWithSVN = barry.BootloaderBLEVersionWithSVN.Clone();
            GUIVersion = barry.GUIVersion.Clone();
            AudioVersion = barry.AudioVersion.Clone();
            AudioVoiceType = barry.AudioVoiceType;
            BatteryLevel = barry.BatteryLevel;
            BatteryType = barry.BatteryType;
            // Strings are immutable, so sharing the source's references is enough.
            SerialNumber = barry.SerialNumber;
            SerialSupply = barry.SerialSupply;
            SelfTest = barry.SelfTest;
            InventoryNumber = barry.InventoryNumber;
            ManufacturingDate = barry.ManufacturingDate.Clone();
            WarrantyExpires = barry.WarrantyExpires.Clone();
            NextServiceDate = barry.NextServiceDate.Clone();
            LastServiceDate = barry.LastServiceDate.Clone();
            TotalOperatingDuration = barry.TotalOperatingDuration;
            TotalTimeInSearchMode = barry.TotalTimeInSearchMode;
        }
    }
}
