/*
 * Supplies the Limits object of test thresholds and timings, filled with fixed defaults when the
 * store is built, and raises CurrentLimitsChanged whenever CurrentLimits is assigned.
 */
using System;
using NORLANIA.Models;

namespace NORLANIA.Stores
{
    public class LimitsStore
    {
        private Limits _currentLimits;

        public event Action CurrentLimitsChanged;

        public Limits CurrentLimits
        {
            get => _currentLimits;
            set
            {
                // Editing a field of the current Limits in place raises no event; only assignment
                // through this setter notifies listeners.
                _currentLimits = value;
                CurrentLimitsChanged?.Invoke();
            }
        }

        public LimitsStore()
        {
            // Defaults are plain numbers with no units given here. Most come as Min/Max pairs with
            // Min below Max, such as VoltageValueMin 2960 and VoltageValueMax 3120. Each antenna
            // offset has an Old value beside the current one, and names ending _2 and _S2 keep
            // separate values under the same limit name.
            _currentLimits = new Limits()
            {
                SpeakerMeasurementTime = 1000,
                EnvironmentMeasureTime = 1400,
                SYVALIXShutdownTime = 4000,
                SYVALIXStartUpTime = 4000,

                MaintenanceDateMin = 90,
                MaintenanceDateMax = 1095,
                
                AntennaXEnvironmentValueMax = 4000,
                AntennaYEnvironmentValueMax = 3000,
                AntennaZEnvironmentValueMax = 400,

                AntennaXOffsetValueOld = 6536,
                AntennaXOffsetValue = 15667,
                AntennaYOffsetValueOld = 5127,
                AntennaYOffsetValue = 9526,
                AntennaZOffsetValueOld = 4591,
                AntennaZOffsetValue = 4273,

                AntennaXDelta = 3000,
                AntennaYDelta = 2600,
                AntennaZDelta = 1000,

                SpeakerTestEntryValueMin = 2400,
                SpeakerValueMin = 2700,
                SpeakerValueMax = 30000,

                LightSensorCoveredFactor = 8,
                LightSensorSYVALIXMinValue_2 = 600,
                LightSensorSYVALIXMinValue_S2 = 300,
                LightSensorSYVALIXMaxValue = 60000,
                LightSensorEnvironmentTestEntryValueMin = 110,
                LightSensorEnvironmentValueMin = 100,
                LightSensorEnvironmentValueMax = 2500,

                DeviceOnTesterThreshold = 150,
                DeviceOffTesterThreshold = 32,

                VoltageValueMin = 2960,
                VoltageValueMax = 3120,

                FrequencyValueMin = 456960,
                FrequencyValueMax = 457040,

                CurrentValueMin_2 = 34,
                CurrentValueMax_2 = 43,
                CurrentValueMin_S2 = 41,
                CurrentValueMax_S2 = 50,

                SENDLedDeltaValueMin = 55,
                SENDLedDeltaValueMax = 89,

                LCDDeltaValueMin_2 = 8,
                LCDDeltaValueMax_2 = 22,
                LCDDeltaValueMin_S2 = 66,
                LCDDeltaValueMax_S2 = 90,
            };
        }
    }
}
