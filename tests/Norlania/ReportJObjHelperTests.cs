using NORLANIA.FileHandling;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Norlania
{
    // Before a report file is uploaded: its kind is checked, an old one converted, it is validated
    // and the operator's data is removed.
    public class ReportJObjHelperTests
    {
        /// <summary>
        /// The smallest report that passes CheckValidReport: ID, version, date, serial, Prilano and
        /// TestSteps are all present.
        /// </summary>
        private static JObject Report() => JObject.Parse(@"{
            ""ReportId"": ""T1234567890ABCDEFGHIJ"", ""ReportVersion"": 1, ""ReportDate"": ""2024-01-31T11:00:00Z"",
            ""Operator"": { ""Name"": ""Anna"", ""Email"": ""anna@example.org"" },
            ""Serial"": ""12345678"", ""Prilano"": { ""SerialNumber"": ""12345678"" },
            ""Tester"": {}, ""TestSteps"": { ""List"": [] } }");

        [Fact]
        public void ValidTestReportIsAcceptedAndSentWithoutUserData()
        {
            JObject report = Report();
            Assert.True(report.IsTestReport());
            Assert.False(report.IsOldReport());
            Assert.True(report.CheckValidReport());

            // RemoveUserData returns a copy without Operator, and the original keeps it, as the
            // last assert checks.
            JObject sent = report.RemoveUserData();
            Assert.Null(sent["Operator"]);
            Assert.Equal("12345678", (string)sent["Serial"]);
            Assert.NotNull(report["Operator"]);
        }

        [Fact]
        public void OldReportIsConvertedFromItsFileName()
        {
            JObject old = Report();
            foreach (string key in new[] { "ReportId", "ReportVersion", "ReportDate", "Serial" })
                old.Remove(key);
            Assert.True(old.IsOldReport());
            Assert.False(old.CheckValidReport());

            // The converted report takes its ID from the file name without .json, takes its serial
            // from the name, and gets version 0.
            JObject converted = ReportJObjHelper.ConvertIntoZeroTestReportVersion("Test_report_20240131_120000_12345678_PASSED.json", old);
            Assert.Equal(0, (int)converted["ReportVersion"]);
            Assert.Equal("12345678", (string)converted["Serial"]);
            Assert.Equal("Test_report_20240131_120000_12345678_PASSED", (string)converted["ReportId"]);
            Assert.True(converted.CheckValidReport());
        }

        [Fact]
        public void BrokenReportsAreRefused()
        {
            JObject report = Report();
            // The key is still present, but a null Prilano fails validation.
            report["Prilano"] = null;
            Assert.False(report.CheckValidReport());

            JObject update = Report();
            update.Remove("TestSteps");
            Assert.False(update.IsTestReport());
            // An update report is converted neither from a test-report name nor from a name whose
            // parts do not fit.
            Assert.ThrowsAny<System.Exception>(() => ReportJObjHelper.ConvertIntoZeroUpdateReportVersion("Test_report_20240131_120000_12345678.json", update));
            Assert.ThrowsAny<System.Exception>(() => ReportJObjHelper.ConvertIntoZeroUpdateReportVersion("Update_report_2024_x_12345678.json", update));
        }
    }
}
