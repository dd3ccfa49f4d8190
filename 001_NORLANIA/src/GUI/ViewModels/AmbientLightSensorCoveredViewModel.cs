/*
 * Drives the start button of the covered ambient light sensor step. A press hands this view model
 * to the active step and disables the button until Revert enables it again.
 */
using System.Windows.Input;
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    public class AmbientLightSensorCoveredViewModel : ViewModelBase
    {
        private TestStepStore _testStepStore;
        private bool _buttonEnabled = true;


        public ICommand StartPressedCommand { get; }
        public bool ButtonEnabled
        {
            get { return _buttonEnabled; }
            private set
            {
                _buttonEnabled = value;
                OnPropertyChanged(); // Notify that ButtonEnabled has changed
            }
        }
        public AmbientLightSensorCoveredViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
            
            StartPressedCommand = new ProxyCommand(StartPressedCommandCallback);
        }

        private void StartPressedCommandCallback(object parameter)
        {
            var currentTestStep = _testStepStore.ActiveTestStep;

            // If another type of step is active, the press does nothing and the button stays
            // enabled.
            if (currentTestStep is AmbientLightSensorCoveredTestStep)
            {
                var ambientSensorCoveredTestStep = currentTestStep as AmbientLightSensorCoveredTestStep;

                // The step receives this instance, which gives it access to the public Revert.
                ambientSensorCoveredTestStep.StartButtonPress(this);

                ButtonEnabled = false;
            }
        }

        /// <summary>
        /// This is the only path shown that turns the button back on after a start.
        /// </summary>
        public void Revert()
        {
            ButtonEnabled = true;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
