/*
 * Backs the service history toolbar. It navigates to adding a record or showing device info,
 * deletes or refreshes records in MaintenanceHistoryStore, and guards deletion of the whole loaded
 * device. IsSerialNumberLoaded is kept current by the store's LoadedSerialNumberChanged event,
 * which Dispose detaches. Deleting a device opens a small WinForms dialog built in code and goes
 * ahead only when the user types delete exactly.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Stores;
using System;
using System.Windows.Forms;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class ToolbarServiceHistoryViewModel: ViewModelBase
    {
        private MaintenanceHistoryStore _maintenanceHistoryStore;
        private readonly INavigationService? _addDeviceRecordNavigationService;
        private readonly INavigationService _latestDeviceInfoNavigationService;

        public ICommand OpenServiceHistoryCommand { get; }
        public ICommand DeleteServiceHistoryCommand { get; }
        public ICommand RefreshServiceHistoryCommand { get; }
        public ICommand ShowDeviceInfoCommand { get; }

        public ICommand DeleteDeviceHistoryCommand { get; }

        /// <summary>
        /// True once the store holds a loaded serial. It is re-evaluated by the view each time the
        /// store raises LoadedSerialNumberChanged.
        /// </summary>
        public bool IsSerialNumberLoaded => _maintenanceHistoryStore.LoadedSerialNumber != null;

        /// <summary>
        /// Reports whether the licensed setting DELETE_DEVICE_FROM_DB is enabled.
        /// </summary>
        public bool CanDeleteDeviceInDatabase => SettingsManager.IsSettingEnabled[LicensedSettings.DELETE_DEVICE_FROM_DB];

        public ToolbarServiceHistoryViewModel(INavigationService addDeviceRecordNavigationService, INavigationService latestDeviceInfoNavigationService, MaintenanceHistoryStore maintenanceHistoryStore)
        {
            
            _addDeviceRecordNavigationService = addDeviceRecordNavigationService;
            _latestDeviceInfoNavigationService = latestDeviceInfoNavigationService;

            _maintenanceHistoryStore = maintenanceHistoryStore;

            OpenServiceHistoryCommand = new ProxyCommand(OpenServiceHistoryCommandCallback);
            DeleteServiceHistoryCommand = new ProxyCommand(DeleteServiceHistoryCommandCallback);
            RefreshServiceHistoryCommand = new ProxyCommand(RefreshServiceHistoryCommandCallback);
            DeleteDeviceHistoryCommand = new ProxyCommand(DeleteDeviceHistoryCommandCallback);
            ShowDeviceInfoCommand = new ProxyCommand(ShowDeviceInfoCommandCallback);

            _maintenanceHistoryStore.LoadedSerialNumberChanged += _maintenanceHistoryStore_LoadedSerialNumberChanged;
        }

        private void ShowDeviceInfoCommandCallback(object? obj)
        {
            _latestDeviceInfoNavigationService.Navigate();
        }

        private void _maintenanceHistoryStore_LoadedSerialNumberChanged()
        {
            OnPropertyChanged(nameof(IsSerialNumberLoaded));
        }

        public override void Dispose()
        {
            _maintenanceHistoryStore.LoadedSerialNumberChanged -= _maintenanceHistoryStore_LoadedSerialNumberChanged;
            base.Dispose();
        }

        public void OpenServiceHistoryCommandCallback(object? parameter)
        {
            _addDeviceRecordNavigationService.Navigate();
        }
        public void DeleteServiceHistoryCommandCallback(object? parameter)
        {
            _maintenanceHistoryStore.DeleteSelected();

            // The refresh follows the delete so the reloaded data comes after the removal.
            _maintenanceHistoryStore.RefreshServerData();
        }
        public void RefreshServiceHistoryCommandCallback(object? parameter)
        {
            _maintenanceHistoryStore.RefreshServerData();
        }


        void DeleteDeviceHistoryCommandCallback(object? obj)
        {
            try
            {
                var (form, textBox) = CreateTextInputFormDelete("Confirm Deletion");
                // ShowDialog blocks until the form closes. Only the Confirm button returns OK;
                // closing the window any other way gives Cancel, and nothing is deleted.
                var resultForm = form.ShowDialog();

                if (resultForm == DialogResult.OK)
                {
                    string input = textBox.Text;

                    // The comparison is ordinal and case-sensitive, so "Delete" or " delete" is
                    // rejected. A rejected entry only logs and returns.
                    if (string.IsNullOrWhiteSpace(input) || input.Length != 6 || !string.Equals(input, "delete", StringComparison.Ordinal))
                    {
                        Console.WriteLine("Invalid input. Type 'delete'.");
                        return;
                    }


                    Console.WriteLine("Delete device.");
                    _maintenanceHistoryStore.DeleteLoadedDevice();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or the delete is written to the console and not
                // rethrown.
                Console.WriteLine(ex.ToString());
            }
        }
        (Form, TextBox) CreateTextInputFormDelete(string title)
        {
            // Builds the confirmation dialog at fixed pixel positions and returns the text box
            // with it, so the caller can read the entry after ShowDialog. The Confirm button's
            // DialogResult closes the form with OK without any click handler.
            var form = new Form
            {
                Width = 450,
                Height = 300,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                Text = title,
                StartPosition = FormStartPosition.CenterParent
            };

            var inputLabel = new Label
            {
                Text = "This will completely delete the device and all its records from the database!\r\n\r\nAre you sure you want to delete the device?\r\n\r\nType 'delete' to confirm action.",
                Left = 20,
                Top = 15,
                Width = 390,
                Height = 120
            };

            var inputBox = new TextBox
            {
                Left = 20,
                Top = 140,
                Width = 390
            };

            var okButton = new Button
            {
                Text = "Confirm",
                Left = 175,
                Width = 80,
                Height = 40,
                Top = 180,
                DialogResult = DialogResult.OK
            };

            form.Controls.Add(inputLabel);
            form.Controls.Add(inputBox);
            form.Controls.Add(okButton);

            return (form, inputBox);
        }
    }
}
