/*
 * Backs a debug menu: each public ICommand wraps one private callback through ProxyCommand, and
 * the view triggers these callbacks. The server callbacks follow one pattern. They collect input
 * from a small modal WinForms dialog or a file picker, check its length or shape, and build a
 * request object. They then await SendAsync(true) and print chosen response fields to the console,
 * bracketed by UTC start and finish timestamps. The HID callbacks build a command object and call
 * Execute synchronously. The report callbacks write PDF and JSON files and drop any exception. The
 * four stores are set once in the constructor and only read by the callbacks.
 */
using NORLANIA.Commands;
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.ViewModels;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// Holds no state of its own besides the store references and command instances. All console
    /// output goes to Console, so results are only visible where a console is attached.
    /// </summary>
    public class DebugMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// _prilano2Store supplies the last listed device's serial number and is passed to
        /// UpdateReportFile. _testStepStore supplies the overall test result. _contextStore gives
        /// the report folders, the user base path and the settings. _bleStickStore is handed to
        /// DongleReadAllCommand.
        /// </summary>
        private Prilano2Store _prilano2Store;
        private TestStepStore _testStepStore;
        private ContextStore _contextStore;
        private BLEStickStore _bleStickStore;

        /// <summary>
        /// Get-only and assigned once in the constructor, so bindings see the same command instance
        /// for the view model's whole lifetime.
        /// </summary>
        public ICommand DebugGenerateReports { get; }
        public ICommand DebugGenerateReports2 { get; }
        public ICommand ServerSessionStandaloneRequestCommand { get; }
        public ICommand ServerSessionRequestCommand { get; }
        public ICommand ServerDeviceInfoRequestCommand { get; }
        public ICommand ServerPutTestReportRequestCommand { get; }
        public ICommand ServerPutUpdateReportRequestCommand { get; }
        public ICommand ServerDeviceHistoryRequestCommand { get; }
        public ICommand ServerAlterRecordRequestCommand { get; }
        public ICommand ServerDeleteRecordRequestCommand { get; }
        public ICommand ServerFetchTestReportRequestCommand { get; }
        public ICommand ServerFetchUpdateReportRequestCommand { get; }
        public ICommand DongleReadAllCommand { get; }
        public ICommand EnableBLEStickCommand { get; }
        public ICommand ScanningConfigCommand { get; }
        public ICommand ScanningDisableCommand { get; }
        public ICommand ScanningEnableCommand { get; }
        public ICommand DongleResetCommand { get; }
        public ICommand DisconnectBeaconCommand { get; }

        public DebugMenuViewModel(Prilano2Store prilano2Store, TestStepStore testStepStore, ContextStore contextStore, BLEStickStore bleStickStore)
        {
            _prilano2Store = prilano2Store;
            _testStepStore = testStepStore;
            _contextStore = contextStore;
            _bleStickStore = bleStickStore;

            // Each ProxyCommand forwards its execute parameter to the named callback.
            // DisconnectBeaconCommand is the one whose callback name differs from the property,
            // DisconnectCommandCallback.
            DebugGenerateReports = new ProxyCommand(debugGenerateReportsCallback);
            DebugGenerateReports2 = new ProxyCommand(debugGenerateReportsCallback2);
            ServerSessionStandaloneRequestCommand = new ProxyCommand(ServerSessionStandaloneRequestCommandCallback);
            ServerSessionRequestCommand = new ProxyCommand(ServerSessionRequestCommandCallback);
            ServerDeviceInfoRequestCommand = new ProxyCommand(ServerDeviceInfoRequestCommandCallback);
            ServerPutTestReportRequestCommand = new ProxyCommand(ServerPutTestReportRequestCommandCallback);
            ServerPutUpdateReportRequestCommand = new ProxyCommand(ServerPutUpdateReportRequestCommandCallback);
            ServerDeviceHistoryRequestCommand = new ProxyCommand(ServerDeviceHistoryRequestCommandCallback);
            ServerAlterRecordRequestCommand = new ProxyCommand(ServerAlterRecordRequestCommandCallback);
            ServerDeleteRecordRequestCommand = new ProxyCommand(ServerDeleteRecordRequestCommandCallback);
            ServerFetchTestReportRequestCommand = new ProxyCommand(ServerFetchTestReportRequestCommandCallback);
            ServerFetchUpdateReportRequestCommand = new ProxyCommand(ServerFetchUpdateReportRequestCommandCallback);
            DongleReadAllCommand = new ProxyCommand(DongleReadAllCommandCallback);
            EnableBLEStickCommand = new ProxyCommand(EnableBLEStickCommandCallback);
            ScanningConfigCommand = new ProxyCommand(ScanningConfigCommandCallback);
            ScanningDisableCommand = new ProxyCommand(ScanningDisableCommandCallback);
            ScanningEnableCommand = new ProxyCommand(ScanningEnableCommandCallback);
            DongleResetCommand = new ProxyCommand(DongleResetCommandCallback);
            DisconnectBeaconCommand = new ProxyCommand(DisconnectCommandCallback);
        }

        /// <summary>
        /// Asks for an update report id and prints its created date, report date and version.
        /// Closing the dialog without OK does nothing. Any failure in sending or reading the
        /// response is printed by the catch.
        /// </summary>
        private async void ServerFetchUpdateReportRequestCommandCallback(object obj)
        {
            try
            {
                var (inputForm, inputTextBox) = CreateTextInputForm("Enter update report uuid");

                if (inputForm.ShowDialog() == DialogResult.OK)
                {
                    string input = inputTextBox.Text;
                    // Only the length is checked, not the format. A hyphenated UUID (8-4-4-4-12
                    // hex groups plus four hyphens) is 36 characters, while the 32-character form
                    // without hyphens is rejected as invalid input.
                    if (!string.IsNullOrWhiteSpace(input) && input.Length == 36)
                    {
                        Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                        var request = new FetchUpdateReportRequest(input);
                        var response = await request.SendAsync(true);

                        Console.WriteLine("-----FetchUpdateReportResponse-----");
                        Console.WriteLine("Created: " + UtcDateTime.ToUtcString(response.Created));
                        // Date is nullable; a missing value prints as the literal "null" rather
                        // than a timestamp.
                        Console.WriteLine("Report Date: " + (response.Date.HasValue ? UtcDateTime.ToUtcString(response.Date.Value) : "null"));
                        Console.WriteLine("Version: " + response.Version);
                        Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                    }
                    else
                    {
                        Console.WriteLine("Invalid input.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Same flow as the update-report fetch, using FetchTestReportRequest, and additionally
        /// prints the report's Result.
        /// </summary>
        private async void ServerFetchTestReportRequestCommandCallback(object obj)
        {
            try
            {
                var (inputForm, inputTextBox) = CreateTextInputForm("Enter test report uuid");

                if (inputForm.ShowDialog() == DialogResult.OK)
                {
                    string input = inputTextBox.Text;
                    if (!string.IsNullOrWhiteSpace(input) && input.Length == 36)
                    {
                        Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                        var request = new FetchTestReportRequest(input);
                        var response = await request.SendAsync(true);

                        Console.WriteLine("-----FetchTestReportResponse-----");
                        Console.WriteLine("Created: " + UtcDateTime.ToUtcString(response.Created));
                        Console.WriteLine("Report Date: " + (response.Date.HasValue ? UtcDateTime.ToUtcString(response.Date.Value) : "null"));
                        Console.WriteLine("Result: " + response.Result);
                        Console.WriteLine("Version: " + response.Version);
                        Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                    }
                    else
                    {
                        Console.WriteLine("Invalid input.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Reads type, serial number and UUID from a three-field dialog. The fields are validated
        /// in that order, and the first failure prints its reason and returns before any request is
        /// built. So a bad type masks errors in the other two fields.
        /// </summary>
        private async void ServerDeleteRecordRequestCommandCallback(object obj)
        {
            try
            {
                var (inputForm, inputTextBoxType, inputTextBoxSerialnumber, inputTextBoxUuid) = CreateTextInputFormDelete("Enter record uuid");

                if (inputForm.ShowDialog() == DialogResult.OK)
                {
                    string input_type = inputTextBoxType.Text;
                    string input_sn = inputTextBoxSerialnumber.Text;
                    string input_uuid = inputTextBoxUuid.Text;

                    // Comparison is ordinal and case-sensitive: "test" passes, "Test" or " test"
                    // is rejected.
                    if (string.IsNullOrWhiteSpace(input_type) || (input_type != "history" && input_type != "update" && input_type != "test" && input_type != "device"))
                    {
                        Console.WriteLine("Invalid input: Type.");
                        Console.WriteLine("Valid types: history | update | test | device.");
                        return;
                    }

                    // Serial numbers must be exactly 10 characters; for example a 9-character
                    // entry prints "Needs length 10." and stops.
                    if (string.IsNullOrWhiteSpace(input_sn) || input_sn.Length != 10)
                    {
                        Console.WriteLine("Invalid input: Serialnumber.");
                        Console.WriteLine("Needs length 10.");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(input_uuid) || input_uuid.Length != 36)
                    {
                        Console.WriteLine("Invalid input: UUID.");
                        Console.WriteLine("Needs length 36.");
                        return;
                    }

                    // Proceed with the valid input
                    Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));
                    Console.WriteLine("-----DeleteRecordRequest-----");

                    var request = new DeleteRecordRequest(input_type, input_sn, input_uuid);
                    // The response is not inspected; only the finish time is printed. Failures
                    // surface through the catch below.
                    var response = await request.SendAsync(true);

                    Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }




        /// <summary>
        /// Asks for a 10-character serial number and sends an AlterRecordRequest for it.
        /// </summary>
        private async void ServerAlterRecordRequestCommandCallback(object obj)
        {
            try
            {
                var (inputForm, inputTextBox) = CreateTextInputForm("Enter serialnumber");

                if (inputForm.ShowDialog() == DialogResult.OK)
                {
                    string input = inputTextBox.Text;
                    if (!string.IsNullOrWhiteSpace(input) && input.Length == 10)
                    {
                        Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));
                        Console.WriteLine("-----AlterRecordRequest-----");

                        // Only the serial number and the current time in Unix milliseconds vary.
                        // The zero arguments and the text are fixed, so repeated runs send
                        // identical record content apart from the timestamp.
                        var request = new AlterRecordRequest(input, 0, 0, UtcDateTime.NowUnixMilliseconds(), 0, "Hello Debug Record");
                        var response = await request.SendAsync(true);
                        
                        Console.WriteLine("Added debug record to SN: " + input);
                        Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                    }
                    else
                    {
                        Console.WriteLine("Invalid input.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Asks for a 10-character serial number and prints the device's metadata. It also prints
        /// how many history, test and update entries the server returned.
        /// </summary>
        private async void ServerDeviceHistoryRequestCommandCallback(object obj)
        {
            try
            {
                var (inputForm, inputTextBox) = CreateTextInputForm("Enter serialnumber");

                if (inputForm.ShowDialog() == DialogResult.OK)
                {
                    string input = inputTextBox.Text;
                    if (!string.IsNullOrWhiteSpace(input) && input.Length == 10)
                    {
                        Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                        var request = new DeviceHistoryRequest(input);
                        var response = await request.SendAsync(true);

                        Console.WriteLine("-----DeviceHistoryResponse-----");
                        Console.WriteLine("Serialnumber: " + response.Serialnumber);
                        Console.WriteLine("Created: " + UtcDateTime.ToUtcString(response.Metadata.Created));
                        // A missing last service date prints "null"; the three counts below read
                        // Count directly from the response lists.
                        Console.WriteLine("Last Service Date: " + (response.Metadata.LastServiceDate.HasValue ? UtcDateTime.ToUtcString(response.Metadata.LastServiceDate.Value) : "null"));
                        Console.WriteLine("Comment: " + response.Metadata.Comment);
                        Console.WriteLine("History count: " + response.History.Count.ToString());
                        Console.WriteLine("Test report count: " + response.Test.Count.ToString());
                        Console.WriteLine("Update report count: " + response.Update.Count.ToString());
                        Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                    }
                    else
                    {
                        Console.WriteLine("Invalid input.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Builds a fixed-size dialog with one text box and an OK button, centered on its parent.
        /// The callers show it modally and read the text box after ShowDialog returns, which is why
        /// the box is returned alongside the form.
        /// </summary>
        private (Form inputForm, TextBox inputTextBox) CreateTextInputForm(string title)
        {
            // Create the Form
            Form inputForm = new Form
            {
                Width = 450,
                Height = 200,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                Text = title,
                StartPosition = FormStartPosition.CenterParent
            };

            // Create a TextBox for input
            TextBox inputTextBox = new TextBox
            {
                Left = 20,
                Top = 40,
                Width = 390
            };

            // Create the OK button
            Button confirmation = new Button
            {
                Text = "OK",
                Left = 175,
                Width = 80,
                Height = 40,
                Top = 80,
                DialogResult = DialogResult.OK
            };

            // Add controls to the form
            inputForm.Controls.Add(inputTextBox);
            // The button's DialogResult is OK, so clicking it closes the modal dialog and makes
            // ShowDialog return OK. Closing the window another way returns a different result,
            // which callers treat as "do nothing".
            inputForm.Controls.Add(confirmation);

            // Return the form and the text box to the caller
            return (inputForm, inputTextBox);
        }

        /// <summary>
        /// Three-field variant for the delete request. The labels sit 25 px above their text boxes,
        /// and each pair is spaced 60–70 px apart. The taller form fits the OK button at top 210.
        /// </summary>
        private (Form inputForm, TextBox inputTextBoxType, TextBox inputTextBoxSerialnumber, TextBox inputTextBoxUuid) CreateTextInputFormDelete(string title)
        {
            // Create the Form
            Form inputForm = new Form
            {
                Width = 450,
                Height = 320,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                Text = title,
                StartPosition = FormStartPosition.CenterParent
            };

            // Label for TextBox Type
            Label labelType = new Label
            {
                Text = "Type",
                Left = 20,
                Top = 15,
                Width = 390
            };

            // Create a TextBox for Type input
            TextBox inputTextBoxType = new TextBox
            {
                Left = 20,
                Top = 40,
                Width = 390
            };

            // Label for TextBox Serialnumber
            Label labelSerialnumber = new Label
            {
                Text = "Serialnumber",
                Left = 20,
                Top = 75,
                Width = 390
            };

            // Create a TextBox for Serialnumber input
            TextBox inputTextBoxSerialnumber = new TextBox
            {
                Left = 20,
                Top = 100,
                Width = 390
            };

            // Label for TextBox UUID
            Label labelUuid = new Label
            {
                Text = "UUID",
                Left = 20,
                Top = 145,
                Width = 390
            };

            // Create a TextBox for UUID input
            TextBox inputTextBoxUuid = new TextBox
            {
                Left = 20,
                Top = 170,
                Width = 390
            };

            // Create the OK button
            Button confirmation = new Button
            {
                Text = "OK",
                Left = 175,
                Width = 80,
                Height = 40,
                Top = 210,
                DialogResult = DialogResult.OK
            };

            // Add controls to the form
            inputForm.Controls.Add(labelType);
            // The returned tuple order (type, serial number, UUID) must match the deconstruction
            // in the delete callback, since all three elements are plain TextBoxes.
            inputForm.Controls.Add(inputTextBoxType);
            inputForm.Controls.Add(labelSerialnumber);
            inputForm.Controls.Add(inputTextBoxSerialnumber);
            inputForm.Controls.Add(labelUuid);
            inputForm.Controls.Add(inputTextBoxUuid);
            inputForm.Controls.Add(confirmation);

            // Return the form and the text boxes to the caller
            return (inputForm, inputTextBoxType, inputTextBoxSerialnumber, inputTextBoxUuid);
        }

        /// <summary>
        /// Lets the user pick a JSON file, starting in the configured update report folder. It
        /// parses the file and rejects anything that is a test report or fails CheckValidReport. It
        /// then removes user data and uploads the result with the current Unix-millisecond time.
        /// </summary>
        private async void ServerPutUpdateReportRequestCommandCallback(object obj)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*",
                InitialDirectory = _contextStore.update_report_path,
            };

            // Setup and show the OpenFileDialog
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = openFileDialog.FileName;
                string fileName = openFileDialog.SafeFileName;
                JObject test_Report;
                try
                {
                    // A read or parse error prints the exception and returns, so no request is
                    // attempted for unreadable or malformed JSON.
                    test_Report = JObject.Parse(File.ReadAllText(filePath));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    return;
                }

                // Any report for which IsTestReport is true is refused; every other report that
                // passes CheckValidReport is treated as an update report.
                if (test_Report.IsTestReport())
                {
                    Console.WriteLine("File is not a valid update report!");
                    return;
                }
                else if (!test_Report.CheckValidReport())
                {
                    Console.WriteLine("File is not a valid report!");
                    return;
                }
                else
                {
                    // RemoveUserData's result replaces the parsed object, so only the stripped
                    // JSON reaches PutUpdateReportRequest.
                    test_Report = test_Report.RemoveUserData();
                }

                try
                {
                    Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                    var request = new PutUpdateReportRequest(test_Report, UtcDateTime.NowUnixMilliseconds());
                    var response = await request.SendAsync(true);

                    Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Mirror of the update-report upload. It starts in the test report folder, requires
        /// IsTestReport to be true, and sends through PutTestReportRequest.
        /// </summary>
        private async void ServerPutTestReportRequestCommandCallback(object obj)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*",
                InitialDirectory = _contextStore.test_report_path,
            };

            // Setup and show the OpenFileDialog
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = openFileDialog.FileName;
                string fileName = openFileDialog.SafeFileName;
                JObject test_Report;
                try
                {
                    test_Report = JObject.Parse(File.ReadAllText(filePath));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    return;
                }

                // Here the check is the opposite of the update upload: a report must be a test
                // report to continue.
                if (!test_Report.IsTestReport())
                {
                    Console.WriteLine("File is not a valid test report!");
                    return;
                }
                else if (!test_Report.CheckValidReport())
                {
                    Console.WriteLine("File is not a valid report!");
                    return;
                }
                else
                {
                    // The upload uses the stripped copy returned by RemoveUserData, never the file
                    // as read.
                    test_Report = test_Report.RemoveUserData();
                }

                try
                {
                    Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                    var request = new PutTestReportRequest(test_Report, UtcDateTime.NowUnixMilliseconds());
                    var response = await request.SendAsync(true);

                    Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Asks for a 10-character serial number and prints the device's five nullable dates, each
        /// shown as "null" when absent.
        /// </summary>
        private async void ServerDeviceInfoRequestCommandCallback(object obj)
        {
            try
            {
                var (inputForm, inputTextBox) = CreateTextInputForm("Enter serialnumber");

                if (inputForm.ShowDialog() == DialogResult.OK)
                {
                    string input = inputTextBox.Text;
                    if (!string.IsNullOrWhiteSpace(input) && input.Length == 10)
                    {
                        Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                        var request = new DeviceInformationRequest(input);
                        var response = await request.SendAsync(true);

                        Console.WriteLine("-----DeviceInformationResponse-----");
                        Console.WriteLine("Serialnumber: " + response.Serialnumber);
                        Console.WriteLine("First Entry Date: " + (response.RecordDate.HasValue ? UtcDateTime.ToUtcString(response.RecordDate.Value) : "null"));
                        Console.WriteLine("Warranty Date: " + (response.WarrantyDate.HasValue ? UtcDateTime.ToUtcString(response.WarrantyDate.Value) : "null"));
                        Console.WriteLine("Last Service Date: " + (response.LastServiceDate.HasValue ? UtcDateTime.ToUtcString(response.LastServiceDate.Value) : "null"));
                        Console.WriteLine("Next Service Date: " + (response.NextServiceDate.HasValue ? UtcDateTime.ToUtcString(response.NextServiceDate.Value) : "null"));
                        Console.WriteLine("Manufacturing Date: " + (response.ManufacturingDate.HasValue ? UtcDateTime.ToUtcString(response.ManufacturingDate.Value) : "null"));
                        Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
                    }
                    else
                    {
                        Console.WriteLine("Invalid input.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Requests a session with no user input and prints the session id and its expiry as raw
        /// Unix milliseconds.
        /// </summary>
        private async void ServerSessionRequestCommandCallback(object obj)
        {
            try
            {
                Console.WriteLine("\nStarted request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()));

                var request = new SessionRequest();
                var response = await request.SendAsync(true);

                Console.WriteLine("Session ID: " + response.SessionId);
                Console.WriteLine("ValidUntilUnixMs: " + response.ValidUntilUnixMs.ToString());
                Console.WriteLine("Finished request at: " + UtcDateTime.ToUtcString(UtcDateTime.Now()) + "\n");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Runs the license-based session request below, which talks to the session endpoint
        /// directly over HttpClient instead of through a request class.
        /// </summary>
        private async void ServerSessionStandaloneRequestCommandCallback(object obj)
        {
            await ServerSessionRequest();
        }

        /// <summary>
        /// Requires user_base_path to exist and searches only its top level for *.lic files. The
        /// request goes ahead only when exactly one file is found. That file's whole text is
        /// wrapped as {"license": &lt;text&gt;} and posted to ApiEndpoints.Session. The raw
        /// response body is printed.
        /// </summary>
        private async Task ServerSessionRequest()
        {
            string apiUrl = ApiEndpoints.Session;

            string basePath = _contextStore.user_base_path;
            if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
            {
                // This throw happens before the try block, so a missing or empty base path is not
                // reported by the catch below.
                throw new DirectoryNotFoundException($"Base path '{basePath}' does not exist.");
            }

            string[] files = Directory.GetFiles(basePath, "*.lic");

            // Exactly one match is required: zero files or two files both print the same "No valid
            // license file" message.
            if (files.Length == 1)
            {
                try
                {
                    string licenseContent = File.ReadAllText(files[0]);

                    var jsonObject = new JObject();
                    // JObject stores the text as a JSON string, so quotes and line breaks in the
                    // license file are escaped when serialized.
                    jsonObject.Add("license", licenseContent);

                    string jsonString = jsonObject.ToString();

                    using (HttpClient httpClient = new HttpClient())
                    {
                        var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                        // A non-success status throws HttpRequestException here, which the catch
                        // prints, so the body is only read for success responses.
                        response.EnsureSuccessStatusCode();

                        string responseContent = await response.Content.ReadAsStringAsync();
                        Console.WriteLine("Response: " + responseContent);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.ToString());
                }
            }
            else
            {
                Console.WriteLine("No valid license file .lic found.");
            }
        }

        /// <summary>
        /// No resources are held by this view model beyond what ViewModelBase manages, so disposal
        /// only defers to the base.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            return;
        }

        /// <summary>
        /// Writes a test report PDF and JSON plus an update report PDF and JSON. The update report
        /// is built from the user profile and _prilano2Store. Any exception is swallowed, so a
        /// failure leaves no console trace.
        /// </summary>
        public void debugGenerateReportsCallback(object o)
        {
            try
            {
                // Local time to the minute with underscores, so two runs in the same minute with
                // the same serial number and result produce the same PDF name.
                string datetime = DateTime.Now.ToString($"yyyy_MM_dd_HH_mm");
                // The serial number comes from the last entry of _prilano2Store.List. An empty
                // list gives index -1, throws, and the silent catch means no files are written.
                // The name ends in "_<result>_.pdf".
                string name = "Test_report_" + datetime + "_" + _prilano2Store.List[_prilano2Store.List.Count-1].SerialNumber + "_" + _testStepStore.GetTestResult().ToString() + "_.pdf";

                TestReportFile testreport = new TestReportFile();
                testreport.to_pdf(name);
                // The JSON and the update report files use fixed names, so each run overwrites the
                // previous output.
                testreport.to_json("test_report.json");


                UpdateReportFile updatereport = new UpdateReportFile(_contextStore.Settings.user_profile, _prilano2Store);
                updatereport.to_pdf("update_report.pdf");
                updatereport.to_json("update_report.json");
            }
            catch (Exception ex ) { }

                return;
        }
        public void debugGenerateReportsCallback2(object o)
        {
            try
            {
                string reportname = "Test_report_2024_09_06_16_39";

                // Loads a fixed-name saved test report and re-exports it as PDF and JSON with an
                // "_export" suffix. It then runs the export equality check. A missing file or any
                // other exception is silently dropped.
                TestReportFile loaded_testreport = TestReportFile.load(reportname + ".json");


                loaded_testreport.to_pdf(reportname + "_export.pdf");
                loaded_testreport.to_json(reportname + "_export.json");
                loaded_testreport.test_in_export_equal_check();
            }
            catch (Exception ex) { }

            return;
        }

        /// <summary>
        /// The HID callbacks below run synchronously on the calling thread and do not catch
        /// exceptions from Execute.
        /// </summary>
        private void DongleReadAllCommandCallback(object obj)
        {
            // The read-all command receives _bleStickStore, the only HID command here given a
            // store.
            new DongleReadAllCommand(_bleStickStore).Execute();
        }
        private void EnableBLEStickCommandCallback(object obj)
        {
            new EnableBLEStickCommand(true).Execute();
        }
        private void ScanningConfigCommandCallback(object obj)
        {
            new ScanningConfigCommand().Execute();
        }
        private void ScanningDisableCommandCallback(object obj)
        {
            new ScanningDisableCommand().Execute();
        }
        private void ScanningEnableCommandCallback(object obj)
        {
            // The shared static connection state is marked as scanning before the enable command
            // runs. So the flag is already true even if Execute throws.
            NORLANIA.HID.SYVALIXCommandHandler.connection_state.is_scanning = true;
            new ScanningEnableCommand().Execute();
        }
        private void DongleResetCommandCallback(object obj)
        {
            new DongleResetCommand().Execute();
        }
        public void DisconnectCommandCallback(object o)
        {
            new DisconnectBeaconCommand().Execute();
        }
    }
}
