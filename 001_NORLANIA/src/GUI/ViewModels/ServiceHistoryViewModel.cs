/*
 * Lists the maintenance history records for one device serial number and saves a chosen record's
 * report as a PDF. The records, the selection and the loaded serial number all live in
 * MaintenanceHistoryStore, and this view model only passes them through. On construction, a serial
 * number from the merged device store that is defined and non-null replaces the loaded one, and
 * the server data is refreshed. Otherwise a serial number that is already loaded is refreshed.
 * Saving asks for a path first, then fetches the report by record UUID, turns the returned JSON
 * into a report file object and writes it as a PDF.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class ServiceHistoryViewModel : ViewModelBase
    {
        private MaintenanceHistoryStore _maintenanceHistoryStore;
        private readonly MergedPrilano2Store _selectedPrilanoStore;
        /// <summary>
        /// Returns the store's own collection, so the bound list follows whatever the store puts in
        /// it without any notification from this class.
        /// </summary>
        public ObservableCollection<HistoryRecordEntry> HistoryRecordEntries
        {
            get
            {
                return _maintenanceHistoryStore.Entries;
            }
        }
        public ICommand SaveReportAsCommand { get; }

        /// <summary>
        /// The setter writes to the store only when the value differs, and it raises no property
        /// change of its own.
        /// </summary>
        public HistoryRecordEntry SelectedRecord
        {
            get
            {
                return _maintenanceHistoryStore.SelectedRecord;
            }
            set
            {
               if(_maintenanceHistoryStore.SelectedRecord != value)
                {
                    _maintenanceHistoryStore.SelectedRecord = value;
                }
               
            }
        }

        public ServiceHistoryViewModel(MaintenanceHistoryStore maintenanceHistoryStore, MergedPrilano2Store selectedPrilanoStore)
        {
            _maintenanceHistoryStore = maintenanceHistoryStore;
            _selectedPrilanoStore = selectedPrilanoStore;
            SaveReportAsCommand = new ProxyCommand(SaveReportAsCommandCallback);

            // Both checks must pass, so a defined serial number whose value is null takes the else
            // branch.
            if (_selectedPrilanoStore.Merged.SerialNumber.Defined && _selectedPrilanoStore.Merged.SerialNumber.Value != null)
            {
                _maintenanceHistoryStore.LoadedSerialNumber = _selectedPrilanoStore.Merged.SerialNumber.Value;
                _maintenanceHistoryStore.RefreshServerData();
            }
            else
            {
                // With no serial number from the device, a number loaded earlier is loaded again;
                // if there is none, nothing is requested.
                if(_maintenanceHistoryStore.LoadedSerialNumber != null)
                {
                    _maintenanceHistoryStore.RefreshServerData();
                }
            }
        }

        private void SaveReportAsCommandCallback(object obj)
        {
            // The command parameter carries the record, and null or any other type makes the cast
            // give null so nothing happens. Records whose type is neither test nor update are
            // ignored as well.
            HistoryRecordEntry selectedRecord = obj as HistoryRecordEntry;

            if(selectedRecord != null)
            {
                if(selectedRecord.Type == RecordType.test)
                {
                    fetch_and_generate_test_report(selectedRecord);
                }
                if (selectedRecord.Type == RecordType.update)
                {
                    fetch_and_generate_update_report(selectedRecord);
                }
            }
        }

        private async void fetch_and_generate_test_report(HistoryRecordEntry entry)
        {
            // The record date is turned into local time before formatting, so the proposed name
            // has the form "Test_report_<yyyyMMdd_HHmmss>_<serial number>.pdf".
            string dateTimestamp = UtcDateTime.ToLocalString(entry.Date, "yyyyMMdd_HHmmss");
            string filename = "Test_report_" + dateTimestamp + "_" + _maintenanceHistoryStore.LoadedSerialNumber + ".pdf";
            // Windows user interface
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "PDF Files (*.pdf)|*.pdf",
                DefaultExt = ".pdf",
                FileName = filename,
                Title = "Save PDF File",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };
            // Cancelling the dialog ends the method before any request is sent.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string filePath = dialog.FileName;
                    var report = await new FetchTestReportRequest(entry.UUID).SendAsync(true);
                    // The report payload is cast to a JToken and written as compact JSON text for
                    // load_from_json; a payload that is not a JToken throws here and lands in the
                    // catch.
                    var jsonDict = ((Newtonsoft.Json.Linq.JToken)report.Report).ToString(Newtonsoft.Json.Formatting.None);

                    FileHandling.TestReportFile file = FileHandling.TestReportFile.load_from_json(jsonDict);

                    // The PDF is written only after the report has been parsed, so a parse failure
                    // leaves the chosen path untouched.
                    file.to_pdf(filePath);
                }
                catch(Exception e)
                {
                    // Any network, parse or write failure goes to the console and is shown to the
                    // user. No file is written.
                    Console.WriteLine(e.ToString());
                    // The message is the translated error text, a blank line, then the exception
                    // message.
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xf294_finish_error"] + "\r\n\r\n" + e.Message, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the test report, but with the update request, the update
        /// report file type and its own error text.
        /// </summary>
        private async void fetch_and_generate_update_report(HistoryRecordEntry entry)
        {
            string dateTimestamp = UtcDateTime.ToLocalString(entry.Date, "yyyyMMdd_HHmmss");
            string filename = "Update_report_" + dateTimestamp + "_" + _maintenanceHistoryStore.LoadedSerialNumber + ".pdf";
            // Windows user interface
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "PDF Files (*.pdf)|*.pdf",
                DefaultExt = ".pdf",
                FileName = filename,
                Title = "Save PDF File",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string filePath = dialog.FileName;
                    var report = await new FetchUpdateReportRequest(entry.UUID).SendAsync(true);
                    var jsonDict = ((Newtonsoft.Json.Linq.JToken)report.Report).ToString(Newtonsoft.Json.Formatting.None);

                    FileHandling.UpdateReportFile file = FileHandling.UpdateReportFile.load_from_json(jsonDict);

                    file.to_pdf(filePath);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xd012_firmware_error2"] + "\r\n\r\n" + e.Message, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This class attaches no events, so there is nothing to detach.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
