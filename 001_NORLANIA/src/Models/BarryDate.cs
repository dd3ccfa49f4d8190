/*
 * Wraps a DateTime built from Unix seconds, a date string, a calendar date or eight ASCII digits
 * in day-month-year order. Equality compares only the DateTime, and JSON goes through the attached
 * converter. EMPTY and the numeric constructors produce UTC values.
 */
using NORLANIA.Stores;
using NORLANIA.Util;
using Newtonsoft.Json;
using System;

namespace NORLANIA.Models
{
    [JsonConverter(typeof(BarryDateJSONConverter))]
    public class BarryDate
    {
        public static readonly BarryDate EMPTY = new BarryDate(1970, 1, 1);

        public readonly DateTime Date;

        public BarryDate()
        {
            // DateTime.Now has Local kind, unlike the UTC values of the numeric constructors, so
            // getTimestamp applies the local offset for it.
            Date = DateTime.Now;
        }

        /// <summary>
        /// Takes Unix seconds. The DateTime taken from DateTimeOffset has Utc kind and
        /// shows UTC clock time.
        /// </summary>
        public BarryDate(long unix_timestamp)
        {
            Date = DateTimeOffset.FromUnixTimeSeconds(unix_timestamp).UtcDateTime;
        }


        public BarryDate(int year, int month, int day)
        {
            Date = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
        }

        public BarryDate(byte[] data)
        {
            if (data.Length != 8)
            {
                throw new ArgumentException("Length of date must be 8.");
            }
            for (int i = 0; i < data.Length; i++)
            {
                // Subtracts in place, so the caller's array holds digit values afterwards; example
                // "24122023" gives day 24, month 12, year 2023, and an impossible date makes
                // DateTime throw.
                data[i] -= (byte)'0';
            }

            var Day = data[0] * 10 + data[1];
            var Month = data[2] * 10 + data[3];
            var Year = data[4] * 1000 + data[5] * 100 + data[6] * 10 + data[7];
            Date = new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Utc);
        }

        public BarryDate(string date)
        {
            // DateTime.Parse uses the current culture and throws FormatException on unreadable
            // text.
            Date = DateTime.Parse(date);
        }

        public BarryDate(DateTime date)
        {
            Date = date;
        }

        public long getTimestamp()
        {
            // For Utc kind the offset is zero; Local and Unspecified kinds are converted using the
            // machine's local offset.
            DateTimeOffset dt = new DateTimeOffset(Date);
            return dt.ToUnixTimeSeconds();
        }

        public string format(string s = "yyyy-MM-dd HH:mm:ss")
        {
            return Date.ToString(s);
        }

        public override string ToString()
        {
            return format("yyyy-MM-dd");
        }

        public BarryDate Clone()
        {
            // Returning this works because Date is readonly, so an instance never changes.
            return this;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is BarryDate dt)
            {
                // Return true if the fields match:
                return  Date.Equals(dt.Date);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
