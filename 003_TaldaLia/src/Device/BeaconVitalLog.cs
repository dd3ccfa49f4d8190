/*
 * Immutable record of three time spans and a 32-bit value. The constructor sets all four once, and
 * only the three spans can be read through properties.
 */
using System;

namespace TaldaLia.Device
{
    class BeaconVitalLog
    {
        readonly TimeSpan       deviceLifetime;
        readonly TimeSpan       burialDuration;
        readonly TimeSpan       vitalDuration;
        readonly uint           foo;

        public TimeSpan DeviceLifeTime
        {
            get { return deviceLifetime; }
        }

        public TimeSpan BurialDuration
        {
            get { return burialDuration; }
        }

        public TimeSpan VitalDuration
        {
            get { return vitalDuration; }
        }

        /// <summary>
        /// The spans are stored as given, with no check of their sign or of how they compare with
        /// each other.
        /// </summary>
        public BeaconVitalLog(TimeSpan deviceLifetime, TimeSpan burialDuration, TimeSpan vitalDuration,uint foo)
        {
            this.deviceLifetime = deviceLifetime;
            this.burialDuration = burialDuration;
            this.vitalDuration = vitalDuration;
            this.foo = foo;
        }
    }
}
