/*
 * Runs the ambient light sensor check. Activate wraps an AmbientLightSensorCommand, which is given
 * this step, in a RetryAndSkipCommandHelper with a count of 3. It then awaits Start. The callback
 * passed last compares AmbientLightDeviceValue with the current limits to pick a too-dark or
 * too-bright message.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Windows;

namespace NORLANIA.FunctionTest
{
    public class AmbientLightSensorTestStep : TestStep
    {
        /// <summary>
        /// Fetched once in the constructor; the callback reads CurrentLimits on each call, so it
        /// uses whatever limits are current at that moment.
        /// </summary>
        private LimitsStore _limitsStore;

        /// <summary>
        /// Reported under the key light_value; it starts at 0 until the command writes to the step.
        /// </summary>
        [TestStepJsonReportStoreAttr("light_value")]
        public int AmbientLightDeviceValue = 0;

        public AmbientLightSensorTestStep()
            : base(TranslationSource.Instance["xf170_ambient_light_sensor"])
        {
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
        }

        public async override void Activate()
        {
            base.Activate();
            // Neither branch changes State, so out-of-range light only produces a message here.
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new AmbientLightSensorCommand(this), this, 3, () =>
            {
                // The bounds are strict. A value equal to LightSensorSYVALIXMinValue_S2 or
                // LightSensorSYVALIXMaxValue shows no message.
                if (AmbientLightDeviceValue < _limitsStore.CurrentLimits.LightSensorSYVALIXMinValue_S2)
                {
                    MessageBox.Show(TranslationSource.Instance["xf002_too_dark"]);
                }
                else if (AmbientLightDeviceValue > _limitsStore.CurrentLimits.LightSensorSYVALIXMaxValue)
                {
                    MessageBox.Show(TranslationSource.Instance["xf003_too_bright"]);
                }
            });
            await retryAndSkipCommandHelper.Start();
        }
    }
}
