using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;

namespace NORLANIA.license
{
    ///<summary>
    /// Singleton
    /// 
    /// usage:
    /// 
    /// LicenseEntity license = NORLANIALicenseManager.Instance.ActiveLicense;
    /// 
    ///</summary>
    public class NORLANIALicenseManager
    {
        /// <summary>
        /// Created when the type loads, before any licence file is read; until then it holds an
        /// empty LicenseEntity with status UNDEFINED.
        /// </summary>
        public static NORLANIALicenseManager _global_inst = new NORLANIALicenseManager();

        public static NORLANIALicenseManager Instance
        {
            get { return _global_inst; }
        }

        // ----------------------------------

        private LicenseStatus _license_status = LicenseStatus.UNDEFINED;
        public LicenseStatus LicenseStatus
        {
            get { return _license_status; }
        }



        // dummy license until another license has been confirmed

        private LicenseEntity _active_license = new LicenseEntity();
        public LicenseEntity ActiveLicense
        {
            get { return _active_license; }
        }
        //----------------------------------
        //it is used for allowing options (TEST, MAINTENANCE) to exchange emiter and do not close application 
        private bool _can_switch_license = false;
        public bool CanSwitchLicense
        {
            get { return _can_switch_license; }
        }

        /// <summary>
        /// Built from the default AppName, the same name DoExtraValidation uses, so both machine
        /// checks compare against the same UID.
        /// </summary>
        public string MachineUID
        {
            get
            {
                return LicenseHandler.GenerateUID(new LicenseEntity().AppName);
            }
        }
        //-----------------------------------

        private NORLANIALicenseManager()
        {
        }

