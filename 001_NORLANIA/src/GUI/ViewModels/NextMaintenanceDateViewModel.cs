/*
 * Lets the operator choose the next maintenance date for the tested device and hand it to the
 * active NextMaintenanceDateTestStep. The pending date, _newMaintenanceDate, is seeded in the
 * constructor from the settings and the license limits. It then follows the calendar pick, the
 * one/two/three-year presets or the undo command, and reaches the device only when the update
 * command runs. The device's current date and the test-result flag are refreshed from change
 * events on the Prilano2Store and the TestStepStore, which Dispose unsubscribes.
 */
using System;
using System.Windows.Input;
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using NORLANIA.GUI.Commands;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using NORLANIA.license;

namespace NORLANIA.GUI.ViewModels
{
    public class NextMaintenanceDateViewModel : ViewModelBase
    {
        readonly Prilano2Store _prilanoStore;

        TestStepStore _testStepStore;
        ContextStore _contextStore;
        LimitsStore _limitsStore;

        public ICommand SetPassedCommand { get; }

        public ICommand UndoChangesCommand { get; }
        public ICommand OneYearCommand { get; }
        public ICommand TwoYearsCommand { get; }
        public ICommand ThreeYearsCommand { get; }
        public ICommand UpdatePressedCommand { get; }

        private DateTime _newMaintenanceDate;

        /// <summary>
        /// Field initializers run before the constructor body, so this reads ContextStore through
        /// the service manager rather than the injected store. It applies the settings offset
        /// without the license and limit checks the constructor uses for _newMaintenanceDate, so
        /// the two dates can start out different.
        /// </summary>
        private DateTime _selectedNextMaintenanceDate = DateTime.Today.AddDays(App.ServiceManager.RequestServiceOfType<ContextStore>().Settings.custom_next_maintenance_date);
        /// <summary>
        /// The calendar bounds are day offsets from today and are recomputed on each read; for
        /// example, MaintenanceDateMin 365 gives today plus 365 days.
        /// </summary>
        public DateTime DisplayMaintenanceDateStart { get { return DateTime.Today.AddDays(_limitsStore.CurrentLimits.MaintenanceDateMin); } }
        public DateTime DisplayMaintenanceDateEnd { get { return DateTime.Today.AddDays(_limitsStore.CurrentLimits.MaintenanceDateMax); } }

        /// <summary>
        /// True only when the store's overall result is PASSED; a null store gives false.
        /// </summary>
        public bool TestExecutedWithNoError
        {
            get
            {
                if (_testStepStore == null)
                {
                    return false;
                }
                if (_testStepStore.GetTestResult() == TestState.PASSED)
                {
                    return true;
                }
                return false;
            }
        }

        public DateTime SelectedNextMaintenanceDate
        {
            get { return _selectedNextMaintenanceDate; }
            set
            {
                if (value != _selectedNextMaintenanceDate)
                {
                    _selectedNextMaintenanceDate = value;
                    _newMaintenanceDate = _selectedNextMaintenanceDate;
                    // Only NewMaintenanceDate is raised, since SelectedNextMaintenanceDate already
                    // holds what the binding just set.
                    OnPropertyChanged(nameof(NewMaintenanceDate));

                    // A WPF Calendar keeps mouse capture after a date click. Releasing it lets the
                    // next click reach other controls, such as the update button, instead of being
                    // absorbed by the calendar.
                    if (Mouse.Captured is Calendar || Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
                    {
                        Mouse.Capture(null);
                    }
                }
            }
        }

        public string MaintenanceDateOnDevice
        {
            get
            {
                // Without an active device, the last value read is kept, or the empty string if no
                // device has been seen.
                if (_testStepStore.ActiveTestedPrilano != null)
                {
                    _maintenanceDateOnDevice = _testStepStore.ActiveTestedPrilano.NextServiceDate.ToString();
                }
                return _maintenanceDateOnDevice;
            }
        }

        public string NewMaintenanceDate
        {
            get { return _newMaintenanceDate.ToString("yyyy-MM-dd"); }
        }

        private string _maintenanceDateOnDevice = "";

        /// <summary>
        /// Read from the license settings on each access; no change notification is raised for it.
        /// </summary>
        public bool CanOverrideNextMaintenanceDate => SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE];

        public NextMaintenanceDateViewModel(TestStepStore testStepStore, Prilano2Store prilano2Store, ContextStore contextStore, LimitsStore limitsStore)
        {
            _testStepStore = testStepStore;
            _prilanoStore = prilano2Store;
            _contextStore = contextStore;
            _limitsStore = limitsStore;

            UpdatePressedCommand = new ProxyCommand(UpdateMaintenanceDateCommandCallback);
            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);

