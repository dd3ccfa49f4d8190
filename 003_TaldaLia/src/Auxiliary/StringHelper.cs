using System;

namespace TaldaLia.Auxiliary
{
    static class StringHelper
    {
        /// <summary>
        /// Formats a duration as days, hours and minutes, e.g. "2d 03h 04m". The device counters
        /// count minutes (see CommandMeltafenMonGetDeviceLifeTime); valueInMinutes tells so.
        /// </summary>
        public static string SecondsToDaysHoursMinutes(uint value, bool valueInMinutes)
        {
            TimeSpan span = valueInMinutes ? TimeSpan.FromMinutes(value) : TimeSpan.FromSeconds(value);
            return String.Format("{0}d {1:D2}h {2:D2}m", (int)span.TotalDays, span.Hours, span.Minutes);
        }
    }
}
