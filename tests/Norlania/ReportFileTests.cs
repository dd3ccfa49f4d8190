using System;
using System.IO;
using Newtonsoft.Json.Linq;
using NORLANIA.FileHandling;
using NORLANIA.FunctionTest;
using NORLANIA.Models;
using NORLANIA.Stores;
using Xunit;

namespace Tests.Norlania
{
    // The report files as the update command and the finishing test step write them, read back as
    // the debug menu and the upload read them. (Their to_pdf reads App.ServiceManager and cannot
    // run under Mono.)
    public class ReportFileTests : IDisposable
    {
        private static readonly UserProfileData Operator = new UserProfileData { Name = "Anna", Email = "anna@example.org" };
        private readonly string _path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        private static Prilano2 Device() =>
            new Prilano2 { SerialNumber = "12345678", FirmwareVersionWithSVN = new BarryVersion(4, 20, 7) };

        public void Dispose() => File.Delete(_path);

        [Fact]
        public void UpdateReportIsWrittenAsJsonAndReadBack()
        {
            var report = new UpdateReportFile(Operator, Device());
            report.to_json(_path);
            UpdateReportFile loaded = UpdateReportFile.load(_path);
            JObject json = JObject.Parse(File.ReadAllText(_path));

            Assert.StartsWith("barryU__", loaded.ReportId);
            Assert.Equal(report.ReportDate.Date, loaded.ReportDate.Date);
            Assert.Equal("12345678", loaded.Serial);
            Assert.Equal(new BarryVersion(4, 20, 7), loaded.Prilano.FirmwareVersionWithSVN);
            Assert.Equal("Anna", loaded._operator.Name);
            Assert.False(json.IsTestReport());
            Assert.True(json.CheckValidReport());
        }

        // Each function-test step holds WPF brushes (TestStep), so no step loads under Mono: the
        // report carries the overall result its store holds.
        [Fact]
        public void TestReportIsWrittenAsJsonAndReadBack()
        {
            var steps = new TestStepStore { OverallState = TestState.FAILED };
            var report = new TestReportFile(Operator, Device(), new BLEStick(), new Tester2 { SerialNumber = "T-0042" }, steps);
            report.to_json(_path);
            TestReportFile loaded = TestReportFile.load(_path);
            JObject json = JObject.Parse(File.ReadAllText(_path));

            loaded.test_in_export_equal_check();
            Assert.StartsWith("barryT__", loaded.ReportId);
            Assert.Equal("12345678", loaded.Serial);
            Assert.Equal("T-0042", (string)json["Tester"]["SerialNumber"]);
            Assert.Equal((int)TestState.FAILED, (int)json["TestSteps"]["OverallState"]);
            Assert.True(json.IsTestReport());
            Assert.True(json.CheckValidReport());
        }
    }
}
