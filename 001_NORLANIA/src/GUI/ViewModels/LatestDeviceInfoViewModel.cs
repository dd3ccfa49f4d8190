/*
 * Gives a read-only view of the maintenance metadata that the store has loaded for one serial,
 * formatted as local "yyyy-MM-dd, HH:mm" strings. Properties are computed on each read and raise
 * no change, so the view shows the metadata present when it binds. Close only navigates back
 * through the close-modal service.
 */
using System.Windows.Input;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    public class LatestDeviceInfoViewModel : ViewModelBase
    {
        private MaintenanceHistoryStore _maintenanceHistoryStore;
        private INavigationService _closeModalNavigationService;

        /// <summary>
        /// The null-conditional on the store gives null instead of throwing when the store is
        /// missing.
        /// </summary>
        public string LoadedSerialNumber => _maintenanceHistoryStore?.LoadedSerialNumber;

        public string FirstEntryDate => UtcDateTime.ToLocalString(_maintenanceHistoryStore.LoadedDeviceMetadata.Created, "yyyy-MM-dd, HH:mm");

        public string LatestEntryDate => UtcDateTime.ToLocalString(_maintenanceHistoryStore.LoadedDeviceMetadata.LatestEntryDate, "yyyy-MM-dd, HH:mm");


        /// <summary>
        /// A stored 0 means no date and shows as "-"; any other value is formatted as local date
        /// and time. The next three properties follow the same rule.
        /// </summary>
        public string WarrantyDate => _maintenanceHistoryStore.LoadedDeviceMetadata.WarrantyDate != 0 ? UtcDateTime.ToLocalString(_maintenanceHistoryStore.LoadedDeviceMetadata.WarrantyDate, "yyyy-MM-dd, HH:mm") : "-";

        public string LastServiceDate => _maintenanceHistoryStore.LoadedDeviceMetadata.LastServiceDate != 0 ? UtcDateTime.ToLocalString(_maintenanceHistoryStore.LoadedDeviceMetadata.LastServiceDate, "yyyy-MM-dd, HH:mm") : "-";

        public string NextServiceDate => _maintenanceHistoryStore.LoadedDeviceMetadata.NextServiceDate != 0 ? UtcDateTime.ToLocalString(_maintenanceHistoryStore.LoadedDeviceMetadata.NextServiceDate, "yyyy-MM-dd, HH:mm") : "-";

        public string ManufacturingDate => _maintenanceHistoryStore.LoadedDeviceMetadata.ManufacturingDate != 0 ? UtcDateTime.ToLocalString(_maintenanceHistoryStore.LoadedDeviceMetadata.ManufacturingDate, "yyyy-MM-dd, HH:mm") : "-";

        /// <summary>
        /// The ?. yields null when LoadedDeviceMetadata is null.
        /// </summary>
        public string Comment => _maintenanceHistoryStore.LoadedDeviceMetadata?.Comment;

        public string CommentPreview => _maintenanceHistoryStore.LoadedDeviceMetadata?.CommentPreview;


        /// <summary>
        /// Reads the licensed setting on each get.
        /// </summary>
        public bool IsManufacturingDateVisible => SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_MANUFACTURING_DATE];

        public ICommand CloseCommand { get; }

        public LatestDeviceInfoViewModel(MaintenanceHistoryStore maintenanceHistoryStore, INavigationService closeModalNavigationService)
        {

            _maintenanceHistoryStore = maintenanceHistoryStore;
            _closeModalNavigationService = closeModalNavigationService;

            CloseCommand = new ProxyCommand(CloseCommandCallback);
        }

        private void CloseCommandCallback(object obj)
        {
            _closeModalNavigationService.Navigate();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
