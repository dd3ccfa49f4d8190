/*
 * Holds the application's file locations, its loaded settings and its inspection list. The
 * constructor computes every path and creates the data folders. load_settings and load_inspection
 * must run before Settings, the inspection queries or AddInspectedDevice are used, because those
 * fields stay null until then. Inspection entries are looked up by exact serial number, and
 * changes are announced through CurrentSettingsChanged.
 */
using NORLANIA.FileHandling;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NORLANIA.Stores
{
    public class ContextStore
    {
        public readonly string user_base_path;
        public readonly string program_base_path;
        public readonly string inspection_path;
        public readonly string settings_path;
        public readonly string test_report_path;
        public readonly string update_report_path;
        /// <summary>
        /// Built under the roaming application-data folder; unlike the other folders, it is not
        /// created by the constructor.
        /// </summary>
        public readonly string legacy_directory;
        public readonly string prilano_settings_path;
        public readonly string prilano_startup_info;

        private Settings _settings;
        private ObservableCollection<InspectionDevice> _inspectionSNList;

        public event Action CurrentSettingsChanged;

        public Settings Settings => _settings;
        public ObservableCollection<InspectionDevice> InspectionSNList => _inspectionSNList;
        public string SwVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public ContextStore()
        {
            user_base_path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                "Zennebex", "Prilano_2_S2_Maintenance_Software");

            program_base_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

            inspection_path = Path.Combine(user_base_path, "inspection.json");
            settings_path = Path.Combine(user_base_path, "settings.json");
            test_report_path = Path.Combine(user_base_path, "test_report");
            update_report_path = Path.Combine(user_base_path, "update_report");
            prilano_settings_path = Path.Combine(user_base_path, "prilano_settings");
            prilano_startup_info = Path.Combine(user_base_path, "prilano_startup_info");

            legacy_directory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Zennebex", "Prilano_2_S2_Maintenance_Software");

            Directory.CreateDirectory(user_base_path);
            Directory.CreateDirectory(test_report_path);
            Directory.CreateDirectory(update_report_path);
            Directory.CreateDirectory(prilano_settings_path);
            Directory.CreateDirectory(prilano_startup_info);
        }

        public void load_settings()
        {
            _settings = Settings.load_or_create(this);
            // Points the server endpoints at the loaded URL, then null profile strings are
            // replaced so later reads see empty text.
            Server.ApiEndpoints.BaseUrl = _settings.server_url;
            CheckAndOverrideInvalidSettingsData();
        }

        public void load_inspection()
        {
            // The returned list is what every query below reads; the loop only logs each serial
            // number to the console.
            _inspectionSNList = InspectionDevice.LoadOrCreate(this);

            foreach (var item in _inspectionSNList)
            {
                Console.WriteLine($"Device in list: {item.SerialNumber}");
            }
        }

        public bool InspectedDeviceInList(string serialnumber)
        {
            // Returns false for an empty serial or before load_inspection has run; otherwise true
            // if any entry has that exact, case-sensitive serial.
            if (string.IsNullOrEmpty(serialnumber) || _inspectionSNList == null) return false;
            return _inspectionSNList?.Any(d => d.SerialNumber == serialnumber) ?? false;
        }
        public bool DeviceAffectedWithoutNewServiceInList(string serialnumber, DateTime dateTime)
        {
            if (string.IsNullOrEmpty(serialnumber) || _inspectionSNList == null) return false;
            // True only if an entry with this serial is flagged Affected and its MaintenanceDate
            // is at or after dateTime; an equal date counts.
            return _inspectionSNList?.Any(d => d.SerialNumber == serialnumber && d.Affected && d.MaintenanceDate >= dateTime) ?? false;
        }
        public bool DeviceAcknowledged(string serialnumber)
        {
            if (string.IsNullOrEmpty(serialnumber) || _inspectionSNList == null) return false;
            // Any matching entry still unacknowledged makes the result false; a serial absent from
            // the list, or whose entries are all acknowledged, yields true.
            if ((_inspectionSNList?.FirstOrDefault(d => d.SerialNumber == serialnumber && d.AffectedDeviceAcknowledged == false) ?? null) != null)
                return false;

            return true;
        }
        public void SetInspectionAffectedAcknowledged(string serialnumber)
        {
            // Acknowledges only the first unacknowledged entry with this serial, so duplicates
            // need one call each; it raises CurrentSettingsChanged and does not call
            // InspectionDevice.Save here.
            var device = _inspectionSNList?.FirstOrDefault(d => d.SerialNumber == serialnumber && d.AffectedDeviceAcknowledged == false);
            if (device != null) { device.AffectedDeviceAcknowledged = true; Update(); } 
        }

        public void AddInspectedDevice(InspectionDevice device)
        {
            // Throws if load_inspection has not run, since the list is still null; on success the
            // whole list is rewritten to inspection_path.
            _inspectionSNList.Add(device);
            InspectionDevice.Save(inspection_path, InspectionSNList);
        }

        /// <summary>
        /// Every profile text field that is null becomes an empty string; it dereferences
        /// _settings.user_profile, so load_settings must have set _settings first.
        /// </summary>
        public void CheckAndOverrideInvalidSettingsData()
        {
            // Strings earlier had default values as null and would throw an exception on load.
            if (_settings.user_profile.Name == null)
                _settings.user_profile.Name = "";
            if (_settings.user_profile.Address == null)
                _settings.user_profile.Address = "";
            if (_settings.user_profile.City == null)
                _settings.user_profile.City = "";
            if (_settings.user_profile.StateProvince == null)
                _settings.user_profile.StateProvince = "";
            if (_settings.user_profile.ZipPostalCode == null)
                _settings.user_profile.ZipPostalCode = "";
            if (_settings.user_profile.Country == null)
                _settings.user_profile.Country = "";
            if (_settings.user_profile.Email == null)
                _settings.user_profile.Email = "";
            if (_settings.user_profile.Phone == null)
                _settings.user_profile.Phone = "";
        }

        public void Update()
        {
            CurrentSettingsChanged?.Invoke();
        }
    }
}
