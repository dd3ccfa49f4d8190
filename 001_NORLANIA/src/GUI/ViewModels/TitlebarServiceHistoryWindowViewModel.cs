/*
 * Backs the service history title bar, with a serial number entry, a load command, a close command
 * and a flag that disables the menu. Loading checks the serial number, sets the loading flag,
 * writes the number to MaintenanceHistoryStore and refreshes the store. The store's
 * LoadMaintenanceHistoryFinished event clears the flag again. When the store's loaded serial
 * number changes, it is copied back into SerialNumber. Closing tells the window navigation store
 * to close and then closes every application window except the main one.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using NORLANIA.Util;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class TitlebarServiceHistoryWindowViewModel : ViewModelBase
    {
        private readonly WindowNavigationStore _serviceHistoryWindowNavigationStore;
        private MaintenanceHistoryStore _maintenanceHistoryStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        public ICommand CloseWindowCommand{ get; }
        public ICommand LoadDeviceRecordCommand { get; }
        /// <summary>
        /// A plain auto-property with no notification: typed input arrives through the binding, and
        /// store changes are raised by hand in the handler below.
        /// </summary>
        public string SerialNumber { get; set; }
        public bool IsLoadingHistoryRecord { get; set; }
        public bool IsNotLoadingHistoryRecord
        {
            get
            {
                return !IsLoadingHistoryRecord;
            }
        }
        /// <summary>
        /// True while the modal store reports that its service history modal is not open.
        /// </summary>
        public bool IsMenuDisabled
        {
            get { return !_modalNavigationStore.IsServiceHistoryOpen; }
        }

        public TitlebarServiceHistoryWindowViewModel(WindowNavigationStore serviceHistoryWindowNavigationStore
            , MaintenanceHistoryStore maintenanceHistoryStore, ModalNavigationStore modalNavigationStore)
        {
            _serviceHistoryWindowNavigationStore = serviceHistoryWindowNavigationStore;
            _maintenanceHistoryStore = maintenanceHistoryStore;
            _modalNavigationStore = modalNavigationStore;
            CloseWindowCommand = new ProxyCommand(CloseWindowCommandCallback);
            LoadDeviceRecordCommand = new ProxyCommand(LoadDeviceRecordCommandCallback);
            _maintenanceHistoryStore.LoadMaintenanceHistoryFinished += _maintenanceHistoryStore_LoadMaintenanceHistoryFinished;
            _maintenanceHistoryStore.LoadedSerialNumberChanged += _maintenanceHistoryStore_LoadedSerialNumberChanged;
            _modalNavigationStore.CurrentViewModelChanged += _modalNavigationStore_CurrentViewModelChanged;
            // Shows a serial number that is already loaded when the title bar is created;
            // otherwise the entry stays null.
            if (_maintenanceHistoryStore.LoadedSerialNumber!=null)
            {
                SerialNumber = _maintenanceHistoryStore.LoadedSerialNumber;
            }
        }

        private void _maintenanceHistoryStore_LoadedSerialNumberChanged()
        {
            SerialNumber = _maintenanceHistoryStore.LoadedSerialNumber;
            OnPropertyChanged(nameof(SerialNumber));
        }

        private void _modalNavigationStore_CurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(IsMenuDisabled));
        }

        private void _maintenanceHistoryStore_LoadMaintenanceHistoryFinished()
        {
            // Only this event clears the loading flag that LoadDeviceRecordCommandCallback sets.
            IsLoadingHistoryRecord = false;
            OnPropertyChanged(nameof(IsLoadingHistoryRecord));
            OnPropertyChanged(nameof(IsNotLoadingHistoryRecord));
        }

        public override void Dispose()
        {
            _maintenanceHistoryStore.LoadMaintenanceHistoryFinished -= _maintenanceHistoryStore_LoadMaintenanceHistoryFinished;
            _maintenanceHistoryStore.LoadedSerialNumberChanged -= _maintenanceHistoryStore_LoadedSerialNumberChanged;
            _modalNavigationStore.CurrentViewModelChanged -= _modalNavigationStore_CurrentViewModelChanged;
            base.Dispose();
        }

        public void CloseWindowCommandCallback(object parameter)
        {
            _serviceHistoryWindowNavigationStore.Close();
            // Every window other than the main window is closed, including ones not opened by the
            // service history.
            foreach (Window tempW in Application.Current.Windows)
            {
                if(tempW != Application.Current.MainWindow)
                {
                    tempW.Close();
                }
            }
        }

        public void LoadDeviceRecordCommandCallback(object parameter)
        {
            // An invalid number shows the translated error and leaves the loaded serial number and
            // the loading flag unchanged.
            if(!ValidSerialNumber(SerialNumber))
            {
                MessageBox.Show(TranslationSource.Instance["xh004_entered_serial_number_error"]);
                return;
            }
            IsLoadingHistoryRecord = true;
            OnPropertyChanged(nameof(IsLoadingHistoryRecord));
            OnPropertyChanged(nameof(IsNotLoadingHistoryRecord));
            // The serial number is written before the refresh, so the store requests data for the
            // new number.
            _maintenanceHistoryStore.LoadedSerialNumber = SerialNumber;
            _maintenanceHistoryStore.RefreshServerData();
        }

        private bool ValidSerialNumber(string serialNumber)
        {
            // Requires exactly ten characters, each a digit: "0123456789" passes, "12345" fails on
            // length and "12345abcde" fails on the digit test. char.IsDigit accepts any Unicode
            // decimal digit, not only ASCII 0 to 9.
            return !string.IsNullOrWhiteSpace(serialNumber)
                && serialNumber.All(char.IsDigit)
                && serialNumber.Length == 10;
        }
    }
}
