/*
 * Takes a manually typed serial number, accepts digits only, and mirrors it into the active
 * serial-number test step. Rejected input keeps the stored value and sets Error, which WPF reads
 * through IDataErrorInfo to mark the text box. Once ten or more digits are present, the serial is
 * also set on the tested device and the step becomes skippable.
 */
using System.Text.RegularExpressions;
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System.Security.Policy;
using System.ComponentModel;
using System.Windows;

namespace NORLANIA.GUI.ViewModels
{
    public class EnterSerialnumberViewModel : ViewModelBase, IDataErrorInfo
    {
        private string _manualSerialnumber = "";

        private TestStepStore _testStepStore;

        private string _error;

        public string Error
        {
            get { return _error; }
        }

        public string ManualSerialnumber
        {
            get
            {
                return _manualSerialnumber;
            }
            set
            {
                // Example: typing "12a" over "12" keeps "12" and sets the error. An empty string
                // matches the pattern and is accepted.
                if (_manualSerialnumber != value && IsNumeric(value))
                {
                    _manualSerialnumber = value;
                    OverrideCurrentSerialnumberTestStep(value);

                    _error = null;
                }
                else
                {
                    _error = "Invalid entry: Only digits are allowed.";
                }

                // Both properties are raised in either branch, so the view reads the stored serial
                // and Error again.
                OnPropertyChanged(nameof(ManualSerialnumber));
                OnPropertyChanged(nameof(Error));
            }
        }

        public EnterSerialnumberViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
        }

        private bool IsNumeric(string value)
        {
            return Regex.IsMatch(value, @"^[0-9]*$");
        }

        /// <summary>
        /// Only ManualSerialnumber can report an error; any other property name gets null, which
        /// means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                if (columnName == "ManualSerialnumber")
                {                   
                    result = Error;
                }
                return result;
            }
        }

        private void OverrideCurrentSerialnumberTestStep(string serialNumber)
        {
            var currentTestStep = _testStepStore.ActiveTestStep;

            if (currentTestStep is EnterSerialnumberTestStep)
            {
                var enterSerialnumberTestStep = currentTestStep as EnterSerialnumberTestStep;

                enterSerialnumberTestStep.Serialnumber = serialNumber;


                // Example: "123456789" only updates the step. "1234567890" also sets
                // ActiveTestedPrilano.SerialNumber and ACTIVE_SKIPPABLE, and shortening it later
                // undoes neither.
                if (serialNumber.Length >= 10)
                {
                    _testStepStore.ActiveTestedPrilano.SerialNumber = serialNumber;

                    enterSerialnumberTestStep.State = TestState.ACTIVE_SKIPPABLE;
                }

                _testStepStore.UpdateEvent();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
