using System;

namespace TaldaLia.Device
{
    /// <summary>
    /// Represents a Prilano S
    /// </summary>
    class Beacon
    {
        /// <summary>
        /// Shared by both models in GetRequiredOutdatedFirmware; only the build part differs by
        /// hardware.
        /// </summary>
        public const int ConfigurationRequiredMajorVersion = 3;
        public const int ConfigurationRequiredMinorVersion = 40;
        public const int ConfigurationRequiredBuildVersion = 0;
        /// <summary>
        /// Applies to PrilanoS with hardware index 12 or later. It is also the minimum firmware
        /// metadata revision that isFirmwareForThisDevice accepts for that hardware.
        /// </summary>
        public const int ConfigurationRequiredBuildVersionHW12plus = 3005;
        /// <summary>
        /// Same role for PrilanoB with hardware index 9 or later.
        /// </summary>
        public const int ConfigurationRequiredBuildVersionHW9 = 3079;
       
        public const int ProCheckRequiredMajorVersion = 3;
        public const int ProCheckRequiredMinorVersion = 0;

        public const int ProSearchRequiredMajorVersion = 3;
        public const int ProSearchRequiredMinorVersion = 0;

        public const int AutoRevertToSendRequiredMajorVersion = 3;
        public const int AutoRevertToSendRequiredMinorVersion = 0;

        public const int AdvSearchSettingsRequiredMajorVersion = 3;
        public const int AdvSearchSettingsRequiredMinorVersion = 0;

        public const int GCMainMenuRequiredMajorVersion = 3;
        public const int GCMainMenuRequiredMinorVersion = 0;

        public const int SettingsMainMenuRequiredMajorVersion = 3;
        public const int SettingsMainMenuRequiredMinorVersion = 0;

        public const int ToneOnlyModeRequiredMajorVersion = 3;
        public const int ToneOnlyModeRequiredMinorVersion = 20;

        public const int AdvVitalDatModeRequiredMajorVersion = 3;
        public const int AdvVitalDatModeRequiredMinorVersion = 20;

        public const int GoldenDeviceFunctionTestRequiredMajorVersion = 3;
        public const int GoldenDeviceFunctionTestRequiredMinorVersion = 0;

        public const int BarrySFunctionTestRequiredMajorVersion = 2;
        public const int BarrySFunctionTestRequiredMinorVersion = 0;
        public const int BarryFunctionTestRequiredBuildVersion = 0;

        public const int ElementFunctionTestRequiredMajorVersion = 1;
        public const int ElementFunctionTestRequiredMinorVersion = 0;
        public const int ElementFunctionTestRequiredBuildVersion = 0x325;

        /// <summary>
        /// First firmware version with Element2 compatibiliy (old hardware only)
        /// </summary>
        public const int Element2FunctionTestRequiredMajorVersion = 2;
        public const int Element2FunctionTestRequiredMinorVersion = 0;
        public const int Element2FunctionTestRequiredBuildVersion = 0;

        public const int PulseActivateWlinkBroadcastMajorVersion = 2;
        public const int PulseActivateWlinkBroadcastMinorVersion = 0;

        /// <summary>
        /// First firmware version with rxTime reporting of device
        /// </summary>
        private const int PulseDataDeviceRxTimeRequiredMajorVersion = 2;
        private const int PulseDataDeviceRxTimeRequiredMinorVersion = 0;

        /// <summary>
        /// First firmware version with device mode reporting of device
        /// </summary>
        private const int PulseDataDeviceModeMajorVersion = 2;
        private const int PulseDataDeviceModeMinorVersion = 0;

        internal enum LastActivities
        {
            ReadInformationError,
            WriteInformationSuccess,
            WriteInformationFailed,
            ReadConfigurationFailed,
            WriteConfigurationSuccess,
            WriteConfigurationFailed,
            PictureResetSuccess,
            PictureResetFailed,
            PictureDownloadSuccess,
            PictureDownloadFailed,
            UpdateSuccess,
            UpdateFailed,
            Nothing,
        }