        /// <summary>
        /// Returns null when no file matches or when several do, so an ambiguous folder enables no
        /// licence rather than picking one. Only the top folder is searched. A missing base path
        /// throws.
        /// </summary>
        private string find_license_file(string basepath, string license_file_pattern)
        {
            if (string.IsNullOrEmpty(basepath) || !Directory.Exists(basepath))
            {
                throw new DirectoryNotFoundException($"Base path '{basepath}' does not exist.");
            }

            string[] matching_files = Directory.GetFiles(basepath, license_file_pattern, SearchOption.TopDirectoryOnly);
            if (matching_files.Length == 0)
            {
                return null;
            }

            // there might be zero or more matching files, so first check
            // weird, but what to do with those .lic files that matched

            if (matching_files.Length > 1)
            {
                MessageBox.Show("Multiple files matching pattern '" + license_file_pattern + "' found in '" + basepath + "'.\r\n\r\nNo license has been enabled.",
                    NORLANIA.Util.TranslationSource.Instance["xg072_information"],
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            return matching_files[0];
        }

        ///<summary>
        /// Case 1: if certificate is not correctly validated (different pair of keys)
        ///         using license public key during the encryption? -> LicenseStatus.INVALID
        ///
        /// Case 2: if both certificate and license are valid, then:
        ///
        ///         if active license is different from the current LICENCE -> settings.license_dialog_shown = false
        ///         
        ///         LicenseEntity license = NORLANIALicenseManager.Instance.ActiveLicense;
        ///
        ///</summary>
        public void init_and_evaluate(FileHandling.Settings settings)
        {
            // Read first: a missing resource makes this throw before any setting is touched.
            byte[] base64 = read_certificate_info();

            string base_path = App.ServiceManager.RequestServiceOfType<Stores.ContextStore>().user_base_path;
            string license_file_pattern = "*.lic";

            // search for existing licences

            string license_file = find_license_file(base_path, license_file_pattern);

            // Reset before reading, so a missing or unreadable file leaves the level at None.
            settings.active_license_level = LicenceLevel.None;

            // File.Exists returns false for null, so the null from find_license_file skips this
            // whole block.
            if (System.IO.File.Exists(license_file))
            {
                LicenseEntity license = LicenseHandler.ParseLicenseFromBASE64String(typeof(LicenseEntity), File.ReadAllText(license_file), base64, out LicenseStatus _status, out string validation);

                //update settings members
                if (_status == LicenseStatus.INVALID)
                {
                    //remove those licenses confirmed as invalid
                    delete_existing_license_files();

                    MessageBox.Show("The activated license is invalid.\r\n\r\nThe license has been removed.\r\n\r\nNo license has been enabled.",
                        NORLANIA.Util.TranslationSource.Instance["xg072_information"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Returns before the final block, so license_uuid and license_dialog_shown
                    // keep their stored values.
                    return;
                }
                else if (_status == LicenseStatus.VALID)
                {
                    // license has been changed - delete all menu selection confirmations,
                    // and reset to default license level
                    if (license.UUID != settings.license_uuid)
                    {
                        // A different UUID means a different licence, so the dialog and the terms
                        // must be confirmed again.
                        settings.license_dialog_shown = false;
                        settings.accepted_terms = false;
                        settings.license_uuid = license.UUID;

                        //reset to default license level
                        if (license.Level == LicenceLevel.Developer)
                        {
                            settings.active_license_level = LicenceLevel.Developer;
                        }
                        else
                        {
                            settings.active_license_level = LicenceLevel.None;
                        }
                    }

                    //Set the license according to the device that generated it
                    if (license.Level == LicenceLevel.Developer)
                    {
                        // Only a Developer licence may switch levels at run time. The level
                        // applied comes from settings, not from the file.
                        _can_switch_license = true;
                        SettingsManager.SetLicenseLevel(settings.active_license_level);
                    }
                    else
                    {
                        // Every other licence runs at exactly the level written in the file.
                        settings.active_license_level = license.Level;
                        SettingsManager.SetLicenseLevel(license.Level);
                    }
                }

                // Stored for every status other than INVALID, which returned above.
                _active_license = license;
                _license_status = _status;

                // the license file has now been loaded into _active_license

                // but it is only valid if the UID matches, or is volume

                if (_active_license.UID != MachineUID &&
                    _active_license.Type != LicenseType.Volume)
                {
                    //remove those licenses not issued for this machine
                    delete_existing_license_files();
                    // The file is already deleted and the level drops to None, so the next start
                    // finds no licence.
                    revoke_license(settings);

                    MessageBox.Show("The activated license is not for this machine.\r\n\r\nThe license has been removed.\r\n\r\nNo license has been enabled.",
                        NORLANIA.Util.TranslationSource.Instance["xg072_information"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // Checks the local license, not _active_license, so expiry is still tested after a
                // machine mismatch has cleared it. Expired files are kept on disk.
                if (license.ExpirationDate < DateTime.Now)
                {
                    revoke_license(settings);

                    MessageBox.Show("The license has expired.\r\n\r\nNo license has been enabled.",
                        NORLANIA.Util.TranslationSource.Instance["xg072_information"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // After any revoke the status is UNDEFINED, so the stored UUID is cleared and the next
            // valid licence counts as new.
            if (_license_status != LicenseStatus.VALID)
            {
                settings.license_dialog_shown = false;
                settings.license_uuid = "";
            }

        }

        ///<summary>
        /// Aims to remove all the license files
        ///</summary>
        public void delete_existing_license_files()
        {
            var base_path = App.ServiceManager.RequestServiceOfType<Stores.ContextStore>().user_base_path;
            try
            {
                // Deletes every .lic file in the top folder, not only the one that was loaded. The
                // first failure ends the loop and is only written to the console.
                string[] files = Directory.GetFiles(base_path, "*.lic");

                foreach (String file in files)
                {
                    System.IO.File.Delete(file);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Error: " + e.ToString());
            }
        }

        public void clear_license()
        {
            _license_status = LicenseStatus.UNDEFINED;
            _active_license = new LicenseEntity();
            _can_switch_license = false;
        }

        /// <summary>
        /// Clears the manager state first, then forces both the stored level and the active feature
        /// set to None.
        /// </summary>
        private void revoke_license(FileHandling.Settings settings)
        {
            clear_license();
            settings.active_license_level = LicenceLevel.None;
            SettingsManager.SetLicenseLevel(LicenceLevel.None);
        }

        ///<summary>
        /// Certificate should be included as embed resource (Assembly class)
        ///</summary>
        private byte[] read_certificate_info()
        {
            // The resource name must match the default namespace plus the folder and file name of
            // the embedded certificate.
            Assembly assembly = Assembly.GetExecutingAssembly();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                assembly.GetManifestResourceStream("NORLANIA.license.certificate.crt").CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
