/*
 * Holds one function-test report (operator, device, dongle, tester and test steps), writes it to
 * JSON and reads it back, and draws it as a one-page A4 PDF. The full constructor builds a fresh
 * report and stamps its date, id and version. load and load_from_json rebuild a report from JSON
 * and set the imported flag, which to_pdf requires before it will draw anything. to_pdf reads the
 * private fields and draws the sections from top to bottom at fixed point coordinates. Private
 * helpers scan the test step list by Typename to find the manual serial entry, the comment and the
 * procedure steps. test_in_export_equal_check serializes the report twice over and throws if the
 * JSON output changes between passes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using NORLANIA.GUI.Converters;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Util;
using NORLANIA.FunctionTest;
using NORLANIA.FunctionTest.TestSteps;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Represents the Test Report json file.
    /// 

    /// - Only one report file per prilano can be availble, so the updated one must always override the old one.
    ///     - Core things must be available, as the PDF.
    /// </summary>
    public class TestReportFile : ReportFile
    {
        /// <summary>
        /// Private and without JsonProperty, so it is never written to or read from JSON. It is
        /// false after either constructor and becomes true only in load_from_json, which is the
        /// only way to make to_pdf accept the object.
        /// </summary>
        bool imported_from_json = false;

        #region Permanent details

        /// <summary>
        /// QR Code content. Not a GUID, that's why handled manually.
        /// </summary>
        [JsonProperty(PropertyName = "ReportId")]
        public string ReportId { get; set; }

        /// <summary>
        /// Report version is linked with the id. Same ID paired with different report version means that the device has been opened in multiple systems.
        /// </summary>
        [JsonProperty(PropertyName = "ReportVersion")]
        public int ReportVersion { get; set; }

        /// <summary>
        /// Report date
        /// </summary>
        [JsonProperty(PropertyName = "ReportDate")]
        public BarryDate ReportDate { get; set; }
        #endregion

        #region Device info
        #region Operator info

        /// <summary>
        /// Newtonsoft reads and writes private members that carry JsonProperty, so the operator
        /// travels in the JSON under "Operator" even though no public member exposes it. It may be
        /// null; to_pdf checks for that before building the address block.
        /// </summary>
        [JsonProperty(PropertyName = "Operator")]
        private UserProfileData _operator { get; set; }
        #endregion

        #region Prilano
        /// <summary>
        /// Getter only, so it is written to JSON but skipped when reading. It needs _prilano to be
        /// set whenever the object is serialized.
        /// </summary>
        [JsonProperty(PropertyName = "Serial")]
        public string Serial { get { return _prilano.SerialNumber; } }

        /// <summary>
        /// Serial and the ReportId in the full constructor both read SerialNumber from this object,
        /// so it must not be null when either of them runs.
        /// </summary>
        [JsonProperty(PropertyName = "Prilano")]
        private Prilano2 _prilano { get; set; }
        #endregion

        #region Dongle
        /// <summary>
        /// Read only by to_pdf, which formats its ble_version for the tester column.
        /// </summary>
        [JsonProperty(PropertyName = "Dongle")]
        private BLEStick _bleStick { get; set; }
        #endregion

        #region Tester
        /// <summary>
        /// Supplies the tester serial number and firmware version printed in the test system column
        /// of the PDF.
        /// </summary>
        [JsonProperty(PropertyName = "Tester")]
        private Tester2 _tester { get; set; }
        #endregion

        #endregion

        #region Function Test details

        /// <summary>
        /// Source of the overall result, the per-step result lines, the comment and procedure
        /// texts, the manual serial check and the QR content.
        /// </summary>
        [JsonProperty(PropertyName = "TestSteps")]
        private Stores.TestStepStore _testSteps { get; set; }
        #endregion


        /// <summary>
        /// Default empty constructor required for the json parser
        /// </summary>
        public TestReportFile()
        {
        }

        /// <summary>
        /// Use this constructor for new / current device state report.
        /// </summary>
        /// <param name="userProfileData">The user that has performed the test</param>
        /// <param name="prilano"></param>
        /// <param name="bleStick"></param>
        /// <param name="tester"></param>
        /// <param name="testSteps"></param>
        /// <exception cref="Exception"></exception>
        public TestReportFile(UserProfileData userProfileData,
            Prilano2 prilano,
            BLEStick bleStick,
            Tester2 tester,
            Stores.TestStepStore testSteps)
        {
            // The constructor keeps the passed objects as they are and does not copy them.
            this._operator = userProfileData;
            this._prilano = prilano;
            this._bleStick = bleStick;
            this._tester = tester;
            this._testSteps = testSteps;
            // Stored as UTC Unix seconds; to_pdf converts it to local time only when it prints it.
            this.ReportDate = new BarryDate(UtcDateTime.NowUnixSeconds());
            // Uses _prilano, so _prilano must be assigned before this line.
            this.ReportId = QRCode.get_qr_code_content(_prilano.SerialNumber, true);
            // Every report built with this constructor starts at version 1.
            this.ReportVersion = 1;
        }

        /// <summary>
        /// Create Report object from a file on the disk.
        /// </summary>
        /// <param name="filepath">The path to the file</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static TestReportFile load(string filepath)
        {
            // The whole file is read into memory at once; IO exceptions propagate to the caller.
            string json_string = System.IO.File.ReadAllText(filepath);
            return load_from_json(json_string);
        }

        /// <summary>
        /// Also used by test_in_export_equal_check to rebuild a report from a string without
        /// touching the disk.
        /// </summary>
        public static TestReportFile load_from_json(string jsonString)
        {
            // Newtonsoft runs the parameterless constructor and then fills every JsonProperty
            // member, private ones included. The getter-only Serial has no setter, so its value in
            // the JSON is ignored.
            TestReportFile test_report = JsonConvert.DeserializeObject<TestReportFile>(jsonString);
            // Marks the object as one that came from JSON, which is what to_pdf checks for.
            test_report.imported_from_json = true;
            return test_report;
        }

        /// <summary>
        /// Save the test report object as json file on the disk (or usb stick).
        /// </summary>
        /// <param name="filepath"></param>
        /// <exception cref="Exception"></exception>
        public void to_json(string filepath)
        {
            // File.WriteAllText replaces any existing file at the path.
            File.WriteAllText(filepath, to_json_string());
        }

        public string to_json_string()
        {
            // Uses default settings: all JsonProperty members, Serial included, are written, and
            // imported_from_json is left out.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Export the test report object as PDF file on the disk (or usb stick).
        /// </summary>
        /// <param name="filepath"></param>
        /// <exception cref="Exception"></exception>
        public void to_pdf(string filepath)
        {
            // A report built with the full constructor and not yet round-tripped through JSON is
            // rejected here before any drawing starts.
            if (imported_from_json == false)
            {
                throw new Exception("You can only export to PDF on a imported Test report."); // if not json imported object allowed the operator thing does not make sense
            }

            string logo_filename = "zennebex_logo_report.png";
            // The font resolver is registered before the first XFont is created, so that "Arial"
            // can be resolved.
            ReportFontResolver.Register();

            // The logo is looked up next to the program, using the base path held by the shared
            // ContextStore service.
            string appDir = App.ServiceManager.RequestServiceOfType<Stores.ContextStore>().program_base_path;
            string logoFilepath = Path.Combine(appDir, logo_filename);
            string font_family = "Arial";

            PdfDocument document = new PdfDocument();
            document.Info.Title = "Prilano Test Report";
            PdfPage page = document.AddPage();
            // PdfSharp measures in points, so A4 is about 595 x 842. All of the coordinates below
            // are absolute point positions on this one page.
            page.Size = PageSize.A4; //210mm x 297mm

            XGraphics gfx = XGraphics.FromPdfPage(page);
            // XTextFormatter wraps text inside a rectangle and treats "\r" as a line break. That
            // is what lets the multi-line label and value strings below line up row by row.
            XTextFormatter tf = new XTextFormatter(gfx);

            XFont fontH1 = new XFont(font_family, 20, XFontStyleEx.BoldItalic);
            XFont fontH2 = new XFont(font_family, 16, XFontStyleEx.Regular);
            XFont fontH3 = new XFont(font_family, 8, XFontStyleEx.Bold);
            XFont fontText = new XFont(font_family, 8, XFontStyleEx.Regular);
            XFont fontTextSmall = new XFont(font_family, 6.5, XFontStyleEx.Regular);

            // Usable width with a 40 pt margin on each side: about 595 - 80 = 515 pt on A4.
            double textWidth = page.Width - 80;
            XBrush blackBrush = XBrushes.Black;

            var hwidxtostr = new SYVALIXByteToHardwareIndexToStringConverter();
            // The hardware index is turned into a display name through the UI converter and drawn
            // as the gray title.
            var tester_name = (string)hwidxtostr.Convert(_prilano.HardwareIndex, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

            gfx.DrawString(tester_name, fontH1, XBrushes.Gray, new XRect(40, 40, page.Width, page.Height), XStringFormats.TopLeft);
            gfx.DrawString(TranslationSource.Instance["xg040_test_report"], fontH1, XBrushes.Black, new XRect(40, 65, page.Width / 2, 25), XStringFormats.TopLeft);

            XImage image = XImage.FromFile(logoFilepath);
            // A 70 x 70 logo at the top right, starting 105 pt from the right page edge.
            gfx.DrawImage(image, page.Width - 30 - 75, 40, 70, 70);

            // Top of the two side-by-side info blocks; section headings sit here and their text 15
            // pt lower.
            int start_y = 126;
            XRect rect = new XRect(40, start_y, page.Width / 2, 25);
            gfx.DrawString(TranslationSource.Instance["xr000_test_system"], fontH3, XBrushes.Black, rect, XStringFormats.TopLeft);

            // The overall result is computed once here and used later for the result headline and
            // for the state and date line under the title.
            TestState state = _testSteps.GetTestResult();

            // Label column of the left block: x = 40 and a quarter of the page wide (about 149
            // pt).
            rect = new XRect(40, start_y + 15, page.Width / 4, 220);
            // Each label ends in "\r" so that it shares a line with the matching value in
            // textx_devices_value; the order of the two strings must stay the same.
            var textx_devices =
                TranslationSource.Instance["xd142_serial_number"] + " " + TranslationSource.Instance["xg023_tester"] + "\r"
                + TranslationSource.Instance["xd010_firmware"] + " " + TranslationSource.Instance["xd014_usb_stick"] + "\r"
                + TranslationSource.Instance["xd010_firmware"] + " " + TranslationSource.Instance["xg023_tester"] + "\r"
                + TranslationSource.Instance["xg020_maintenance_software"] + "\r"
                + TranslationSource.Instance["xs061_organisation_operator"] + "\r"
                ;

            tf.DrawString(textx_devices, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            // Value column of the left block, starting at a quarter of the page width.
            rect = new XRect(page.Width / 4, start_y + 15, page.Width / 4, 220);

            // The minor part is multiplied by 10 and padded to three digits: Major 2 and Minor 5
            // give "v2.050". The tester version at the next step is not multiplied, so the same
            // numbers give "v2.005".
            var ble_version = String.Format("v{0}.{1:D3}", _bleStick.ble_version.Major, _bleStick.ble_version.Minor * 10);
            // An Svnref of 0 adds nothing; 123 appends " (r123)".
            if (_bleStick.ble_version.Svnref != 0) ble_version += String.Format(" (r{0})", _bleStick.ble_version.Svnref);

            var tester_version = String.Format("v{0}.{1:D3}", _tester.FirmwareVersionWithSVN.Major, _tester.FirmwareVersionWithSVN.Minor);
            if (_tester.FirmwareVersionWithSVN.Svnref != 0) tester_version += String.Format(" (r{0})", _tester.FirmwareVersionWithSVN.Svnref);

            var user_address_data = "";
            // There may be no operator, and a field may be null. A null field is left out like an
            // empty one.
            if (_operator != null)
            {
                if (_operator.Name?.Length > 0) user_address_data += _operator.Name + "\r";
                if (_operator.Address?.Length > 0) user_address_data += _operator.Address + "\r";
                if (_operator.City?.Length > 0) user_address_data += _operator.City + "\r";
                // State and postal code are printed only as a pair; if either is empty, neither
                // appears.
                if (_operator.StateProvince?.Length > 0 && _operator.ZipPostalCode?.Length > 0) user_address_data += _operator.StateProvince + " " + _operator.ZipPostalCode + "\r";
                if (_operator.Country?.Length > 0) user_address_data += _operator.Country + "\r";
                if (_operator.Email?.Length > 0) user_address_data += _operator.Email + "\r";
                if (_operator.Phone?.Length > 0) user_address_data += _operator.Phone + "\r";
            }
            // Removes the last line break so that no blank line follows the address.
            user_address_data = user_address_data.TrimEnd('\r');
            // Serial, dongle firmware, tester firmware and this assembly's version each fill one
            // line. The operator address then starts on the line of the "organisation operator"
            // label and may run on below it.
            var textx_devices_value =
                _tester.SerialNumber.ToString() + "\r"
                + ble_version + "\r"
                + tester_version + "\r"
                + "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\r"
                + user_address_data
                ;

            tf.DrawString(textx_devices_value, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            // The right half of the page holds the tested device block.
            rect = new XRect(page.Width / 2, start_y, page.Width / 2, 25);
            gfx.DrawString(TranslationSource.Instance["xr001_test_device"], fontH3, blackBrush, rect, XStringFormats.TopLeft);

            rect = new XRect(page.Width / 2, start_y + 15, page.Width / 4, 220);
            // Nine labels, each matched by a line in textx_device_value in the same order.
            var textx_device =
                TranslationSource.Instance["xd142_serial_number"] + "\r"
                + TranslationSource.Instance["xd141_inventory_number"] + "\r"
                + TranslationSource.Instance["xd010_firmware"] + "\r"
                + TranslationSource.Instance["xd013_hardware"] + " " + TranslationSource.Instance["xg033_version"] + "\r"
                + TranslationSource.Instance["xd203_battery_type"] + "\r"
                + TranslationSource.Instance["xh022_warranty"] + "\r"
                + TranslationSource.Instance["xh021_next_maintenance"] + "\r"
                + TranslationSource.Instance["xd143_total_operating_duration"] + "\r"
                + TranslationSource.Instance["xd144_time_in_search_mode"] + "\r"
                ;

            tf.DrawString(textx_device, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            // Value column of the device block at three quarters of the page width minus 40 (about
            // 406 pt on A4).
            rect = new XRect(page.Width * 3 / 4 - 40, start_y + 15, page.Width / 4, 220);
            var serial_nr = _prilano.SerialNumber.ToString();
            var inventory_nr = _prilano.InventoryNumber ?? "";
            var sw_version = _prilano.FirmwareVersionWithSVN?.ToString() ?? "";
            var hw_version = _prilano.HardwareIndex.ToString() ?? "";
            var battery_type = new SYVALIXByteToBatteryTypeStringConverter();
            var battery_type_value = (string)battery_type.Convert(_prilano.BatteryType, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            var warranty_expires = "";
            // The warranty date is printed only when its date differs from the date of
            // BarryDate.EMPTY; otherwise the line stays blank.
            if (_prilano.WarrantyExpires.Date != BarryDate.EMPTY.Date)
            {
                warranty_expires += _prilano.WarrantyExpires?.ToString();
            }
            var next_maintenance = _prilano.NextServiceDate?.ToString() ?? "";
            var total_operation_duration_converter = new SYVALIXIntToDurationStringConverter();
            // The operating durations are turned into text by the same converter type that the GUI
            // uses.
            var total_operation_duration_prilano = (string)total_operation_duration_converter.Convert(_prilano.TotalOperatingDuration, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);
            var total_operation_duration_search_mode_converter = new SYVALIXIntToDurationStringConverter();
            var total_operation_duration_search_mode = (string)total_operation_duration_search_mode_converter.Convert(_prilano.TotalTimeInSearchMode, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

            // When the test steps include a manual serial number entry, only the serial is
            // printed. Each blanked field still ends in "\r", so the remaining lines stay aligned
            // with their labels.
            if (get_has_entered_serial_number_manually_test_step())
            {
                inventory_nr = "";
                sw_version = "";
                hw_version = "";
                battery_type_value = "";
                warranty_expires = "";
                next_maintenance = "";
                total_operation_duration_prilano = "";
                total_operation_duration_search_mode = "";
            }

            var textx_device_value =
                serial_nr + "\r"
                + inventory_nr + "\r"
                + sw_version + "\r"
                + hw_version + "\r"
                + battery_type_value + "\r"
                + warranty_expires + "\r"
                + next_maintenance + "\r"
                + total_operation_duration_prilano + "\r"
                + total_operation_duration_search_mode + "\r"
                ;

            tf.DrawString(textx_device_value, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            // The device settings block is drawn only when the serial was not entered manually,
            // matching the blanking above.
            if (get_has_entered_serial_number_manually_test_step() == false)
            {
                start_y = 245;
                rect = new XRect(40, start_y, page.Width / 2, 25);
                gfx.DrawString(TranslationSource.Instance["xd132_device_settings"], fontH3, blackBrush, rect, XStringFormats.TopLeft);

                // col_i is the column (0 to 2), row_i is the index of the setting, and rows is the
                // number of columns.
                int col_i = 0;
                int row_i = 0;
                short rows = 3;
                // The order of these labels must match the cases of the switch below, which picks
                // the value by the same index.
                string[] texts = {
                    TranslationSource.Instance["xd030_display_language"],
                    TranslationSource.Instance["xd061_pro_search"],
                    TranslationSource.Instance["xd062_audio_guidance"],
                    TranslationSource.Instance["xd063_fine_search_guidance"],
                    TranslationSource.Instance["xd064_pro_check"],
                    TranslationSource.Instance["xd065_auto_revert_to_send"],
                    TranslationSource.Instance["xd066_auto_revert_to_send_timeout"],
                    TranslationSource.Instance["xd067_vital_data"],
                    TranslationSource.Instance["xd090_group_check_distance"],
                    TranslationSource.Instance["xd205_bluetooth"],
                };

                string value = "";

                var audio_guidance_converter = new SYVALIXByteToAudioGuidanceStringConverter();
                var audio_guidance = (string)audio_guidance_converter.Convert(_prilano.AudioGuidance, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

                var fine_search_guidance_converter = new SYVALIXByteToFineSearchGuidanceStringConverter();
                var fine_search_guidance = (string)fine_search_guidance_converter.Convert(_prilano.FineSearchGuidance, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

                var auto_revert_search_to_send_timeout_converter = new SYVALIXByteToAutoRevertSearchToSendTimeoutStringConverter();
                var auto_revert_search_to_send_timeout = (string)auto_revert_search_to_send_timeout_converter.Convert(_prilano.AutoRevertSearchToSendTimeout, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

                var group_check_distance_converter = new SYVALIXByteToGroupCheckDistanceStringConverter();
                var group_check_distance = (string)group_check_distance_converter.Convert(_prilano.GroupCheckDistance, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

                // col_i is reset to 0 after the last column, so the loop ends only through the
                // break once all ten settings are drawn.
                while (col_i < rows)
                {
                    if (row_i >= texts.Length)
                    {
                        // end of data reached
                        break;
                    }
                    // x steps by a third of textWidth and y by 10 pt for each group of three.
                    // Setting 4, for example, lands at column 1 (x ≈ 40 + 172) and y = start_y +
                    // 10 + (4/3)*10 = start_y + 20. Ten settings take four rows, and the last row
                    // holds one item.
                    rect = new XRect(40 + col_i * textWidth / rows, start_y + 10 + (row_i / rows) * 10, 100, 10);
                    switch (row_i)
                    {
                        case 0: value = _prilano.Language; break;
                        case 1: value = _prilano.ProSearch.ToString(); break;
                        case 2: value = audio_guidance; break;
                        case 3: value = fine_search_guidance; break;
                        case 4: value = _prilano.ProCheck.ToString(); break;
                        case 5: value = _prilano.AutoRevertSearchToSend.ToString(); break;
                        case 6: value = auto_revert_search_to_send_timeout; break;
                        case 7: value = _prilano.VitalData.ToString(); break;
                        case 8: value = group_check_distance; break;
                        case 9: value = _prilano.Bluetooth.ToString(); break;
                    }
                    // Boolean settings turn into "True" or "False" through ToString and are shown
                    // as the translated on and off words.
                    if (value == "True") value = TranslationSource.Instance["xd001_on"];
                    else if (value == "False") value = TranslationSource.Instance["xd003_off"];

                    gfx.DrawString(texts[row_i] + ": " + value, fontText, blackBrush, rect, XStringFormats.CenterLeft);

                    // Cleared so that a value cannot carry over to the next setting.
                    value = "";

                    if (col_i == rows - 1)
                    {
                        col_i = 0;
                    }
                    else
                    {
                        col_i++;
                    }
                    row_i++;
                }
            }

            start_y = 315;
            rect = new XRect(40, start_y, page.Width / 2, 25);
            gfx.DrawString(TranslationSource.Instance["xr002_resultes"], fontH3, blackBrush, rect, XStringFormats.TopLeft);

            int yofs = 0;
            foreach (TestStep ts in _testSteps.List)
            {
                var undef_ts = ts as UndefinedTestStep;
                // Steps are matched by comparing Typename with class names. Finish, comment and
                // procedure steps get no result line; the comment and procedure appear in the
                // notes section instead.
                if (undef_ts.Typename == typeof(FinishTestStep).Name
                    || undef_ts.Typename == typeof(CommentAndObservationTestStep).Name
                    || undef_ts.Typename == typeof(ProcedureTestStep).Name)
                {
                    continue;
                }

                int line_space = 11;

                // Any state other than PASSED is drawn in red. blackBrush is reused here as the
                // colour of the result.
                string buff = TestStateFormatter.format(ts.State);
                if (ts.State == TestState.PASSED)
                {
                    blackBrush = XBrushes.Black;
                }
                else
                {
                    blackBrush = XBrushes.Red;
                }
                rect = new XRect(40, start_y + 10 + (yofs * line_space), page.Width / 4, 15);
                gfx.DrawString(ts.Name, fontText, XBrushes.Black, rect, XStringFormats.CenterLeft);

                // The state column starts a third of textWidth in (about x = 212); the step name
                // is always black.
                rect = new XRect(40 + (textWidth) / 3, start_y + 10 + (yofs * line_space), page.Width / 4, 15);
                gfx.DrawString(buff, fontText, blackBrush, rect, XStringFormats.CenterLeft);

                // The raw result data is printed only when this licensed setting is on, in small
                // type at half of textWidth (about x = 297).
                if (SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_FUNCTION_TEST_DATA_ON_REPORT] == true)
                {
                    string test_data = check_for_test_data(undef_ts);

                    rect = new XRect(40 + (textWidth) / 2, start_y + 10 + (yofs * line_space), page.Width / 4, 15);
                    gfx.DrawString(test_data, fontTextSmall, XBrushes.Black, rect, XStringFormats.CenterLeft);
                }

                yofs += 1;
            }

            // The result summary starts at a fixed 655 pt, whatever the number of step lines above
            // it.
            start_y = 655;
            int row = 0;
            int row_height = 12;
            string result_headline;

            // Colour, headline and message all follow the overall state. textx_devices_value is
            // reused here to hold the message text.
            if (state == TestState.PASSED)
            {
                blackBrush = XBrushes.Black;
                result_headline = TranslationSource.Instance["xr004_test_passed"];
                textx_devices_value = TranslationSource.Instance["xr005_test_passed_msg"];
            }
            else
            {
                blackBrush = XBrushes.Red;
                result_headline = TranslationSource.Instance["xr006_test_failed"];
                textx_devices_value = TranslationSource.Instance["xr007_test_failed_msg"] + "\r" + TranslationSource.Instance["xr008_test_failed_msg1"];
            }

            rect = new XRect(40, start_y + row * row_height, page.Width - 80, 15);
            gfx.DrawString(result_headline, fontH3, blackBrush, rect, XStringFormats.TopLeft);
            row++;

            rect = new XRect(40, start_y + row * row_height, textWidth, 30);
            tf.DrawString(textx_devices_value, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            // The state and the report date go under the title at y = 90, in the colour of the
            // result.
            rect = new XRect(40, 90, page.Width / 2, 50);
            var time_buff = "";
            // Without a ReportDate only the state and the dash are printed.
            if (ReportDate != null)
            {
                DateTime local_time = ReportDate.Date.ToLocalTime();
                time_buff = local_time.ToString("dd.MM.yyyy, HH:mm");
            }
            gfx.DrawString(TestStateFormatter.format(state) + " - " + time_buff, fontH2, blackBrush, rect, XStringFormats.TopLeft);

            // These three steps make row 4, so the notes headings land at 655 + 4*15 = 715 and
            // their text boxes start at 730.
            row++;
            row++;
            row++;

            int notes_line_height = 15;
            int tw1 = 75;
            int tw2 = 25;
            // A 75/25 split: the notes get 0.75 of textWidth (about 386 pt) and the procedure
            // column gets the rest, starting at about x = 426.
            double tw1_percent = (double)tw1 / (tw1 + tw2);
            double tw2_percent = 1 - tw1_percent;

            rect = new XRect(40, start_y + row * notes_line_height, (textWidth * tw1_percent), notes_line_height);
            gfx.DrawString(TranslationSource.Instance["xr009_notes_message"], fontH3, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(40, start_y + (row + 1) * notes_line_height, (textWidth * tw1_percent) - 10, 70);
            // textx_device is reused to hold the service comment text.
            textx_device = get_service_comment_text();
            tf.Alignment = XParagraphAlignment.Justify;
            tf.DrawString(textx_device, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            rect = new XRect(40 + (textWidth * tw1_percent), start_y + row * notes_line_height, (textWidth * tw2_percent), notes_line_height);
            gfx.DrawString(TranslationSource.Instance["xf260_procedure"], fontH3, XBrushes.Black, rect, XStringFormats.TopLeft);
            rect = new XRect(40 + (textWidth * tw1_percent), start_y + (row + 1) * notes_line_height, (textWidth * tw2_percent) - 10, 70);
            textx_device = get_procedure_text();
            tf.Alignment = XParagraphAlignment.Justify;
            tf.DrawString(textx_device, fontText, XBrushes.Black, rect, XStringFormats.TopLeft);

            var tmp_website = "";
            var website = "zennebex.com";
            // Footer boxes about 35 pt above the bottom edge: the left two thirds and the right
            // third less 30 pt.
            XRect rect1 = new XRect(40, page.Height - 15 - 20, (page.Width * 2 / 3), page.Height);
            XRect rect2 = new XRect(page.Width * 2 / 3, page.Height - 15 - 20, (page.Width * 1 / 3) - 30, page.Height);

            XFont font_bold = new XFont(font_family, 14, XFontStyleEx.Bold);

            tf.DrawString(tmp_website, font_bold, XBrushes.Black, rect1, XStringFormats.TopLeft);
            // Alignment stays set on tf, so the website string after it is right-aligned in its
            // box.
            tf.Alignment = XParagraphAlignment.Right;
            tf.DrawString(website, font_bold, XBrushes.Black, rect2, XStringFormats.TopLeft);

            // qr-code
            try
            {
                // The QR code is built from the device and the test steps. Any exception while
                // building or drawing it is swallowed, and the PDF is saved without it.
                string qr_txt = QRCode.get_qr_code_content_like_new_sw(_prilano, _testSteps);
                image = QRCode.create_qr_code(qr_txt);
                double qrsize = 150;
                // Drawn 105 x 105 at y = 20, with its left edge 215 pt from the right page edge
                // (about x = 380 on A4).
                gfx.DrawImage(image, page.Width - 30 - qrsize - 35, 20, qrsize - 45, qrsize - 45);
            }
            catch (Exception) { }

            // document.Save writes the PDF to the path, replacing any existing file.
            document.Save(filepath);
        }

        /// <summary>
        /// Returns the "msg" result of the first comment step in list order, or "" when the list
        /// has no such step.
        /// </summary>
        private string get_service_comment_text()
        {
            foreach (TestStep ts in _testSteps.List)
            {
                if (ts is UndefinedTestStep)
                {
                    UndefinedTestStep us = (UndefinedTestStep)ts;
                    if (us.Typename == typeof(CommentAndObservationTestStep).Name)
                    {
                        return (string)us.ResultData["msg"] ?? "";
                    }
                }
            }
            return "";
        }

        private string get_procedure_text()
        {
            foreach (TestStep ts in _testSteps.List)
            {
                if (ts is UndefinedTestStep)
                {
                    UndefinedTestStep us = (UndefinedTestStep)ts;
                    if (us.Typename == typeof(ProcedureTestStep).Name)
                    {
                        // The JSON number is read as int and then converted through uint to the
                        // enum.
                        TestProcedure procedure = (TestProcedure)(uint)(int)us.ResultData["procedure"];
                        return procedure_to_string(procedure);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Any value not listed here falls back to the same text as NONE.
        /// </summary>
        private string procedure_to_string(TestProcedure procedure)
        {
            switch (procedure)
            {
                case TestProcedure.NONE:
                    return TranslationSource.Instance["xf261_procedure_option1"];
                case TestProcedure.PRILANO_SERVICE:
                    return TranslationSource.Instance["xf262_procedure_option2"];
                case TestProcedure.WARRANTY_EXCHANGE:
                    return TranslationSource.Instance["xf263_procedure_option3"];
                case TestProcedure.EXCHANGE_WITHIN_WARRANTY:
                    return TranslationSource.Instance["xf264_procedure_option4"];
                case TestProcedure.EXCHANGE_OUTSIDE_WARRANTY:
                    return TranslationSource.Instance["xf265_procedure_option5"];
            }
            return TranslationSource.Instance["xf261_procedure_option1"];
        }

        /// <summary>
        /// Joins every ResultData property as name=value in JSON order. Booleans become 1 or 0, and
        /// some known names get a unit suffix. For example, {"ok": true, "voltage": 3300} gives
        /// "ok=1 voltage=3300mV".
        /// </summary>
        private string check_for_test_data(UndefinedTestStep testStep)
        {
            string test_data = "";
            foreach (var prop in testStep.ResultData.Properties())
            {
                if (prop.Value.Type == Newtonsoft.Json.Linq.JTokenType.Boolean)
                {
                    // The boolean is cast from the JToken, so only the token type chosen above
                    // reaches this branch.
                    if ((bool)prop.Value == true)
                        test_data += prop.Name + "=1 ";
                    else
                        test_data += prop.Name + "=0 ";
                }
                else if (prop.Name == "voltage")
                {
                    test_data += prop.Name + "=" + prop.Value?.ToString() + "mV";
                }
                else if (prop.Name == "power_con")
                {
                    test_data += prop.Name + "=" + prop.Value?.ToString() + "mA";
                }
                else if (prop.Name == "frequency")
                {
                    test_data += prop.Name + "=" + prop.Value?.ToString() + "Hz";
                }
                else if (prop.Name == "led_on")
                {
                    // led_on and lcd_on are printed with a "(100uA)" suffix.
                    test_data += prop.Name + "=" + prop.Value?.ToString() + " (100uA)";
                }
                else if (prop.Name == "lcd_on")
                {
                    test_data += prop.Name + "=" + prop.Value?.ToString() + " (100uA)";
                }
                else
                {
                    test_data += prop.Name + "=" + prop.Value?.ToString() + " ";
                }
            }
            return test_data;
        }

        /// <summary>
        /// Returns true as soon as any step has the Typename of EnterSerialnumberTestStep; to_pdf
        /// uses it to blank the device details and to hide the settings block.
        /// </summary>
        private bool get_has_entered_serial_number_manually_test_step()
        {
            string class_name = typeof(EnterSerialnumberTestStep).Name;
            foreach (var test_step in _testSteps.List)
            {
                if ((test_step as UndefinedTestStep).Typename == class_name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Serializes, reloads and serializes again, twice over, and throws if any pass changes the
        /// JSON. A member without a JsonProperty, or one that does not read back the same, shows up
        /// as a difference here.
        /// </summary>
        internal void test_in_export_equal_check()
        {
            string str_original = this.to_json_string();
            string str_loaded = TestReportFile.load_from_json(str_original).to_json_string();
            string str_loaded2 = TestReportFile.load_from_json(str_loaded).to_json_string();

            // The first comparison checks that the original export and the export after one load
            // give the same string.
            if (str_original != str_loaded)
                throw new Exception("Testreport Original export and first loading export does not create the same output. Programmer did forget something.");

            // The second comparison checks that loading the reloaded output once more still gives
            // the same string.
            if (str_loaded != str_loaded2)
                throw new Exception("Testreport Original export and second loading export does not create the same output. Programmer did forget something.");
        }
    }
}
