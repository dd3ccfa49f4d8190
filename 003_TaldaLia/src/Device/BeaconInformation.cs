/*
 * Holds the last known state of one beacon as properties, each tied to one bit of a 32-bit
 * selection mask. Every setter stores its value, sets that bit in validatedData and then raises
 * ChangedEvent. Update copies the fields chosen by a mask from another instance through those same
 * setters. Invalidate clears bits without touching stored values, IsValid tests bits, and
 * UpdateData turns the clear bits, plus the always-refreshed dynamic set, into the mask of fields
 * to request again.
 */
using System;
using System.Windows.Forms;

namespace TaldaLia.Device
{
    class BeaconInformation
    {
        /// <summary>
        /// Each field has one bit, 0 to 22; the masks passed to Update, Invalidate and IsValid, and
        /// the one built by UpdateData, combine these bits with OR.
        /// </summary>
        public const UInt32 DataSelectionSelftest = 1U << 0;
        public const UInt32 DataSelectionBattery = 1U << 1;
        public const UInt32 DataSelectionMode = 1U << 2;
        public const UInt32 DataSelectionSwVersion = 1U << 3;
        public const UInt32 DataSelectionHwVersion = 1U << 4;
        public const UInt32 DataSelectionDeviceNumber = 1U << 5;
        public const UInt32 DataSelectionWarrantyDate = 1U << 6;
        public const UInt32 DataSelectionNextServiceDate = 1U << 7;
        public const UInt32 DataSelectionInventoryNumber = 1U << 8;
        public const UInt32 DataSelectionSerialNumber = 1U << 9;
        public const UInt32 DataSelectionDeviceRegion = 1U << 10;
        public const UInt32 DataSelectionServiceLogList = 1U << 11;
        public const UInt32 DataSelectionVitalDataLogList = 1U << 12;
        public const UInt32 DataSelectionCompassState = 1U << 13;
        public const UInt32 DataSelectionDeviceLifeTime = 1U << 14;
        public const UInt32 DataSelectionDeviceRxTime = 1U << 15;
        public const UInt32 DataSelectionDeviceCrashDumpList = 1U << 16;
        public const UInt32 DataSelectionBootloaderVersion = 1U << 17;
        public const UInt32 DataSelectionControllerChip = 1U << 18;
        public const UInt32 DataSelectionBatteryType = 1U << 19;
        public const UInt32 DataSelectionServiceComment = 1U << 20;
        public const UInt32 DataSelectionDeviceType = 1U << 21;
        public const UInt32 DataSelectionSetFullData = 1U << 22;
        
        /// <summary>
        /// Battery plus software version: 0x2 | 0x8 = 0x0A.
        /// </summary>
        public const UInt32 DataSelectionSetSearch = DataSelectionBattery | DataSelectionSwVersion;
        /// <summary>
        /// Battery, mode and compass state: 0x2 | 0x4 | 0x2000 = 0x2006; UpdateData always adds
        /// these bits, so they are requested again even while valid.
        /// </summary>
        public const UInt32 DataSelectionSetDynamic = DataSelectionBattery | DataSelectionMode | DataSelectionCompassState;
        /// <summary>
        /// All 32 bits, including bits 22 to 31 that no setter ever marks valid, so
        /// IsValid(DataSelectionSetComplete) stays false.
        /// </summary>
        public const UInt32 DataSelectionSetComplete = 0xFFFFFFFF;

