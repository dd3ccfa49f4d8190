/*
 * Holds one set of test limits for a device model, hardware version and software version. These
 * are paired minimum and maximum bounds for measured values, plus delta values and timing values.
 * Every bound is stored as given through a plain property, and nothing here checks that a minimum
 * stays at or below its maximum. Unset maximums start at their type's largest value, and unset
 * minimums start at zero or the signed minimum, so a range that is never filled in spans every
 * value of its type. ToString builds a label from the model and the two versions.
 */
using TaldaLia.Device;
using System;

namespace TaldaLia.Predefines
{
    class LimitSet
    {
        /// <summary>
        /// Model, SwVersion and HwVersion identify which device the limits belong to, and ToString
        /// reads them.
        /// </summary>
        public DeviceModel Model { get; set; }
        public SwVersion SwVersion { get; set; } 
        public BeaconHwVersion HwVersion { get; set; }
        /// <summary>
        /// Starts at zero through the constructor. Nothing else in this class reads it.
        /// </summary>
        public int DeviceServiceInterval { get; set; }
        /// <summary>
        /// Accepted range for the environment value. By default it runs from 0 to 65535, the full
        /// ushort span.
        /// </summary>
        public ushort EnvironmentValueMin 
        { 
            get 
            { 
                return environmentValueMin; 
            }
            set
            {
                environmentValueMin = value;
            }
        }
        public ushort EnvironmentValueMax 
        {
            get
            {
                return environmentValueMax;
            }
            set
            {
                environmentValueMax = value;
            }
        }
        /// <summary>
        /// Current range. Like every unsigned pair here, it defaults to 0 through 65535.
        /// </summary>
        public ushort CurrentValueMax 
        { 
            get
            {
                return currentValueMax;
            }
            set
            {
                currentValueMax = value;
            }
        }
        public ushort CurrentValueMin 
        {
            get
            {
                return currentValueMin;
            }
            set
            {
                currentValueMin = value;
            }
        }
        /// <summary>
        /// Voltage bounds are signed. MinVoltage and MaxVoltage each carry their own Max and Min
        /// pair, and both default to -32768 through 32767.
        /// </summary>
        public short MinVoltageValueMax 
        { 
            get
            {
                return minVoltageValueMax;
            }
            set
            {
                minVoltageValueMax = value;
            }
        }
        public short MinVoltageValueMin 
        { 
            get
            {
                return minVoltageValueMin;
            }
            set
            {
                minVoltageValueMin = value;
            }
        }
        public short MaxVoltageValueMax 
        { 
            get
            {
                return maxVoltageValueMax;
            }
            set
            {
                maxVoltageValueMax = value;
            }
        }
        public short MaxVoltageValueMin 
        { 
            get
            {
                return maxVoltageValueMin;
            }
            set
            {
                maxVoltageValueMin = value;
            }
        }
        /// <summary>
        /// Each of the X, Y and Z antennas has a receive range, and each defaults to the full
        /// ushort span.
        /// </summary>
        public ushort AntennaXAntRxValueMax 
        { 
            get
            {
                return antennaXAntRxValueMax;
            }
            set
            {
                antennaXAntRxValueMax = value;
            }
        }
        /// <summary>
        /// Transmit checks use a single delta value per antenna rather than a range, and each delta
        /// starts at 0.
        /// </summary>
        public ushort AntennaXAntTxValueDelta 
        { 
            get
            {
                return antennaXAntTxValueDelta;
            }
            set
            {
                antennaXAntTxValueDelta = value;
            }
        }
        public ushort AntennaYAntTxValueDelta 
        { 
            get
            {
                return antennaYAntTxValueDelta;
            }
            set
            {
                antennaYAntTxValueDelta = value;
            }
        }
        public ushort AntennaZAntTxValueDelta 
        { 
            get
            {
                return antennaZAntTxValueDelta;
            }
            set
            {
                antennaZAntTxValueDelta = value;
            }
        }
        public ushort AntennaXAntRxValueMin 
        { 
            get
            {
                return antennaXAntRxValueMin;
            }
            set
            {
                antennaXAntRxValueMin = value;
            }
        }
        public ushort AntennaYAntRxValueMax 
        { 
            get
            {
                return antennaYAntRxValueMax;
            }
            set
            {
                antennaYAntRxValueMax = value;
            }
        }
        public ushort AntennaYAntRxValueMin 
        { 
            get
            {
                return antennaYAntRxValueMin;
            }
            set
            {
                antennaYAntRxValueMin = value;
            }
        }
        public ushort AntennaZAntRxValueMax 
        { 
            get
            {
                return antennaZAntRxValueMax;
            }
            set
            {
                antennaZAntRxValueMax = value;
            }
        }
        public ushort AntennaZAntRxValueMin 
        { 
            get
            {
                return antennaZAntRxValueMin;
            }
            set
            {
                antennaZAntRxValueMin = value;
            }
        }
        /// <summary>
        /// Frequency uses uint, so its default range runs from 0 to 4294967295 rather than the
        /// ushort span.
        /// </summary>
        public uint FrequencyValueMax 
        { 
            get
            {
                return frequencyValueMax;
            }
            set
            {
                frequencyValueMax = value;
            }
        }
        public uint FrequencyValueMin 
        { 
            get
            {
                return frequencyValueMin;
            }
            set
            {
                frequencyValueMin = value;
            }
        }
        /// <summary>
        /// Backlight, light sensor and sender LED values use delta or environment ranges with the
        /// same 0 to 65535 defaults.
        /// </summary>
        public ushort BacklightDeltaValueMax 
        { 
            get
            {
                return backlightDeltaValueMax;
            }
            set
            {
                backlightDeltaValueMax = value;
            }
        }
        public ushort BacklightDeltaValueMin 
        { 
            get
            {
                return backlightDeltaValueMin;
            }
            set
            {
                backlightDeltaValueMin = value;
            }
        }
        public ushort LightSensorEnvironmentValueMax 
        { 
            get
            {
                return lightSensorEnvironmentValueMax;
            }
            set
            {
                lightSensorEnvironmentValueMax = value;
            }
        }
        public ushort LightSensorEnvironmentValueMin 
        { 
            get
            {
                return lightSensorEnvironmentValueMin;
            }
            set
            {
                lightSensorEnvironmentValueMin = value;
            }
        }
        public ushort LightSensorDeltaValueMax 
        { 
            get
            {
                return lightSensorDeltaValueMax;
            }
            set
            {
                lightSensorDeltaValueMax = value;
            }
        }
        public ushort LightSensorDeltaValueMin 
        { 
            get
            {
                return lightSensorDeltaValueMin;
            }
            set
            {
                lightSensorDeltaValueMin = value;
            }
        }
        public ushort SenderLedDeltaValueMax 
        { 
            get
            {
                return senderLedDeltaValueMax;
            }
            set
            {
                senderLedDeltaValueMax = value;
            }
        }
        public ushort SenderLedDeltaValueMin 
        { 
            get
            {
                return senderLedDeltaValueMin;
            }
            set
            {
                senderLedDeltaValueMin = value;
            }
        }
        /// <summary>
        /// Speaker and earphone ranges follow the same unsigned pattern and defaults.
        /// </summary>
        public ushort SpeakerValueMax 
        { 
            get
            {
                return speakerValueMax;
            }
            set
            {
                speakerValueMax = value;
            }
        }
        public ushort SpeakerValueMin 
        { 
            get
            {
                return speakerValueMin;
            }
            set
            {
                speakerValueMin = value;
            }
        }
        public ushort EarPhoneValueMax 
        { 
            get
            {
                return earPhoneValueMax;
            }
            set
            {
                earPhoneValueMax = value;
            }
        }
        public ushort EarPhoneValueMin 
        { 
            get
            {
                return earPhoneValueMin;
            }
            set
            {
                earPhoneValueMin = value;
            }
        }
        /// <summary>
        /// Acceleration difference ranges per axis are signed, so a bound may be negative. The
        /// defaults span -32768 through 32767.
        /// </summary>
        public short AccelerationXdiffValueMax 
        { 
            get
            {
                return accelerationXdiffValueMax;
            }
            set
            {
                accelerationXdiffValueMax = value;
            }
        }
        public short AccelerationXdiffValueMin 
        { 
            get
            {
                return accelerationXdiffValueMin;
            }
            set
            {
                accelerationXdiffValueMin = value;
            }
        }
        public short AccelerationYdiffValueMax 
        { 
            get
            {
                return accelerationYdiffValueMax;
            }
            set
            {
                accelerationYdiffValueMax = value;
            }
        }
        public short AccelerationYdiffValueMin 
        { 
            get
            {
                return accelerationYdiffValueMin;
            }
            set
            {
                accelerationYdiffValueMin = value;
            }
        }
        public short AccelerationZdiffValueMax 
        { 
            get
            {
                return accelerationZdiffValueMax;
            }
            set
            {
                accelerationZdiffValueMax = value;
            }
        }
        public short AccelerationZdiffValueMin 
        { 
            get
            {
                return accelerationZdiffValueMin;
            }
            set
            {
                accelerationZdiffValueMin = value;
            }
        }
        /// <summary>
        /// The battery range is also signed and uses the same full short defaults.
        /// </summary>
        public short BatteriesValueMax 
        { 
            get
            {
                return batteriesValueMax;
            }
            set
            {
                batteriesValueMax = value;
            }
        }
        public short BatteriesValueMin 
        { 
            get
            {
                return batteriesValueMin;
            }
            set
            {
                batteriesValueMin = value;
            }
        }
        /// <summary>
        /// Timing values are single ushorts that start at 0, and this class fixes no unit for them.
        /// </summary>
        public ushort TesterPowerCycleTime 
        { 
            get
            {
                return testerPowerCycleTime;
            }
            set
            {
                testerPowerCycleTime = value;
            }
        }
        public ushort EnvironmentMeasureTime 
        { 
            get
            {
                return environmentMeasureTime;
            }
            set
            {
                environmentMeasureTime = value;
            }
        }
        public ushort FrequencyMeasureTime 
        { 
            get
            {
                return frequencyMeasureTime;
            }
            set
            {
                frequencyMeasureTime = value;
            }
        }
        public ushort ButtonTimeoutTime 
        { 
            get
            {
                return buttonTimeoutTime;
            }
            set
            {
                buttonTimeoutTime = value;
            }
        }
        public ushort SpeakerMeasureTime 
        { 
            get
            {
                return speakerMeasureTime;
            }
            set
            {
                speakerMeasureTime = value;
            }
        }
        public ushort EarPhoneMeasureTime 
        { 
            get
            {
                return earPhoneMeasureTime;
            }
            set
            {
                earPhoneMeasureTime = value;
            }
        }
        /// <summary>
        /// The setter stores any ushort as given, like every timing value above.
        /// </summary>
        public ushort WlinkSwitchTime 
        { 
            get
            {
                return wlinkSwitchTime;
            }
            set
            {
                wlinkSwitchTime = value;
            }
        }


