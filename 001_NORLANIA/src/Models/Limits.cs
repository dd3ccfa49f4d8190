/*
 * Groups numeric limits, deltas and timing values as public auto-properties with no logic, so
 * callers can read or set them in any order. Nothing here checks that a Min stays below its Max.
 * Every property starts at zero until assigned, and each one's numeric type bounds what it can
 * store.
 */
using System;

namespace NORLANIA.Models
{
    public class Limits
    {
        /// <summary>
        /// Environment values per axis have only a maximum; this group has no minimum property.
        /// </summary>
        public UInt16 AntennaXEnvironmentValueMax { get; set; }
        public UInt16 AntennaYEnvironmentValueMax { get; set; }
        public UInt16 AntennaZEnvironmentValueMax { get; set; }

        /// <summary>
        /// Each axis keeps an Old and a current offset side by side, plus a Delta below. The class
        /// stores all three independently and never computes Delta from the other two.
        /// </summary>
        public UInt16 AntennaXOffsetValueOld { get; set; }
        public UInt16 AntennaXOffsetValue { get; set; }
        public UInt16 AntennaYOffsetValueOld { get; set; }
        public UInt16 AntennaYOffsetValue { get; set; }
        public UInt16 AntennaZOffsetValueOld { get; set; }
        public UInt16 AntennaZOffsetValue { get; set; }
        public UInt16 AntennaXDelta { get; set; }
        public UInt16 AntennaYDelta { get; set; }
        public UInt16 AntennaZDelta { get; set; }

        /// <summary>
        /// The _2 and _S2 suffixes give two separate Min/Max pairs, a pattern that repeats for the
        /// light sensor and LCD values.
        /// </summary>
        public UInt16 CurrentValueMin_2 { get; set; }
        public UInt16 CurrentValueMax_2 { get; set; }

        public UInt16 CurrentValueMin_S2 { get; set; }
        public UInt16 CurrentValueMax_S2 { get; set; }

        public UInt16 VoltageValueMax { get; set; }
        public UInt16 VoltageValueMin { get; set; }

        /// <summary>
        /// Rx values have a Min and a Max per axis, while Tx values carry only a Delta.
        /// </summary>
        public UInt16 AntennaXAntRxValueMax { get; set; }
        public UInt16 AntennaXAntRxValueMin { get; set; }
        public UInt16 AntennaYAntRxValueMax { get; set; }
        public UInt16 AntennaYAntRxValueMin { get; set; }
        public UInt16 AntennaZAntRxValueMax { get; set; }
        public UInt16 AntennaZAntRxValueMin { get; set; }
        public UInt16 AntennaXAntTxValueDelta { get; set; }
        public UInt16 AntennaYAntTxValueDelta { get; set; }
        public UInt16 AntennaZAntTxValueDelta { get; set; }

        /// <summary>
        /// Frequency limits are UInt32, so they can go past the 65535 ceiling of the UInt16
        /// properties.
        /// </summary>
        public UInt32 FrequencyValueMax { get; set; }
        public UInt32 FrequencyValueMin { get; set; }

        public UInt16 BacklightDeltaValueMax { get; set; }
        public UInt16 BacklightDeltaValueMin { get; set; }

        public UInt16 LightSensorEnvironmentValueMax { get; set; }
        public UInt16 LightSensorEnvironmentValueMin { get; set; }
        public UInt16 LightSensorEnvironmentTestEntryValueMin { get; set; }
        public UInt16 LightSensorCoveredThreshold { get; set; }
        public UInt16 LightSensorCoveredFactor { get; set; }
        public UInt16 LightSensorSYVALIXMinValue_2 { get; set; }
        public UInt16 LightSensorSYVALIXMinValue_S2 { get; set; }
        public UInt16 LightSensorSYVALIXMaxValue { get; set; }

        public UInt16 SENDLedDeltaValueMin { get; set; }
        public UInt16 SENDLedDeltaValueMax { get; set; }

        public UInt16 LCDDeltaValueMin_2 { get; set; }
        public UInt16 LCDDeltaValueMax_2 { get; set; }
        public UInt16 LCDDeltaValueMin_S2 { get; set; }
        public UInt16 LCDDeltaValueMax_S2 { get; set; }

        public UInt16 SpeakerValueMax { get; set; }
        public UInt16 SpeakerValueMin { get; set; }
        public UInt16 SpeakerTestEntryValueMin { get; set; }

        public UInt16 EarPhoneValueMax { get; set; }
        public UInt16 EarPhoneValueMin { get; set; }

        /// <summary>
        /// Acceleration differences use Int16, which allows negative bounds from -32768 to 32767. A
        /// pair such as Min -50 and Max 50 fits here but could not be stored in the UInt16 fields.
        /// </summary>
        public Int16 AccelerationXdiffValueMax { get; set; }
        public Int16 AccelerationXdiffValueMin { get; set; }
        public Int16 AccelerationYdiffValueMax { get; set; }
        public Int16 AccelerationYdiffValueMin { get; set; }
        public Int16 AccelerationZdiffValueMax { get; set; }
        public Int16 AccelerationZdiffValueMin { get; set; }

        /// <summary>
        /// Battery limits are also signed Int16.
        /// </summary>
        public Int16 BatteriesValueMax { get; set; }
        public Int16 BatteriesValueMin { get; set; }

        /// <summary>
        /// The time-valued properties carry no unit in their type; each is a bare UInt16 count up
        /// to 65535.
        /// </summary>
        public UInt16 DeviceOnTesterThreshold { get; set; }
        public UInt16 DeviceOffTesterThreshold { get; set; }
        public UInt16 TesterPowerCycleTime { get; set; }
        public UInt16 EnvironmentMeasureTime { get; set; }
        public UInt16 FrequencyMeasureTime { get; set; }
        public UInt16 ButtonTimeoutTime { get; set; }
        public UInt16 SpeakerMeasurementTime { get; set; }
        public UInt16 EarPhoneMeasureTime { get; set; }
        public UInt16 BluetoothSwitchTime { get; set; }
        public UInt16 SYVALIXShutdownTime { get; set; }
        public UInt16 SYVALIXStartUpTime { get; set; }

        /// <summary>
        /// The maintenance date bounds are UInt16 numbers, not DateTime values.
        /// </summary>
        public UInt16 MaintenanceDateMin { get; set; }
        public UInt16 MaintenanceDateMax { get; set; }
    }
}
