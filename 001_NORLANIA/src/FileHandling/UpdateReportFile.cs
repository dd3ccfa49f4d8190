/*
 * Builds a firmware-update report for one device from an operator profile and a Prilano2 record,
 * stamping it with an id derived from the serial, version 1 and the current time. The same object
 * is saved and loaded as Newtonsoft JSON (load, load_from_json, to_json) and drawn by to_pdf onto
 * a single A4 page with PdfSharp, using translated labels, byte-to-text converters and a QR image.
 * get_default_path builds a file name from the local time and serial inside a folder read from the
 * ContextStore settings.
 */
using NORLANIA.GUI.Converters;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using static System.Net.Mime.MediaTypeNames;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Report for a single device, written as JSON (Newtonsoft) and drawn as a one-page A4 PDF
    /// (PdfSharp). Prilano must be set before serialising or drawing, since both read its fields.
    /// </summary>
    public class UpdateReportFile : ReportFile
    {

        /// <summary>
        /// The explicit key names fix the JSON format. Renaming a C# property leaves its key
        /// unchanged. Changing a PropertyName string instead makes older files load with that
        /// property at its default, since Newtonsoft ignores keys it cannot match.
        /// </summary>
        [JsonProperty(PropertyName = "ReportId")]
        public string ReportId { get; set; }

        [JsonProperty(PropertyName = "ReportVersion")]
        public int ReportVersion { get; set; }

        [JsonProperty(PropertyName = "ReportDate")]
        public BarryDate ReportDate { get; set; }

        /// <summary>
        /// Written under the key Operator. It may be null, in which case to_pdf draws an empty
        /// operator block under its heading.
        /// </summary>
        [JsonProperty(PropertyName = "Operator")]
        public UserProfileData _operator { get; set; }

        /// <summary>
        /// Read by Serial, get_default_path and to_pdf. A report loaded from JSON that lacks this
        /// key keeps it null.
        /// </summary>
        [JsonProperty(PropertyName = "Prilano")]
        public Prilano2 Prilano { get; set; }

        /// <summary>
        /// Computed from Prilano on every read, so it has no setter. It is written to JSON but
        /// nothing is read back into it, and it throws if Prilano is null.
        /// </summary>
        [JsonProperty(PropertyName = "Serial")]
        public string Serial { get { return Prilano.SerialNumber; } }


        /// <summary>
        /// ReportId is derived from prilano.SerialNumber, so a null prilano throws here after only
        /// _operator and Prilano have been assigned.
        /// </summary>
        public UpdateReportFile(UserProfileData userProfileData, Prilano2 prilano) {
            _operator = userProfileData;

            //set the values of the last download (current device)
            Prilano = prilano;

            //we can use this for later recall if required
            ReportId = QRCode.get_qr_code_content(Prilano.SerialNumber, false);
            ReportVersion = 1;
            // Stores the current moment as Unix seconds. to_pdf later converts ReportDate.Date to
            // local time for display.
            ReportDate = new BarryDate(UtcDateTime.NowUnixSeconds());
        }

        /// <summary>
        /// Only the first entry of the store's List is used, wrapped in a new Prilano2. An empty
        /// list fails at the index before any other field is set.
        /// </summary>
        public UpdateReportFile(UserProfileData userProfileData, Prilano2Store _prilanoStore) {
            _operator = userProfileData;
            Prilano = new Prilano2(_prilanoStore.List[0]);
            ReportId = QRCode.get_qr_code_content(Prilano.SerialNumber, false);
            ReportVersion = 1;
            ReportDate = new BarryDate(UtcDateTime.NowUnixSeconds());
        }

        /// <summary>
        /// Gives Newtonsoft a parameterless constructor so that load can build an empty object and
        /// then fill it through the setters. Serial has no setter, so it is not filled.
        /// </summary>
        public UpdateReportFile() { }

        /// <summary>
        /// Load form file on hard disk
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static UpdateReportFile load(string filepath)
        {
            // Reads the whole file into memory. A missing or unreadable path throws from
            // File.ReadAllText instead of returning null.
            var text = File.ReadAllText(filepath);
            UpdateReportFile obj = JsonConvert.DeserializeObject<UpdateReportFile>(text);
            return obj;
        }

        /// <summary>
        /// Load form string
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static UpdateReportFile load_from_json(string jsonString) {
            UpdateReportFile obj = JsonConvert.DeserializeObject<UpdateReportFile>(jsonString);
            return obj;
        }

        /// <summary>
        /// The yyyyMMdd_HHmmss stamp uses local time to the second. Two reports for the same serial
        /// made within one second therefore get the same name. No file extension is added here.
        /// </summary>
        public string get_default_path() {
            var context = App.ServiceManager.RequestServiceOfType<ContextStore>();
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string name = $"Update_report_{timestamp}_{Prilano.SerialNumber}";

            // If the configured folder is an empty string, Path.Combine returns just the name,
            // which is then a path relative to the current directory.
            return Path.Combine(context.Settings.inSettingsStoredUpdateReportPath, name);
        }

        public void to_json(string filepath) {
            // WriteAllText replaces any existing file at filepath.
            System.IO.File.WriteAllText(filepath, to_json_string());
        }

        public string to_json_string() {
            // Serialises every public property, Serial included, with Newtonsoft defaults. The
            // text is unindented and null properties are written as null.
            string json = JsonConvert.SerializeObject(this);
            return json;
        }


        /// <summary>
        /// Coordinates are PDF points measured from the top-left corner, and A4 is about 595 by 842
        /// points. Nothing reaches the disk until document.Save at the end, so an exception at any
        /// drawing step leaves no file.
        /// </summary>
        public void to_pdf(string filepath) {
            var context = App.ServiceManager.RequestServiceOfType<ContextStore>();
            string logo_mini = "zennebex_logo_report.png";
            // Runs before the XFont objects below are created, because PdfSharp looks a font up
            // when an XFont is constructed.
            ReportFontResolver.Register();
            // The logo must exist in the program base folder. Otherwise XImage.FromFile throws at
            // the logo step.
            string path_to_image = Path.Combine(context.program_base_path, logo_mini);
            string pdf_font = "Arial";

            // Create a new PDF document
            PdfDocument document = new PdfDocument();
            document.Info.Title = "Prilano Update Report";

            // Create an empty page
            PdfPage page = document.AddPage();
            page.Size = PdfSharp.PageSize.A4;

            // Get the XGraphics object to draw on the page
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // Create the text formatter
            XTextFormatter tf = new XTextFormatter(gfx);

            // Define fonts
            XFont titleFont = new XFont(pdf_font, 20, XFontStyleEx.BoldItalic);
            XFont titleFontBold = new XFont(pdf_font, 20, XFontStyleEx.Bold);
            XFont productFont = new XFont(pdf_font, 16, XFontStyleEx.Regular);
            XFont bodyFontBold = new XFont(pdf_font, 12, XFontStyleEx.Bold);
            XFont bodyFont = new XFont(pdf_font, 9, XFontStyleEx.Regular);
            XFont smallFont = new XFont(pdf_font, 8, XFontStyleEx.Regular);
            // On A4 this is about 595 - 80 = 515 points, the width that the settings table splits
            // into three columns.
            double x_cross_width = page.Width - 80;

            XBrush fontColor = XBrushes.Black;

            // Draw logo
            XImage img = XImage.FromFile(path_to_image);
            // The logo's left edge sits at page.Width - 105, about 490, so the 70-point-wide image
            // ends about 35 points from the right edge.
            gfx.DrawImage(img, page.Width - 30 - 75, 40, 70, 70);

            //hardware version
            var stringConverter = new SYVALIXByteToHardwareIndexToStringConverter();
            // The title shows the hardware index as text from the converter. The device column
            // further down prints the raw HardwareIndex value instead.
            string text = (string)stringConverter.Convert(Prilano.HardwareIndex, typeof(string), null, CultureInfo.InvariantCulture);
            XRect rect = new XRect(40, 40, page.Width, page.Height); //position x, y
            gfx.DrawString(text, titleFont, XBrushes.Gray, rect, XStringFormats.TopLeft);

            // Draw "Prilano®" text
            rect = new XRect(40, 65, page.Width / 2, 25); //position x, y
            gfx.DrawString(TranslationSource.Instance["xg042_firmware_update_report"], titleFontBold, fontColor, rect, XStringFormats.TopLeft);

            //Draw "Report" text
            string success = TranslationSource.Instance["xr020_success"];
            rect = new XRect(40, 90, page.Width / 2, 25); //position x, y
            string timeStr = "";
            // With a null ReportDate the line reads the success text followed by " - " and nothing
            // after it.
            if (ReportDate != null)
            {
                // Converted to the machine's time zone, then formatted as day.month.year,
                // hour:minute.
                DateTime finishedTime = ReportDate.Date.ToLocalTime();
                timeStr = finishedTime.ToString("dd.MM.yyyy, HH:mm");
            }
            gfx.DrawString(success + " - " + timeStr, productFont, fontColor, rect, XStringFormats.TopLeft);

            //Draw Customer Name and Location
            int y_pos = 150;
            rect = new XRect(40, y_pos, page.Width / 4, 220);
            gfx.DrawString(TranslationSource.Instance["xr021_operator"], bodyFontBold, fontColor, rect, XStringFormats.TopLeft);

            //Operator Informations
            rect = new XRect(40, y_pos + 20, page.Width / 4, 220);
            string str_operator = "";

            // Each non-empty field becomes one line ending in \r, which XTextFormatter treats as a
            // line break. For example, Name A and City B with no address give "A\rB\r".
            if (_operator != null)
            {
                // A null operator field is left out like an empty one.
                if (_operator.Name?.Length > 0)
                    str_operator = str_operator + _operator.Name + "\r";

                if (_operator.Address?.Length > 0)
                    str_operator = str_operator + _operator.Address + "\r";

                if (_operator.City?.Length > 0)
                    str_operator = str_operator + _operator.City + "\r";

                // State and zip are printed together on one line only when both are present. If
                // either is missing, neither appears.
                if (_operator.StateProvince?.Length > 0 && _operator.ZipPostalCode?.Length > 0)
                    str_operator = str_operator + _operator.StateProvince + " " + _operator.ZipPostalCode + "\r";

                if (_operator.Country?.Length > 0)
                    str_operator = str_operator + _operator.Country + "\r";

                if (_operator.Email?.Length > 0)
                    str_operator = str_operator + _operator.Email + "\r";

                if (_operator.Phone?.Length > 0)
                    str_operator = str_operator + _operator.Phone + "\r";
            }

            // Drops the trailing \r so the block ends without an empty last line. If no field was
            // present, an empty string is drawn.
            str_operator = str_operator.TrimEnd('\r');
            text = str_operator;
            // XTextFormatter is used here because it wraps text and breaks lines inside the
            // rectangle, whereas gfx.DrawString draws a single line.
            tf.DrawString(text, bodyFont, XBrushes.Black, rect, XStringFormats.TopLeft);

            rect = new XRect(page.Width / 2, y_pos, page.Width / 2, 25);
            gfx.DrawString(TranslationSource.Instance["xr022_device"], bodyFontBold, fontColor, rect, XStringFormats.TopLeft);

            //Prilano Informations
            rect = new XRect(page.Width / 2, y_pos + 20, page.Width / 4, 220);
            text = TranslationSource.Instance["xd142_serial_number"] + "\r" + TranslationSource.Instance["xd013_hardware"] + " " + TranslationSource.Instance["xg033_version"] + "\r";
            tf.DrawString(text, bodyFont, XBrushes.Black, rect, XStringFormats.TopLeft);

            string serial_number = Prilano.SerialNumber.ToString();
            rect = new XRect(page.Width * 3 / 4 - 40, y_pos + 20, page.Width / 4, 220);

            text = serial_number + "\r" + Prilano.HardwareIndex.ToString() + "\r";
            tf.DrawString(text, bodyFont, XBrushes.Black, rect, XStringFormats.TopLeft);



            // The settings table starts at 260, below the 220-point-tall operator and device
            // rectangles that began at 150.
            y_pos = 260;

            rect = new XRect(40, y_pos, page.Width / 2, 25);
            gfx.DrawString(TranslationSource.Instance["xg034_settings"], bodyFontBold, fontColor, rect, XStringFormats.TopLeft);

            // i indexes the settings array and j is the column. Because j wraps at j_max, j always
            // equals i % j_max.
            int i = 0;
            int j_max = 3;
            int j = 0;


            //Setting Report Settings Table
            string[] settings = {
                TranslationSource.Instance["xd030_display_language"],
                TranslationSource.Instance["xd061_pro_search"],

                TranslationSource.Instance["xd062_audio_guidance"],
                TranslationSource.Instance["xd063_fine_search_guidance"],

                TranslationSource.Instance["xd084_auto_revert_to_send_short"],
                TranslationSource.Instance["xd066_auto_revert_to_send_timeout"],

                TranslationSource.Instance["xd067_vital_data"],
                TranslationSource.Instance["xd090_group_check_distance"],

                TranslationSource.Instance["xd205_bluetooth"]
            };

            string value = "";

            SYVALIXByteToAudioGuidanceStringConverter audioGuidanceConverter = new SYVALIXByteToAudioGuidanceStringConverter();
            var audioGuidance = (string)audioGuidanceConverter.Convert(Prilano.AudioGuidance, typeof(string), null, CultureInfo.InvariantCulture);

            SYVALIXByteToFineSearchGuidanceStringConverter fineSearchConverter = new SYVALIXByteToFineSearchGuidanceStringConverter();
            var fineSearch = (string)fineSearchConverter.Convert(Prilano.FineSearchGuidance, typeof(string), null, CultureInfo.InvariantCulture);

            SYVALIXByteToAutoRevertSearchToSendTimeoutStringConverter autoRevertSearchTimeoutConverter = new SYVALIXByteToAutoRevertSearchToSendTimeoutStringConverter();
            var autoRevertSearchTimeout = (string)autoRevertSearchTimeoutConverter.Convert(Prilano.AutoRevertSearchToSendTimeout, typeof(string), null, CultureInfo.InvariantCulture);

            SYVALIXByteToGroupCheckDistanceStringConverter groupCheckAlarmDistanceConverter = new SYVALIXByteToGroupCheckDistanceStringConverter();
            var groupCheckAlarmDistance = (string)groupCheckAlarmDistanceConverter.Convert(Prilano.GroupCheckDistance, typeof(string), null, CultureInfo.InvariantCulture);

            // j never reaches j_max because it resets to 0, so the loop ends only through the
            // break once i passes the last setting.
            while (j < j_max)
            {

                if (i >= settings.Length)
                    break;

                // Row is i / 3 and column is j. For example, i = 4 gives column 1, x ≈ 40 + 515 /
                // 3 ≈ 212 and y = 260 + 20 + 10 = 290. With nine settings the rows start at y 280,
                // 290 and 300.
                rect = new XRect(40 + j * x_cross_width / j_max, y_pos + 20 + (i / j_max) * 10, 100, 10);

                // Case numbers must match positions in the settings array. Adding a setting needs
                // both an array entry and a case here, and an index without a case prints an empty
                // value.
                switch (i)
                {
                    case 0:
                        value = Prilano.Language;
                        break;
                    case 1:
                        value = Prilano.ProSearch.ToString();
                        break;
                    case 2:
                        value = audioGuidance;
                        break;
                    case 3:
                        value = fineSearch;
                        break;
                    case 4:
                        value = Prilano.AutoRevertSearchToSend.ToString();
                        break;
                    case 5:
                        value = autoRevertSearchTimeout;
                        break;
                    case 6:
                        value = Prilano.VitalData.ToString();
                        break;
                    case 7:
                        value = groupCheckAlarmDistance;
                        break;
                    case 8:
                        value = Prilano.Bluetooth.ToString();
                        break;
                            
                }

                // Values whose text is exactly True or False, as bool.ToString produces, are
                // replaced by the translated on and off words. Any other text is printed as it is.
                if (value == "True")
                {
                    value = TranslationSource.Instance["xd001_on"];
                }
                else if (value == "False")
                {
                    value = TranslationSource.Instance["xd003_off"];
                }
                gfx.DrawString(settings[i] + ": " + value, bodyFont, fontColor, rect, XStringFormats.CenterLeft);
                // Clearing the value stops an index with no matching case from reusing the
                // previous row's value.
                value = "";

                if (j == j_max - 1)
                {
                    j = 0;
                }
                else
                {
                    j++;
                }
                i++;
            }


            //Print software and self test
            string self_test_result = TranslationSource.Instance["xr012_passed"];
            if (!Prilano.SelfTest)
            {
                self_test_result = TranslationSource.Instance["xr013_failed"];
            }

            // A full-width band starting about 40 points above the vertical middle (about 381 on
            // A4) holds the firmware and self-test lines.
            rect = new XRect(0, page.Height / 2 - 40, page.Width, 75);
            // A null FirmwareVersionWithSVN leaves an empty version after the label, because the
            // null-conditional result interpolates as an empty string.
            text = $"{TranslationSource.Instance["xd010_firmware"]} {Prilano.FirmwareVersionWithSVN?.ToString()}\r{TranslationSource.Instance["xd200_self_test"]}: {self_test_result}\r";
            // XTextFormatter only accepts XStringFormats.TopLeft, so horizontal alignment is set
            // through its Alignment property instead.
            tf.Alignment = XParagraphAlignment.Center;
            tf.DrawString(text, titleFontBold, fontColor, rect, XStringFormats.TopLeft);

            // create QR code
            rect = new XRect(40, (page.Height / 2) + 60, page.Width - 30 - 40, 220);
            tf.Alignment = XParagraphAlignment.Justify;
            tf.DrawString(TranslationSource.Instance["xr023_scan_qr_code"], bodyFont, fontColor, rect, XStringFormats.TopLeft);
            // The QR image encodes a fixed web address, not report data. Its x of page.Width / 2 -
            // 50 centres the 100-point square.
            img = QRCode.create_qr_code("https://zennebex.com/prilano-upgrade");
            gfx.DrawImage(img, (page.Width / 2)-50, (page.Height / 2) + 70, 100, 100);

            //info text
            rect = new XRect(40, page.Height - 200, page.Width - 30 - 40, 220);
            // The pairs of \r\r\r leave blank lines between paragraphs. A null NextServiceDate
            // prints nothing between its two surrounding texts.
            text = $"{TranslationSource.Instance["xr024_update_msg"]}\r\r\r{TranslationSource.Instance["xr025_update_msg1"]} {Prilano.NextServiceDate?.ToString()}{TranslationSource.Instance["xr026_update_msg2"]}\r\r\r{TranslationSource.Instance["xr027_update_msg3"]}";
            tf.Alignment = XParagraphAlignment.Justify;
            tf.DrawString(text, bodyFont, XBrushes.Black, rect, XStringFormats.TopLeft);

            //Print zennebex link footer
            string leftAlignString = "";
            string rightAlignString = "zennebex.com";

            // tinyItalicFont is a 14-point bold Arial.
            XFont tinyItalicFont = new XFont(pdf_font, 14, XFontStyleEx.Bold);
            XRect preFooterRect = new XRect(40, page.Height - 15 - 20, ((double)2 * page.Width / 3), page.Height);
            XRect footerRect = new XRect((double)2 * page.Width / 3, page.Height - 15 - 20, page.Width / 3 - 30, page.Height);

            tf.DrawString(leftAlignString, tinyItalicFont, XBrushes.Black, preFooterRect, XStringFormats.TopLeft);

            // Alignment is still Justify from the info text until this line, so the right
            // alignment applies only to the right-hand footer text.
            tf.Alignment = XParagraphAlignment.Right;
            tf.DrawString(rightAlignString, tinyItalicFont, XBrushes.Black, footerRect, XStringFormats.TopLeft);


            // Save the document...
            document.Save(filepath);
        }
    }
}