            OneYearCommand = new ProxyCommand(OneYearcommandCallback);
            TwoYearsCommand = new ProxyCommand(TwoYearsCommandCallback);
            ThreeYearsCommand = new ProxyCommand(ThreeYearsCommandCallback);

            // The custom offset is used only with the override license and only when it lies
            // within Min..Max inclusive. For example, limits 365..1095 with custom 730 give today
            // plus 730, while custom 1500 falls back to today plus 1095.
            if (SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE] && _contextStore.Settings.custom_next_maintenance_date <= _limitsStore.CurrentLimits.MaintenanceDateMax && _contextStore.Settings.custom_next_maintenance_date >= _limitsStore.CurrentLimits.MaintenanceDateMin)
            {
                _newMaintenanceDate = DateTime.Today.AddDays(_contextStore.Settings.custom_next_maintenance_date);
            }
            else
            {
                _newMaintenanceDate = DateTime.Today.AddDays(365.0 * 3);
            }
            

            _prilanoStore.CurrentPrilano2Changed += _prilanoStore_CurrentPrilano2Changed;
            _testStepStore.CurrentTestStepChanged += _testStepStore_CurrentTestStepChanged;
        }

        public void _testStepStore_CurrentTestStepChanged()
        {
            OnPropertyChanged(nameof(TestExecutedWithNoError));
        }
        private void _prilanoStore_CurrentPrilano2Changed()
        {
            OnPropertyChanged(nameof(MaintenanceDateOnDevice));
        }

        private void UpdateMaintenanceDateCommandCallback(object parameter)
        {
            TestStep testStep = _testStepStore.ActiveTestStep;
            // Any other active step makes this a no-op. The date is assigned before
            // WriteTheNewlySetDate so that the write uses the pending value.
            if (testStep is NextMaintenanceDateTestStep)
            {
                NextMaintenanceDateTestStep nextMaintenanceDateTestStep = (NextMaintenanceDateTestStep)testStep;
                nextMaintenanceDateTestStep.NewMaintenanceDate = _newMaintenanceDate;
                nextMaintenanceDateTestStep.WriteTheNewlySetDate();
            }
        }

        private void UndoChangesCommandCallback(object parameter)
        {
            // Resets both dates from the settings offset without the limit or license checks. It
            // writes the backing field directly, so the setter's capture release is skipped, and
            // raises both properties so the calendar and the text follow.
            _newMaintenanceDate = DateTime.Today.AddDays(_contextStore.Settings.custom_next_maintenance_date);
            _selectedNextMaintenanceDate = DateTime.Today.AddDays(_contextStore.Settings.custom_next_maintenance_date);
            OnPropertyChanged(nameof(NewMaintenanceDate));
            OnPropertyChanged(nameof(SelectedNextMaintenanceDate));
        }
        private void OneYearcommandCallback(object parameter)
        {
            // Presets count each year as 365 days, so the two-year preset adds 730 days, and a
            // span crossing 29 February ends one calendar day before the same date.
            _newMaintenanceDate = DateTime.Today.AddDays(365);
            _selectedNextMaintenanceDate = DateTime.Today.AddDays(365);
            OnPropertyChanged(nameof(NewMaintenanceDate));
            OnPropertyChanged(nameof(SelectedNextMaintenanceDate));

        }
        private void TwoYearsCommandCallback(object parameter)
        {
            _newMaintenanceDate = DateTime.Today.AddDays(365.0 * 2);
            _selectedNextMaintenanceDate = DateTime.Today.AddDays(365.0 * 2);
            OnPropertyChanged(nameof(NewMaintenanceDate));
            OnPropertyChanged(nameof(SelectedNextMaintenanceDate));
        }
        private void ThreeYearsCommandCallback(object parameter)
        {
            _newMaintenanceDate = DateTime.Today.AddDays(365.0 * 3);
            _selectedNextMaintenanceDate = DateTime.Today.AddDays(365.0 * 3);
            OnPropertyChanged(nameof(NewMaintenanceDate));
            OnPropertyChanged(nameof(SelectedNextMaintenanceDate));
        }

        public override void Dispose()
        {
            // Without detaching, the stores would keep this view model reachable and keep raising
            // events on it.
            _prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
            _testStepStore.CurrentTestStepChanged -= _testStepStore_CurrentTestStepChanged;
            base.Dispose();
        }
    }
}
