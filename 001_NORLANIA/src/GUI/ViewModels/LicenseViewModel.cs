/*
 * Drives the license page. Status flags and texts are computed on each read from the
 * NORLANIALicenseManager singleton, SettingsManager feature switches and the active_license_level
 * setting. Command callbacks change that state and then raise PropertyChanged so bindings re-read.
 * Activating a file deletes and clears the current license, copies the chosen .lic file into the
 * user base path and marks the session through update_license_switch. Choosing a level writes
 * active_license_level and marks the session in the same way. Confirming sets
 * license_dialog_shown, closes the settings window and closes every other window except the main
 * one.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Models;
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Windows = System.Windows;
using System.Diagnostics;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{

    /// <summary>
    /// View model for the license page. Most state is read live from the NORLANIALicenseManager
    /// singleton, so the view sees changes only when PropertyChanged is raised for them.
    /// </summary>
    public class LicenseViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds active_license_level and license_dialog_shown, which several flags below read.
        /// </summary>
        private readonly Stores.ContextStore _contextStore;
        /// <summary>
        /// Used only to close the settings window when the license change is confirmed.
        /// </summary>
        private readonly Stores.WindowNavigationStore _settingsWindowNavigationStore;



        //  ##### ICommand Buttons from Settings (licenses)
        public ICommand RequestLicenceCommand { get; }
        public ICommand ActivateLicenceFileCommand { get; }
        public ICommand RemoveLicenceFileCommand { get; }
        public ICommand ConfirmLicenceChangedCommand { get; }
        public ICommand MaintenanceSoftwareMachineUIDCopyCommand { get; }
        /// <summary>
        /// Each of the four level commands writes active_license_level and then marks the session
        /// exactly as a newly copied license file does.
        /// </summary>
        public ICommand SetActivatedLicenseNoLicense { get; }
        public ICommand SetActivatedLicenseOrganization { get; }
        public ICommand SetActivatedLicenseService { get; }
        public ICommand SetActivatedLicenseDeveloper { get; }

        //  switch on/off after new license file has been activated (only stored in memory of current session)
        public bool WasNewLicenseFileLoaded { get; set; }

        // ##### states of license ########

        public bool IsLicenseExpired => NORLANIALicenseManager.Instance.LicenseStatus != LicenseStatus.UNDEFINED && NORLANIALicenseManager.Instance.ActiveLicense.ExpirationDate < DateTime.Now && !WasNewLicenseFileLoaded;

        // ### displaying text at top left of button area ###

        //  License found(valid or expired)
        public bool IsValidOrExpiredLicense => NORLANIALicenseManager.Instance.LicenseStatus == LicenseStatus.VALID && !WasNewLicenseFileLoaded || IsLicenseExpired;

        //  No license found (None or Invalid(in else-statement))
        public bool IsNoValidOrExpiredLicenseFound => NORLANIALicenseManager.Instance.LicenseStatus != LicenseStatus.VALID && !WasNewLicenseFileLoaded && !IsLicenseExpired;

        //  valid and not expired license found:
        public bool IsValidNotExpiredLicense => NORLANIALicenseManager.Instance.LicenseStatus == LicenseStatus.VALID && NORLANIALicenseManager.Instance.ActiveLicense.ExpirationDate >= DateTime.Now && !WasNewLicenseFileLoaded && (_contextStore.Settings.active_license_level > NORLANIA.license.LicenceLevel.None || NORLANIALicenseManager.Instance.ActiveLicense.Level != NORLANIA.license.LicenceLevel.Developer);

        //  valid license found but not for this device (UID doesnt match)
        public bool WasLicenseForThisPCFound => NORLANIALicenseManager.Instance.LicenseStatus != LicenseStatus.UNDEFINED && NORLANIALicenseManager.Instance.ActiveLicense.UID == NORLANIALicenseManager.Instance.MachineUID && !WasNewLicenseFileLoaded || NORLANIALicenseManager.Instance.ActiveLicense.Type == NORLANIA.license.LicenseType.Volume && !WasNewLicenseFileLoaded;
        
        // ### show individual settings / no restrictive settings ###
        public bool IsFirstLicenseDisplay => NORLANIALicenseManager.Instance.LicenseStatus == LicenseStatus.VALID && !_contextStore.Settings.license_dialog_shown;
        /// <summary>
        /// Exact negation of IsFirstLicenseDisplay: &amp;&amp; binds tighter than ||, so this is
        /// true when the status isn't VALID, or when it is VALID and the dialog was already
        /// confirmed.
        /// </summary>
        public bool IsNotFirstLicenseDisplay => NORLANIALicenseManager.Instance.LicenseStatus != LicenseStatus.VALID || NORLANIALicenseManager.Instance.LicenseStatus == LicenseStatus.VALID && _contextStore.Settings.license_dialog_shown;











        // Level behind setting tabs:
        public string LicenseLevel
        {
            // Maps the loaded license's level, not the session's active_license_level, to display
            // text; None or any other level gives an empty string.
            get 
            {
                if (NORLANIALicenseManager.Instance.ActiveLicense.Level == LicenceLevel.Organization)
                    return TranslationSource.Instance["xs053_organization"];
                else if (NORLANIALicenseManager.Instance.ActiveLicense.Level == LicenceLevel.Service)
                    return TranslationSource.Instance["xs054_service_center"];
                else if (NORLANIALicenseManager.Instance.ActiveLicense.Level == LicenceLevel.Developer)
                    return TranslationSource.Instance["xs055_development"];
                else
                    return "";
            }
        }
        public string LicenseType
        {
            // Maps the loaded license's type the same way; a type other than Unknown, Single and
            // Volume shows nothing.
            get
            {
                if (NORLANIALicenseManager.Instance.ActiveLicense.Type == NORLANIA.license.LicenseType.Unknown)
                    return TranslationSource.Instance["xs085_unknown"];
                else if (NORLANIALicenseManager.Instance.ActiveLicense.Type == NORLANIA.license.LicenseType.Single)
                    return TranslationSource.Instance["xs115_single"];
                else if (NORLANIALicenseManager.Instance.ActiveLicense.Type == NORLANIA.license.LicenseType.Volume)
                    return TranslationSource.Instance["xs116_volume"];
                else
                    return "";
            }
        }
        public bool IsSingleLicense => NORLANIALicenseManager.Instance.ActiveLicense.Type == NORLANIA.license.LicenseType.Single;
        // More Info:
        public string LicenseExpirationDate
        {
            // Two-digit day, full month name and four-digit year; no culture is passed, so the
            // month name follows the current culture.
            get { return NORLANIALicenseManager.Instance.ActiveLicense.ExpirationDate.ToString("dd MMMM yyyy"); }
        }

        /// <summary>
        /// Starts black and is replaced only in the constructor; the private setter raises no
        /// PropertyChanged, so later changes to expiry don't recolour it.
        /// </summary>
        public Brush ExpDateForegroundColor { get; private set; } = new SolidColorBrush(Colors.Black);

        public string LicenseNickname
        {
            get { return NORLANIALicenseManager.Instance.ActiveLicense.Nickname; }
        }

        public string MaintenanceSoftwareMachineUID
        {
            // The UID stored in the active license, which can differ from the manager's MachineUID
            // that the copy command and the request e-mail use.
            get { return NORLANIALicenseManager.Instance.ActiveLicense.UID; }
        }

        /* Activated Maintenance Software Features */
        public bool CanChangeVoiceGuidance => SettingsManager.IsSettingEnabled[LicensedSettings.VOICE_GUIDANCE];
        /// <summary>
        /// Like the other Can properties, this reads SettingsManager.IsSettingEnabled on each
        /// access; nothing in this class raises PropertyChanged for them, so a level switch here
        /// doesn't by itself refresh them in the view.
        /// </summary>
        public bool CanChangeVoiceGuidanceUnlock => SettingsManager.IsSettingEnabled[LicensedSettings.VOICE_GUIDANCE_UNLOCK];
        public bool CanChangeDarkMode => SettingsManager.IsSettingEnabled[LicensedSettings.DARK_MODE];
        public bool CanChangeSilentMode => SettingsManager.IsSettingEnabled[LicensedSettings.SILENT_MODE];
        public bool CanChangeSettingsMenuVisibilities => SettingsManager.IsSettingEnabled[LicensedSettings.SETTINGS_MENU_VISIBILITIES];
        public bool CanChangeMainMenuVisibilities => SettingsManager.IsSettingEnabled[LicensedSettings.MAIN_MENU_VISIBILITIES];
        public bool CanChangeInventoryNumber => SettingsManager.IsSettingEnabled[LicensedSettings.INVENTORY_NUMBER];
        /// <summary>
        /// Same switch that GeneralViewModel checks before allowing a custom maintenance interval.
        /// </summary>
        public bool CanChangeMaintenanceDate => SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE];

        public bool CanOpenServiceHistory => SettingsManager.IsSettingEnabled[LicensedSettings.SERVICE_HISTORY_WINDOW];


        /* Activated Maintenance Software Features > Database Debug Features */
        public bool CanDeleteRecordsOlder72hFromDB => SettingsManager.IsSettingEnabled[LicensedSettings.DELETE_RECORDS_OLDER_THAN_72H_FROM_DB];
        public bool CanDeleteDeviceFromDB => SettingsManager.IsSettingEnabled[LicensedSettings.DELETE_DEVICE_FROM_DB];
        public bool CanOverrideLastServiceDateInDB => SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB];
        public bool CanOverrideNextServiceDateInDB => SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB];
        public bool CanOverrideManufacturingDateInDB => SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB];

        public bool CanChangeWarrantyExchange => SettingsManager.IsSettingEnabled[LicensedSettings.WARRANTY_EXCHANGE];

        public bool CanShowManufacturingDate => SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_MANUFACTURING_DATE];
        public bool CanShowTestDataOnReport => SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_FUNCTION_TEST_DATA_ON_REPORT];

        /// <summary>
        /// Comes from the license manager itself rather than from SettingsManager.
        /// </summary>
        public bool CanSwitchLicenses => NORLANIALicenseManager.Instance.CanSwitchLicense;

        public bool CanTestRecallAffectedDevices => SettingsManager.IsSettingEnabled[LicensedSettings.CAN_TEST_RECALL_AFFECTED_DEVICES];

        public bool CanShowSerialNumberSupply => SettingsManager.IsSettingEnabled[LicensedSettings.SHOW_SERIALNUMBER_SUPPLY];

        /// <summary>
        /// Compares enum values, so any level whose value is at least Organization's passes; this
        /// depends on the declaration order of LicenceLevel.
        /// </summary>
        public bool HasOrganizationLicenseOrHigher => NORLANIALicenseManager.Instance.ActiveLicense.Level >= LicenceLevel.Organization;

        public bool CanSelectFWFile => SettingsManager.IsSettingEnabled[LicensedSettings.CAN_SELECT_DEVICE_FW_FILE];

        public string ActivatedLicenseText
        {
            // Reads the level chosen for this session in settings, unlike LicenseLevel, which
            // reads the loaded license; None and any unlisted level show the basic text.
            get
            {
                if (_contextStore.Settings.active_license_level == LicenceLevel.Organization)
                    return TranslationSource.Instance["xs053_organization"];
                else if (_contextStore.Settings.active_license_level == LicenceLevel.Service)
                    return TranslationSource.Instance["xs054_service_center"];
                else if(_contextStore.Settings.active_license_level == LicenceLevel.Developer)
                    return TranslationSource.Instance["xs055_development"];
                else
                    return TranslationSource.Instance["xs052_basic"];
            }
        }

        //Licence Command Buttons


        public LicenseViewModel( Stores.WindowNavigationStore settingsWindowNavigationStore,  Stores.ContextStore contextStore)
        {
            _contextStore = contextStore;
            _settingsWindowNavigationStore = settingsWindowNavigationStore;
            // Each command forwards to the private callback of matching name through ProxyCommand.
            RequestLicenceCommand = new ProxyCommand(RequestLicenceCommandCallback);
            ActivateLicenceFileCommand = new ProxyCommand(ActivateLicenceFileCommandCallback);
            RemoveLicenceFileCommand = new ProxyCommand(RemoveLicenceFileCommandCallback);
            ConfirmLicenceChangedCommand = new ProxyCommand(ConfirmLicenceChangedCommandCallback);
            MaintenanceSoftwareMachineUIDCopyCommand = new ProxyCommand(MaintenanceSoftwareMachineUIDCopyCommandCallback);
            SetActivatedLicenseNoLicense = new ProxyCommand(SetActivatedLicenseNoLicenseCallback);
            SetActivatedLicenseOrganization = new ProxyCommand(SetActivatedLicenseOrganizationCallback);
            SetActivatedLicenseService = new ProxyCommand(SetActivatedLicenseServiceCallback);
            SetActivatedLicenseDeveloper = new ProxyCommand(SetActivatedLicenseDeveloperCallback);



            // Checked once, against the clock at construction time; a license that expires while
            // the page is open keeps the black brush.
            if (NORLANIALicenseManager.Instance.ActiveLicense.ExpirationDate < DateTime.Now)
            {
                ExpDateForegroundColor = Application.Current.Resources["FlatAlizarin"] as SolidColorBrush;
            }
        }

        //### Licence Commands ###
        private void RequestLicenceCommandCallback(object obj)
        {
            // Empfänger, Betreff und Nachricht
            string recipient = "licenses@vendor.example";
            // Subject and body come from translation keys, so the e-mail follows the UI language;
            // the manager's MachineUID goes into the body on its own line.
            string subject = TranslationSource.Instance["xe001_subject"];
            string body = TranslationSource.Instance["xe010_body_title"] +
                         "\r\n\r\n" +
                         TranslationSource.Instance["xe011_body_text1"] +
                         "\r\n\r\n" +
                         TranslationSource.Instance["xe012_body_text2"] +
                         "\r\n" +
                         TranslationSource.Instance["xe013_body_text3"] +
                         "\r\n\r\n" +
                         TranslationSource.Instance["xe014_body_text4"] +
                         "\r\n" +
                         TranslationSource.Instance["xe015_body_text5"] +
                         "\r\n\r\n" +
                         TranslationSource.Instance["xe016_body_text6"] +
                         "\r\n" +
                         TranslationSource.Instance["xe017_body_text7"] +
                         "\r\n\r\n" +
                         TranslationSource.Instance["xe018_body_text8"] +
                         "\r\n" +
                         NORLANIALicenseManager.Instance.MachineUID +
                         "\r\n\r\n" +
                         TranslationSource.Instance["xe020_body_end"] +
                         "\r\n" +
                         TranslationSource.Instance["xe021_body_end_name_placeholder"];
            // URL-Kodierung für Subject und Body
            string encodedSubject = Uri.EscapeDataString(subject);
            // EscapeDataString percent-encodes reserved characters, so each CRLF becomes %0D%0A
            // and an & or ? inside a translation can't split the query string.
            string encodedBody = Uri.EscapeDataString(body);

            // mailto-Link zusammenbauen
            string mailtoLink = $"mailto:{recipient}?subject={encodedSubject}&body={encodedBody}";

            try
            {
                // Standard-Mailprogramm öffnen
                var psi = new ProcessStartInfo
                {
                    FileName = mailtoLink,
                    UseShellExecute = true
                };
                // UseShellExecute passes the mailto URI to the shell, which opens the default
                // handler for that scheme; without it the URI would be treated as an executable
                // path.
                Process.Start(psi);
            }
            catch
            {
                // Any failure to start a mail handler, such as none being registered, falls back
                // to opening the support contact page in the browser.
                new OpenBrowserCommand("https://www.vendor.example/support/contact").Execute(null);
            }
        }

        /// <summary>
        /// Only the settings field changes here; the level switch is then signalled to the view
        /// through update_license_switch.
        /// </summary>
        private void SetActivatedLicenseDeveloperCallback(object obj)
        {
            _contextStore.Settings.active_license_level = LicenceLevel.Developer;
            update_license_switch();
        }

        private void SetActivatedLicenseServiceCallback(object obj)
        {
            _contextStore.Settings.active_license_level = LicenceLevel.Service;
            update_license_switch();
        }

        private void SetActivatedLicenseOrganizationCallback(object obj)
        {
            _contextStore.Settings.active_license_level = LicenceLevel.Organization;
            update_license_switch();
        }

        private void SetActivatedLicenseNoLicenseCallback(object obj)
        {
            _contextStore.Settings.active_license_level = LicenceLevel.None;
            update_license_switch();
        }

        private void RemoveLicenceFileCommandCallback(object obj)
        {
            // License files are deleted first and the manager's in-memory license is cleared
            // second; WasNewLicenseFileLoaded is left as it is, so the flags then reflect the
            // cleared status.
            NORLANIALicenseManager.Instance.delete_existing_license_files();

            NORLANIALicenseManager.Instance.clear_license();

            OnPropertyChanged("IsLicenseExpired");
            OnPropertyChanged("IsValidOrExpiredLicense");
            OnPropertyChanged("IsNoValidOrExpiredLicenseFound");
            OnPropertyChanged("IsValidNotExpiredLicense");
            OnPropertyChanged("WasLicenseForThisPCFound");
            // Level and type are raised too because clearing changes the license they describe;
            // update_license_switch does not raise these two.
            OnPropertyChanged("LicenseLevel");
            OnPropertyChanged("LicenseType");

        }

        private void ActivateLicenceFileCommandCallback(object obj)
        {
            // A WinForms dialog filtered to .lic files; a name typed into the dialog can still
            // carry another extension, which the check below screens out.
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "License Files (*.lic)|*.lic";

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // This string.Equals is ordinal and case-sensitive, so a file ending in ".LIC" is
                // ignored without any message.
                if (Path.GetExtension(openFileDialog.FileName).Equals(".lic"))
                {

                    // Existing license files are deleted and the manager cleared before the new
                    // file is copied in.
                    NORLANIALicenseManager.Instance.delete_existing_license_files();
                    NORLANIALicenseManager.Instance.clear_license();

                    // Keeps the source file name and places the copy in the user base path;
                    // overwrite: true replaces a file of that name already there.
                    String destPath = Path.Combine(_contextStore.user_base_path, Path.GetFileName(openFileDialog.FileName));

                    File.Copy(openFileDialog.FileName, destPath, overwrite: true);

                    // The copied file isn't parsed in this method; update_license_switch only
                    // hides the previous status for the rest of the session.
                    update_license_switch();
                }
            }
        }

        private void update_license_switch()
        {
            // After this, IsLicenseExpired, IsValidOrExpiredLicense,
            // IsNoValidOrExpiredLicenseFound, IsValidNotExpiredLicense and
            // WasLicenseForThisPCFound are all false, because every term that can make them true
            // requires !WasNewLicenseFileLoaded. The flag lives only in memory and nothing in this
            // class resets it.
            WasNewLicenseFileLoaded = true;
            OnPropertyChanged("WasNewLicenseFileLoaded");
            OnPropertyChanged("IsValidOrExpiredLicense");
            OnPropertyChanged("IsNoValidOrExpiredLicenseFound");
            OnPropertyChanged("IsValidNotExpiredLicense");
            OnPropertyChanged("WasLicenseForThisPCFound");
            OnPropertyChanged("IsLicenseExpired");
        }

        private void MaintenanceSoftwareMachineUIDCopyCommandCallback(object parameter)
        {
            try
            {
                // Copies the manager's MachineUID; any exception, such as the clipboard being held
                // by another process, is swallowed so the button simply does nothing.
                System.Windows.Clipboard.SetText(NORLANIALicenseManager.Instance.MachineUID);
            }
            catch (Exception)
            {

            }
        }

        private void ConfirmLicenceChangedCommandCallback(object obj)
        {
            // Marking the dialog as confirmed turns IsFirstLicenseDisplay off and, together with
            // accepted terms, makes the navigation bar's IsNavigationBarEnabled true.
            _contextStore.Settings.license_dialog_shown = true;
            _settingsWindowNavigationStore.Close();

            // After the store closes the settings window, every remaining window except the main
            // one is closed as well.
            foreach (Window window in Application.Current.Windows) 
            {
                if (window != Application.Current.MainWindow)
                {
                    window.Close();
                }
            }

        }
        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
