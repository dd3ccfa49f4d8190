/*
 * Lets the user attach a comment and optional date overrides to a device serial number, and sends
 * them to the server as one alter-record request. The serial number starts as the maintenance
 * history store's loaded serial and follows that store's change event until disposal. Pressing Add
 * validates the serial and the comment, starts the request and closes the modal at once. The
 * request, the history refresh and the reload of device dates into the merged Prilano2 list then
 * finish in the background. Dates left unselected are sent as 0.
 */
using System;
using System.Linq;
using System.Windows.Input;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;
using NORLANIA.GUI.Commands;
using System.Net;

namespace NORLANIA.GUI.ViewModels
{
    public class AddDeviceRecordViewModel : ViewModelBase
    {
        private MaintenanceHistoryStore _maintenanceHistoryStore;
        private readonly MergedPrilano2Store _merged;
        private INavigationService _closeModalNavigationService;

        /// <summary>
        /// Stays false until the first Add press, so a freshly opened dialog shows neither
        /// validation error.
        /// </summary>
        private bool _addWasPressed;

        public ICommand CloseCommand { get; }
        public ICommand AddServiceRecordCommand { get; }

        public string LoadedSerialNumber { get; set; }

        public string Comment { get; set; }
        /// <summary>
        /// These are fixed bounds exposed to the view; nothing in this class checks the selected
        /// dates against them.
        /// </summary>
        public DateTime StartDate { get; } = new DateTime(2024, 1, 1);
        public DateTime EndDate { get; } = new DateTime(2049, 12, 31);

        /// <summary>
        /// True only after Add was pressed and the serial fails ValidSerialNumber. The change is
        /// raised only from AddServiceRecordCommandCallback, so the error display refreshes on each
        /// Add press, not while typing.
        /// </summary>
        public bool IsNotValidSerialNumber
        {
            get { return !ValidSerialNumber(LoadedSerialNumber) && _addWasPressed; }
        }

        /// <summary>
        /// Follows the same rule as IsNotValidSerialNumber, applied to Comment.
        /// </summary>
        public bool IsNotValidComment
        {
            get { return !ValidComment(Comment) && _addWasPressed; }
        }

        /// <summary>
        /// Each Can... flag reads its licensed setting on every get; no change notification is
        /// raised for these flags.
        /// </summary>
        public bool CanOverrideManufacturingDate
        {
            get { return SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB]; }
        }

