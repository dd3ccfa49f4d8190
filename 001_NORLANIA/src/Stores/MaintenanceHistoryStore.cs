/*
 * Keeps one device's service history, loaded from the server as a flat, newest-first list of
 * entries, and lets the user delete the device or a single entry. RefreshServerData requests the
 * history for LoadedSerialNumber, rebuilds Entries and LoadedDeviceMetadata from the response, and
 * always ends by raising LoadMaintenanceHistoryFinished. The delete methods send a delete request
 * and then clear or refresh. Errors from the server calls are written to the console rather than
 * passed on, and the async void methods return to their callers before the request finishes.
 */
using NORLANIA.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORLANIA.FunctionTest;
using NORLANIA.license;
using NORLANIA.Util;
using NORLANIA.Server;
using NORLANIA.Server.Models;
using System.Windows;

namespace NORLANIA.Stores
{
    public class MaintenanceHistoryStore
    {
        /// <summary>
        /// Serial number whose history Entries holds; null means no device is loaded, which
        /// DeleteLoadedDevice checks before sending anything.
        /// </summary>
        private string _loadedSerialNumber;

        /// <summary>
        /// The bound list is rebuilt in place by RefreshServerData and sort_entries, so the same
        /// collection instance is kept for the store's lifetime.
        /// </summary>
        public ObservableCollection<HistoryRecordEntry> Entries { get; private set; } = new ObservableCollection<HistoryRecordEntry>();

        public event Action LoadMaintenanceHistoryFinished;
        public event Action LoadedSerialNumberChanged;

        public string LoadedSerialNumber
        {
            get
            {
                return _loadedSerialNumber;
            }
            set
            {
                // Every assignment raises LoadedSerialNumberChanged, including setting it to null
                // after a delete or an unknown serial number.
                _loadedSerialNumber = value;
                LoadedSerialNumberChanged?.Invoke();
            }
        }

        /// <summary>
        /// Entry chosen in the list; DeleteSelected and allowDelete read its Type, UUID and
        /// Created.
        /// </summary>
        public HistoryRecordEntry SelectedRecord { get; set; }

        /// <summary>
        /// Filled field by field by RefreshServerData rather than replaced, so holders of this
        /// object see the new values.
        /// </summary>
        public DeviceMetadata LoadedDeviceMetadata { get; set; } = new DeviceMetadata();

        public MaintenanceHistoryStore() { }

        // Older API that the side panel view models read: the App's store, the selected entry, the
        // device record and the merged device.
        public static MaintenanceHistoryStore Instance => App.ServiceManager.RequestServiceOfType<MaintenanceHistoryStore>();
        public IMaintenanceEntry SelectedDevice { get; set; }
        public DeviceRecord ServerRecord { get; set; }
        public event Action ServerRecordChanged;
        public MergedPrilano2 Merged { get; set; }

        /// <summary>
        /// Only sets LoadedSerialNumber and so raises LoadedSerialNumberChanged; nothing is loaded
        /// until RefreshServerData runs.
        /// </summary>
        public void AddMerged(string loadedSerialNumber)
        {
            LoadedSerialNumber = loadedSerialNumber;
        }