        /// <summary>
        /// Configuration selection bits, as TaskBeaconWriteConfiguration reads them; they are the
        /// BeaconConfig bits.
        /// </summary>
        public const UInt32 DataSelectionOwner = BeaconConfig.DataSelectionOwner, DataSelectionLanguage = BeaconConfig.DataSelectionLanguage, DataSelectionSearchMode = BeaconConfig.DataSelectionSearchMode,
            DataSelectionPinPointLook = BeaconConfig.DataSelectionPinPointLook, DataSelectionRevertTime = BeaconConfig.DataSelectionRevertTime, DataSelectionAutoRevertToSend = BeaconConfig.DataSelectionAutoRevertToSendMode,
            DataSelectionVitalInfo = BeaconConfig.DataSelectionVitalInfo, DataSelectionGroupTestMode = BeaconConfig.DataSelectionGroupTestMode, DataSelectionGroupTestType = BeaconConfig.DataSelectionGroupTestType,
            DataSelectionWLinkMode = BeaconConfig.DataSelectionWLinkMode, DataSelectionShowMenuDeviceReset = BeaconConfig.DataSelectionDeviceReset, DataSelectionShowMenuService = BeaconConfig.DataSelectionService,
            DataSelectionShowMenuGroupTest = BeaconConfig.DataSelectionGroupTest, DataSelectionShowDialogRegistration = BeaconConfig.DataSelectionDialogRegistration, DataSelectionTone = BeaconConfig.DataSelectionTone,
            DataSelectionSilentMode = BeaconConfig.DataSelectionSilentMode, DataSelectionDarkMode = BeaconConfig.DataSelectionDarkMode, DataSelectionShowMenuContrast = BeaconConfig.DataSelectionContrast,
            DataSelectionShowMenuAdvSearchSettings = BeaconConfig.DataSelectionAdvSearchSettings, DataSelectionShowMenuGroupCheckMainMeenu = BeaconConfig.DataSelectionShowGroupCheckMainMenu,
            DataSelectionShowMenuSettingsMainMenu = BeaconConfig.DataSelectionShowSettingsMenuMainMenu, DataSelectionShowMenuD2DUpdate = BeaconConfig.DataSelectionShowD2DUpdate,
            DataSelectionShowMenuProCheck = BeaconConfig.DataSelectionProCheck, DataSelectionToneOnlyMode = BeaconConfig.DataSelectionToneOnlyMode;

        /// <summary>
        /// Information bits under the names the device list reads.
        /// </summary>
        internal static class RequestFlags
        {
            public const UInt32 SELFTEST_RESULT = DataSelectionSelftest, BATTERY = DataSelectionBattery, BATTERY_TYPE = DataSelectionBatteryType;
        }

        /// <summary>
        /// Sentinel that BatteryLevel accepts besides 0 to 100, and its value before any reading is
        /// stored.
        /// </summary>
        public const int BatteryLevelUnknown = -1;
        public const int InventoryNumberLenght = 10;
        public const int SerialNumberLenght = 10;

        /// <summary>
        /// Raised with no arguments after a setter stores a value; subscribers must read back
        /// whichever property they need.
        /// </summary>
        public delegate void ChangedDelegate();
        public event ChangedDelegate ChangedEvent;

        /// <summary>
        /// Bit n set means the property tied to selection bit n went through its setter since
        /// construction or the last invalidation; only DataValidate sets bits and only
        /// DataInvalidate clears them.
        /// </summary>
        private UInt32 validatedData;

        private BeaconSelfTestResult selfTestResult = null;
        public BeaconSelfTestResult SelfTestResult
        {
            get { return selfTestResult; }
            // Like every setter here, stores the value, marks its bit, then raises ChangedEvent,
            // in that order, so a handler already sees IsValid true for this field.
            set
            {
                selfTestResult = value;
                DataValidate(DataSelectionSelftest);
                TriggerChanged();
            }
        }

        /// <summary>
        /// Region reads Init until a value is assigned; the other members take 0, 1 and 2 by
        /// position.
        /// </summary>
        internal enum DeviceRegion
        {
            Europe,
            NorthAmerica,
            Asia,
            Init = 222
        };
        private DeviceRegion region = DeviceRegion.Init;
        public DeviceRegion Region
        {
            get { return region; }
            set
            {
                region = value;
                DataValidate(DataSelectionDeviceRegion);
                TriggerChanged();
            }
        }

