namespace TaldaLia.Device
{
    /// <summary>
    /// Radio settings of the dongle and the serial number of the golden device. The enum values
    /// go on the wire as bytes; their numbers are set by the dongle firmware and are not given by
    /// the code, so plain consecutive values are used.
    /// </summary>
    internal class DongleConfig : DeviceConfig
    {
        /// <summary>
        /// Region of the W-Link MAC (DC_WLINK_MAC). Stored in the settings by name.
        /// </summary>
        internal enum WlinkMacs { RegionEu, RegionUs, EU868 }

        /// <summary>
        /// Channel prioritisation (DC_WLINK_CHANNEL).
        /// </summary>
        internal enum WlinkChannels { RegionEuNormal }

        /// <summary>
        /// Power saving of the W-Link module (DC_WLINK_POWER).
        /// </summary>
        internal enum WlinkPowers { High }

        /// <summary>
        /// Operating mode of the dongle (DC_MODE).
        /// </summary>
        internal enum Modes { Normal }

        /// <summary>
        /// Boot mode (DC_BOOT_MODE).
        /// </summary>
        internal enum WlinkBootMode { DongleBootDisabled, DongleBootEnabled }

        /// <summary>
        /// Update procedure (DC_UPDATE_FAST).
        /// </summary>
        internal enum WlinkFastMode { Disabled, Enabled }

        private Modes mode;
        private WlinkPowers wlinkPower;
        private WlinkMacs wlinkMac;
        private WlinkChannels wlinkChannel;
        private string goldenDeviceSerialNb;

        public Modes Mode
        {
            get { return this.mode; }
            set { this.mode = value; this.TriggerChanged(); }
        }

        public WlinkPowers WlinkPower
        {
            get { return this.wlinkPower; }
            set { this.wlinkPower = value; this.TriggerChanged(); }
        }

        public WlinkMacs WlinkMac
        {
            get { return this.wlinkMac; }
            set { this.wlinkMac = value; this.TriggerChanged(); }
        }

        public WlinkChannels WlinkChannel
        {
            get { return this.wlinkChannel; }
            set { this.wlinkChannel = value; this.TriggerChanged(); }
        }

        public string GoldenDeviceSerialNb
        {
            get { return this.goldenDeviceSerialNb; }
            set { this.goldenDeviceSerialNb = value; this.TriggerChanged(); }
        }
    }
}