        /// <summary>
        /// Deletes the device record on the server, passing null where DeleteSelected passes an
        /// entry UUID.
        /// </summary>
        public async void DeleteLoadedDevice()
        {
            if (LoadedSerialNumber != null)
            {
                try
                {
                    await new DeleteRecordRequest(RecordType.device.ToString(), LoadedSerialNumber, null).SendAsync(true);

                    // Local state is cleared only after the request completes without throwing; on
                    // an exception the list and serial number stay as they were.
                    Entries.Clear();
                    LoadedSerialNumber = null;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
            else
            {
                // Reached when no serial number is loaded; no request is sent.
                MessageBox.Show("No device entered for removal.", TranslationSource.Instance["xg071_warning"], MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Deletes one entry only after two checks: an entry must be selected, and allowDelete must
        /// permit it. Either failure shows a message and sends nothing.
        /// </summary>
        public async void DeleteSelected()
        {
            if (SelectedRecord == null)
            {
                MessageBox.Show(TranslationSource.Instance["xh040_no_entry_to_remove_error"], TranslationSource.Instance["xg071_warning"], MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!allowDelete())
            {
                MessageBox.Show(TranslationSource.Instance["xh041_remove_not_allowed_error"], TranslationSource.Instance["xg072_information"], MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                // Uses the entry's own record type (history, test or update) and UUID under the
                // loaded serial number.
                await new DeleteRecordRequest(SelectedRecord.Type.ToString(), LoadedSerialNumber, SelectedRecord.UUID).SendAsync(true);

                // Reloads the whole list from the server instead of removing the entry locally;
                // the refresh is started without being awaited.
                RefreshServerData();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Allows deletion of entries created within the last 72 hours, or of any entry when the
        /// licensed setting DELETE_RECORDS_OLDER_THAN_72H_FROM_DB is enabled.
        /// </summary>
        private bool allowDelete()
        {
            // The cutoff is in Unix milliseconds, and 72 h is 259,200,000 ms. An entry whose
            // Created is 1 ms after the cutoff passes the strict > check; one created exactly at
            // the cutoff does not.
            long moreThanSeventyTwoHoursAgo = UtcDateTime.ToUnixMilliseconds(UtcDateTime.ToUtc(DateTime.Now.AddHours(-72)));

            if (SelectedRecord.Created > moreThanSeventyTwoHoursAgo ||
                SettingsManager.IsSettingEnabled[LicensedSettings.DELETE_RECORDS_OLDER_THAN_72H_FROM_DB])
            {
                return true;
            }

            return false;
        }

        public async void RefreshServerData()
        {
            Console.WriteLine("Refreshing server data of SN: " + LoadedSerialNumber);
            try
            {
                DeviceHistoryResponse deviceHistory = await new DeviceHistoryRequest(LoadedSerialNumber).SendAsync(true);

                // A response without a serial number is treated as an unknown device. The list and
                // serial number are reset and the method returns, and the finally block still
                // raises LoadMaintenanceHistoryFinished.
                if (deviceHistory.Serialnumber == null)
                {
                    MessageBox.Show("Serialnumber not found!", TranslationSource.Instance["xg072_information"], MessageBoxButton.OK, MessageBoxImage.Information);
                    Entries.Clear();
                    LoadedSerialNumber = null;
                    return;
                }

                // Any other status leaves Entries and the metadata from the previous load
                // untouched.
                if (deviceHistory.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Entries.Clear();

                    LoadedDeviceMetadata.Created = deviceHistory.Metadata.Created;
                    // Missing optional dates are stored as 0 and a missing comment as an empty
                    // string.
                    LoadedDeviceMetadata.WarrantyDate = deviceHistory.Metadata.WarrantyDate ?? 0;
                    LoadedDeviceMetadata.LastServiceDate = deviceHistory.Metadata.LastServiceDate ?? 0;
                    LoadedDeviceMetadata.NextServiceDate = deviceHistory.Metadata.NextServiceDate ?? 0;
                    LoadedDeviceMetadata.ManufacturingDate = deviceHistory.Metadata.ManufacturingDateDate ?? 0;
                    LoadedDeviceMetadata.Comment = deviceHistory.Metadata.Comment ?? "";

                    // Each history item becomes an entry whose Info is the item's comment followed
                    // by one CRLF-and-slash line per date present. These entries have IsReport
                    // false and no Date.
                    foreach (HistoryListItem item in deviceHistory.History)
                    {
                        HistoryRecordEntry historyEntry = new HistoryRecordEntry();

                        string historyComment = item.Comment;

                        if (item.WarrantyDate.HasValue)
                        {
                            historyComment = historyComment + "\r\n / Warranty: " + UtcDateTime.ToLocalString(item.WarrantyDate.Value, "yyyy-MM-dd, HH:mm");
                        }
                        if (item.LastServiceDate.HasValue)
                        {
                            historyComment = historyComment + "\r\n / Last service: " + UtcDateTime.ToLocalString(item.LastServiceDate.Value, "yyyy-MM-dd, HH:mm");
                        }
                        if (item.NextServiceDate.HasValue)
                        {
                            historyComment = historyComment + "\r\n / Next service: " + UtcDateTime.ToLocalString(item.NextServiceDate.Value, "yyyy-MM-dd, HH:mm");
                        }
                        // The manufacturing date is appended only when the SHOW_MANUFACTURING_DATE
                        // licensed setting is enabled, even if the item has one.
                        if (SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_MANUFACTURING_DATE])
                        {
                            if (item.ManufacturingDate.HasValue)
                            {
                                historyComment = historyComment + "\r\n / Manufacturing: " + UtcDateTime.ToLocalString(item.ManufacturingDate.Value, "yyyy-MM-dd, HH:mm");
                            }
                        }

                        historyEntry.UUID = item.UUID;
                        historyEntry.Created = item.Created;
                        historyEntry.License = item.License;
                        historyEntry.Type = RecordType.history;
                        historyEntry.Info = historyComment;
                        historyEntry.IsReport = false;

                        Entries.Add(historyEntry);
                    }
                    // Test and update reports carry their own Date and show the firmware version;
                    // only test entries add the result text from TestStateFormatter.
                    foreach (HistoryTestListItem item in deviceHistory.Test)
                    {
                        HistoryRecordEntry testEntry = new HistoryRecordEntry();

                        testEntry.UUID = item.UUID;
                        testEntry.Created = item.Created;
                        testEntry.License = item.License;
                        testEntry.Date = item.Date;
                        testEntry.Type = RecordType.test;
                        testEntry.Info = "Report date: " + UtcDateTime.ToLocalString(item.Date, "yyyy-MM-dd, HH:mm") + " / FW: " + item.Version + " / Test result: " + TestStateFormatter.format(item.Result);
                        testEntry.IsReport = true;

                        Entries.Add(testEntry);
                    }
                    foreach (HistoryUpdateListItem item in deviceHistory.Update)
                    {
                        HistoryRecordEntry updateEntry = new HistoryRecordEntry();

                        updateEntry.UUID = item.UUID;
                        updateEntry.Created = item.Created;
                        updateEntry.License = item.License;
                        updateEntry.Date = item.Date;
                        updateEntry.Type = RecordType.update;
                        updateEntry.Info = "Report date: " + UtcDateTime.ToLocalString(item.Date, "yyyy-MM-dd, HH:mm") + " / FW: " + item.Version;
                        updateEntry.IsReport = true;

                        Entries.Add(updateEntry);
                    }

                    // Sorting puts the newest Created first, so Entries[0] supplies
                    // LatestEntryDate.
                    if (Entries.Any())
                    {
                        sort_entries();
                        LoadedDeviceMetadata.LatestEntryDate = Entries[0].Created;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                // Raised alike after success, the unknown-serial return, a non-OK status and an
                // exception.
                LoadMaintenanceHistoryFinished?.Invoke();
            }
        }

        private void sort_entries()
        {
            // OrderByDescending is stable, so entries with equal Created keep their insertion
            // order: history, then test, then update items.
            List<HistoryRecordEntry> sortedList = Entries.OrderByDescending(item => item.Created).ToList();

            // Clearing and re-adding keeps the bound collection instance; each Add raises its own
            // change notification.
            Entries.Clear();
            foreach (HistoryRecordEntry item in sortedList)
            {
                Entries.Add(item);
            }
        }
    }
}