        /// <summary>
        /// Backing fields for the properties. A field without an initializer starts at 0, so every
        /// unsigned minimum begins at the bottom of its type.
        /// </summary>
        private ushort environmentValueMin;
        /// <summary>
        /// Maximum fields start at their type's MaxValue, so an upper bound that was never set
        /// admits every value.
        /// </summary>
        private ushort environmentValueMax = UInt16.MaxValue;
        private ushort currentValueMax = UInt16.MaxValue;
        private ushort currentValueMin;
        /// <summary>
        /// Signed pairs start at Int16.MaxValue and Int16.MinValue, covering the whole short range.
        /// </summary>
        private short minVoltageValueMax = Int16.MaxValue;
        private short minVoltageValueMin = Int16.MinValue;
        private short maxVoltageValueMax = Int16.MaxValue;
        private short maxVoltageValueMin = Int16.MinValue;
        private ushort antennaXAntRxValueMax = UInt16.MaxValue;
        private ushort antennaXAntRxValueMin;
        private ushort antennaYAntRxValueMax = UInt16.MaxValue;
        private ushort antennaYAntRxValueMin;
        private ushort antennaZAntRxValueMax = UInt16.MaxValue;
        private ushort antennaZAntRxValueMin;
        /// <summary>
        /// Delta fields have no initializer and so start at 0, unlike the maximum fields.
        /// </summary>
        private ushort antennaXAntTxValueDelta;
        private ushort antennaYAntTxValueDelta;
        private ushort antennaZAntTxValueDelta;
        /// <summary>
        /// The frequency pair is the only uint range, so its maximum uses UInt32.MaxValue.
        /// </summary>
        private uint frequencyValueMax = UInt32.MaxValue;
        private uint frequencyValueMin;
        private ushort backlightDeltaValueMax = UInt16.MaxValue;
        private ushort backlightDeltaValueMin;
        private ushort lightSensorEnvironmentValueMax = UInt16.MaxValue;
        private ushort lightSensorEnvironmentValueMin;
        private ushort lightSensorDeltaValueMax = UInt16.MaxValue;
        private ushort lightSensorDeltaValueMin;
        private ushort senderLedDeltaValueMax = UInt16.MaxValue;
        private ushort senderLedDeltaValueMin;
        private ushort speakerValueMax = UInt16.MaxValue;
        private ushort speakerValueMin;
        private ushort earPhoneValueMax = UInt16.MaxValue;
        private ushort earPhoneValueMin;
        private short accelerationXdiffValueMax = Int16.MaxValue;
        private short accelerationXdiffValueMin = Int16.MinValue;
        private short accelerationYdiffValueMax = Int16.MaxValue;
        private short accelerationYdiffValueMin = Int16.MinValue;
        private short accelerationZdiffValueMax = Int16.MaxValue;
        private short accelerationZdiffValueMin = Int16.MinValue;
        private short batteriesValueMax = Int16.MaxValue;
        private short batteriesValueMin = Int16.MinValue;
        /// <summary>
        /// Timing fields also start at 0 until they are set.
        /// </summary>
        private ushort testerPowerCycleTime;
        private ushort environmentMeasureTime;
        private ushort frequencyMeasureTime;
        private ushort buttonTimeoutTime;
        private ushort speakerMeasureTime;
        private ushort earPhoneMeasureTime;
        private ushort wlinkSwitchTime;

        /// <summary>
        /// Only the service interval is set here. All limits keep their field defaults, and Model,
        /// SwVersion and HwVersion are left as their default values.
        /// </summary>
        public LimitSet(){
            this.DeviceServiceInterval = 0;
        }


        /// <summary>
        /// Builds the model text in upper case, then " HW " with the hardware version, then " SW "
        /// with major and minor. For example, a software version of Major 2 and Minor 5 ends the
        /// label with "SW 2.05".
        /// </summary>
        public override string ToString()
        {
            string ret = "";
            ret += this.Model.ToString().ToUpper() + " HW ";
            ret += this.HwVersion.ToString();
            // Reads Major and Minor directly instead of calling the version's ToString, padding
            // Minor to two digits.
            ret += " SW " + this.SwVersion.Major.ToString() + "." + this.SwVersion.Minor.ToString("D2");
            return ret;
        }
   }
}
