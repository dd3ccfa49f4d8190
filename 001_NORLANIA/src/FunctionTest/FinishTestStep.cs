/*
 * Builds the test report at the end of a run. Activate stores the overall result and builds a
 * TestReportFile from the user profile, tested device, BLE stick, tester and step store. It writes
 * the report as JSON and PDF under a timestamped name in the configured folder, starts a server
 * upload without awaiting it, and opens the PDF if configured. The upload strips user data, may
 * send service dates at Developer licence level or above, and moves the JSON into an uploaded
 * subfolder on an OK reply.
 */
using System;
using System.Net;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NORLANIA.Server;
using NORLANIA.Models;
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.Commands;
using NORLANIA.Stores;
using NORLANIA.license;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class FinishTestStep : FinishingTestSteps
    {
        private TestStepStore _testStepStore;
        private BLEStickStore _bleStickStore;
        private Tester2Store _tester2Store;
        private ContextStore _contextStore;

        public FinishTestStep() : base(TranslationSource.Instance["xf290_finish"])
        {
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
            _bleStickStore = App.ServiceManager.RequestServiceOfType<BLEStickStore>();
            _tester2Store = App.ServiceManager.RequestServiceOfType<Tester2Store>();
            _contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
        }

        /// <summary>
        /// Excluded from JSON serialisation; it holds the report path without an extension.
        /// </summary>
        [JsonIgnore]
        public string GeneratedTestReportPDFPath { get; set; }

        public override void Activate()
        {
            base.Activate();
            // The step is left ACTIVE_SKIPPABLE; it never sets PASSED itself.
            State = TestState.ACTIVE_SKIPPABLE;

            // Set before the TestReportFile is built from the store.
            _testStepStore.OverallState = _testStepStore.GetTestResult();
            TestReportFile report_file = new TestReportFile(_contextStore.Settings.user_profile, _testStepStore.ActiveTestedPrilano, _bleStickStore.CurrentBLEStick, _tester2Store.CurrentTester2, _testStepStore);

            //Generate Report File Path
            string dateString = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // The name follows the pattern Test_report_<yyyyMMdd_HHmmss>_<serial>_<result>, for
            // example with a result of PASSED at the end. The extensions .json and .pdf are
            // appended later.
            string json_file_path = "Test_report_" + dateString + "_" + _testStepStore.ActiveTestedPrilano.SerialNumber + "_" + _testStepStore.GetTestResult().ToString();
            json_file_path = Path.Combine(_contextStore.Settings.inSettingsStoredTestReportPath, json_file_path);
            GeneratedTestReportPDFPath = json_file_path;

            try
            {
                // TestReport will be moved during active processing => Loading the json again instead of using the already deserialized file.
                TestReportFile loaded_report_file = TestReportFile.load_from_json(report_file.to_json_string());
                // The JSON file is written from report_file, while the PDF is rendered from the
                // copy reloaded before the write.
                report_file.to_json(json_file_path + ".json");
                loaded_report_file.to_pdf(json_file_path + ".pdf");
                // This async void method parses the JSON before its first await, so a parse
                // exception reaches the catch here. Later upload errors are only logged inside it.
                TryUpdateServiceToServer(json_file_path + ".json", report_file.to_json_string());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                MessageBox.Show(TranslationSource.Instance["xf294_finish_error"] + "\r\n\r\n" + ex.Message, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // This runs even if writing the report failed. Process.Start then throws for the
            // missing file, and the message shows the full path.
            if (_contextStore.Settings.auto_open_test_report)
            {
                string path = GeneratedTestReportPDFPath + ".pdf";
                try
                {
                    Process.Start(path);

                    // Replace clock icon with a green tick to symbolize the test is finished.
                    _testStepStore.ActiveTestStep.Icon = "check_circle";
                    // If the FlatNephritis resource is not a SolidColorBrush, the as cast yields
                    // null.
                    _testStepStore.ActiveTestStep.IconColor = Application.Current.Resources["FlatNephritis"] as System.Windows.Media.SolidColorBrush;
                }
                catch (Exception _)
                {
                    MessageBox.Show(TranslationSource.Instance["xf294_finish_error"] + "\r\n\r\n" + "Full Path:\r\n" + path, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// It returns to Activate at its first await; its own failures after that point are caught
        /// and written to the console.
        /// </summary>
        private async void TryUpdateServiceToServer(string filePath, string json_content)
        {
            // Without an active server setting, nothing is parsed or sent.
            if (!_contextStore.Settings.server_active)
                return;
                
            JObject json_o = JObject.Parse(json_content);
            // The upload uses this stripped object, while the file on disk was written separately
            // by to_json.
            json_o = ReportJObjHelper.RemoveUserData(json_o);

            try
            {
                EmptyResponse service_response;

                // Auto-Entry new device service date
                if (NORLANIALicenseManager.Instance.ActiveLicense.Level >= LicenceLevel.Developer)
                {
                    long last_service = 0L;
                    string set_reason = "Auto-entry: Update service dates.";
                    // The next service date is sent only if some NextMaintenanceDateTestStep in
                    // the store's list passed; otherwise 0 is sent in its place.
                    bool is_any_nextservice_date_step_passed = _testStepStore.List.OfType<NextMaintenanceDateTestStep>().Any(nextMaintStep => nextMaintStep.State == TestState.PASSED);
                    if (is_any_nextservice_date_step_passed)
                    {
                        // Takes the date part of NextServiceDate, converts it to UTC, then to Unix
                        // milliseconds.
                        last_service = UtcDateTime.ToUnixMilliseconds(UtcDateTime.ToUtc(_testStepStore.ActiveTestedPrilano.NextServiceDate.Date));
                    }
                    string device_serial = _testStepStore.ActiveTestedPrilano.SerialNumber;
                    long device_last_service = 0;//<- never change last_service
                    long device_next_service = last_service;
                    // Awaited before the report upload, so a failure here also skips the upload
                    // and is only logged.
                    await new AlterRecordRequest(device_serial, device_last_service, UtcDateTime.NowUnixMilliseconds(), device_next_service, 0, set_reason).SendAsync(true);
                }

                service_response = new EmptyResponse();
                // Both branches send the same request; only the SendAsync argument differs by
                // licence level.
                if (NORLANIALicenseManager.Instance.ActiveLicense.Level >= LicenceLevel.Developer)
                {
                    service_response = await new PutTestReportRequest(json_o, UtcDateTime.NowUnixMilliseconds()).SendAsync(true);
                }
                else
                {
                    service_response = await new PutTestReportRequest(json_o, UtcDateTime.NowUnixMilliseconds()).SendAsync(false);
                }
                // Any status other than OK leaves the JSON file where it was written.
                if (service_response.StatusCode == HttpStatusCode.OK)
                {
                    // The same path is passed as both arguments, together with the subfolder name
                    // uploaded.
                    FileMoverService.MoveFileToSubfolder(filePath, filePath, "uploaded");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
