/*
 * Runs the antenna self test by handing an AntennaSelfTestCommand, given this step, to a
 * RetryAndSkipCommandHelper with a count of 3 and no callback, then awaiting its Start.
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
    public class AntennaSelfTestTestStep : TestStep
    {
        /// <summary>
        /// The three levels start at 0 and are reported as ant_x, ant_y and ant_z.
        /// </summary>
        [TestStepJsonReportStoreAttr("ant_x")]
        public ushort DSP_LEVEL_X_Value = 0;
        [TestStepJsonReportStoreAttr("ant_y")]
        public ushort DSP_LEVEL_Y_Value = 0;
        [TestStepJsonReportStoreAttr("ant_z")]
        public ushort DSP_LEVEL_Z_Value = 0;

        public AntennaSelfTestTestStep()
            : base(TranslationSource.Instance["xf110_antenna_self_test"])
        {

        }

        public async override void Activate()
        {
            base.Activate();
            // A null callback means no limit check or message runs in this step.
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new AntennaSelfTestCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