        /// <summary>
        /// Builds display text from SelfTestResult: a pass word, or a fail word followed by the
        /// failed parts in parentheses.
        /// </summary>
        public string SelfTestResultString
        {
            get
            {
                string text = "";
                // A null SelfTestResult makes the first call throw NullReferenceException, and the
                // catch turns that, like any other exception here, into the Unknown text.
                try
                {
                    if (SelfTestResult.IsSelfTestPassed() == true)
                    {
                        text = MultiLang.ml.ml_string(149, "Passed");
                    }
                    else
                    {
                        text = MultiLang.ml.ml_string(150, "Failed") + " (";

                        if (SelfTestResult.IsX_TxFailed()) { text += MultiLang.ml.ml_string(631, "Ant X Tx /"); }
                        if (SelfTestResult.IsX_RxFailed()) { text += MultiLang.ml.ml_string(632, "Ant X Rx /"); }
                        if (SelfTestResult.IsY_RxFailed()) { text += MultiLang.ml.ml_string(633, "Ant Y Rx /"); }
                        if (SelfTestResult.IsZ_RxFailed()) { text += MultiLang.ml.ml_string(634, "Ant Z Rx /"); }
                        // These two entries append the separator " / " after the translated text,
                        // while the antenna entries use whatever text the lookup returns.
                        if (SelfTestResult.IsAccelFailed()) { text += MultiLang.ml.ml_string(154, "Acceleration") + " / "; }
                        if (SelfTestResult.IsGyroFailed()) { text += MultiLang.ml.ml_string(155, "Gyro") + " / "; }

                        // Drops the final three characters before closing the parenthesis; after a
                        // trailing Acceleration or Gyro entry that is exactly the " / " separator.
                        text = text.Remove(text.Length - 3, 3);
                        text += ")";
                    }
                }
                catch
                {
                    text = MultiLang.ml.ml_string(163, "Unknown");
                }
                return text;
            }
        }

        private int batteryLevel = BatteryLevelUnknown;
        public int BatteryLevel
        {
            get { return batteryLevel; }
            set
            {
                // Values outside 0 to 100 other than -1 are dropped silently: with 150 the field,
                // its bit and ChangedEvent all stay untouched.
                if (((value >= 0) && (value <= 100)) || (value == BatteryLevelUnknown))
                {
                    batteryLevel = value;
                    DataValidate(DataSelectionBattery);
                    TriggerChanged();
                }
            }
        }

        private BatteryType batteryType = BatteryType.Unknown;
        public BatteryType BatteryType
        {
            get { return batteryType; }
            set
            {
                batteryType = value;
                DataValidate(DataSelectionBatteryType);
                TriggerChanged();
            }
        }