        /// <summary>
        /// Each value's number is both its bit position in requiredUserActions and its priority in
        /// RequiredUserAction, lower meaning more urgent. Reordering or inserting values changes
        /// both, and the uint bitfield holds at most 32 actions.
        /// </summary>
        internal enum RequiredUserActions
        {
            /// <summary>
            /// Keeping this at position 0 keeps every other action on its current bit.
            /// </summary>
            ProductionWarning,  // not used anymore, for historical reasons first enum element
            RestartUpdate,
            RestartCommunication,
            RestartSettings,
            UpdateFirmware,
            Service,
            SwitchToSend,
            ConfigureLanguage,
            ReplaceBatteries,
            CalibrateCompass,
            /// <summary>
            /// Count of real actions and the scan bound of RequiredUserAction. It must stay after
            /// the last real action and before None.
            /// </summary>
            RequiredUserActionNumber,
            None,
        }

        /// <summary>
        /// Reset restores this default.
        /// </summary>
        LastActivities lastActivity = LastActivities.Nothing;

        // time of last update
        DateTime lastBeaconInfoUpdateTime = DateTime.MinValue;

        bool isVirtual;

        /// <summary>
        /// bitfield indicating required user actions (one bit per value of RequiredUserActions)
        /// </summary>
        uint requiredUserActions;

        BeaconConfig configuration;
        BeaconInformation information;
        TaldaLia.Scheduling.Tasks.TaskBeaconReadInformation taskReadInformation;
        TaldaLia.Scheduling.Tasks.TaskBeaconActivateWLink taskActivateWLink;
        DeviceConfig.ChangedDelegate changedDelegate;

        /// <summary>
        /// Creates a connected beacon
        /// </summary>
        /// <param name="macAddr">The MAC address of the beacon</param>
        public Beacon(uint macAddr)
        {
            this.isVirtual = false;
            this.MacAddr = macAddr;

            this.InitBeacon();
        }

        /// <summary>
        /// Creates a beacon
        /// </summary>
        /// <param name="macAddr">The MAC address of the beacon</param>
        /// <param name="isVirtual">Whether or not the beacon should be virtual</param>
        public Beacon(uint macAddr, bool isVirtual)
        {
            this.isVirtual = isVirtual;
            this.MacAddr = macAddr;

            this.InitBeacon();
        }

        /// <summary>
        /// Creates a virtual beacon
        /// </summary>
        public Beacon()
        {
            // MacAddr stays 0, so Model is Unknown and every model-based check fails.
            this.isVirtual = true;

            this.InitBeacon();
        }

        /// <summary>
        /// MAC address of beacon
        /// </summary>
        public uint MacAddr
        {
            get;
            private set;
        }

        /// <summary>
        /// Beacon model
        /// </summary>
        public DeviceModel Model
        {
            get
            {
                // Computed from MacAddr on every read and never stored.
                return MacToModel(MacAddr);
            }
        }

        /// <summary>
        /// index of the device in devices list, should not be used to identify devices
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Tells if the beacon has a configuration
        /// </summary>
        public bool HasConfiguration
        {
            // Always true, even while Configuration is null.
            get { return true; }
        }

        /// <summary>
        /// Whether or not the beacon is virtual.
        /// A virtual beacon is a beacon that is only dealt within the software.
        /// It is used for example when restoring a configuration.
        /// </summary>
        public bool IsVirtual
        {
            get { return this.isVirtual; }
            set { this.isVirtual = value; }
        }

        /// <summary>
        /// String representation of the beacon's MAC address
        /// </summary>
        public string MacAddrString
        {
            get { return Beacon.MacAddressToString(this.MacAddr); }
        }

        /// <summary>
        /// String representation of the aceons identifier.
        /// This value is displayed in several places within the user interface
        /// </summary>
        public string BeaconID
        {
            get { return Beacon.BuildBeaconId(this.MacAddr, this.Information.SerialNumber, this.Information.InventoryNumber); }
        }

        /// <summary>
        /// String representation of the beacon's serial number
        /// </summary>
        public string SerialNumberString
        {
            get { return this.Information.SerialNumber; }
        }

        /// <summary>
        /// String representation of the beacon's inventory number
        /// </summary>
        public string InventoryNumberString
        {
            get { return this.Information.InventoryNumber; }
        }

