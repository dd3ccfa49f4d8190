using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    /// <summary>
    /// Keeps the last valid warranty and next service date read from each device (by serial
    /// number). When a later read finds the stored date faulty, the kept date is written back to
    /// the device.
    /// </summary>
    static class DateRestoreUtil
    {
        private const int CommandTimeout = 300;
        private const int CommandRetry = 8;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Dictionary<string, DateTime> warrantyDates = new Dictionary<string, DateTime>();
        private static readonly Dictionary<string, DateTime> nextServiceDates = new Dictionary<string, DateTime>();

        public static void checkForRestoration(CommandMeltafenMonGetWarrantyDate command, string serialNb, uint macAddr)
        {
            DateTime date;
            if (Check(warrantyDates, command.BeaconWarrantyDateFaulty, command.BeaconWarrantyDate, serialNb, out date))
            {
                log.WarnFormat("{0:X} - restoring warranty date {1:d}", macAddr, date);
                new CommandMeltafenMonSetWarrantyDate(macAddr, date).Execute(CommandTimeout, CommandRetry);
            }
        }

        public static void checkForRestoration(CommandMeltafenMonGetNextServiceDate command, string serialNb, uint macAddr)
        {
            DateTime date;
            if (Check(nextServiceDates, command.BeaconNextServiceDateFaulty, command.BeaconNextServiceDate, serialNb, out date))
            {
                log.WarnFormat("{0:X} - restoring next service date {1:d}", macAddr, date);
                new CommandMeltafenMonSetNextServiceDate(macAddr, date).Execute(CommandTimeout, CommandRetry);
            }
        }

        /// <summary>
        /// Keeps a valid date; true with the kept date when the read one is faulty and a date is
        /// kept for the serial number.
        /// </summary>
        private static bool Check(Dictionary<string, DateTime> dates, bool faulty, DateTime readDate, string serialNb, out DateTime date)
        {
            date = DateTime.MinValue;
            if (String.IsNullOrEmpty(serialNb))
                return false;
            lock (dates)
            {
                if (!faulty)
                {
                    dates[serialNb] = readDate;
                    return false;
                }
                return dates.TryGetValue(serialNb, out date);
            }
        }
    }
}
