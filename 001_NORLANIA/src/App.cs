/*
 * Acts as the WPF application object. The constructor builds one ServiceManager, registers a set
 * of store objects in it, reads them back into fields and loads settings and inspection data, so
 * all of this is ready before OnStartup. OnStartup then sets the thread culture, starts HID access
 * and the command handler thread, and sets the server state. It also shows the main window on the
 * home view, starts an update check that finishes later, and may open the terms page. The Create…
 * methods wire view models to the shared stores by giving navigation services factory lambdas and
 * method groups, so anything nested inside those delegates is built only when the delegate runs.
 * OnExit sends final commands to the tester if it is connected, stops the handler, releases HID,
 * and writes settings and the inspection list back to their paths.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using NORLANIA.Stores;
using NORLANIA.GUI.ViewModels;
using NORLANIA.license;
using NORLANIA.FileHandling;
using NORLANIA.HID;
using NORLANIA.GUI.Services;
using NORLANIA.Update;
using NORLANIA.Models;

namespace NORLANIA
{
    public partial class App : System.Windows.Application {
        /// <summary>
        /// Each store field holds the instance ServiceManager returned for its type in the
        /// constructor. The same references are passed to every view model built below, which is
        /// how the views share state.
        /// </summary>
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly SettingsWindowNavigationStore _settingsWindowNavigationStore;
        private readonly MaintenanceHistoryNavigationStore _serviceHistoryWindowNavigationStore;
        private readonly NORLANIAConfigurationsStore _norlaniaConfigurationsStore;
        private readonly Prilano2Store _prilano2Store;
        private readonly MergedPrilano2Store _mergedPrilano2Store;
        private readonly BLEStickStore _bleStickStore;
        private readonly Tester2Store _tester2Store;
        private readonly LimitsStore _limitsStore;
        private readonly TestStepStore _testStepStore;
        private readonly MaintenanceHistoryStore _maintenanceHistoryStore;
        private readonly ContextStore _contextStore;
        /// <summary>
        /// Created last in the constructor because it needs the BLE stick, tester and context
        /// stores. Its events are attached in InitHIDDevicesAndDependencies and detached again in
        /// OnExit.
        /// </summary>
        private readonly StartupHandler _startupHandler;

        /// <summary>
        /// Static, so code outside App can reach the registered stores. Only the App constructor
        /// assigns it, and it stays null until that constructor has run.
        /// </summary>
        public static ServiceManager ServiceManager { get; private set; }
        /// <summary>
        /// Set in the constructor only after all stores are resolved and settings and inspection
        /// data are loaded.
        /// </summary>
        private static App global_instance;


        // ------ getters ------

        public static App get() {
            // Returns null if called before the App constructor has reached its assignment of
            // global_instance.
            return global_instance;
        }


        // ------ init tasks -------

        public App() {
            // Register stores to ServiceManager
            ServiceManager= new ServiceManager();
            // Every store is constructed and registered here, so each store's own constructor runs
            // before any settings are loaded further down.
            ServiceManager.RegisterService(new NavigationStore());
            ServiceManager.RegisterService(new ModalNavigationStore());
            ServiceManager.RegisterService(new SettingsWindowNavigationStore());
            ServiceManager.RegisterService(new MaintenanceHistoryNavigationStore());
            ServiceManager.RegisterService(new NORLANIAConfigurationsStore());
            ServiceManager.RegisterService(new MergedPrilano2Store());
            ServiceManager.RegisterService(new Prilano2Store());
            ServiceManager.RegisterService(new BLEStickStore());
            ServiceManager.RegisterService(new Tester2Store());
            ServiceManager.RegisterService(new LimitsStore());
            ServiceManager.RegisterService(new TestStepStore());
            ServiceManager.RegisterService(new MaintenanceHistoryStore());
            ServiceManager.RegisterService(new ContextStore());

            // The fields are filled through RequestServiceOfType rather than from the objects just
            // created, so App and any code that asks App.ServiceManager for a type go through the
            // same lookup.
            _navigationStore = ServiceManager.RequestServiceOfType<NavigationStore>();
            _modalNavigationStore = ServiceManager.RequestServiceOfType<ModalNavigationStore>();
            _settingsWindowNavigationStore = ServiceManager.RequestServiceOfType<SettingsWindowNavigationStore>();
            _serviceHistoryWindowNavigationStore = ServiceManager.RequestServiceOfType<MaintenanceHistoryNavigationStore>();
            _norlaniaConfigurationsStore = ServiceManager.RequestServiceOfType<NORLANIAConfigurationsStore>();
            _mergedPrilano2Store = ServiceManager.RequestServiceOfType<MergedPrilano2Store>();
            _prilano2Store = ServiceManager.RequestServiceOfType<Prilano2Store>();
            _bleStickStore = ServiceManager.RequestServiceOfType<BLEStickStore>();
            _tester2Store = ServiceManager.RequestServiceOfType<Tester2Store>();
            _limitsStore = ServiceManager.RequestServiceOfType<LimitsStore>();
            _testStepStore = ServiceManager.RequestServiceOfType<TestStepStore>();
            _maintenanceHistoryStore= ServiceManager.RequestServiceOfType<MaintenanceHistoryStore>();
            _contextStore = ServiceManager.RequestServiceOfType<ContextStore>();

            // The default test step list is set up before the store is handed to Prilano2Store, so
            // that store receives an already initialized step store.
            _testStepStore.InitDefaultList();
            _prilano2Store.AddTestStepStore(_testStepStore);
            // Settings and inspection data are loaded here in the constructor because
            // ConfigureLanguage, ConfigureServer, CheckUpdate and CheckTermsOfServiceAndLicense
            // all read _contextStore.Settings during OnStartup, which runs after construction.
            _contextStore.load_settings();
            _contextStore.load_inspection();

            global_instance = this;

            _startupHandler = new StartupHandler(_bleStickStore, _tester2Store, _contextStore);
        }

        /// <summary>
        /// The order of these calls matters. The culture is set before any window is created, so
        /// views built afterwards pick it up. HID and the command handler are started before the
        /// main GUI is shown. The server status is written into the configuration before the view
        /// models that receive that store are created.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e) {
            Console.WriteLine("---------- Start app ----------");

            // Enables visual styles for any Windows Forms controls or dialogs the app shows
            // alongside its WPF windows.
            System.Windows.Forms.Application.EnableVisualStyles();
            ConfigureLanguage();
            InitHIDDevicesAndDependencies();
            ConfigureServer();
            CreateAndShowMainGUI();

            // CheckUpdate is async void: it runs synchronously up to its first await and then
            // returns. CheckTermsOfServiceAndLicense therefore runs without waiting for the update
            // result, and the update modal may appear later.
            CheckUpdate();
            CheckTermsOfServiceAndLicense();

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e) {
            // The shutdown commands are sent only while the tester reports connected, and before
            // HIDManager.dispose() below releases HID access. The DUT voltage is set to 0 before
            // the LEDs are switched.
            if(HIDManager.Tester.Connected) {
                new HID.Commands.SetDutVoltageCommand(0).Execute();
                new HID.Commands.SetTesterLEDCommand(73, true).Execute(); //red
                new HID.Commands.SetTesterLEDCommand(23, false).Execute(); //green
            }
            // Events are detached first, then the command thread is stopped, and only then is HID
            // disposed; settings and the inspection serial number list are written after that.
            _startupHandler.detach_events();
            SYVALIXCommandHandler.Instance.StopCommandHandlerThread();
            HIDManager.dispose();
            // Settings are written only here. Startup changes, such as the language code from
            // ConfigureLanguage and the software_version and accepted_terms values from
            // CheckTermsOfServiceAndLicense, therefore persist only through OnExit. If an earlier
            // step in this method throws, neither save runs.
            _contextStore.Settings.save(_contextStore.settings_path);
            InspectionDevice.Save(_contextStore.inspection_path, _contextStore.InspectionSNList);
            base.OnExit(e);
        }


        // ------ init GUI -------

        private void ConfigureLanguage() {
            // With use_system_language set, the thread's current UI culture name is copied into
            // language_code. For example, a UI culture of de-DE makes language_code "de-DE", which
            // is then saved at exit.
            if(_contextStore.Settings.use_system_language) {
                string code= System.Globalization.CultureInfo.CurrentUICulture.Name;
                _contextStore.Settings.language_code= code;
                // Both CurrentUICulture (resource lookup) and CurrentCulture (number and date
                // formatting) are set, and only for the current thread, which here is the UI
                // thread.
                System.Threading.Thread.CurrentThread.CurrentUICulture= new System.Globalization.CultureInfo(code);
                System.Threading.Thread.CurrentThread.CurrentCulture= new System.Globalization.CultureInfo(code);
            }
            else {
                // The stored code is used as-is. The CultureInfo constructor may throw for a null
                // or unsupported name, and nothing in this method catches that.
                string code= _contextStore.Settings.language_code;
                System.Threading.Thread.CurrentThread.CurrentUICulture= new System.Globalization.CultureInfo(code);
                System.Threading.Thread.CurrentThread.CurrentCulture= new System.Globalization.CultureInfo(code);
            }
        }

        private void InitHIDDevicesAndDependencies() {
            // HIDManager is initialized before the protocol singletons are set up and before the
            // command handler thread starts. ProtocolDongle receives the Prilano2 store during its
            // init.
            HIDManager.initialize();
            ProtocolDongle.Instance.init(_prilano2Store);
            ProtocolTester.Instance.init();
            // commandErrorCallback and commandFinishCallback below react to these handler events
            // by updating flags on the devices in the Prilano2 store.
            SYVALIXCommandHandler.Instance.StartCommandHandlerThread();
            SYVALIXCommandHandler.Instance.device_error += commandErrorCallback;
            SYVALIXCommandHandler.Instance.command_finish += commandFinishCallback;
            
            // The StartupHandler events are attached last, once HID and the command handler are
            // running; OnExit detaches them before stopping that thread.
            _startupHandler.attach_events();
        }

        private async void CheckUpdate() {
            // Any exception from the folder cleanup, the delayed check or opening the modal is
            // swallowed here. Without this, an exception escaping an async void method would be
            // raised on the dispatcher.
            try {
                // The temporary download folder cleanup runs before the check. Only a true result
                // from CheckForUpdateDelayed, which receives the current settings, opens the
                // software update modal.
                UpdateChecker.DeleteExistsTempDownloadFolderOlder24H();
                var update_available= await UpdateChecker.CheckForUpdateDelayed(_contextStore.Settings);
                if(update_available) {
                    CreateSoftwareUpdateNavigationService().Navigate();
                }                
            }
            catch(Exception) {
                // If we get unhandled exception here, the software update window isn't displayed !
            }
        }

        private void ConfigureServer() {
            // Maps the boolean setting onto the configuration's ServerStatus: true gives READY,
            // false gives OFF. This runs before the main GUI is created.
            if(_contextStore.Settings.server_active) {
                _norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus = ServerState.READY;
            } else {
                _norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus = ServerState.OFF;
            }
        }

        private void CreateAndShowMainGUI() {
            // The home navigation service is built before the window, but Navigate is called only
            // after Show, so the home view is set once MainWindow and its MainViewModel already
            // exist.
            INavigationService homeNavigationService= CreateHomeNavigationService();

            // MainViewModel gets the four navigation stores (main, modal, settings window, service
            // history window). The same store instances are passed to the navigation services
            // created below.
            this.MainWindow= new MainWindow {
                DataContext = new MainViewModel(_navigationStore, _modalNavigationStore,
                    _settingsWindowNavigationStore, _serviceHistoryWindowNavigationStore),
            };
            this.MainWindow.Show();
            homeNavigationService.Navigate();
        }

        private void CheckTermsOfServiceAndLicense() {
            // A stored software_version that differs from SwVersion resets accepted_terms, so the
            // terms must be accepted again after each version change. The stored version is then
            // updated and is persisted at exit.
            if(_contextStore.Settings.software_version != _contextStore.SwVersion) {
                _contextStore.Settings.accepted_terms= false;
            }
            _contextStore.Settings.software_version= _contextStore.SwVersion;
            // The license manager is evaluated after the version check, so it receives settings in
            // which accepted_terms has already been reset if the version changed.
            NORLANIALicenseManager.Instance.init_and_evaluate(_contextStore.Settings);
            // Unaccepted terms open the terms page through the settings window store, not as a
            // modal on the main window.
            if(!_contextStore.Settings.accepted_terms) {
                INavigationService termsOfServiceNavigationService= CreateTermsOfServiceNavigationService();
                termsOfServiceNavigationService.Navigate();
            }
        }


        // ------ Navigation ------

        private INavigationService CreateHomeNavigationService() {
            // HomeViewModel is built inside a factory lambda, so the device settings and function
            // test services are created only when that factory runs. The four layout parts are
            // passed as uncalled method groups. This matters because CreateNavigationBarViewModel
            // calls back into CreateHomeNavigationService, and an eager call here would recurse
            // without end.
            return new LayoutNavigationService<HomeViewModel>(_navigationStore,
                    () => new HomeViewModel(_bleStickStore, _tester2Store,
                            _limitsStore, _testStepStore, _contextStore, _prilano2Store, _norlaniaConfigurationsStore,
                            CreateDeviceSettingsNavigationService(), CreateFunctionTestNavigationService()),
                    CreateTitlebarViewModel, CreateNavigationBarViewModel, CreatePrilanoToolbarViewModel,
                    CreateStatusbarViewModel);
        }

        private INavigationService CreateDeviceSettingsNavigationService() {
            // CreateDeviceSettingsNavigationService calls itself for AddDeviceViewModel. That call
            // sits inside the lambda, so it runs only when the factory is invoked, not while this
            // method builds its return value.
            return new LayoutNavigationService<DeviceSettingsViewModel>(_navigationStore,
                    () => new DeviceSettingsViewModel(
                        _norlaniaConfigurationsStore,
                        CreateDeviceDataGridViewModel(),
                        CreateDeviceSettingsCollectionViewModel(),
                        new AddDeviceViewModel(_prilano2Store, _norlaniaConfigurationsStore,
                            CreateDeviceSettingsNavigationService())
                    ),
                    CreateTitlebarViewModel, CreateNavigationBarViewModel, CreatePrilanoToolbarViewModel,
                    CreateStatusbarViewModel);
        }

        /// <summary>
        /// Each factory call builds a fresh FunctionTestViewModel with a new view model for every
        /// test step. Most of these take the shared _testStepStore. DeviceInfoViewModel,
        /// InsertBatteriesViewModel and InitializeTestEnvironmentViewModel get no store.
        /// </summary>
        private INavigationService CreateFunctionTestNavigationService() {
            return new LayoutNavigationService<FunctionTestViewModel>(_navigationStore,
                    () => new FunctionTestViewModel(_testStepStore,
                        new NavigationBarFunctionTestViewModel(_testStepStore),
                        CreateControlsBarFunctionTestViewModel(),
                        new AmbientLightSensorViewModel(_testStepStore),
                        new AmbientLightSensorCoveredViewModel(_testStepStore),
                        new AntennaViewModel(_testStepStore),
                        new AntennaSelfTestViewModel(_testStepStore),
                        new BatteryCompartmentViewModel(_testStepStore),
                        new BatteryContactsViewModel(_testStepStore),
                        new ButtonDownViewModel(_testStepStore),
                        new ButtonMARKViewModel(_testStepStore),
                        new ButtonUpViewModel(_testStepStore),
                        new CaseAndButtonsViewModel(_testStepStore),
                        new CommentAndObservationViewModel(_testStepStore),
                        new DeviceInfoViewModel(),
                        new DeviceStartupViewModel(_testStepStore),
                        new DisplaySegmentViewModel(_testStepStore),
                        new DisplayViewModel(_testStepStore),
                        new DisplayBreakageViewModel(_testStepStore),
                        new EnterSerialnumberViewModel(_testStepStore),
                        new FinishViewModel(_testStepStore, _contextStore),
                        new InsertBatteriesViewModel(),
                        new LCDBacklightViewModel(_testStepStore),
                        new MainSwitchViewModel(_testStepStore),
                        new NextMaintenanceDateViewModel(_testStepStore, _prilano2Store, _contextStore,
                            _limitsStore),
                        new PowerConsumptionViewModel(_testStepStore),
                        new InitializeTestEnvironmentViewModel(),
                        new ProcedureViewModel(_testStepStore),
                        new SENDControlLEDViewModel(_testStepStore),
                        new SpeakerViewModel(_testStepStore),
                        new SwitchOffViewModel(_testStepStore),
                        new SwitchSearchOnOffViewModel(_testStepStore),
                        new SwitchSearchUserConfirmationViewModel(_testStepStore),
                        new TransmitFrequencyViewModel(_testStepStore),
                        new VoltageTestViewModel(_testStepStore)
                    ),
                    CreateTitlebarViewModel, CreateNavigationBarViewModel, CreatePrilanoToolbarViewModel,
                    CreateStatusbarViewModel);
        }

        /// <summary>
        /// FWUpdateBLEStickViewModel and FWUpdateTesterViewModel are constructed without arguments
        /// and get no close service, unlike the SYVALIX firmware modal below.
        /// </summary>
        private INavigationService CreateFWUpdateBLEStickNavigationService() {
            return new ModalNavigationService<FWUpdateBLEStickViewModel>(_modalNavigationStore,
                    () => new FWUpdateBLEStickViewModel()
                    );
        }
        private INavigationService CreateFWUpdateTesterNavigationService() {
            return new ModalNavigationService<FWUpdateTesterViewModel>(_modalNavigationStore,
                    () => new FWUpdateTesterViewModel()
                    );
        }
        private INavigationService CreateFWUpdateSYVALIXNavigationService() {
            // The close service is created once per call and captured by the lambda, so every view
            // model this factory builds shares that one instance.
            INavigationService closeModalNavigationService= new CloseModalNavigationService(_modalNavigationStore);
            return new ModalNavigationService<FWUpdateSYVALIXViewModel>(_modalNavigationStore,
                    () => new FWUpdateSYVALIXViewModel(_mergedPrilano2Store, _contextStore, closeModalNavigationService)
                    );
        }
        /// <summary>
        /// Used by CheckUpdate when an update is found and by the titlebar; each call makes its own
        /// close service.
        /// </summary>
        private INavigationService CreateSoftwareUpdateNavigationService() {
            INavigationService closeModalNavigationService= new CloseModalNavigationService(_modalNavigationStore);
            return new ModalNavigationService<SoftwareUpdateViewModel>(_modalNavigationStore,
                    () => new SoftwareUpdateViewModel(_contextStore, closeModalNavigationService)
                    );
        }
        /// <summary>
        /// The rescue modal receives a device settings navigation service and a close service. The
        /// device settings service is built only when the modal's factory runs.
        /// </summary>
        private INavigationService CreateRescueConnectInfoNavigationService() {
            INavigationService closeModalNavigationService= new CloseModalNavigationService(_modalNavigationStore);
            return new ModalNavigationService<RescueModeViewModel>(_modalNavigationStore,
                    () => new RescueModeViewModel(_prilano2Store, _norlaniaConfigurationsStore, _contextStore,
                        CreateDeviceSettingsNavigationService(), closeModalNavigationService)
                    );
        }
        /// <summary>
        /// Called by each layout navigation service through its method group. It builds new home
        /// and device settings services on every call, which is why it is never called eagerly
        /// inside CreateHomeNavigationService.
        /// </summary>
        private NavigationBarViewModel CreateNavigationBarViewModel() {
            return new NavigationBarViewModel(_norlaniaConfigurationsStore,
                CreateHomeNavigationService(), CreateDeviceSettingsNavigationService(), _navigationStore);
        }
        private PrilanoToolbarViewModel CreatePrilanoToolbarViewModel() {
            return new PrilanoToolbarViewModel(_norlaniaConfigurationsStore,
                _prilano2Store, _mergedPrilano2Store, _bleStickStore, _navigationStore, CreateDeviceSettingsNavigationService());
        }
        private TitlebarViewModel CreateTitlebarViewModel() {
            // Each titlebar eagerly creates a full set of services for settings, rescue, firmware
            // updates, service history and software update, plus a DebugMenuViewModel. The
            // self-referencing device settings service inside the rescue factory is still deferred
            // by its lambda.
            INavigationService closeModalNavigationService= new CloseModalNavigationService(_modalNavigationStore);
            return new TitlebarViewModel(
                        CreateSettingsWindowNavigationService(), CreateRescueConnectInfoNavigationService(),
                        CreateFWUpdateBLEStickNavigationService(), CreateFWUpdateTesterNavigationService(),
                        closeModalNavigationService, CreateServiceHistoryNavigationService(), CreateSoftwareUpdateNavigationService(),
                        _mergedPrilano2Store, _prilano2Store, _norlaniaConfigurationsStore, _bleStickStore, _contextStore,
                        _navigationStore, _modalNavigationStore, _settingsWindowNavigationStore,
                        _serviceHistoryWindowNavigationStore, new DebugMenuViewModel(_prilano2Store, _testStepStore,
                                _contextStore, _bleStickStore)
                    );
        }
        private StatusbarViewModel CreateStatusbarViewModel() {
            return new StatusbarViewModel(_prilano2Store, _mergedPrilano2Store, _norlaniaConfigurationsStore);
        }
        /// <summary>
        /// Like AddDeviceViewModel, the data grid receives its own device settings navigation
        /// service.
        /// </summary>
        private DeviceDataGridViewModel CreateDeviceDataGridViewModel() {
            return new DeviceDataGridViewModel(_norlaniaConfigurationsStore, _prilano2Store,
                _mergedPrilano2Store, _bleStickStore, CreateDeviceSettingsNavigationService());
        }
        private ControlsBarFunctionTestViewModel CreateControlsBarFunctionTestViewModel() {
            // The controls bar gets its own home navigation service, built each time this method
            // runs.
            return new ControlsBarFunctionTestViewModel(_testStepStore, CreateHomeNavigationService());
        }
        private DeviceSettingsCollectionViewModel CreateDeviceSettingsCollectionViewModel() {
            // Each section view model is constructed once per call, and every one of them takes
            // _mergedPrilano2Store. ServiceViewModel additionally gets service history and add
            // record services.
            return new DeviceSettingsCollectionViewModel(
                _prilano2Store,
                _mergedPrilano2Store,
                _contextStore,
                new InspectionDialogViewModel(_mergedPrilano2Store, _contextStore, _prilano2Store),
                new StartupImageViewModel(_mergedPrilano2Store, _contextStore),
                new FirmwareViewModel(_mergedPrilano2Store, _bleStickStore, CreateFWUpdateSYVALIXNavigationService()),
                new LanguageViewModel(_mergedPrilano2Store, _contextStore),
                new VoiceGuidanceViewModel(_mergedPrilano2Store, _contextStore),
                new AdvancedSearchSettingsViewModel(_prilano2Store, _mergedPrilano2Store, _contextStore),
                new GroupCheckDistanceViewModel(_mergedPrilano2Store, _contextStore),
                new SettingsMenuVisibilitiesViewModel(_mergedPrilano2Store, _contextStore),
                new MainMenuVisibilitiesViewModel(_mergedPrilano2Store, _contextStore),
                new ServiceViewModel(_mergedPrilano2Store, _contextStore, _serviceHistoryWindowNavigationStore,
                    CreateServiceHistoryNavigationService(), CreateAddDeviceRecordNavigationService()),
                new ControlsBarDeviceSettingsViewModel(_mergedPrilano2Store, _bleStickStore, _contextStore)
            );
        }
        
        private INavigationService CreateSettingsWindowNavigationService() {
            // The settings window services write to _settingsWindowNavigationStore instead of the
            // main store, and all of them share the same titlebar and navigation bar factories.
            return new LayoutSettingsWindowNavigationService<GeneralViewModel>(_settingsWindowNavigationStore,
                    () => new GeneralViewModel(_contextStore, _limitsStore, _norlaniaConfigurationsStore),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }
        private INavigationService CreateDirectoriesNavigationService() {
            return new LayoutSettingsWindowNavigationService<DirectoriesViewModel>(_settingsWindowNavigationStore,
                    () => new DirectoriesViewModel(_contextStore),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }
        private INavigationService CreateTermsOfServiceNavigationService() {
            // TermsOfServiceViewModel gets the settings window store and a license service.
            // CheckTermsOfServiceAndLicense reaches this page at startup when the terms are not
            // accepted.
            return new LayoutSettingsWindowNavigationService<TermsOfServiceViewModel>(_settingsWindowNavigationStore,
                    () => new TermsOfServiceViewModel(_settingsWindowNavigationStore, _contextStore,
                        CreateLicenseNavigationService()),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }
        private INavigationService CreateUpdateNavigationService() {
            return new LayoutSettingsWindowNavigationService<UpdateViewModel>(_settingsWindowNavigationStore,
                    () => new UpdateViewModel(_contextStore),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }
        private INavigationService CreateLicenseNavigationService() {
            return new LayoutSettingsWindowNavigationService<LicenseViewModel>(_settingsWindowNavigationStore,
                    () => new LicenseViewModel(_settingsWindowNavigationStore, _contextStore),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }
        private INavigationService CreateProfileNavigationService() {
            return new LayoutSettingsWindowNavigationService<ProfileViewModel>(_settingsWindowNavigationStore,
                    () => new ProfileViewModel(_contextStore),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }

        private INavigationService CreateOverviewSystemNavigationService() {
            return new LayoutSettingsWindowNavigationService<OverviewSystemViewModel>(_settingsWindowNavigationStore,
                    () => new OverviewSystemViewModel(_bleStickStore, _tester2Store, _contextStore),
                    CreateTitlebarSettingsWindowViewModel, CreateNavigationBarSettingsWindowViewModel);
        }

        private TitlebarSettingsWindowViewModel CreateTitlebarSettingsWindowViewModel() {
            return new TitlebarSettingsWindowViewModel(_settingsWindowNavigationStore);
        }
        private NavigationBarSettingsWindowViewModel CreateNavigationBarSettingsWindowViewModel() {
            // Called by every settings window service through its method group, and builds one
            // service per page on each call. Those services pass this method back uncalled, which
            // keeps the mutual reference from recursing.
            return new NavigationBarSettingsWindowViewModel(CreateSettingsWindowNavigationService(),
                CreateDirectoriesNavigationService(), CreateTermsOfServiceNavigationService(),
                CreateUpdateNavigationService(), CreateLicenseNavigationService(), CreateProfileNavigationService(),
                CreateOverviewSystemNavigationService(), _settingsWindowNavigationStore, _contextStore);
        }


        // ------ service history window ------

        private INavigationService CreateServiceHistoryNavigationService() {
            // Service history uses its own window store together with the modal store. Its view
            // model factory is a lambda and its titlebar and toolbar are method groups, so all
            // three are built only when invoked.
            return new LayoutServiceHistoryWindowNavigationService<ServiceHistoryViewModel>(_serviceHistoryWindowNavigationStore, _modalNavigationStore,
                    () => new ServiceHistoryViewModel(_maintenanceHistoryStore, _mergedPrilano2Store),
                    CreateTitlebarServiceHistoryWindowViewModel, CreateToolbarServiceHistoryViewModel);
        }
        private TitlebarServiceHistoryWindowViewModel CreateTitlebarServiceHistoryWindowViewModel() {
            return new TitlebarServiceHistoryWindowViewModel(_serviceHistoryWindowNavigationStore, _maintenanceHistoryStore, _modalNavigationStore);
        }
        private ToolbarServiceHistoryViewModel CreateToolbarServiceHistoryViewModel() {
            // The toolbar gets the add record and latest device info modals, which share
            // _maintenanceHistoryStore with the history view.
            return new ToolbarServiceHistoryViewModel(CreateAddDeviceRecordNavigationService(), CreateLatestDeviceInfoNavigationService(), _maintenanceHistoryStore);
        }

        // ------ ---- ------ ------ ------

        private INavigationService CreateAddDeviceRecordNavigationService() {
            // As with the other modals, one close service per call is captured and shared by every
            // view model this factory builds.
            INavigationService closeModalNavigationService= new CloseModalNavigationService(_modalNavigationStore);
            return new ModalNavigationService<AddDeviceRecordViewModel>(_modalNavigationStore,
                () => new AddDeviceRecordViewModel(_maintenanceHistoryStore, _mergedPrilano2Store, closeModalNavigationService)
            );
        }

        private INavigationService CreateLatestDeviceInfoNavigationService() {
            INavigationService closeModalNavigationService= new CloseModalNavigationService(_modalNavigationStore);
            return new ModalNavigationService<LatestDeviceInfoViewModel>(_modalNavigationStore,
                () => new LatestDeviceInfoViewModel(_maintenanceHistoryStore, closeModalNavigationService)
            );
        }


        // ------ callbacks ------

        private void commandErrorCallback() {
            try {
                // A device for which connection_state.isMac(device.Mac) is true gets SyncProblem
                // set. Every device has Downloading and Restarting cleared, whether or not it
                // matched.
                foreach(Prilano2 device in _prilano2Store.List) {
                    if(SYVALIXCommandHandler.connection_state.isMac(device.Mac)) {
                        device.SyncProblem= true;
                    }
                    device.Downloading= false;
                    device.Restarting= false;
                }
            }
            catch(Exception e) {
                // If the loop throws, the exception is only written to the console, and devices
                // after the failing point keep their previous flags.
                Console.Write("Prilano list changed while updating command errors - " + e.ToString());
            }
        }
        private void commandFinishCallback() {
            try {
                // Same loop as commandErrorCallback, except that a matching device gets Activity
                // cleared instead of SyncProblem set. Downloading and Restarting are still cleared
                // on all devices the loop reaches.
                foreach(Prilano2 device in _prilano2Store.List) {
                    if(SYVALIXCommandHandler.connection_state.isMac(device.Mac)) {
                        device.Activity= false;
                    }
                    device.Downloading= false;
                    device.Restarting= false;
                }
            }
            catch(Exception e) {
                Console.Write("Prilano list changed while updating command errors - " + e.ToString());
            }
        }
    }
}
