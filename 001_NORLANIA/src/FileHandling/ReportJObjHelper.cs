using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Checks and prepares a report read as JSON (TestReportFile or UpdateReportFile) before it is
    /// sent to the server.
    /// </summary>
    public static class ReportJObjHelper
    {
        /// <summary>
        /// Keys that every report of version 0 or later holds (the JsonProperty names of the report
        /// files).
        /// </summary>
        private static readonly string[] RequiredKeys = { "ReportId", "ReportVersion", "ReportDate", "Serial", "Prilano" };

        /// <summary>
        /// Only a test report holds the function-test steps.
        /// </summary>
        public static bool IsTestReport(this JObject report)
        {
            return report.ContainsKey("TestSteps");
        }

        /// <summary>
        /// Reports written before the format had a version carry none of the identity keys.
        /// </summary>
        public static bool IsOldReport(this JObject report)
        {
            return !report.ContainsKey("ReportVersion");
        }

        /// <summary>
        /// The file name "Test_report_yyyyMMdd_HHmmss_serial[_result].json" gives date and serial.
        /// </summary>
        public static JObject ConvertIntoZeroTestReportVersion(string fileName, JObject report)
        {
            return ConvertIntoZeroVersion(fileName, report, "Test_report_");
        }

        /// <summary>
        /// The file name "Update_report_yyyyMMdd_HHmmss_serial.json" gives date and serial.
        /// </summary>
        public static JObject ConvertIntoZeroUpdateReportVersion(string fileName, JObject report)
        {
            return ConvertIntoZeroVersion(fileName, report, "Update_report_");
        }

        /// <summary>
        /// An old report has no id of its own, so its file name (unique per report) becomes the id.
        /// Throws when the file name is not of the report's kind or holds no date and serial number.
        /// </summary>
        private static JObject ConvertIntoZeroVersion(string fileName, JObject report, string prefix)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string[] parts = name.Split('_');
            if (!name.StartsWith(prefix) || parts.Length < 5)
                throw new FormatException("Not a file name of this report kind with date and serial number: " + fileName);

            DateTime date = DateTime.ParseExact(parts[2] + parts[3], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            string serial = parts[4];

            JObject converted = (JObject)report.DeepClone();
            converted["ReportId"] = name;
            converted["ReportVersion"] = 0;
            converted["ReportDate"] = date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            converted["Serial"] = serial;
            return converted;
        }

        /// <summary>
        /// Every required key is present and not null.
        /// </summary>
        public static bool CheckValidReport(this JObject report)
        {
            foreach (string key in RequiredKeys)
            {
                if (report[key] == null || report[key].Type == JTokenType.Null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A copy without the operator's personal data (name, address, e-mail, phone).
        /// </summary>
        public static JObject RemoveUserData(this JObject report)
        {
            JObject stripped = (JObject)report.DeepClone();
            stripped.Remove("Operator");
            return stripped;
        }
    }
}
