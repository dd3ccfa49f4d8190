/*
 * Binds the General settings page to the shared settings object in ContextStore. Each boolean
 * property reads one settings field, and its setter writes that field, calls
 * _contextStore.Update() and usually raises PropertyChanged. The maintenance interval is two
 * mutually exclusive modes stored in one bool. The custom day count is checked for digits and
 * clamped against limits from LimitsStore, and its messages reach the view through the
 * IDataErrorInfo indexer. Switching the server also sets the server status in the configuration
 * store. The constructor checks the license switch for overriding the maintenance date once and
 * forces the three-year mode when that switch is off.
 */
using NORLANIA.license;
using NORLANIA.Stores;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace NORLANIA.GUI.ViewModels
{
    public class GeneralViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Holds the settings object that every property reads and writes; setters call its
        /// Update() after changing a field.
        /// </summary>
        private ContextStore _contextStore;
        /// <summary>
        /// Supplies MaintenanceDateMin and MaintenanceDateMax, which are read again on every
        /// CustomDays write rather than cached.
        /// </summary>
        private readonly LimitsStore _limitsStore;
        /// <summary>
        /// Only its CurrentNORLANIAConfigurations.ServerStatus is touched, from the ServerEnable
        /// setter.
        /// </summary>
        private Stores.NORLANIAConfigurationsStore _configurationStore;


        public GeneralViewModel(ContextStore contextStore, LimitsStore limitsStore, Stores.NORLANIAConfigurationsStore configurationStore)
        {
            _contextStore = contextStore;
            _limitsStore = limitsStore;
            _configurationStore = configurationStore;
            // Seeds the text box from the saved day count so it isn't blank before the first edit;
            // this value skips the digit and limit checks, which run only in the CustomDays
            // setter.
            _customDays = Convert.ToString(_contextStore.Settings.custom_next_maintenance_date);

            // Without the license switch, the custom mode is turned off and saved so an interval
            // chosen earlier can't stay in effect; both mode flags are raised because they are two
            // views of one bool.
            if(!CanOverrideNextMaintenanceDate)
            {
                _contextStore.Settings.use_custom_next_maintenance_date = false;
                _contextStore.Update();
                OnPropertyChanged("IsThreeYearsSelected");
                OnPropertyChanged("IsCustomDaysSelected");
            }
        }

        /// <summary>
        /// Read from SettingsManager on each access; this class raises no PropertyChanged for it.
        /// </summary>
        public bool CanOverrideNextMaintenanceDate => SettingsManager.IsSettingEnabled[LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE];

        //IDataErrorInfo Methods 
        public string Error { get; set; } = String.Empty;

        /// <summary>
        /// Besides saving the flag, switching sets ServerStatus to READY when on and OFF when off;
        /// no PropertyChanged is raised for ServerEnable itself.
        /// </summary>
        public bool ServerEnable 
        {
            get { return _contextStore.Settings.server_active; }
            set 
            {
                _contextStore.Settings.server_active = value; 
                _contextStore.Update();
                if(value == true)
                {
                    _configurationStore.CurrentNORLANIAConfigurations.ServerStatus = Models.ServerState.READY;
                }
                else
                {
                    _configurationStore.CurrentNORLANIAConfigurations.ServerStatus = Models.ServerState.OFF;
                }
            }
        }

        public bool UpdateCheckEnable 
        { 
            get { return _contextStore.Settings.automatic_update_check_active; }
            set
            {
                _contextStore.Settings.automatic_update_check_active = value; 
                _contextStore.Update();
            }
        }

        // Language
        public bool UseSystemLanguage
        {
            get { return _contextStore.Settings.use_system_language; }
            set
            { 
                _contextStore.Settings.use_system_language = value; 
                _contextStore.Update();
 
                OnPropertyChanged("UseSystemLanguage");
            }
        }

        public bool AutoOpenTestReport
        {
            get { return _contextStore.Settings.auto_open_test_report; }
            set
            {
                _contextStore.Settings.auto_open_test_report = value;
                _contextStore.Update();

                OnPropertyChanged("AutoOpenTestReport");
            }
        }

        public bool AllowInventoryNumberRead
        {
            get { return _contextStore.Settings.allow_inventory_number_read; }
            set
            {
                _contextStore.Settings.allow_inventory_number_read = value;
                _contextStore.Update();

                OnPropertyChanged("AllowInventoryNumberRead");
            }
        }

        public bool AutoOpenUpdateReport
        {
            get { return _contextStore.Settings.auto_open_update_report; }
            set
            {
                _contextStore.Settings.auto_open_update_report = value;
                _contextStore.Update();

                OnPropertyChanged("AutoOpenUpdateReport");
            }
        }

        public bool HideTesterWhenNotConnected
        {
            get { return _contextStore.Settings.hide_tester_when_not_connected; }
            set
            {
                _contextStore.Settings.hide_tester_when_not_connected = value;
                _contextStore.Update();

                OnPropertyChanged("HideTesterWhenNotConnected");
            }
        }

        //Next Maintenance Date (Custom days or three years)
        public bool IsThreeYearsSelected 
        {
            // Three years is simply the custom flag being false, so the two modes can never both
            // be selected.
            get { return !_contextStore.Settings.use_custom_next_maintenance_date; }
            // The incoming value is ignored: any write, true or false, selects three years, and
            // both names are raised because changing one flips the other.
            set
            {
                _contextStore.Settings.use_custom_next_maintenance_date = false;
                _contextStore.Update();

                OnPropertyChanged("IsThreeYearsSelected");
                OnPropertyChanged("IsCustomDaysSelected");
            }
        }

        public bool IsCustomDaysSelected
        {
            get { return _contextStore.Settings.use_custom_next_maintenance_date; }
            set
            {
                // Likewise any write here, whatever its value, selects the custom mode.
                _contextStore.Settings.use_custom_next_maintenance_date = true;
                _contextStore.Update();

                OnPropertyChanged("IsCustomDaysSelected");
                OnPropertyChanged("IsThreeYearsSelected");
            }
        }

        /// <summary>
        /// Text as shown in the box; it can hold an empty string or a number below the minimum, so
        /// it may differ from the saved custom_next_maintenance_date.
        /// </summary>
        private string _customDays;

        public string CustomDays
        {
            get { return _customDays; }
            set 
            {
                // Null fails without reaching IsNumeric; signs, spaces and decimal points fail the
                // regex, so _customDays keeps its last accepted text and only Error changes.
                var canParseAndIsNumeric = value != null && IsNumeric(value);
                if(canParseAndIsNumeric)
                {
                    _customDays = value;
                    // An empty string passes the digit check because the pattern allows zero
                    // digits, so the box can be cleared; this changes neither the saved value nor
                    // Error.
                    if(value != "")
                    {
                        int newDays = Convert.ToInt32(value);
                        // With sample limits of 30 and 400: "120" is saved and clears Error, "10"
                        // stays in the box unsaved with "Value too small.", and "500" is saved as
                        // 400 with the box rewritten to "400".
                        if (newDays <= _limitsStore.CurrentLimits.MaintenanceDateMax)
                        {
                            if (newDays >= _limitsStore.CurrentLimits.MaintenanceDateMin)
                            {
                                _contextStore.Settings.custom_next_maintenance_date = newDays;
                                _contextStore.Update();
                                Error = string.Empty;
                            }
                            else
                            {
                                Error = "Value too small.";
                            }
                        }
                        else
                        {
                            // Values over the maximum are clamped rather than rejected; the limit
                            // is saved and also written back to _customDays so the box shows what
                            // was stored.
                            _contextStore.Settings.custom_next_maintenance_date = _limitsStore.CurrentLimits.MaintenanceDateMax;
                            _contextStore.Update();
                            _customDays = Convert.ToString(_limitsStore.CurrentLimits.MaintenanceDateMax);
                            Error = string.Empty;
                        }
                    }

                }
                else
                {
                    Error = "Invalid entry: Only digits are allowed.";
                }
                // Raised on every path, including rejected input, so the view can re-read
                // _customDays and query the indexer for the current Error.
                OnPropertyChanged("CustomDays");
                OnPropertyChanged("Error");
            }
        }
        /// <summary>
        /// Matches whole strings of zero or more ASCII digits: "" gives true, "0042" true, "12a"
        /// false.
        /// </summary>
        private bool IsNumeric(string value)
        {
            return Regex.IsMatch(value, @"^[0-9]*$");
        }


        //Implementation Indexer Error Provider DataError MVVM
        public string this[string columnName] => columnName == "CustomDays" ? Error : null;



        /// <summary>
        /// Activated Maintenance Software Features > Database Fields Delimiter
        /// </summary>
        public bool IsDefaultDelimiterSelected
        {
            // Default versus custom delimiter is another pair of views over one bool, like the
            // maintenance modes.
            get { return !_contextStore.Settings.use_custom_delimiter; }
            // Any write, true or false, selects the default delimiter.
            set
            {
                _contextStore.Settings.use_custom_delimiter = false;
                _contextStore.Update();

                OnPropertyChanged("IsDefaultDelimiterSelected");
                OnPropertyChanged("IsCustomDelimiterSelected");
            }
        }

        public bool IsCustomDelimiterSelected
        {
            get { return _contextStore.Settings.use_custom_delimiter; }
            set
            {
                // Any write, true or false, selects the custom delimiter.
                _contextStore.Settings.use_custom_delimiter = true;
                _contextStore.Update();

                OnPropertyChanged("IsDefaultDelimiterSelected");
                OnPropertyChanged("IsCustomDelimiterSelected");
            }
        }

        public string CustomDelimiter
        {
            get 
            {
                // Only an empty or one-character delimiter is shown: ";" reads back as ";", while
                // "||" reads back as "" although it stays in the settings.
                if(_contextStore.Settings.custom_delimiter.Length <= 1)
                    return _contextStore.Settings.custom_delimiter;
                return ""; 
            }
            set
            {
                // Stored as given with no length check, so the one-character limit applies only
                // when reading; no PropertyChanged is raised.
                _contextStore.Settings.custom_delimiter = value;
                _contextStore.Update();
            }
        }

        /// <summary>
        /// Activated Maintenance Software Features > Hide Device Settings Section Individual Descriptions
        /// </summary>
        public bool HideDeviceSettingsDescriptions
        {
            get { return _contextStore.Settings.hide_individual_device_descriptions; }
            set
            {
                _contextStore.Settings.hide_individual_device_descriptions = value;
                _contextStore.Update();

                OnPropertyChanged("HideDeviceSettingsDescriptions");
            }
        }

        /// <summary>
        /// Only base disposal runs; the three injected stores are not disposed here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