        /// <summary>
        /// Returns a configuration that can be used to configure the beacon
        /// </summary>
        public BeaconConfig Configuration
        {
            get { return this.configuration; }
            set
            {
                // The old configuration is unsubscribed first, so its later changes no longer
                // raise this beacon's ChangedEvent. The same stored changedDelegate is used for
                // both -= and +=, so removal matches the earlier subscription.
                if (this.configuration != null)
                {
                    this.configuration.ChangedEvent -= this.changedDelegate;
                }

                this.configuration = value;

                if (this.configuration != null)
                {
                    this.configuration.ChangedEvent += changedDelegate;
                }

                // Fires on every assignment, including null and the same object again.
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Returns current information about the beacon
        /// </summary>
        public BeaconInformation Information
        {
            get { return this.information; }
        }

        /// <summary>
        /// Reference to a beacon task that is marked as being able to read the beacon's information.
        /// This value is null if the beacon has no pending task.
        /// This value is set only by the scheduler
        /// </summary>
        public TaldaLia.Scheduling.Tasks.TaskBeaconReadInformation TaskReadInformation
        {
            get { return this.taskReadInformation; }
            set { this.taskReadInformation = value; }
        }

        /// <summary>
        /// Reference to a beacon task that represents an activation of wlink broadcast mode
        /// </summary>
        public TaldaLia.Scheduling.Tasks.TaskBeaconActivateWLink TaskActivateWLink
        {
            get { return this.taskActivateWLink; }
            set { this.taskActivateWLink = value; }
        }

        /// <summary>
        /// Gets the next action required on the device
        /// The result depends on the current context
        /// </summary>
        public RequiredUserActions RequiredUserAction
        {
            get
            {
                // The lowest set bit wins, so enum order is priority order: RestartUpdate (bit 1)
                // is reported before Service (bit 5) when both are set. Only bits below
                // RequiredUserActionNumber are scanned, and with none of them set the result is
                // None.
                for (int i = 0; i < (uint)Beacon.RequiredUserActions.RequiredUserActionNumber; ++i)
                {
                    if ((requiredUserActions & (1 << i)) != 0)
                    {
                        return (Beacon.RequiredUserActions)i;
                    }
                }

                return Beacon.RequiredUserActions.None;
            }
        }

        public bool Sending
        {
            get
            {
                // Only these four transmit modes count as sending; every other mode gives false.
                return this.information.Mode == BeaconInformation.Modes.TransmitNormal ||
                    this.information.Mode == BeaconInformation.Modes.TransmitAfterAvalancheShort ||
                    this.information.Mode == BeaconInformation.Modes.TransmitAfterAvalancheLong ||
                    this.information.Mode == BeaconInformation.Modes.TransmitRescue;
            }
        }

        public bool ServiceWarning
        {
            get
            {
                try
                {
                    // Time of day is dropped, so the comparison works per calendar day. The
                    // warning period defaults to 3 months when the setup key is missing.
                    DateTime now = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
                    TimeSpan span = Information.NextServiceDate - now;

                    int iWarningMonths;
                    if (!Setup.Configuration.GetInt("/Configuration/Test/NextService/WarningMonth", out iWarningMonths))
                    {
                        iWarningMonths = 3;
                    }

                    // Warns once the due date lies within the warning period. With 3 months, a
                    // device due in 2 months warns and one due in 4 does not. Any exception yields
                    // false, so the device reports no warning.
                    return now.AddMonths(iWarningMonths) >= Information.NextServiceDate;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        public bool ServiceAlert
        {
            get
            {
                try
                {
                    DateTime now = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));

                    // True on the due day itself and afterwards. With a non-negative warning
                    // period, this implies ServiceWarning as well.
                    return now >= Information.NextServiceDate;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Notifies about changes in the beacon.
        /// </summary>
        public delegate void ChangedDelegate(Beacon beacon);
        public event ChangedDelegate ChangedEvent;

        public LastActivities LastActivity
        {
            get
            {
                return this.lastActivity;
            }
            set
            {
                this.lastActivity = value;
                this.TriggerChanged();
            }
        }

        public DateTime LastBeaconInfoUpdateTime
        {
            get
            {
                return this.lastBeaconInfoUpdateTime;
            }
            set
            {
                this.lastBeaconInfoUpdateTime = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Resets the beacon. This resets the beacon's information and configuration
        /// </summary>
        public void Reset()
        {
            // Invalidated in place rather than replaced, which keeps the subscription from
            // InitBeacon. The Configuration setter unsubscribes the old configuration and raises
            // ChangedEvent. The remaining fields are set directly and one final event follows, so
            // listeners see at least two events per Reset.
            this.information.Invalidate();
            this.Configuration = null;
            this.requiredUserActions = 0;
            this.lastActivity = LastActivities.Nothing;
            this.lastBeaconInfoUpdateTime = DateTime.MinValue;

            TriggerChanged();
        }

        public void RequiredUserActionUpdate(RequiredUserActions action, bool required)
        {
            // The bit for action n is 1 << n, e.g. Service (5) gives 0x20. Bits at or above
            // RequiredUserActionNumber can be set here, but the getter never reports them.
            uint bitOfAction = (uint)1 << (int)action;

            // ChangedEvent fires only when the bit actually flips, so repeating the same request
            // raises no event.
            if (required)
            {
                if ((this.requiredUserActions & bitOfAction) == 0)
                {
                    this.requiredUserActions |= bitOfAction;
                    this.TriggerChanged();
                }
            }
            else
            {
                if ((this.requiredUserActions & bitOfAction) != 0)
                {
                    this.requiredUserActions &= ~bitOfAction;
                    this.TriggerChanged();
                }
            }
        }

        /// <summary>
        /// Uses the MAC address of a device to determine the model of the device
        /// </summary>
        /// <param name="macAddr">The MAC address</param>
        /// <returns>The model</returns>
        static public DeviceModel MacToModel(uint macAddr)
        {
            // Only the top 12 bits select the model. 0x4D212345 & 0xFFF00000 = 0x4D200000 gives
            // PrilanoS, 0x4D3xxxxx gives PrilanoB, and anything else, including the 0 of a
            // virtual beacon, gives Unknown.
            if ((macAddr & 0xFFF00000u) == 0x4D200000u)
            {
                return DeviceModel.PrilanoS;
            }
            else if ((macAddr & 0xFFF00000u) == 0x4D300000u)
            {
                return DeviceModel.PrilanoB;
            }

            return DeviceModel.Unknown;
        }

        static public bool CheckReadParameterProCheck(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(ProCheckRequiredMajorVersion, ProCheckRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckReadParameterShowMenuProCheck(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            // Shares the ProCheck constants with CheckReadParameterProCheck, so changing them
            // moves both checks.
            SwVersion minimalVersion = new SwVersion(ProCheckRequiredMajorVersion, ProCheckRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }
        static public bool CheckReadParameterShowMenuProSearch(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(ProSearchRequiredMajorVersion, ProSearchRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckReadParameterShowMenuAutoRevertToSend(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(AutoRevertToSendRequiredMajorVersion, AutoRevertToSendRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckReadParameterShowMenuAdvSearchSettings(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(AdvSearchSettingsRequiredMajorVersion, AdvSearchSettingsRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckReadParameterShowMenuGroupCheckMainMenu(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(GCMainMenuRequiredMajorVersion, GCMainMenuRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckReadParameterShowMenuSettingsMainMenu(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(SettingsMainMenuRequiredMajorVersion, SettingsMainMenuRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckToneOnlyMode(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(ToneOnlyModeRequiredMajorVersion, ToneOnlyModeRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        static public bool CheckAdvVitalDataSettings(SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion minimalVersion = new SwVersion(AdvVitalDatModeRequiredMajorVersion, AdvVitalDatModeRequiredMinorVersion);
            return swVersion.isHigherOrEqual(minimalVersion.Major, minimalVersion.Minor, minimalVersion.Build);
        }

        /// <summary>
        /// Checks whether the firmware on the beacon is considered outdated
        /// </summary>
        /// <returns>true if the firmware on the beacon is outdated</returns>
        public bool isFirmwareOutdated()
        {
            SwVersion deviceSwVersion = this.information.SwVersion;
            // With no known version or no known model, the firmware is reported as not outdated.
            if (deviceSwVersion == null)
            {
                return false;
            }

            SwVersion requiredVersion = GetRequiredOutdatedFirmware();
            if (requiredVersion == null)
            {
                return false;
            }

            return !deviceSwVersion.isHigherOrEqual(requiredVersion.Major, requiredVersion.Minor, requiredVersion.Build);
        }

        static public bool CheckFunctionTest(DeviceModel model, SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            SwVersion requiredVersion = GetRequiredFunctionTestFirmware(model);
            if (requiredVersion == null)
            {
                return false;
            }

            return (swVersion.isHigherOrEqual(requiredVersion.Major, requiredVersion.Minor, requiredVersion.Build));
        }

        static public bool CheckFunctionTestGoldenDevice(DeviceModel model, SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            // Only PrilanoS can pass the golden device check; PrilanoB and unknown models always
            // return false.
            switch (model)
            {
                case DeviceModel.PrilanoS:
                    return swVersion.Check(GoldenDeviceFunctionTestRequiredMajorVersion, GoldenDeviceFunctionTestRequiredMinorVersion);
                case DeviceModel.PrilanoB:
                    return false;
                default:
                    return false;
            }
        }

        static public bool CheckActivateWlinkBroadcast(DeviceModel model, SwVersion swVersion)
        {
            // The null check comes before the model switch, so even PrilanoB, which otherwise
            // always passes, fails without a known version.
            if (swVersion == null)
            {
                return false;
            }

            switch (model)
            {
                case DeviceModel.PrilanoS:
                    return swVersion.Check(PulseActivateWlinkBroadcastMajorVersion, PulseActivateWlinkBroadcastMinorVersion);
                case DeviceModel.PrilanoB:
                    return true;
                default:
                    return false;
            }
        }

        static public bool CheckDataDeviceRxTime(DeviceModel model, SwVersion swVersion)
        {
            // As in CheckActivateWlinkBroadcast, PrilanoB passes regardless of version, but only
            // once a version is known.
            if (swVersion == null)
            {
                return false;
            }

            switch (model)
            {
                case DeviceModel.PrilanoS:
                    return swVersion.Check(PulseDataDeviceRxTimeRequiredMajorVersion, PulseDataDeviceRxTimeRequiredMinorVersion);
                case DeviceModel.PrilanoB:
                    return true;
                default:
                    return false;
            }
        }

        static public bool CheckDataDeviceMode(DeviceModel model, SwVersion swVersion)
        {
            if (swVersion == null)
            {
                return false;
            }

            switch (model)
            {
                case DeviceModel.PrilanoS:
                    return swVersion.Check(PulseDataDeviceModeMajorVersion, PulseDataDeviceModeMinorVersion);
                case DeviceModel.PrilanoB:
                    return true;
                default:
                    return false;
            }
        }

        static public SwVersion GetRequiredFunctionTestFirmware(DeviceModel model)
        {
            switch (model)
            {
                case DeviceModel.PrilanoS:
                    return new SwVersion(BarrySFunctionTestRequiredMajorVersion, BarrySFunctionTestRequiredMinorVersion, BarryFunctionTestRequiredBuildVersion);
                case DeviceModel.PrilanoB:
                    // The PrilanoB requirement depends on Setup.Element2Supported: 2.0.0 when it
                    // is set, otherwise 1.0 build 0x325.
                    if (Setup.Element2Supported)
                        return new SwVersion(Element2FunctionTestRequiredMajorVersion, Element2FunctionTestRequiredMinorVersion, Element2FunctionTestRequiredBuildVersion);
                    else
                        return new SwVersion(ElementFunctionTestRequiredMajorVersion, ElementFunctionTestRequiredMinorVersion, ElementFunctionTestRequiredBuildVersion);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the lowest firmware version that is not considered outdated
        /// </summary>
        /// <returns>The lowest firmware version that is not considered outdated or null</returns>
        public SwVersion GetRequiredOutdatedFirmware()
        {
            switch (this.Model)
            {
                case DeviceModel.PrilanoS:
                    // On PrilanoS, hardware index 12 and later needs build 3005 of 3.40, while
                    // older or unknown hardware needs only 3.40.0. A HwIndex 12 device at 3.40
                    // build 2000 is therefore outdated, but a HwIndex 11 device at the same
                    // version is not.
                    if (this.information.HwVersion != null &&
                        this.information.HwVersion.HwIndex >= 12)
                    {
                        return new SwVersion(ConfigurationRequiredMajorVersion, ConfigurationRequiredMinorVersion, ConfigurationRequiredBuildVersionHW12plus);
                    }
                    else
                    {
                        return new SwVersion(ConfigurationRequiredMajorVersion, ConfigurationRequiredMinorVersion, ConfigurationRequiredBuildVersion);
                    }
                 
                case DeviceModel.PrilanoB:
                    // On PrilanoB the hardware threshold is index 9 with build 3079. A missing
                    // HwVersion again falls back to build 0.
                    if (this.information.HwVersion != null &&
                        this.information.HwVersion.HwIndex >= 9)
                    {
                        return new SwVersion(ConfigurationRequiredMajorVersion, ConfigurationRequiredMinorVersion, ConfigurationRequiredBuildVersionHW9);
                    }
                    else
                    {
                        return new SwVersion(ConfigurationRequiredMajorVersion, ConfigurationRequiredMinorVersion, ConfigurationRequiredBuildVersion);
                    }
                    
                // Unknown models, including virtual beacons with MAC 0, get null, which
                // isFirmwareOutdated treats as not outdated.
                default:
                    return null;
            }
        }
        public bool isFirmwareForThisDevice(BeaconFirmware fw)
        {
            
            // Newer hardware only accepts firmware whose metadata revision reaches the same build
            // threshold that GetRequiredOutdatedFirmware uses. The model must match in every
            // branch. A HwIndex 12 PrilanoS rejects a PrilanoS image with revision 3000.
            if (this.Model == DeviceModel.PrilanoS && this.information.HwVersion != null && this.information.HwVersion.HwIndex >= 12)
            { //if supported hw-version S12, initial HW supported version is 12 for the device
                return this.Model == fw.Model && fw.m_MetadataHeader.revision >= ConfigurationRequiredBuildVersionHW12plus;
            }
           else if (this.Model == DeviceModel.PrilanoB && this.information.HwVersion != null && this.information.HwVersion.HwIndex >= 9)
            {//if supported hw-version >= 9, initial HW supported version is 9 for the device
                return this.Model == fw.Model && fw.m_MetadataHeader.revision >= ConfigurationRequiredBuildVersionHW9;
            }
            else
            {
                return this.Model == fw.Model;
            }
        }

        /// <summary>
        /// Generates the string representation of the beacon
        /// </summary>
        /// <returns>the string representation of the beacon</returns>
        public override string ToString()
        {
            return "Beacon '" + this.BeaconID + "'";
        }

        /// <summary>
        /// Initializes the beacon
        /// </summary>
        private void InitBeacon()
        {
            // -1 marks a beacon that has not yet been placed in a devices list.
            this.Index = -1;
            this.taskReadInformation = null;
            this.taskActivateWLink = null;
            // The information object is created once and never replaced, so this subscription
            // lasts for the beacon's lifetime and Reset only invalidates it in place.
            this.information = new BeaconInformation();
            this.information.ChangedEvent += this.OnChangedHandler;
            // The field is set directly, bypassing the setter, so construction raises no
            // ChangedEvent. changedDelegate must be assigned before the setter is first used.
            this.configuration = null;
            this.changedDelegate = this.OnChangedHandler;
        }

        /// <summary>
        /// Triggers an event that notifies about changes in the beacon
        /// </summary>
        private void TriggerChanged()
        {
            // Handlers run synchronously on the caller's thread, before the setter or update
            // method returns.
            if (ChangedEvent != null)
            {
                ChangedEvent(this);
            }
        }

        /// <summary>
        /// Creates an id from the given mac address, serial number and inventory number
        /// </summary>
        /// <param name="macAddress">The mac address</param>
        /// <param name="serialNumber">The serial number</param>
        /// <param name="inventoryNumber">The inventory number</param>
        /// <returns>The id</returns>
        static public string BuildBeaconId(uint macAddress, string serialNumber, string inventoryNumber)
        {
            // build the Beacon ID
            string id = "";

            // The inventory number takes precedence over the serial number, and the MAC comes
            // last. Null and empty both count as absent, so a virtual beacon without numbers shows
            // "00:00:00:00".
            if (!string.IsNullOrEmpty(inventoryNumber))
            {
                id = inventoryNumber;
            }
            else if (!string.IsNullOrEmpty(serialNumber))
            {
                id = serialNumber;
            }
            else
            {
                id = Beacon.MacAddressToString(macAddress);
            }

            return id;
        }

        /// <summary>
        /// Converts the given MAC address into a string.
        /// The format of this string is "XX:XX:XX:XX"
        /// </summary>
        /// <param name="macAddress">The mac address to convert</param>
        /// <returns>The MAC address as a string</returns>
        public static string MacAddressToString(uint macAddress)
        {
            // Hex digits are left-padded to 8 and split into byte pairs from the right: 0x4D212345
            // gives "4D:21:23:45", and 0x1A2B gives "00:00:1A:2B". Each Insert counts from the
            // current end, which already includes the earlier colons, hence the offsets 2, 5 and
            // 8.
            string s = macAddress.ToString("X");
            try
            {
                s = "00000000".Substring(0, 8 - s.Length) + s;
                s = s.Insert(s.Length - 2, ":");
                s = s.Insert(s.Length - 5, ":");
                s = s.Insert(s.Length - 8, ":");
            }
            catch
            {
            }
            return s;
        }

        private void OnChangedHandler()
        {
            TriggerChanged();
        }
    }
}
