/*
 * Runs the SEND control LED check by handing a SENDControlLEDCommand, given this step, to a
 * RetryAndSkipCommandHelper with a count of 3 and no callback, then awaiting its Start.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Models;
using NORLANIA.Util;
using System;

namespace NORLANIA.FunctionTest
{
    public class SENDControlLEDTestStep : TestStep
    {
        /// <summary>
        /// The off and on readings start at 0 and are reported as led_off and led_on.
        /// </summary>
        [TestStepJsonReportStoreAttr("led_off")]
        public int SENDControlLEDValue_Off = 0;
        [TestStepJsonReportStoreAttr("led_on")]
        public int SENDControlLEDValue_On = 0;

        public SENDControlLEDTestStep()
            : base(TranslationSource.Instance["xf140_send_control_led"])
        {

        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new SENDControlLEDCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }

        /// <summary>
        /// Adds nothing beyond base.Deactivate.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
        }
    }
}