        public bool CanOverrideLastServiceDate
        {
            get { return SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB]; }
        }

        public bool CanOverrideNextServiceDate
        {
            get { return SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB]; }
        }

        /// <summary>
        /// True when any one of the three override settings is enabled.
        /// </summary>
        public bool CanCommentTextBoxBeExtended => 
            SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB] ||
            SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB] ||
            SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB];

        /// <summary>
        /// Null means the date was not chosen. ServerAlterRecordRequest then sends 0 for it and
        /// leaves it out when deciding whether to reload device dates.
        /// </summary>
        public DateTime? SelectedWarrantyDate { get; set; }

        public DateTime? SelectedLastServiceDate { get; set; }

        public DateTime? SelectedNextServiceDate { get; set; }

        public DateTime? SelectedManufacturingDate { get; set; }


        public AddDeviceRecordViewModel(MaintenanceHistoryStore maintenanceHistoryStore, MergedPrilano2Store mergedStore, INavigationService closeModalNavigationService)
        {
            _maintenanceHistoryStore = maintenanceHistoryStore;
            _merged = mergedStore;
            _closeModalNavigationService = closeModalNavigationService;

            CloseCommand = new ProxyCommand(CloseCommandCallback);
            AddServiceRecordCommand = new ProxyCommand(AddServiceRecordCommandCallback);

            // A null store serial leaves LoadedSerialNumber null, which fails validation until a
            // serial arrives.
            if (_maintenanceHistoryStore.LoadedSerialNumber != null)
            {
                LoadedSerialNumber = _maintenanceHistoryStore.LoadedSerialNumber;
            }

            // Subscribed here and removed in Dispose, so later loads in the store replace the
            // serial shown in this dialog.
            _maintenanceHistoryStore.LoadedSerialNumberChanged += _maintenanceHistoryStore_LoadedSerialNumberChanged;
        }

        private void _maintenanceHistoryStore_LoadedSerialNumberChanged()
        {
            // A change to null is ignored and the previous serial stays.
            if (_maintenanceHistoryStore.LoadedSerialNumber != null)
            {
                LoadedSerialNumber = _maintenanceHistoryStore.LoadedSerialNumber;

                OnPropertyChanged(nameof(LoadedSerialNumber));
            }
        }

        private void AddServiceRecordCommandCallback(object obj)
        {
            // The flag is set and both error properties are raised before the check, so the errors
            // appear on the first failed press.
            _addWasPressed = true;
            OnPropertyChanged(nameof(IsNotValidSerialNumber));
            OnPropertyChanged(nameof(IsNotValidComment));

            // Example: serial 0123456789 with comment "battery replaced" passes. Serial 12345, or
            // a blank comment, stops here and the modal stays open.
            if (!ValidSerialNumber(LoadedSerialNumber) || !ValidComment(Comment)) { return; }

            // This method is async void, so the call returns at its first await and Navigate runs
            // before the server answers.
            ServerAlterRecordRequest();

            _closeModalNavigationService.Navigate();
        }

        private async void ServerAlterRecordRequest()
        {
            try
            {
                // Each selected date goes from the picked value to UTC, then to Unix milliseconds;
                // an unselected date stays 0.
                long warrantyDateMilliSeconds = 0;
                long lastServiceDateMilliSeconds = 0;
                long nextServiceDateMilliSeconds = 0;
                long manufacturingDateMilliSeconds = 0;

                if (SelectedWarrantyDate != null)
                {
                    warrantyDateMilliSeconds = UtcDateTime.ToUnixMilliseconds(UtcDateTime.ToUtc(SelectedWarrantyDate.Value));
                }

                if (SelectedLastServiceDate != null)
                {
                    lastServiceDateMilliSeconds = UtcDateTime.ToUnixMilliseconds(UtcDateTime.ToUtc(SelectedLastServiceDate.Value));
                }

                if (SelectedNextServiceDate != null)
                {
                    nextServiceDateMilliSeconds = UtcDateTime.ToUnixMilliseconds(UtcDateTime.ToUtc(SelectedNextServiceDate.Value));
                }

                if (SelectedManufacturingDate != null)
                {
                    manufacturingDateMilliSeconds = UtcDateTime.ToUnixMilliseconds(UtcDateTime.ToUtc(SelectedManufacturingDate.Value));
                }

                // We just want to send the client data to the server and will not react on the AlterRecordResponce
                var request = new AlterRecordRequest(
                    LoadedSerialNumber,
                    warrantyDateMilliSeconds,
                    lastServiceDateMilliSeconds,
                    nextServiceDateMilliSeconds,
                    manufacturingDateMilliSeconds,
                    Comment);

                await request.SendAsync(true);

                // The store may have loaded another serial while the request was pending, so its
                // history is refreshed only if it still shows this one.
                if (_maintenanceHistoryStore.LoadedSerialNumber == LoadedSerialNumber)
                {
                    _maintenanceHistoryStore.RefreshServerData();
                }

                // The merged entry's dates change only if a date was sent, so a comment-only
                // record skips the reload. A serial that is not in the merged list also skips it.
                if (SelectedWarrantyDate != null || SelectedLastServiceDate != null || SelectedNextServiceDate != null || SelectedManufacturingDate != null)
                {
                    var device = _merged.Merged.List.FirstOrDefault(p => p.SerialNumber == LoadedSerialNumber);
                    if (device != null)
                    {
                        LoadDeviceInfoFromServer(device);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the conversion, the request or the follow-up calls are written
                // to the console and not shown to the user.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Copies server dates into the Prilano2 entry, converted from UTC milliseconds to local
        /// time. A date the response leaves null keeps its old value.
        /// </summary>
        private async void LoadDeviceInfoFromServer(Prilano2 prilano)
        {
            if (!string.IsNullOrWhiteSpace(prilano.SerialNumber) && prilano.SerialNumber.Length == 10) // Checking needed because of faulty server requests
            {
                try
                {
                    // The empty response is replaced by the awaited result before it is read.
                    DeviceInformationResponse resp = new DeviceInformationResponse();

                    var request = new DeviceInformationRequest(prilano.SerialNumber);
                    resp = await request.SendAsync(true);

                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        // The device is marked as requested on any OK response, even one without a
                        // serial number; in that case no date is changed.
                        prilano.DeviceInfoRequested = true;

                        if (resp.Serialnumber != null)
                        {
                            if (resp.WarrantyDate != null)
                            {
                                // The response date is Unix milliseconds in UTC. It becomes a
                                // DateTime, then local time, before it is wrapped in BarryDate.
                                DateTime date = UtcDateTime.ToLocal(UtcDateTime.FromUnixMillisecond((long)resp.WarrantyDate));
                                prilano.WarrantyExpires = new BarryDate(date);
                            }
                        }

                        if (resp.Serialnumber != null)
                        {
                            if (resp.LastServiceDate != null)
                            {
                                DateTime date = UtcDateTime.ToLocal(UtcDateTime.FromUnixMillisecond((long)resp.LastServiceDate));
                                prilano.LastServiceDate = new BarryDate(date);
                            }
                        }

                        if (resp.Serialnumber != null)
                        {
                            if (resp.NextServiceDate != null)
                            {
                                DateTime date = UtcDateTime.ToLocal(UtcDateTime.FromUnixMillisecond((long)resp.NextServiceDate));
                                prilano.NextServiceDate = new BarryDate(date);
                            }
                        }

                        if (resp.Serialnumber != null)
                        {
                            if (resp.ManufacturingDate != null)
                            {
                                DateTime date = UtcDateTime.ToLocal(UtcDateTime.FromUnixMillisecond((long)resp.ManufacturingDate));
                                prilano.ManufacturingDate = new BarryDate(date);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        private void CloseCommandCallback(object obj)
        {
            _closeModalNavigationService.Navigate();
        }

        /// <summary>
        /// Requires exactly 10 digit characters. Example: "0123456789" passes, while "012345678" (9
        /// digits) and "01234567ab" fail.
        /// </summary>
        private bool ValidSerialNumber(string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.All(char.IsDigit) && serialNumber.Length == 10;
        }

        private bool ValidComment(string comment)
        {
            return !string.IsNullOrWhiteSpace(comment);
        }

        public override void Dispose()
        {
            // Unsubscribing ends the store's reference to this view model, so the store stops
            // updating it after disposal.
            _maintenanceHistoryStore.LoadedSerialNumberChanged -= _maintenanceHistoryStore_LoadedSerialNumberChanged;
            base.Dispose();
        }
    }
}
