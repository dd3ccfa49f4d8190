/*
 * Backs the custom title bar and its menus with commands for window control, language switching,
 * the settings and service history windows, device list export, report folders, JSON report
 * upload, software update checks and dongle and tester firmware updates. State is read from
 * injected stores and the static HIDManager devices. Change events from those sources are turned
 * into OnPropertyChanged calls so bound menu items refresh. Most commands are ProxyCommands
 * wrapping private callbacks, all built once in the constructor. Every subscription made there is
 * removed again in Dispose.
 */
using NORLANIA.Commands;
using NORLANIA.Commands.BLECommands;
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.license;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class TitlebarViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the current BLE stick. Its change event refreshes IsDongleReady, and the dongle
        /// update callback writes need_update back into it.
        /// </summary>
        private BLEStickStore _bleStickStore;
        private MergedPrilano2Store _selectedPrilanoStore;
        /// <summary>
        /// Supplies the device data written by the device list CSV export.
        /// </summary>
        private Prilano2Store _prilanoStore;
        /// <summary>
        /// Main navigation store. IsMenuDisabled inspects its current view model and is raised
        /// again whenever that view model changes.
        /// </summary>
        private NavigationStore _navigationStore;
        /// <summary>
        /// IsMenuDisabled reads its IsOpen flag and is raised again when the modal view model
        /// changes.
        /// </summary>
        private readonly ModalNavigationStore _modalNavigationStore;
        /// <summary>
        /// Provides IsAddDevicesMode, the last check in IsMenuDisabled.
        /// </summary>
        private readonly NORLANIAConfigurationsStore _configurationsStore;
        /// <summary>
        /// Used only to close an already open settings window before navigating to it again.
        /// </summary>
        private readonly WindowNavigationStore _settingsWindowNavigationStore;
        /// <summary>
        /// Used only to close an already open service history window before navigating to it again.
        /// </summary>
        private readonly WindowNavigationStore _serviceHistoryWindowNavigationStore;
        /// <summary>
        /// Source of the settings read here: language code, server flag, report paths, delimiter
        /// options and tester availability.
        /// </summary>
        private ContextStore _contextStore;

        /// <summary>
        /// Injected, but disposed together with this view model in Dispose.
        /// </summary>
        public DebugMenuViewModel DebugMenuViewModel { get; }

        private readonly INavigationService _rescueConnectInfoNavigationService;

        /// <summary>
        /// Modal opened and closed around the dongle firmware update.
        /// </summary>
        private INavigationService _openStickModalNavigationService;
        /// <summary>
        /// Modal opened and closed around the tester firmware update.
        /// </summary>
        private INavigationService _openTesterModalNavigationService;
        private INavigationService _closeModalNavigationService;
        /// <summary>
        /// Target when the update check reports a newer version.
        /// </summary>
        private INavigationService _softwareUpdateNavigationService;

        public ICommand OpenSettingsWindowCommand { get; }

        public ICommand OpenServiceHistoryWindowCommand { get; }


        public ICommand NavigateSettingsWindowCommand { get; }
        public ICommand NavigateServiceHistoryCommand { get; }

        public ICommand CheckServiceWindowAlreadyOpenCommand { get; }

        public ICommand CheckSettingsWindowAlreadyOpenCommand { get; }

        public ICommand RescueDeviceCommand { get; }

        public ICommand ChangeLanguageToEnglishCommand { get; }

        public ICommand ChangeLanguageToGermanCommand { get; }

        public ICommand ChangeLanguageToFrenchCommand { get; }

        public ICommand ChangeLanguageToItalianCommand { get; }
        /// <summary>
        /// The four language flags match by substring of language_code, so a code such as "en-US"
        /// still selects English. They are raised together by UpdateLanguageProperties.
        /// </summary>
        public bool IsEnglishSelected
        {
            get
            {
                return _contextStore.Settings.language_code.Contains("en");
            }
        }
        public bool IsGermanSelected
        {
            get
            {
                return _contextStore.Settings.language_code.Contains("de");
            }
        }
        public bool IsFrenchSelected
        {
            get
            {
                return _contextStore.Settings.language_code.Contains("fr");
            }
        }
        public bool IsItalianSelected
        {
            get
            {
                return _contextStore.Settings.language_code.Contains("it");
            }
        }

        public ICommand CloseApplicationCommand { get; }

        public ICommand MinimizeWindowCommand { get; }

        public ICommand MaximizeWindowCommand { get; }

        public ICommand OpenBrowserCommand { get; }

        public ICommand CheckforUpdate { get; }

        public ICommand UpdateDongleCommand { get; }

        public ICommand UpdateTesterCommand { get; }

        public ICommand SelftestTesterCommand { get; }
        public ICommand OpenAndSaveDeviceListInFileDialog { get; }
        public ICommand OpenExplorerTestReportPathCommand { get; }
        public ICommand OpenExplorerFirmwareReportPathCommand { get; }
        public ICommand OpenExplorerLegacyPathCommand { get; }
        public ICommand UploadTestReportToServerCommand { get; }
        public ICommand UploadUpdateReportToServerCommand { get; }

        /// <summary>
        /// Checked in order. It is false while the main view is a LayoutViewModel whose content is
        /// a FunctionTestViewModel, and false while a modal is open. Otherwise it is the negation
        /// of IsAddDevicesMode. In this class it is raised from the constructor and the two
        /// navigation store change handlers.
        /// </summary>
        public bool IsMenuDisabled
        {
            get
            {
                //do not allow to continue while from some unimplemented screens
                if (_navigationStore.CurrentViewModel is LayoutViewModel content1
                    &&  content1.ContentViewModel is FunctionTestViewModel )
                    return false;

                if(_modalNavigationStore.IsOpen)
                    return false;

                return !_configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode;
            }
        }

        /// <summary>
        /// Read on every access from the static licensed settings table. No change notification is
        /// raised for it here.
        /// </summary>
        public bool IsServiceHistoryVisible => NORLANIA.license.SettingsManager.IsSettingEnabled[LicensedSettings.SERVICE_HISTORY_WINDOW];

        /// <summary>
        /// Each of these pass-through properties except HasActiveDeveloperLicense is raised again
        /// by one of the store or HID handlers below, so bindings see live values.
        /// </summary>
        public bool IsServerEnabled => _contextStore.Settings.server_active;
        public bool IsDongleReady => _bleStickStore.CurrentBLEStick.init_ok;
        public bool IsDongleConnected => HIDManager.Dongle.Connected;
        public bool IsTesterConnected=> HIDManager.Tester.Connected;
        public bool TesterConnectedAtLeastOnce =>_contextStore.Settings.tester_available;
        /// <summary>
        /// Both sources must agree. A Developer licence in the licence manager with a different
        /// active_license_level in settings gives false.
        /// </summary>
        public bool HasActiveDeveloperLicense => NORLANIALicenseManager.Instance.ActiveLicense.Level == LicenceLevel.Developer && _contextStore.Settings.active_license_level == LicenceLevel.Developer;

        /// <summary>
        /// Stores every dependency, builds all commands once and subscribes to four store events
        /// and the two static HID connectedChanged events. It finally raises IsMenuDisabled and the
        /// language flags so bindings read their initial values. The INavigationService and
        /// WindowNavigationStore parameters are told apart only by position, so the argument order
        /// at the call site matters.
        /// </summary>
        public TitlebarViewModel(INavigationService settingsWindowNavigationService, INavigationService rescueConnectInfoNavigationService, INavigationService fwUpdateBLEStickNavigationService, INavigationService fwUpdateTesterNavigationService, 
        INavigationService closeModalNavigationService, INavigationService serviceHistoryWindowNavigationService, INavigationService softwareUpdateNavigationService, MergedPrilano2Store selectedPrilanoStore,
            Prilano2Store prilano2Store, NORLANIAConfigurationsStore configurationsStore, BLEStickStore bleStickStore, ContextStore contextStore, NavigationStore navigationStore, 
            ModalNavigationStore modalNavigationStore, WindowNavigationStore settingsWindowNavigationStore, WindowNavigationStore serviceHistoryWindowNavigationStore,DebugMenuViewModel debugMenuViewModel)
        {
            _navigationStore = navigationStore;
            _prilanoStore = prilano2Store;
            _selectedPrilanoStore = selectedPrilanoStore;
            _configurationsStore = configurationsStore;
            _bleStickStore = bleStickStore;
            _contextStore = contextStore;
            _modalNavigationStore = modalNavigationStore;
            _settingsWindowNavigationStore = settingsWindowNavigationStore;
            _serviceHistoryWindowNavigationStore = serviceHistoryWindowNavigationStore;
            DebugMenuViewModel = debugMenuViewModel;
            _rescueConnectInfoNavigationService = rescueConnectInfoNavigationService;
            NavigateServiceHistoryCommand = new NavigateCommand(serviceHistoryWindowNavigationService);
            NavigateSettingsWindowCommand = new NavigateCommand(settingsWindowNavigationService);


            // The check commands close a window that is still open. Each MultiCommandCommand below
            // receives its check command ahead of the navigate command for the same window.
            CheckSettingsWindowAlreadyOpenCommand = new ProxyCommand(CheckSettingsWindowAlreadyOpenCommandCallback);
            CheckServiceWindowAlreadyOpenCommand = new ProxyCommand(CheckServiceWindowAlreadyOpenCommandCallback);


            OpenServiceHistoryWindowCommand = new MultiCommandCommand(CheckServiceWindowAlreadyOpenCommand, NavigateServiceHistoryCommand);
            OpenSettingsWindowCommand = new MultiCommandCommand(CheckSettingsWindowAlreadyOpenCommand, NavigateSettingsWindowCommand);

            _openStickModalNavigationService = fwUpdateBLEStickNavigationService;
            _openTesterModalNavigationService = fwUpdateTesterNavigationService;
            _softwareUpdateNavigationService = softwareUpdateNavigationService;

            _closeModalNavigationService = closeModalNavigationService;

            ChangeLanguageToEnglishCommand = new ProxyCommand(ChangeLanguageToEnglishCommandCallback);
            ChangeLanguageToGermanCommand = new ProxyCommand(ChangeLanguageToGermanCommandCallback);
            ChangeLanguageToFrenchCommand = new ProxyCommand(ChangeLanguageToFrenchCommandCallback);
            ChangeLanguageToItalianCommand = new ProxyCommand(ChangeLanguageToItalianCommandCallback);


            CloseApplicationCommand = new ProxyCommand(CloseApplicationCommandCallback);
            MinimizeWindowCommand = new ProxyCommand(MinimizeWindowCommandCallback);
            MaximizeWindowCommand = new ProxyCommand(MaximizeWindowCommandCallback);
            // Opens a fixed support page. CheckForUpdateCallback also falls back to this command
            // when the update check throws.
            OpenBrowserCommand = new OpenBrowserCommand("https://www.vendor.example/us/en/support/product-support/pc-software-and-tools");
            CheckforUpdate = new ProxyCommand(CheckForUpdateCallback);
            UpdateDongleCommand = new ProxyCommand(UpdateDongleCommandCallback);
            UpdateTesterCommand = new ProxyCommand(UpdateTesterCommandCallback);
            SelftestTesterCommand = new ProxyCommand(SelftestTesterCommandCallback);
            RescueDeviceCommand = new ProxyCommand(RescueDeviceCommandCallback);

            OpenAndSaveDeviceListInFileDialog = new ProxyCommand(OpenAndSaveDeviceListInFileDialogCallback);
            // The path is read from settings each time the command runs, so a folder chosen later
            // in the settings is opened.
            OpenExplorerTestReportPathCommand = new ProxyCommand(p => new OpenExplorerAtPathCommand(_contextStore.Settings.inSettingsStoredTestReportPath).Execute(p));
            OpenExplorerFirmwareReportPathCommand = new ProxyCommand(p => new OpenExplorerAtPathCommand(_contextStore.Settings.inSettingsStoredUpdateReportPath).Execute(p));
            // Unlike the two report folder commands above, the legacy command checks that the
            // folder exists first.
            OpenExplorerLegacyPathCommand = new ProxyCommand(OpenExplorerLegacyPathCommandCallback);
            UploadTestReportToServerCommand = new ProxyCommand(UploadTestReportToServerCommandCallback);
            UploadUpdateReportToServerCommand = new ProxyCommand(UploadUpdateReportToServerCommandCallback);

            // Each of these subscriptions is reversed in Dispose. The HID handlers are attached to
            // static objects, which keep this instance reachable until they are removed.
            _navigationStore.CurrentViewModelChanged += _navigationStore_CurrentViewModelChanged;
            _modalNavigationStore.CurrentViewModelChanged += _modalNavigationStore_CurrentViewModelChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
            _bleStickStore.CurrentBLEStickChanged += _bleStickStore_CurrentBLEStickChanged;

            // Register to events
            HIDManager.Dongle.connectedChanged += OnCurrentBluetoothStickStateChanged;
            HIDManager.Tester.connectedChanged += OnCurrentTesterStateChanged;
            // Raised once here so bindings created before any navigation event read the initial
            // menu state.
            OnPropertyChanged(nameof(IsMenuDisabled));
            UpdateLanguageProperties();
        }
        /// <summary>
        /// Opens Explorer at the legacy directory. If the directory does not exist, it shows an
        /// information message instead.
        /// </summary>
        private void OpenExplorerLegacyPathCommandCallback(object obj)
        {
            if(Directory.Exists(_contextStore.legacy_directory))
                new OpenExplorerAtPathCommand(_contextStore.legacy_directory).Execute(obj);
            else
                System.Windows.MessageBox.Show(TranslationSource.Instance["xm019_default_not_found_info"], TranslationSource.Instance["xg072_information"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        /// <summary>
        /// The bool argument is ignored and the properties read HIDManager again.
        /// TesterConnectedAtLeastOnce is raised too because it is shown alongside the live
        /// connection state.
        /// </summary>
        private void OnCurrentTesterStateChanged(bool obj)
        {
            OnPropertyChanged(nameof(IsTesterConnected));
            OnPropertyChanged(nameof(TesterConnectedAtLeastOnce));
        }
        /// <summary>
        /// The bool argument is ignored. IsDongleConnected reads HIDManager.Dongle.Connected again
        /// when the binding queries it.
        /// </summary>
        private void OnCurrentBluetoothStickStateChanged(bool obj)
        {
            OnPropertyChanged(nameof(IsDongleConnected));
        }

        private void _bleStickStore_CurrentBLEStickChanged()
        {
            OnPropertyChanged(nameof(IsDongleReady));
        }

        /// <summary>
        /// A settings change can flip the server flag and tester_available, so both dependent
        /// properties are raised.
        /// </summary>
        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsServerEnabled));
            OnPropertyChanged(nameof(TesterConnectedAtLeastOnce));
        }

        /// <summary>
        /// Lets the user pick one or more JSON files, starting in the test report folder, and
        /// uploads each separately. Per file it parses, requires a test report, converts an old
        /// format, validates, strips user data and sends. HTTP 200 moves the file to an "uploaded"
        /// subfolder, and any exception moves it to "rejected". Only the last error message is
        /// kept: with three files where the second fails and the third succeeds, the error box
        /// shows the second file's message.
        /// </summary>
        private async void UploadTestReportToServerCommandCallback(object obj)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "JSON Files (*.json)|*.json";
            fileDialog.InitialDirectory = _contextStore.test_report_path;
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string errMssg = null;
                foreach (string fileName in fileDialog.FileNames)
                {
                    string fileReadPath = fileName; //reading file path in default report folder
                    string fileOnlyName = Path.GetFileName(fileName);
                    // The store path joins the file name to the report folder from settings, which
                    // can differ from the folder the file was picked from. FileMoverService
                    // receives both paths.
                    string fileStorePath = Path.Combine(_contextStore.Settings.inSettingsStoredTestReportPath, fileOnlyName); //ceremony if report are not in real reportfolder

                    try
                    {
                        // Invalid JSON throws here and reaches the catch, so the file is moved to
                        // rejected like any other failure.
                        JObject fileContents = JObject.Parse(File.ReadAllText(fileReadPath));      //check for valid json
                        if (ReportJObjHelper.IsTestReport(fileContents) == false)
                        {
                            throw new Exception(TranslationSource.Instance["xm253_not_valid_test_report"]);
                        }
                        // Old-format reports are converted before CheckValidReport runs, so
                        // validation sees the converted content. A conversion failure is rethrown
                        // with the generic invalid report message.
                        if (ReportJObjHelper.IsOldReport(fileContents))
                        {
                            try
                            {
                                fileContents = ReportJObjHelper.ConvertIntoZeroTestReportVersion(fileOnlyName, fileContents);
                            }
                            catch
                            {
                                throw new Exception(TranslationSource.Instance["xm252_not_valid_report"]);
                            }
                        }
                        if(ReportJObjHelper.CheckValidReport(fileContents) == false)
                        {
                            throw new Exception(TranslationSource.Instance["xm252_not_valid_report"]);
                        }
                        // The request is built from this stripped copy, not from the content as
                        // read from disk.
                        fileContents = ReportJObjHelper.RemoveUserData(fileContents);

                        // Send test report to server
                        EmptyResponse response = new EmptyResponse();
                        // Licence levels of Developer or higher pass true to SendAsync, and all
                        // others pass false. The request is otherwise identical and is stamped
                        // with the current UTC time in Unix milliseconds.
                        if (NORLANIALicenseManager.Instance.ActiveLicense.Level >= NORLANIA.license.LicenceLevel.Developer)
                        {
                            response = await new PutTestReportRequest(fileContents, UtcDateTime.NowUnixMilliseconds()).SendAsync(true);
                        }
                        else
                        {
                            response = await new PutTestReportRequest(fileContents, UtcDateTime.NowUnixMilliseconds()).SendAsync(false);
                        }

                        // Any status other than exactly 200, including other 2xx codes, becomes an
                        // exception, so the file goes to rejected.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            FileMoverService.MoveFileToSubfolder(fileReadPath, fileStorePath ,"uploaded");
                        }
                        else
                        {
                            throw new Exception(TranslationSource.Instance["xm255_report_rejected_server"]);
                        }
                    }
                    catch (Exception ex)
                    {
                        FileMoverService.MoveFileToSubfolder(fileReadPath, fileStorePath, "rejected");
                        errMssg = ex.Message;
                        Console.WriteLine(ex.ToString());
                    }
                }
                // One summary box appears after all files are processed. Success is shown only
                // when no file failed.
                if (errMssg != null)
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm256_report_err_general_desc"]
                    + "\r\n\r\n" + errMssg, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Hand);
                else
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm251_report_upload_success"]);
            }
        }
        /// <summary>
        /// Same flow as the test report upload, with three differences. The file must not be a test
        /// report, old reports use the update report conversion, and paths come from
        /// update_report_path and the update report folder in settings.
        /// </summary>
        private async void UploadUpdateReportToServerCommandCallback(object obj)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "JSON Files (*.json)|*.json";
            fileDialog.InitialDirectory = _contextStore.update_report_path;
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string errMssg = null;
                foreach (string fileName in fileDialog.FileNames)
                {
                    string fileReadPath = fileName; //reading file path in default report folder
                    string fileOnlyName = Path.GetFileName(fileName);
                    string fileStorePath = Path.Combine(_contextStore.Settings.inSettingsStoredUpdateReportPath, fileOnlyName); //ceremony if report are not in real reportfolder
                    try
                    {
                        JObject fileContents = JObject.Parse(File.ReadAllText(fileReadPath));      //check for valid json
                        // The only type check here is that IsTestReport returns false.
                        // CheckValidReport below decides whether the content is acceptable.
                        if (ReportJObjHelper.IsTestReport(fileContents) == true)
                        {
                            throw new Exception(TranslationSource.Instance["xm254_not_valid_update_report"]);
                        }
                        if(ReportJObjHelper.IsOldReport(fileContents))
                        {
                            try
                            {
                                fileContents = ReportJObjHelper.ConvertIntoZeroUpdateReportVersion(fileOnlyName, fileContents);
                            }
                            catch
                            {
                                throw new Exception(TranslationSource.Instance["xm252_not_valid_report"]);
                            }
                        }
                        if(ReportJObjHelper.CheckValidReport(fileContents) == false)
                        {
                            throw new Exception(TranslationSource.Instance["xm252_not_valid_report"]);
                        }
                        fileContents = ReportJObjHelper.RemoveUserData(fileContents);

                        // Send update report to server
                        EmptyResponse response = new EmptyResponse();
                        if (NORLANIALicenseManager.Instance.ActiveLicense.Level >= NORLANIA.license.LicenceLevel.Developer)
                        {
                            response = await new PutUpdateReportRequest(fileContents, UtcDateTime.NowUnixMilliseconds()).SendAsync(true);
                        }
                        else
                        {
                            response = await new PutUpdateReportRequest(fileContents, UtcDateTime.NowUnixMilliseconds()).SendAsync(false);
                        }

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            FileMoverService.MoveFileToSubfolder(fileReadPath, fileStorePath, "uploaded");
                        }
                        else
                        {
                            throw new Exception(TranslationSource.Instance["xm255_report_rejected_server"]);
                        }
                    }
                    catch (Exception ex)
                    {
                        FileMoverService.MoveFileToSubfolder(fileReadPath, fileStorePath, "rejected");
                        errMssg = ex.Message;
                        Console.WriteLine(ex.ToString());
                    }
                }
                if (errMssg != null)
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm256_report_err_general_desc"]
                    +"\r\n\r\n"+errMssg, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Hand);
                else
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm251_report_upload_success"]);
            }
        }
        /// <summary>
        /// Opening or closing a modal changes the IsOpen check inside IsMenuDisabled.
        /// </summary>
        private void _modalNavigationStore_CurrentViewModelChanged()
        {
            // The modal navigation store
            OnPropertyChanged(nameof(IsMenuDisabled));
        }

        /// <summary>
        /// Only navigates to the rescue connect info view. No device command is queued here.
        /// </summary>
        public void RescueDeviceCommandCallback(object o)
        {
            _rescueConnectInfoNavigationService.Navigate();
        }

        /// <summary>
        /// Sets the setting, the thread culture and the translation source culture to the same
        /// code, then raises all four language flags. The three other language callbacks repeat
        /// these steps with their own code. The thread culture also picks the CSV delimiter in the
        /// device list export when that runs on the same thread and no custom delimiter applies.
        /// </summary>
        public void ChangeLanguageToEnglishCommandCallback(object o)
        {
            _contextStore.Settings.language_code = "en";
            (System.Threading.Thread.CurrentThread.CurrentCulture, TranslationSource.Instance.CurrentCulture) =
                (new CultureInfo("en"), new CultureInfo("en"));

            UpdateLanguageProperties();
        }

        public void ChangeLanguageToGermanCommandCallback(object o)
        {
            _contextStore.Settings.language_code = "de";
            (System.Threading.Thread.CurrentThread.CurrentCulture, TranslationSource.Instance.CurrentCulture) =
                (new CultureInfo("de"), new CultureInfo("de"));
            UpdateLanguageProperties();
        }
        public void ChangeLanguageToFrenchCommandCallback(object o)
        {
            _contextStore.Settings.language_code = "fr";
            (System.Threading.Thread.CurrentThread.CurrentCulture, TranslationSource.Instance.CurrentCulture) =
                (new CultureInfo("fr"), new CultureInfo("fr"));
            UpdateLanguageProperties();
        }
        public void ChangeLanguageToItalianCommandCallback(object o)
        {
            _contextStore.Settings.language_code = "it";
            (System.Threading.Thread.CurrentThread.CurrentCulture, TranslationSource.Instance.CurrentCulture) =
                (new CultureInfo("it"), new CultureInfo("it"));
            UpdateLanguageProperties();
        }

        /// <summary>
        /// All four flags are raised because a switch turns one flag on and the previous one off.
        /// </summary>
        private void UpdateLanguageProperties()
        {
            OnPropertyChanged(nameof(IsEnglishSelected));
            OnPropertyChanged(nameof(IsGermanSelected));
            OnPropertyChanged(nameof(IsFrenchSelected));
            OnPropertyChanged(nameof(IsItalianSelected));
        }

        /// <summary>
        /// A change of the main view can enter or leave the FunctionTestViewModel case of
        /// IsMenuDisabled.
        /// </summary>
        private void _navigationStore_CurrentViewModelChanged()
        {
            // the main navigation store
            OnPropertyChanged(nameof(IsMenuDisabled));
        }

        /// <summary>
        /// Proposes a file name built from local time as yyyyMMdd_HHmmss followed by
        /// "_Device_list.csv". Only after the user confirms does it choose a delimiter and export
        /// the Prilano2Store devices, passing the active licence level.
        /// </summary>
        public void OpenAndSaveDeviceListInFileDialogCallback(object o)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            //Set standard file name into save dialog
            DateTime theTime = DateTime.Now;
            string theTimeStamp = theTime.ToString("yyyyMMdd_HHmmss");
            string theFileExtension = ".csv";
            string theFileName = theTimeStamp+"_Device_list" + theFileExtension;
            saveFileDialog.FileName = theFileName;
            saveFileDialog.Filter = "CSV file (*.csv)|*.csv";

            //Set standard OS file ending into save dialog
            saveFileDialog.DefaultExt = theFileExtension;
            if (saveFileDialog.ShowDialog() == true)
            {
                string delemiter = ";";
                // A custom delimiter is used only when enabled and exactly one character long.
                // Otherwise a culture name starting with "en", such as en-GB, gives a comma and
                // every other culture gives a semicolon. A custom value of ";;" therefore falls
                // back to the culture rule.
                if (_contextStore.Settings.use_custom_delimiter == true && _contextStore.Settings.custom_delimiter.Length == 1)
                {
                    delemiter = _contextStore.Settings.custom_delimiter;
                }
                else
                {
                    if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("en"))
                        delemiter = ",";
                    else
                        delemiter = ";";
                }

                //Create Object
                DeviceListFile message = new DeviceListFile(delemiter, NORLANIALicenseManager.Instance.ActiveLicense.Level);

                //Get Data from store
                if (!message.Export(saveFileDialog.FileName, _prilanoStore))
                {
                    //error handling but avoid not showing the save dialog twice :D
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm250_device_list_err"]);
                }
            }
        }

        /// <summary>
        /// If the settings window store still holds a view model, that window is closed. The
        /// navigate step of OpenSettingsWindowCommand then starts from a closed window.
        /// </summary>
        public void CheckSettingsWindowAlreadyOpenCommandCallback(object o)
        {
            if (_settingsWindowNavigationStore.CurrentViewModel != null)
            {
                _settingsWindowNavigationStore.Close();
            }
        }
        /// <summary>
        /// Same as the settings check, applied to the service history window store.
        /// </summary>
        private void CheckServiceWindowAlreadyOpenCommandCallback(object obj)
        {
            if (_serviceHistoryWindowNavigationStore.CurrentViewModel != null)
            {
                _serviceHistoryWindowNavigationStore.Close();
            }
        }

        /// <summary>
        /// Removes the six handlers added in the constructor and disposes the injected
        /// DebugMenuViewModel, so no one may use that instance afterwards. Without the HID
        /// removals, the static dongle and tester objects would keep calling into this disposed
        /// view model.
        /// </summary>
        public override void Dispose()
        {
            _navigationStore.CurrentViewModelChanged -= _navigationStore_CurrentViewModelChanged;
            _modalNavigationStore.CurrentViewModelChanged -= _modalNavigationStore_CurrentViewModelChanged;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            _bleStickStore.CurrentBLEStickChanged -= _bleStickStore_CurrentBLEStickChanged;

            HIDManager.Dongle.connectedChanged -= OnCurrentBluetoothStickStateChanged;
            HIDManager.Tester.connectedChanged -= OnCurrentTesterStateChanged;
            this.DebugMenuViewModel.Dispose();
        
            base.Dispose();
        }
        #region Window Functions

        private void CloseApplicationCommandCallback(object parameter)
        {
            // Ends the whole application, not just the main window.
            System.Windows.Application.Current.Shutdown();
        }

        private void MinimizeWindowCommandCallback(object parameter)
        {
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles between maximized and normal. A minimized window is not Maximized, so it becomes
        /// maximized.
        /// </summary>
        private void MaximizeWindowCommandCallback(object parameter)
        {
            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Maximized)
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
            else
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// A true result from UpdateChecker navigates to the software update view, and false shows
        /// a plain message box. Any exception opens the support page through OpenBrowserCommand
        /// instead.
        /// </summary>
        private async void CheckForUpdateCallback(object parameter)
        {
            try
            {
                var update = await Update.UpdateChecker.CheckForUpdate();

                if (update)
                {
                    _softwareUpdateNavigationService.Navigate();
                } else
                {
                    System.Windows.Forms.MessageBox.Show("No update available.");
                }
                
            }
            catch
            { 
                // open the download page instead
                if (OpenBrowserCommand.CanExecute(null))
                    OpenBrowserCommand.Execute(null);
            }
        }

        /// <summary>
        /// Returns at once when no dongle is connected. The update runs as a one-command
        /// CommandGroup inside a ModalWrapperCommand that uses the stick modal and close services,
        /// and it is awaited on the SYVALIXCommandHandler queue.
        /// </summary>
        private async void UpdateDongleCommandCallback(object parameter)
        {
            if (!HIDManager.Dongle.Connected) return;

            // Setup and run update command.
            try
            {
                ModalWrapperCommand command = new ModalWrapperCommand(
                    new CommandGroup(new UpdateStickFirmwareCommand(), 1), _openStickModalNavigationService, _closeModalNavigationService, null);
                await SYVALIXCommandHandler.Instance.Enqueue(command);
            }
            finally
            {
                // Recheck need stick update
                Boolean need_update = true;

                // This runs in the finally block, even when the queued update throws, so
                // need_update is recomputed from the versions the stick store holds afterwards.
                // Both checks must return true to clear the flag, the stm_version check with (0,
                // 2) and the ble_version check with (1, 3). If either returns false, need_update
                // ends up true.
                need_update &= _bleStickStore.CurrentBLEStick.stm_version.isGreaterOrEqualThan(0, 2);
                need_update &= _bleStickStore.CurrentBLEStick.ble_version.isGreaterOrEqualThan(1, 3);

                // The inverted result is written into the current stick before the store's Update
                // is called.
                _bleStickStore.CurrentBLEStick.need_update = !need_update;
                _bleStickStore.Update();
            }
        }

        /// <summary>
        /// Same queueing as the dongle update with the tester modal service, but with no finally
        /// block or version recheck afterwards. It returns at once if no tester is connected.
        /// </summary>
        private async void UpdateTesterCommandCallback(object parameter)
        {
            if (!HIDManager.Tester.Connected) return;
            ModalWrapperCommand command = new ModalWrapperCommand(
                    new CommandGroup(new TesterUpdateCommand(), 1), _openTesterModalNavigationService, _closeModalNavigationService, null);
            await SYVALIXCommandHandler.Instance.Enqueue(command);
        }

        private void SelftestTesterCommandCallback(object parameter)
        {
            System.Windows.MessageBox.Show("action umimplemented search for SelftestTesterCommandCallback");
        }


        #endregion
    }

}