        /// <summary>
        /// Members carry explicit numbers, so renumbering one changes what any integer cast to
        /// Modes means; unlisted integers still cast without error.
        /// </summary>
        internal enum Modes
        {
            Unknown = 0,
            Post = 1,
            Startup = 2,
            TransmitNormal = 3,
            TransmitAfterAvalancheShort = 4,
            TransmitAfterAvalancheLong = 5,
            ReceivePrimarySearch = 6,
            ReceiveSecondarySearch = 7,
            ReceiveFineSearch = 8,
            GroupTest = 9,
            LocalConfig = 10,
            RemoteConfig = 11,
            BootLoader = 12,
            EmuSearch = 13,
            ManufAndTest = 14,
            Shutdown = 15,
            TransmitRescue = 16,
            Reseved = 255
        };
        private Modes mode = Modes.Unknown;
        public Modes Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                DataValidate(DataSelectionMode);
                TriggerChanged();
            }
        }

        private BootloaderVersion bootloaderVersion = null;
        public BootloaderVersion BootloaderVersion
        {
            get { return bootloaderVersion; }
            set
            {
                bootloaderVersion = value;
                DataValidate(DataSelectionBootloaderVersion);
                TriggerChanged();
            }
        }

        private ControllerChip controllerChip = ControllerChip.Unkown;
        public ControllerChip ControllerChip
        {
            get { return controllerChip; }
            set
            {
                controllerChip = value;
                DataValidate(DataSelectionControllerChip);
                TriggerChanged();
            }
        }

        /// <summary>
        /// Maps the four ARM revisions to fixed text that does not go through MultiLang; any other
        /// value falls back to Enum.ToString, which gives the member name, or the number for an
        /// undefined value.
        /// </summary>
        public static String BuildControllerInfo(ControllerChip controllerChip)
        {
            switch (controllerChip)
            {
                case ControllerChip.ARM_A:
                    return "ARM Rev.A";
                case ControllerChip.ARM_B:
                    return "ARM Rev.B";
                case ControllerChip.ARM_C:
                    return "ARM Rev.C";
                case ControllerChip.ARM_D:
                    return "ARM Rev.D";
                default:
                    return controllerChip.ToString();
            }
        }


        private SwVersion swVersion = null;
        public SwVersion SwVersion
        {
            get { return swVersion; }
            set
            {
                swVersion = value;
                DataValidate(DataSelectionSwVersion);
                TriggerChanged();
            }
        }

        private BeaconHwVersion hwVersion = null;
        public BeaconHwVersion HwVersion
        {
            get { return hwVersion; }
            set
            {
                hwVersion = value;
                DataValidate(DataSelectionHwVersion);
                TriggerChanged();
            }
        }

        private DateTime manufacturingDate = DateTime.MinValue;
        private String deviceNumber = "";
        public String DeviceNumber
        {
            get { return deviceNumber; }
            set
            {
                deviceNumber = value;
                DataValidate(DataSelectionDeviceNumber);
                TriggerChanged();
            }
        }

        private DateTime warrantyDate = DateTime.MinValue;
        public DateTime WarrantyDate
        {
            get { return warrantyDate; }
            set
            {
                warrantyDate = value;
                DataValidate(DataSelectionWarrantyDate);
                TriggerChanged();
            }
        }

        private DateTime nextServiceDate = DateTime.MinValue;
        public DateTime NextServiceDate
        {
            get { return nextServiceDate; }
            set
            {
                nextServiceDate = value;
                DataValidate(DataSelectionNextServiceDate);
                TriggerChanged();
            }
        }

        private String inventoryNumber = "";
        public String InventoryNumber
        {
            get { return inventoryNumber; }
            set
            {
                // A null value throws NullReferenceException at Length; more than
                // InventoryNumberLenght (10) characters throws and leaves the old value and bit as
                // they were, while exactly 10 is accepted.
                if (value.Length <= InventoryNumberLenght)
                {
                    inventoryNumber = value;
                    DataValidate(DataSelectionInventoryNumber);
                    TriggerChanged();
                }
                else
                {
                    throw new System.Exception("InventoryNumber.Length > inventoryNumberLenght Beacon.cs");
                }
            }
        }

        private String serialNumber = "";
        public String SerialNumber
        {
            get { return serialNumber; }
            set
            {
                // Same rule as InventoryNumber against SerialNumberLenght: an 11-character value
                // throws and the old number stays.
                if (value.Length <= SerialNumberLenght)
                {
                    serialNumber = value;
                    DataValidate(DataSelectionSerialNumber);
                    TriggerChanged();
                }
                else
                {
                    throw new System.Exception("SerialNumber.Length > serialNumberLenght Beacon.cs");
                }
            }
        }
        
        private DeviceType type = DeviceType.Other;
        public DeviceType Type
        {
            get { return type; }
            set
            {
                type = value;
                DataValidate(DataSelectionDeviceType);
                TriggerChanged();
            }
        }

        /// <summary>
        /// Starts as a new instance rather than null, yet its bit stays clear until the setter
        /// runs.
        /// </summary>
        private BeaconServiceLogList beaconServiceLogList = new BeaconServiceLogList();
        public BeaconServiceLogList BeaconServiceLogList
        {
            get { return beaconServiceLogList; }
            set
            {
                beaconServiceLogList = value;
                DataValidate(DataSelectionServiceLogList);
                TriggerChanged();
            }
        }

        private BeaconVitalLogList beaconVitalLogList = new BeaconVitalLogList();
        public BeaconVitalLogList BeaconVitalLogList
        {
            get { return beaconVitalLogList; }
            set
            {
                beaconVitalLogList = value;
                DataValidate(DataSelectionVitalDataLogList);
                TriggerChanged();
            }
        }

        private string comment = "";
        public string ServiceComment
        {
            get { return comment; }
            set
            {
                comment = value;
                DataValidate(DataSelectionServiceComment);
                TriggerChanged();
            }
        } 

        internal enum CompassStates
        {
              CalibrationStateInvalid = 0,
              CalibrationStateValid = 1,
              CalibrationStateUnknown = 255
        }

        /// <summary>
        /// Starts as CalibrationStateValid, not Unknown, but its bit is still clear, so UpdateData
        /// requests it anyway.
        /// </summary>
        private CompassStates compassState = CompassStates.CalibrationStateValid;
        public CompassStates CompassState
        {
            get { return compassState; }
            set
            {
                compassState = value;
                DataValidate(DataSelectionCompassState);
                TriggerChanged();
            }
        }

        private UInt32 deviceLifeTime;
        public UInt32 DeviceLifeTime
        {
            get { return deviceLifeTime; }
            set
            {
                deviceLifeTime = value;
                DataValidate(DataSelectionDeviceLifeTime);
                TriggerChanged();
            }
        }

        private UInt32 deviceRxTime;
        public UInt32 DeviceRxTime
        {
            get { return deviceRxTime; }
            set
            {
                deviceRxTime = value;
                DataValidate(DataSelectionDeviceRxTime);
                TriggerChanged();
            }
        }

        private BeaconCrashDumpList crashDumpList = new BeaconCrashDumpList();
        public BeaconCrashDumpList CrashDumpList
        {
            get { return crashDumpList; }
            set
            {
                crashDumpList = value;
                DataValidate(DataSelectionDeviceCrashDumpList);
                TriggerChanged();
            }
        }

        /// <summary>
        /// Raw mask of valid bits, for callers that test several fields in one step.
        /// </summary>
        public UInt32 ValidatedData
        {
            get { return validatedData; }
        }

        /// <summary>
        /// Mask of fields to request: every bit not yet valid, plus the dynamic set, plus the
        /// compass bit while calibration is not valid. Example: with only self-test and battery
        /// valid (0x3), ~0x3 = 0xFFFFFFFC, OR 0x2006 gives 0xFFFFFFFE, so battery is requested
        /// again while self-test is not.
        /// </summary>
        public UInt32 UpdateData
        {
            get 
            {
                UInt32 updateData = 0x00000000;
                // Update all data not validated
                updateData |= ~validatedData;
                // Update group dynamic separate
                updateData |= DataSelectionSetDynamic;
                // Update compass separate when invalid
                if (CompassState != CompassStates.CalibrationStateValid)
                    updateData |= DataSelectionCompassState;
                
                return updateData;
            }
        }

        /// <summary>
        /// Zeroes validatedData so no field counts as valid and repeats the field initializer
        /// defaults; a new instance therefore reports every bit through UpdateData.
        /// </summary>
        public BeaconInformation()
        {
            validatedData = 0x0000000;
            
            selfTestResult = null;
            bootloaderVersion = null;
            controllerChip = ControllerChip.Unkown;
            swVersion = null;
            hwVersion = null;
            compassState = CompassStates.CalibrationStateValid;
        }

        /// <summary>
        /// Clears every bit; stored values stay as they are and ChangedEvent is not raised, so only
        /// IsValid and UpdateData see the change.
        /// </summary>
        public void Invalidate()
        {
            DataInvalidate(DataSelectionSetComplete);
        }

        /// <summary>
        /// Clears just the given bits, e.g. Invalidate(DataSelectionBattery) puts bit 1 back into
        /// UpdateData.
        /// </summary>
        public void Invalidate(UInt32 dataSelection)
        {
            DataInvalidate(dataSelection);
        }

        /// <summary>
        /// Copies each field whose bit is set in dataSelection from information through the public
        /// setters, so every copied field becomes valid here and ChangedEvent fires once per copied
        /// field, whether or not information itself held that field as valid.
        /// </summary>
        public void Update(BeaconInformation information, UInt32 dataSelection)
        {
            if ((dataSelection & DataSelectionSelftest) != 0)
                SelfTestResult = information.SelfTestResult;

            if ((dataSelection & DataSelectionBattery) != 0)
                BatteryLevel = information.BatteryLevel;

            if ((dataSelection & DataSelectionBatteryType) != 0)
                BatteryType = information.BatteryType;

            if ((dataSelection & DataSelectionMode) != 0)
                Mode = information.Mode;

            if ((dataSelection & DataSelectionBootloaderVersion) != 0)
                BootloaderVersion = information.BootloaderVersion;

            if ((dataSelection & DataSelectionControllerChip) != 0)
                ControllerChip = information.ControllerChip;

            if ((dataSelection & DataSelectionSwVersion) != 0)
                SwVersion = information.SwVersion;

            if ((dataSelection & DataSelectionHwVersion) != 0)
                HwVersion = information.HwVersion;

            if ((dataSelection & DataSelectionDeviceNumber) != 0)
                DeviceNumber = information.DeviceNumber;
                
            if ((dataSelection & DataSelectionWarrantyDate) != 0)
                WarrantyDate = information.WarrantyDate;

            if ((dataSelection & DataSelectionNextServiceDate) != 0)
                NextServiceDate = information.NextServiceDate;

            if ((dataSelection & DataSelectionInventoryNumber) != 0)
                InventoryNumber = information.InventoryNumber;

            if ((dataSelection & DataSelectionSerialNumber) != 0)
                SerialNumber = information.SerialNumber;

            if ((dataSelection & DataSelectionDeviceType) != 0)
                Type = information.Type;

            if ((dataSelection & DataSelectionDeviceRegion) != 0)
                Region = information.Region;

            if ((dataSelection & DataSelectionServiceLogList) != 0)
                BeaconServiceLogList = information.BeaconServiceLogList;

            if ((dataSelection & DataSelectionVitalDataLogList) != 0)
                BeaconVitalLogList = information.BeaconVitalLogList;

            if ((dataSelection & DataSelectionServiceComment) != 0)
                ServiceComment = information.ServiceComment;

            if ((dataSelection & DataSelectionCompassState) != 0)
                CompassState = information.CompassState;

            if ((dataSelection & DataSelectionDeviceLifeTime) != 0)
                DeviceLifeTime = information.DeviceLifeTime;

            if ((dataSelection & DataSelectionDeviceRxTime) != 0)
                DeviceRxTime = information.DeviceRxTime;

            // FullData is copied straight from the field, so it raises no ChangedEvent and marks
            // no bit; bit 22 therefore never becomes valid.
            if ((dataSelection & DataSelectionSetFullData) != 0)
                FullData = information.fullData;
        }

        /// <summary>
        /// True only when every requested bit is set: IsValid(0x3) needs both self-test and
        /// battery, and IsValid(0) is always true.
        /// </summary>
        public bool IsValid(UInt32 dataSelection)
        {
            if ((validatedData & dataSelection) == dataSelection)
                return true;
            else
                return false;
        }

        private void DataValidate(UInt32 dataSelection)
        {
            validatedData |= dataSelection;
        }

        private void DataInvalidate(UInt32 dataSelection)
        {
            validatedData &= ~dataSelection;
        }

        /// <summary>
        /// Skips raising when nobody has subscribed, since invoking a null event would throw.
        /// </summary>
        private void TriggerChanged()
        {
            if (ChangedEvent != null)
            {
                ChangedEvent();
            }
        }

        private void OnChangedHandler()
        {
            TriggerChanged();
        }

        /// <summary>
        /// Defaults to true; unlike the other properties, its setter neither marks a bit nor raises
        /// ChangedEvent.
        /// </summary>
        private bool fullData = true;
        public bool FullData
        {
            get { return fullData; }
            set { fullData = value; }
        }
    }
}
