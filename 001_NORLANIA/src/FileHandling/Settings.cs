/*
 * Holds the application's user-editable settings and reads and writes them as JSON with
 * System.Text.Json. load_or_create tries the configured settings file first and falls back to
 * default_settings.json under the program base path. load fills an empty software_version from the
 * ContextStore service. Several property defaults also read paths from that service, so it must be
 * registered before any Settings instance is built, including one built during deserialization.
 */
using NORLANIA.Stores;
using NORLANIA.license;
using NORLANIA.Util;
using System;
using System.IO;
using System.Text.Json;

namespace NORLANIA.FileHandling {
    /// <summary>
    /// Settings of the App.
    /// </summary>
    public class Settings {
        /// <summary>
        /// Any exception from the first load, including a missing file or invalid JSON, triggers
        /// the fallback. An exception from the fallback load propagates to the caller. The fallback
        /// result is only returned here and is not written to settings_path.
        /// </summary>
        public static Settings load_or_create(ContextStore ctx) {
            string settings_path = ctx.settings_path;
            string program_base_path = ctx.program_base_path;
            try {
                return load(settings_path);
            } catch (Exception) {
                Console.WriteLine("copy default settings.");
                return load(Path.Combine(program_base_path, "default_settings.json"));
            }
        }

        /// <summary>
        /// settings will be loaded from the json.
        /// </summary>
        /// <param name="filepath">path of the json</param>
        /// <exception cref="JsonException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="DirectoryNotFoundException"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="IOException"></exception>
        /// <exception cref="UnauthorizedAccessException"></exception>
        /// <exception cref="PathTooLongException"></exception>
        private static Settings load(string filepath) {
            string load = File.ReadAllText(filepath);
            // Properties absent from the JSON keep their initializer defaults. Names are matched
            // exactly as declared, so renaming a property stops existing files from filling it. A
            // file containing just null yields a null result, and the next line then throws.
            Settings settings = JsonSerializer.Deserialize<Settings>(load);
            // When the file has an empty version or none at all, the running version from
            // ContextStore is used instead.
            if (settings.software_version == "") {
                settings.software_version = App.ServiceManager.RequestServiceOfType<ContextStore>().SwVersion;
            }
            return settings;
        }

        /// <summary>
        /// Overwrites the file at filepath with indented JSON of every public property, using the
        /// declared property names as keys.
        /// </summary>
        public void save(string filepath) {
            var options = new JsonSerializerOptions { WriteIndented = true };
            string tosave = JsonSerializer.Serialize(this, options);
            File.WriteAllText(filepath, tosave);
        }
        public string software_version { get; set; } = "";
        public bool server_active { get; set; } = true;
        public string server_url { get; set; } = "https://maintenance-portal.example/";
        public bool automatic_update_check_active { get; set; } = true;
        public string language_code { get; set; } = "en";
        public string license_uuid { get; set; } = "";
        public UserProfileData user_profile { get; set; } = new();
        public bool use_system_language { get; set; } = true;
        public bool accepted_terms { get; set; } = false;
        public bool auto_open_test_report { get; set; } = true;
        public bool auto_open_update_report { get; set; } = true;
        public bool tester_available { get; set; } = false;
        public bool allow_inventory_number_read { get; set; } = false;
        public bool use_custom_next_maintenance_date { get; set; } = false;
        /// <summary>
        /// The default evaluates to 1095.
        /// </summary>
        public int custom_next_maintenance_date { get; set; } = 3 * 365;
        public bool use_custom_delimiter { get; set; } = false;
        public string custom_delimiter { get; set; } = "";
        /// <summary>
        /// This initializer runs whenever a Settings object is constructed, so each new instance
        /// takes the current report paths from ContextStore unless the JSON overrides them.
        /// </summary>
        public string inSettingsStoredUpdateReportPath { get; set; } = App.ServiceManager.RequestServiceOfType<ContextStore>().update_report_path;
        public string inSettingsStoredTestReportPath { get; set; } = App.ServiceManager.RequestServiceOfType<ContextStore>().test_report_path;
        public bool license_dialog_shown { get; set; } = false;
        /// <summary>
        /// Has no initializer, so it holds the enum's default value whenever the JSON omits it.
        /// </summary>
        public LicenceLevel active_license_level { get; set; }
        public bool hide_individual_device_descriptions { get; set; } = false;
        public bool hide_tester_when_not_connected { get; set; } = false;
        public int licence_type { get; set; } = 0;
        public string? client_uuid { get; set; } = null;
        public string? client_secret { get; set; } = null;
    }

    /// <summary>
    /// Serialized as a nested object under user_profile; every field defaults to an empty string.
    /// </summary>
    public class UserProfileData {
        public string Name { get; set; } = "";
        public string Address { get; set; } = "";
        public string City { get; set; } = "";
        public string StateProvince { get; set; } = "";
        public string ZipPostalCode { get; set; } = "";
        public string Country { get; set; } = "";
        public string Email { get; set; } = "";
        public string Phone { get; set; } = "";
    }

}
