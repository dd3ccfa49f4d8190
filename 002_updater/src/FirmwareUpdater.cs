using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using updater.Models;
using System.Net.Cache;
using System.Configuration;

namespace updater
{
    /// <summary>
    /// Checks the update list against the installed versioninfo.json and asks the user. It then
    /// closes the running application and installs either through an installer or by replacing the
    /// installation directory from a zip.
    /// </summary>
    public class FirmwareUpdater
    {
        public void do_work(StartupEventArgs e) {
            do_work_temporary(e);
        }

        /// <summary>
        /// Temp files from an earlier run are removed first, because the downloads create them with
        /// CreateNew and would fail if they remained.
        /// </summary>
        void do_work_temporary(StartupEventArgs e) {
            Utils.try_delete_file(get_temp_installer_path());
            Utils.try_delete_file(get_temp_zip_path());

            // In quiet mode only the "newest version" notice is skipped. An available update still
            // prompts the user.
            bool show_error_messages = !e.Args.Contains("quiet");

            var inst = eval_get_norlania_installation_path();
            // A null path means neither registry hive has the entry.
            if(inst.installation_path == null) { // installation not found
                if(show_error_messages) {
                    MessageBox.Show("Update check failed because installation has not been found.",
                        "Update Check", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }

            // Any network, parse or file error here reaches OnStartup.
            var update_file = check_for_update_temporary();
            var versioninfo = read_version_info_file(inst);
            var update_resolved = compare_for_update(update_file, versioninfo);

            if(show_error_messages) {
                if(update_resolved != null) {
                    user_confirmation_to_update(inst, update_resolved, versioninfo);
                }
                else {
                    MessageBox.Show("You already have the newest version.\n" + versioninfo.version,
                        "Update Check", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else if(update_resolved != null) {
                user_confirmation_to_update(inst, update_resolved, versioninfo);
            }
        }

        /// <summary>
        /// Without an installer URI the update cannot be installed here, so the support page opens
        /// instead. A zip URI alone does not pass this check.
        /// </summary>
        void user_confirmation_to_update(InstallationDetails inst, Update update, Versioninfo versioninfo) {
            if(user_confirmation_to_update(update, versioninfo)) {
                if(update.installer_normal_uri != null || update.installer_user_uri != null) {
                    close_norlania_process();
                    install_update(update, inst);
                }
                else {
                    open_browser_url("https://support.vendor.example/product-support/pc-software-and-tools");
                }
            }
        }

        void open_browser_url(string _url) {
            try {
                Process.Start(_url);
            }
            catch(System.ComponentModel.Win32Exception noBrowser) {
                if(noBrowser.ErrorCode == -2147467259)
                    MessageBox.Show(noBrowser.Message);
            }
            catch(Exception other) {
                MessageBox.Show(other.Message);
            }
        }

        /// <summary>
        /// Same flow as do_work_temporary, but it fetches the list over HTTP without credentials.
        /// It also has no browser fallback when no installer URI exists.
        /// </summary>
        void do_work_with_server(StartupEventArgs e) {
            Utils.try_delete_file(get_temp_installer_path());
            Utils.try_delete_file(get_temp_zip_path());

            bool show_error_messages = !e.Args.Contains("quiet");

            var inst = eval_get_norlania_installation_path();
            if(inst.installation_path == null) { // installation not found
                if(show_error_messages) {
                    MessageBox.Show("Update check failed because installation has not been found.",
                        "Update Check", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }

            var update_file = check_for_update_with_server();
            var versioninfo = read_version_info_file(inst);
            var update_resolved = compare_for_update(update_file, versioninfo);

            if(show_error_messages) {
                if(update_resolved != null) {
                    if(user_confirmation_to_update(update_resolved, versioninfo)) {
                        close_norlania_process();
                        install_update(update_resolved, inst);
                    }
                }
                else {
                    MessageBox.Show("You already have the newest version.\n" + versioninfo.version,
                        "Update Check", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else {
                if(update_resolved != null) {
                    if(user_confirmation_to_update(update_resolved, versioninfo)) {
                        close_norlania_process();
                        install_update(update_resolved, inst);
                    }
                }
            }
        }

        /// <summary>
        /// The per-user (HKCU) entry wins over the machine-wide (HKLM) one, and only the HKLM
        /// result marks a global installation. If both fail, the result has a null path and no
        /// exception is thrown.
        /// </summary>
        InstallationDetails eval_get_norlania_installation_path() {
            try {
                return new InstallationDetails(
                    Utils.get_registry_key_hkcu("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Prilano_2_S2_Maintenance_Software", ""),
                    false // not global installation
                );
            }
            catch(Exception) { }
            try {
                return new InstallationDetails(
                    Utils.get_registry_key_hklm("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Prilano_2_S2_Maintenance_Software", ""),
                    true // is global installation
                );
            }
            catch(Exception) {
                return new InstallationDetails(null, false);
            }
        }

        /// <summary>
        /// Caching is disabled so a newly published list is seen on the next check. The URL comes
        /// from the update_list_url app setting.
        /// </summary>
        UpdateFile check_for_update_temporary() {
            var networkCredential = new NetworkCredential("<update-user>", "<update-password>");

            var request = WebRequest.Create(ConfigurationManager.AppSettings["update_list_url"]);
            request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            request.Credentials = networkCredential;
            using(var stream = request.GetResponse().GetResponseStream()) {
                using(var sr = new StreamReader(stream)) {
                    var text = JObject.Parse(sr.ReadToEnd());
                    var update = new JsonSerializer().Deserialize<UpdateFile>(text.CreateReader());
                    return update;
                }
            }
        }

        UpdateFile check_for_update_with_server() {
            using(var httpClient = new HttpClient()) {
                var content = httpClient.GetAsync("http://updates.vendor.example:8080/update.json").GetAwaiter().GetResult().Content;
                var text = JObject.Parse(content.ReadAsStringAsync().GetAwaiter().GetResult());
                var update = new JsonSerializer().Deserialize<UpdateFile>(text.CreateReader());
                return update;
            }
        }

        /// <summary>
        /// versioninfo.json must sit beside the executable named in the registry. A missing or
        /// malformed file throws.
        /// </summary>
        Versioninfo read_version_info_file(InstallationDetails inst) {
            var norlania_exe_path = inst.installation_path;
            var norlania_exe_directory = new FileInfo(norlania_exe_path).Directory.FullName;
            var versioninfo_path = Path.Combine(norlania_exe_directory, "versioninfo.json");
            var versioninfo_text = File.ReadAllText(versioninfo_path);
            var versioninfo_json = JObject.Parse(versioninfo_text);
            var versioninfo = new JsonSerializer().Deserialize<Versioninfo>(versioninfo_json.CreateReader());
            return versioninfo;
        }

        /// <summary>
        /// Returns null when nothing newer applies. Only the first entry is compared, so the list
        /// must be ordered newest first.
        /// </summary>
        Update compare_for_update(UpdateFile update, Versioninfo versioninfo) {
            var filtered = update.versions;
            bool is_internal_computer = this.is_internal_computer();
            if(!is_internal_computer) {
                // Non-official entries are offered only to machines in the internal domain.
                filtered = filtered.Where((Update obj) => obj.official).ToArray();
            }
            if(filtered.Length == 0) {
                return null;
            }

            var update_last = filtered.First();
            if(update_last.is_older_equal_than(versioninfo.version)) {
                return null;
            }

            // 'zip' installation is only possible when every newer version provides a zip
            bool all_zips = true;
            // The check is inclusive, so the installed version itself must also have a zip.
            // Example: installed 1.2 and list 1.4, 1.3, 1.2 means all three need zip_uri.
            foreach(var ver in filtered) {
                if(ver.is_newer_equal_than(versioninfo.version) && ver.zip_uri == null) {
                    all_zips = false;
                    break;
                }
            }
            if(!all_zips) {
                // This changes the returned entry itself, so install_update falls back to an
                // installer.
                update_last.zip_uri = null;
            }

            return update_last;
        }

        /// <summary>
        /// True only when the machine's DNS domain exactly matches, with case-sensitive comparison.
        /// </summary>
        bool is_internal_computer() {
            var networkProperties = IPGlobalProperties.GetIPGlobalProperties();
            var domainName = networkProperties.DomainName;
            Console.WriteLine(domainName);
            return domainName == "vendor.example";
        }

        /// <summary>
        /// Mandatory updates offer only an OK button, so there is no No choice.
        /// </summary>
        bool user_confirmation_to_update(Update update, Versioninfo versioninfo) {
            if(update.mandatory)
                return user_confirmation_to_update_mandatory(update, versioninfo);
            else
                return user_confirmation_to_update_regular(update, versioninfo);
        }

        bool user_confirmation_to_update_regular(Update update, Versioninfo versioninfo) {
            var button = MessageBox.Show(
                "There is a new version " + update.version
                + " available. You are using version " + versioninfo.version + ". "
                + "Do you want to update the application now?",
                "Update Available", MessageBoxButton.YesNo, MessageBoxImage.Information);
            return button == MessageBoxResult.Yes;
        }

        bool user_confirmation_to_update_mandatory(Update update, Versioninfo versioninfo) {
            var button = MessageBox.Show(
                "There is a new version " + update.version
                + " available. You are using version " + versioninfo.version + ". "
                + "This is required update. Press Ok to begin updating the application.",
                "Update Available", MessageBoxButton.OK, MessageBoxImage.Information);
            return button == MessageBoxResult.OK;
        }

        /// <summary>
        /// The parent is checked first because the application may have launched the updater.
        /// Otherwise the first process named "norlania" is closed, and only one instance.
        /// </summary>
        void close_norlania_process() {
            var parent = Utils.get_parent_process();
            if(parent.ProcessName == "norlania") { // in case parent process is NORLANIA
                Utils.gracefully_exit_process(parent);
                return;
            }
            var norlania_process = Utils.get_process_by_name("norlania");
            if(norlania_process != null) {
                Utils.gracefully_exit_process(norlania_process);
                return;
            }
        }

        void install_update(Update update, InstallationDetails inst) {
            // A global installation always uses the normal installer with elevation, even when a
            // zip is available.
            if(inst.is_global_installation) { // NORLANIA installation is global, we need to replace it with the installer together with admin access
                var tempInstaller = get_temp_installer_path();
                install_from_installer(update.installer_normal_uri, elevated_permissions : true);
            }
            else { // local installation, we can prefer zip installation or use user installation
                // Zip replacement is preferred for per-user installs. installer_user_uri and then
                // installer_normal_uri are the fallbacks.
                if(update.zip_uri != null) {
                    install_from_zip(update.zip_uri, inst);
                }
                else if(update.installer_user_uri != null) {
                    install_from_installer(update.installer_user_uri, elevated_permissions : false);
                }
                else {
                    install_from_installer(update.installer_normal_uri, elevated_permissions : false);
                }
            }
        }

        /// <summary>
        /// Fixed names in the temp directory, so every run reuses the same files.
        /// </summary>
        string get_temp_installer_path() {
            return Path.Combine(Path.GetTempPath(), "zennebex_norlania_update.exe");
        }

        string get_temp_zip_path() {
            return Path.Combine(Path.GetTempPath(), "zennebex_norlania_update.zip");
        }

        /// <summary>
        /// Never returns. The process exits after starting the installer, or after reporting a
        /// Win32Exception such as a declined elevation prompt.
        /// </summary>
        void install_from_installer(string download_path, bool elevated_permissions) {
            var tempInstaller = get_temp_installer_path();
            Utils.download_file_ui(download_path, tempInstaller);
            try {
                Utils.process_start_cwd(tempInstaller, elevated_permissions); // installer running
            }
            catch(Win32Exception) {
                // maybe that user didn't accepted update
                MessageBox.Show("Installation Aborted.", "Update Failed.", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // finish updater cause installer will close norlania
            Environment.Exit(0);
        }

        /// <summary>
        /// Order matters: the old directory must be deleted before the rename, because
        /// rename_directory skips the move when the destination exists.
        /// </summary>
        void install_from_zip(string download_path, InstallationDetails inst) {
            var tempZip = get_temp_zip_path();
            var norlania_exe_path = inst.installation_path;
            var update_directory = Path.Combine(new FileInfo(norlania_exe_path).Directory.Parent.FullName, "update");
            var target_directory = new FileInfo(norlania_exe_path).Directory.FullName;

            Utils.download_file_ui(download_path, tempZip);

            // unzip target zip file into installation/update directory
            Utils.unzip_file(tempZip, update_directory);

            // delete currently installed NORLANIA
            Utils.delete_directory(target_directory);

            // rename new update directory into previously deleted NORLANIA directory
            Utils.rename_directory(update_directory, target_directory);

            // eventually we need to relaunch the NORLANIA application
            launch_norlania_process(inst);
        }

        /// <summary>
        /// Throws if the executable is missing after replacement, and that error reaches
        /// OnStartup's dialog.
        /// </summary>
        void launch_norlania_process(InstallationDetails inst) {
            var norlania_exe_path = inst.installation_path;
            if(File.Exists(norlania_exe_path)) {
                Utils.process_start_cwd(norlania_exe_path, elevated_permissions : false);
            }
            else {
                throw new Exception("NORLANIA.exe not found.");
            }
        }
    }
}
