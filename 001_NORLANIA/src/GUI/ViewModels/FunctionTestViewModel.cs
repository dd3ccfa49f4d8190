/*
 * Composes the whole function-test screen. It holds the navigation bar, the controls bar and one
 * child view model per test-step type, and exposes a bool per step type that is true only while
 * TestStepStore's ActiveTestStep is of that type. On each CurrentTestStepChanged event it
 * re-announces all of those bools, so a bound view can hide the previous step's panel and show the
 * new one. It also owns teardown: Dispose unsubscribes from the store, disposes every child, then
 * calls the base class.
 */
using NORLANIA.GUI.ViewModels;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class FunctionTestViewModel : ViewModelBase
    {
        #region ATTRIBUTES

        /// <summary>
        /// This is the source of ActiveTestStep for every Visibility property and of the
        /// CurrentTestStepChanged event, and it is assigned once in the constructor.
        /// </summary>
        TestStepStore _testStepStore;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The two bars have no matching Visibility property, so nothing here hides them as steps
        /// change. Each child below them is paired by name with a Visibility flag, for example
        /// DisplayViewModel with DisplayVisibility.
        /// </summary>
        public NavigationBarFunctionTestViewModel NavigationBarFunctionTestViewModel { get; }
        /// <summary>
        /// This child subscribes to CurrentTestStepChanged itself and handles Next and Stop; this
        /// class only holds it and disposes it.
        /// </summary>
        public ControlsBarFunctionTestViewModel ControlsBarFunctionTestViewModel { get; }
        public AmbientLightSensorViewModel AmbientLightSensorViewModel { get; }
        public AmbientLightSensorCoveredViewModel AmbientLightSensorCoveredViewModel { get; }
        public AntennaViewModel AntennaViewModel { get; }
        public AntennaSelfTestViewModel AntennaSelfTestViewModel { get; }
        public BatteryCompartmentViewModel BatteryCompartmentViewModel { get; }
        public BatteryContactsViewModel BatteryContactsViewModel { get; }
        /// <summary>
        /// The three button view models also expose IsActiveSkippable, each narrowed to its own
        /// step type, on top of the plain Visibility flags here.
        /// </summary>
        public ButtonDownViewModel ButtonDownViewModel { get; }
        public ButtonMARKViewModel ButtonMARKViewModel { get; }
        public ButtonUpViewModel ButtonUpViewModel { get; }
        public CaseAndButtonsViewModel CaseAndButtonsViewModel { get; }
        public CommentAndObservationViewModel CommentAndObservationViewModel { get; }
        public DeviceInfoViewModel DeviceInfoViewModel { get; }
        /// <summary>
        /// DeviceStartupViewModel can stop the test and fail every DeviceStartupTestStep at once;
        /// its panel shows only while DeviceStartupVisibility is true.
        /// </summary>
        public DeviceStartupViewModel DeviceStartupViewModel { get; }
        public DisplaySegmentViewModel DisplaySegmentViewModel { get; }
        public DisplayViewModel DisplayViewModel { get; }
        public DisplayBreakageViewModel DisplayBreakageViewModel { get; }
        public EnterSerialnumberViewModel EnterSerialnumberViewModel { get; }
        public FinishViewModel FinishViewModel { get; }
        public InsertBatteriesViewModel InsertBatteriesViewModel { get; }
        public LCDBacklightViewModel LCDBacklightViewModel { get; }
        public MainSwitchViewModel MainSwitchViewModel { get; }
        public NextMaintenanceDateViewModel NextMaintenanceDateViewModel { get; }
        public PowerConsumptionViewModel PowerConsumptionViewModel { get; }
        public InitializeTestEnvironmentViewModel InitializeTestEnvironmentViewModel { get; }
        public ProcedureViewModel ProcedureViewModel { get; }
        public SENDControlLEDViewModel SENDControlLEDViewModel { get; }
        public SpeakerViewModel SpeakerViewModel { get; }
        public SwitchOffViewModel SwitchOffViewModel { get; }

        public SwitchSearchOnOffViewModel SwitchSearchOnOffViewModel { get; }
        public SwitchSearchUserConfirmationViewModel SwitchSearchUserConfirmationViewModel { get; }
        public TransmitFrequencyViewModel TransmitFrequencyViewModel { get; }
        public VoltageTestViewModel VoltageTestViewModel { get; }

        /// <summary>
        /// Each flag is a type test against the active step. It is false for a null ActiveTestStep
        /// and also true for any subclass of the named type. For example, with an AntennaTestStep
        /// active, AntennaVisibility is true while AntennaSelfTestVisibility stays false, unless
        /// one of those types derives from the other.
        /// </summary>
        public bool AmbientLightSensorVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.AmbientLightSensorTestStep; }
        public bool AmbientLightSensorCoveredVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.AmbientLightSensorCoveredTestStep; }
        public bool AntennaVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.AntennaTestStep; }
        public bool AntennaSelfTestVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.AntennaSelfTestTestStep; }
        public bool BatteryCompartmentVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.BatteryCompartmentTestStep; }
        public bool BatteryContactsVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.BatteryContactsTestStep; }
        public bool ButtonDownVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.ButtonDownTestStep; }
        public bool ButtonMARKVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.ButtonMARKTestStep; }
        public bool ButtonUpVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.ButtonUpTestStep; }
        public bool CaseAndButtonsVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.CaseAndButtonsTestStep; }
        public bool CommentAndObservationVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.CommentAndObservationTestStep; }
        /// <summary>
        /// This flag still toggles even though DeviceInfoViewModel holds no state.
        /// </summary>
        public bool DeviceInfoVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.DeviceInfoTestStep; }
        public bool DeviceStartupVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.DeviceStartupTestStep; }
        public bool DisplaySegmentVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.DisplaySegmentTestStep; }
        public bool DisplayVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.DisplayTestStep; }
        public bool DisplayBreakageVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.DisplayBreakageTestStep; }
        public bool EnterSerialnumberVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.EnterSerialnumberTestStep; }
        /// <summary>
        /// This tests FinishTestStep, the same type ControlsBarFunctionTestViewModel checks for
        /// IsNotLastTestStep. Given the same store and step, this flag and that one are opposites.
        /// </summary>
        public bool FinishVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.FinishTestStep; }
        public bool InsertBatteriesVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.InsertBatteriesTestStep; }
        public bool LCDBacklightVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.LCDBacklightTestStep; }
        public bool MainSwitchVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.MainSwitchTestStep; }
        public bool NextMaintenanceDateVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.NextMaintenanceDateTestStep; }
        public bool PowerConsumptionVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.PowerConsumptionTestStep; }
        public bool InitializeTestEnvironmentVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.InitializeTestEnvironmentTestStep; }
        public bool ProcedureVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.ProcedureTestStep; }
        public bool SENDControlLEDVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.SENDControlLEDTestStep; }
        public bool SpeakerVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.SpeakerTestStep; }
        public bool SwitchOffVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.SwitchOffTestStep; }
        public bool SwitchSearchOnOffVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.SwitchSearchOnOffTestStep; }
        public bool SwitchSearchUserConfirmationVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.SwitchSearchUserConfirmationTestStep; }
        public bool TransmitFrequencyVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.TransmitFrequencyTestStep; }
        /// <summary>
        /// This is the last of the 32 flags. The count matches both the notification list and the
        /// panel children, not counting the two bars.
        /// </summary>
        public bool VoltageTestVisibility { get => _testStepStore.ActiveTestStep is FunctionTest.VoltageTestTestStep; }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Every child arrives ready-made from the caller; none is created here. Because Dispose
        /// later disposes each of them, an instance passed in should not also be used or disposed
        /// elsewhere. No argument may be null, or Dispose throws at that child and skips the ones
        /// after it along with base.Dispose.
        /// </summary>
        public FunctionTestViewModel(TestStepStore testStepStore, NavigationBarFunctionTestViewModel navigationBarFunctionTestViewModel, ControlsBarFunctionTestViewModel controlsBarFunctionTestView, AmbientLightSensorViewModel ambientLightSensorViewModel, AmbientLightSensorCoveredViewModel ambientLightSensorCoveredViewModel, AntennaViewModel antennaViewModel, AntennaSelfTestViewModel antennaSelfTestViewModel, BatteryCompartmentViewModel batteryCompartmentViewModel, BatteryContactsViewModel batteryContactsViewModel, ButtonDownViewModel buttonDownViewModel, ButtonMARKViewModel buttonMARKViewModel, ButtonUpViewModel buttonUpViewModel, CaseAndButtonsViewModel caseAndButtonsViewModel, CommentAndObservationViewModel commentAndObservationViewModel, DeviceInfoViewModel deviceInfoViewModel, DeviceStartupViewModel deviceStartupViewModel, DisplaySegmentViewModel displaySegmentViewModel, DisplayViewModel displayViewModel, DisplayBreakageViewModel displayBreakageViewModel, EnterSerialnumberViewModel enterSerialnumberViewModel, FinishViewModel finishViewModel, InsertBatteriesViewModel insertBatteriesViewModel, LCDBacklightViewModel lCDBacklightViewModel, MainSwitchViewModel mainSwitchViewModel, NextMaintenanceDateViewModel nextMaintenanceDateViewModel, PowerConsumptionViewModel powerConsumptionViewModel, InitializeTestEnvironmentViewModel initializeTestEnvironmentViewModel, ProcedureViewModel procedureViewModel, SENDControlLEDViewModel sENDControlLEDViewModel, SpeakerViewModel speakerViewModel, SwitchOffViewModel switchOffViewModel, SwitchSearchOnOffViewModel switchSearchOnOffViewModel, SwitchSearchUserConfirmationViewModel switchSearchUserConfirmationViewModel, TransmitFrequencyViewModel transmitFrequencyViewModel, VoltageTestViewModel voltageTestViewModel)
        {
            // The store is assigned before the subscription at the end of the constructor, so any
            // getter re-read after a notification already has a store.
            _testStepStore = testStepStore;
            NavigationBarFunctionTestViewModel = navigationBarFunctionTestViewModel;
            ControlsBarFunctionTestViewModel = controlsBarFunctionTestView;
            AmbientLightSensorViewModel = ambientLightSensorViewModel;
            AmbientLightSensorCoveredViewModel = ambientLightSensorCoveredViewModel;
            AntennaViewModel = antennaViewModel;
            AntennaSelfTestViewModel = antennaSelfTestViewModel;
            BatteryCompartmentViewModel = batteryCompartmentViewModel;
            BatteryContactsViewModel = batteryContactsViewModel;
            ButtonDownViewModel = buttonDownViewModel;
            ButtonMARKViewModel = buttonMARKViewModel;
            ButtonUpViewModel = buttonUpViewModel;
            CaseAndButtonsViewModel = caseAndButtonsViewModel;
            CommentAndObservationViewModel = commentAndObservationViewModel;
            DeviceInfoViewModel = deviceInfoViewModel;
            DeviceStartupViewModel = deviceStartupViewModel;
            DisplaySegmentViewModel = displaySegmentViewModel;
            DisplayViewModel = displayViewModel;
            DisplayBreakageViewModel = displayBreakageViewModel;
            EnterSerialnumberViewModel = enterSerialnumberViewModel;
            FinishViewModel = finishViewModel;
            InsertBatteriesViewModel = insertBatteriesViewModel;
            LCDBacklightViewModel = lCDBacklightViewModel;
            MainSwitchViewModel = mainSwitchViewModel;
            NextMaintenanceDateViewModel = nextMaintenanceDateViewModel;
            PowerConsumptionViewModel = powerConsumptionViewModel;
            InitializeTestEnvironmentViewModel = initializeTestEnvironmentViewModel;
            ProcedureViewModel = procedureViewModel;
            SENDControlLEDViewModel = sENDControlLEDViewModel;
            SpeakerViewModel = speakerViewModel;
            SwitchOffViewModel = switchOffViewModel;
            SwitchSearchOnOffViewModel = switchSearchOnOffViewModel;
            SwitchSearchUserConfirmationViewModel = switchSearchUserConfirmationViewModel;
            TransmitFrequencyViewModel = transmitFrequencyViewModel;
            VoltageTestViewModel = voltageTestViewModel;

            // The store's event then holds a reference to this view model until Dispose removes
            // the handler. A view model that is never disposed keeps receiving step changes.
            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        /// <summary>
        /// The handler does not know which step was left and which was entered, so it raises all 32
        /// Visibility properties. With an AntennaTestStep replaced by a DisplayTestStep,
        /// AntennaVisibility turns false and DisplayVisibility turns true, while the other 30 are
        /// re-read unchanged, assuming neither type derives from another listed one.
        /// </summary>
        void _testStepStore_CurrentTestStepChanged()
        {
            // Each string must equal its property name exactly. A name that no longer matches
            // leaves that panel's binding unrefreshed, and no error is raised.
            OnPropertyChanged("AmbientLightSensorVisibility");
            OnPropertyChanged("AmbientLightSensorCoveredVisibility");
            OnPropertyChanged("AntennaVisibility");
            OnPropertyChanged("AntennaSelfTestVisibility");
            OnPropertyChanged("BatteryCompartmentVisibility");
            OnPropertyChanged("BatteryContactsVisibility");
            OnPropertyChanged("ButtonDownVisibility");
            OnPropertyChanged("ButtonMARKVisibility");
            OnPropertyChanged("ButtonUpVisibility");
            OnPropertyChanged("CaseAndButtonsVisibility");
            OnPropertyChanged("CommentAndObservationVisibility");
            OnPropertyChanged("DeviceInfoVisibility");
            OnPropertyChanged("DeviceStartupVisibility");
            OnPropertyChanged("DisplaySegmentVisibility");
            OnPropertyChanged("DisplayVisibility");
            OnPropertyChanged("DisplayBreakageVisibility");
            OnPropertyChanged("EnterSerialnumberVisibility");
            OnPropertyChanged("FinishVisibility");
            OnPropertyChanged("InsertBatteriesVisibility");
            OnPropertyChanged("LCDBacklightVisibility");
            OnPropertyChanged("MainSwitchVisibility");
            OnPropertyChanged("NextMaintenanceDateVisibility");
            OnPropertyChanged("PowerConsumptionVisibility");
            OnPropertyChanged("InitializeTestEnvironmentVisibility");
            OnPropertyChanged("ProcedureVisibility");
            OnPropertyChanged("SENDControlLEDVisibility");
            OnPropertyChanged("SpeakerVisibility");
            OnPropertyChanged("SwitchOffVisibility");
            OnPropertyChanged("SwitchSearchOnOffVisibility");
            OnPropertyChanged("SwitchSearchUserConfirmationVisibility");
            OnPropertyChanged("TransmitFrequencyVisibility");
            // A new step panel needs four additions kept together: a child property with its
            // constructor argument, a Visibility property, a line in this list, and a Dispose
            // call.
            OnPropertyChanged("VoltageTestVisibility");

        }
        #endregion
        #region Dispose
        /// <summary>
        /// Removing the handler first means step changes that happen while the children below are
        /// being disposed no longer raise notifications here.
        /// </summary>
        public override void Dispose()
        {
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;

            // This disposes all 34 children in declaration order, the two bars included.
            // ButtonDown, ButtonMARK, ButtonUp and ControlsBar detach their own store handlers in
            // their Dispose.
            NavigationBarFunctionTestViewModel.Dispose();
            ControlsBarFunctionTestViewModel.Dispose();
            AmbientLightSensorViewModel.Dispose();
            AmbientLightSensorCoveredViewModel.Dispose();
            AntennaViewModel.Dispose();
            AntennaSelfTestViewModel.Dispose();
            BatteryCompartmentViewModel.Dispose();
            BatteryContactsViewModel.Dispose();
            ButtonDownViewModel.Dispose();
            ButtonMARKViewModel.Dispose();
            ButtonUpViewModel.Dispose();
            CaseAndButtonsViewModel.Dispose();
            CommentAndObservationViewModel.Dispose();
            DeviceInfoViewModel.Dispose();
            DeviceStartupViewModel.Dispose();
            DisplaySegmentViewModel.Dispose();
            DisplayViewModel.Dispose();
            DisplayBreakageViewModel.Dispose();
            EnterSerialnumberViewModel.Dispose();
            FinishViewModel.Dispose();
            InsertBatteriesViewModel.Dispose();
            LCDBacklightViewModel.Dispose();
            MainSwitchViewModel.Dispose();
            NextMaintenanceDateViewModel.Dispose();
            PowerConsumptionViewModel.Dispose();
            InitializeTestEnvironmentViewModel.Dispose();
            ProcedureViewModel.Dispose();
            SENDControlLEDViewModel.Dispose();
            SpeakerViewModel.Dispose();
            SwitchOffViewModel.Dispose();
            SwitchSearchOnOffViewModel.Dispose();
            SwitchSearchUserConfirmationViewModel.Dispose();
            TransmitFrequencyViewModel.Dispose();
            VoltageTestViewModel.Dispose();
            // This is reached only if every child Dispose above returns normally.
            base.Dispose();
        }
        #endregion
    }
}
