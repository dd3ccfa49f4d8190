/*
 * Runs the antenna check. Activate wraps an AntennaCommand, which is given this step, in a
 * RetryAndSkipCommandHelper with a count of 3. It then awaits Start. The callback compares only
 * the three environment readings with their per-axis maxima from LimitsStore.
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
    public class AntennaTestStep : TestStep
    {
        private LimitsStore _limitsStore;

        /// <summary>
        /// The environment readings are reported as env_x, env_y and env_z and are the only values
        /// the callback checks.
        /// </summary>
        [TestStepJsonReportStoreAttr("env_x")]
        public int AntennaRX_Environment_X_Value = 0;
        [TestStepJsonReportStoreAttr("env_y")]
        public int AntennaRX_Environment_Y_Value = 0;
        [TestStepJsonReportStoreAttr("env_z")]
        public int AntennaRX_Environment_Z_Value = 0;
        /// <summary>
        /// The device readings are reported as dev_x, dev_y and dev_z; no limit check on them is
        /// made in this file.
        /// </summary>
        [TestStepJsonReportStoreAttr("dev_x")]
        public int AntennaRX_SYVALIX_X_Value = 0;
        [TestStepJsonReportStoreAttr("dev_y")]
        public int AntennaRX_SYVALIX_Y_Value = 0;
        [TestStepJsonReportStoreAttr("dev_z")]
        public int AntennaRX_SYVALIX_Z_Value = 0;

        public AntennaTestStep()
            : base(TranslationSource.Instance["xf120_antenna"])
        {
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new AntennaCommand(this), this, 3, () =>
            {
                // A single axis above its maximum is enough to show the message, and the bound is
                // strict. For example, with an X maximum of 100, a value of 101 shows the error
                // and 100 does not. State is not changed here.
                if (AntennaRX_Environment_X_Value > _limitsStore.CurrentLimits.AntennaXEnvironmentValueMax
                            || AntennaRX_Environment_Y_Value > _limitsStore.CurrentLimits.AntennaYEnvironmentValueMax
                            || AntennaRX_Environment_Z_Value > _limitsStore.CurrentLimits.AntennaZEnvironmentValueMax)
                {
                    MessageBox.Show(TranslationSource.Instance["xf122_antenna_error"]);
                }
            });
            await retryAndSkipCommandHelper.Start();
        }
    }
}
