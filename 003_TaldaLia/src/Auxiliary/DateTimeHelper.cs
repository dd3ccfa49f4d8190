using System;
using System.Globalization;

namespace TaldaLia.Auxiliary
{
    /// <summary>
    /// Date and time texts: fixed, culture independent forms for files, and the local short form
    /// for display. A fixed text that does not parse gives DateTime.MinValue.
    /// </summary>
    static class DateTimeHelper
    {
        private const string FixedDateFormat = "yyyy-MM-dd";
        private const string FixedTimeFormat = "HH:mm:ss";

        public static string DateToFixedString(DateTime date)
        {
            return date.ToString(FixedDateFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime FixedStringToDate(string text)
        {
            DateTime date;
            if (DateTime.TryParseExact(text, FixedDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            return DateTime.MinValue;
        }

        public static string TimeToString(DateTime time)
        {
            return time.ToString(FixedTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime StringToTime(string text)
        {
            DateTime time;
            if (DateTime.TryParseExact(text, FixedTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return time;
            return DateTime.MinValue;
        }

        public static string DateToLocalString(this DateTime date)
        {
            return date.ToShortDateString();
        }
    }
}
