/*
 * Works out where the program keeps its files and makes sure the per-user folders exist. The files
 * live in a per-user folder under the roaming application-data directory, with four subfolders for
 * test reports, update reports, Prilano settings and startup info, plus a data folder beside the
 * executable. The single instance is built lazily on first access to Instance. Its constructor
 * creates the per-user folder and its four subfolders, so later writers can assume they exist.
 * Settings stays null until load_settings copies it from the ContextStore service, so that call
 * must come after the service manager is ready.
 */
using System;
using System.IO;
using System.Reflection;

namespace NORLANIA.FileHandling
{
    public class Context
    {
        public readonly string user_base_path;
        public readonly string program_base_path;
        public readonly string settings_path;
        public readonly string test_report_path;
        public readonly string update_report_path;
        public readonly string prilano_settings_path;
        public readonly string prilano_startup_info;
        private static Context singleton_instance;
        private Settings _settings;

        public Settings Settings
        {
            get
            {
                return _settings;
            }
        }
        public static Context Instance
        {
            get
            {
                if (singleton_instance == null)
                {
                    singleton_instance = new Context();
                }
                return singleton_instance;
            }
        }

        public string SwVersion
        {
            get
            {
                // Reads the version of the assembly that contains this code, formatted as its
                // dot-separated numeric parts.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        private Context()
        {
            // Combining paths here only builds strings; nothing on disk exists until the
            // CreateDirectory calls below.
            user_base_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zennebex", "Prilano_2_S2_Maintenance_Software");
            // This folder next to the executable is never created by this class, unlike the
            // per-user folders.
            program_base_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

            // This is a file path, so it gets no CreateDirectory call below.
            settings_path = Path.Combine(user_base_path, "settings.json");

            test_report_path = Path.Combine(user_base_path, "test_report");
            update_report_path = Path.Combine(user_base_path, "update_report");
            prilano_settings_path = Path.Combine(user_base_path, "prilano_settings");
            prilano_startup_info = Path.Combine(user_base_path, "prilano_startup_info");
 
            // CreateDirectory does nothing when a folder already exists, so running this on every
            // start is harmless.
            Directory.CreateDirectory(user_base_path);
            Directory.CreateDirectory(test_report_path);
            Directory.CreateDirectory(update_report_path);
            Directory.CreateDirectory(prilano_settings_path);
            Directory.CreateDirectory(prilano_startup_info);

        }

        public void load_settings()
        {

            // Requires App.ServiceManager to already provide a ContextStore; until this runs, the
            // Settings property returns null.
            _settings = App.ServiceManager.RequestServiceOfType<Stores.ContextStore>().Settings;
        }

    }
}
