using System;

namespace NORLANIA.Util
{
    public static class UtcDateTime
    {
        // Current UTC time as DateTime
        public static DateTime Now() => DateTime.UtcNow;

        // Current UTC time as Unix seconds
        public static long NowUnixSeconds()
        {
            return ToUnixTimeSeconds(Now());
        }

        // Current UTC time as Unix milliseconds
        public static long NowUnixMilliseconds()
        {
            return ToUnixMilliseconds(Now());
        }

        // Convert a DateTime (assumed UTC) to Unix seconds
        public static long ToUnixTimeSeconds(DateTime utcDateTime)
        {
            // An Unspecified kind is taken as already UTC and is not shifted. A Local kind is
            // converted.
            var dto = new DateTimeOffset(utcDateTime.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)
                : utcDateTime.ToUniversalTime());
            return dto.ToUnixTimeSeconds();
        }

        // Convert a DateTime (assumed UTC) to Unix milliseconds
        public static long ToUnixMilliseconds(DateTime utcDateTime)
        {
            var dto = new DateTimeOffset(utcDateTime.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)
                : utcDateTime.ToUniversalTime());
            return dto.ToUnixTimeMilliseconds();
        }

        // Convert Unix timestamp in milliseconds to UTC DateTime
        public static DateTime FromUnixMillisecond(long utcUnixMillisecond)
        {
            // The result has Kind Utc. Values outside the years 1 to 9999 throw
            // ArgumentOutOfRangeException.
            return DateTimeOffset.FromUnixTimeMilliseconds(utcUnixMillisecond).UtcDateTime;
        }

        // Convert a local DateTime to UTC DateTime
        public static DateTime ToUtc(DateTime localDateTime)
        {
            // ConvertTimeToUtc treats an Unspecified kind as local time.
            return localDateTime.Kind == DateTimeKind.Utc
                 ? localDateTime
                 : TimeZoneInfo.ConvertTimeToUtc(localDateTime);
        }

        // Convert a UTC DateTime to local DateTime
        public static DateTime ToLocal(DateTime utcDateTime)
        {
            // ConvertTimeFromUtc treats an Unspecified kind as UTC.
            return utcDateTime.Kind == DateTimeKind.Local
                 ? utcDateTime
                 : TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, TimeZoneInfo.Local);
        }

        // Format UTC DateTime as string
        public static string ToUtcString(DateTime utcDateTime, string format = "yyyy-MM-dd HH:mm:ss.fff")
        {
            // ToUniversalTime treats an Unspecified kind as local, unlike ToUnixTimeSeconds, which
            // takes it as UTC.
            return utcDateTime.ToUniversalTime().ToString(format);
        }

        // Format UTC DateTime as string
        public static string ToUtcString(long utcUnixMillisecond, string format = "yyyy-MM-dd HH:mm:ss.fff")
        {
            // Convert Unix milliseconds to DateTime
            return ToUtcString(FromUnixMillisecond(utcUnixMillisecond), format);
        }

        // Format local DateTime as string
        public static string ToLocalString(DateTime utcDateTime, string format = "yyyy-MM-dd HH:mm:ss.fff")
        {
            // ToLocalTime treats an Unspecified kind as UTC.
            return utcDateTime.ToLocalTime().ToString(format);
        }

        // Format local DateTime as string
        public static string ToLocalString(long utcUnixMillisecond, string format = "yyyy-MM-dd HH:mm:ss.fff")
        {
            // Convert Unix milliseconds to DateTime
            return ToLocalString(FromUnixMillisecond(utcUnixMillisecond), format);
        }
    }
}
