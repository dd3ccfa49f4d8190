/*
 * Runs the LCD backlight check by handing an LCDBacklightCommand, given this step, to a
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
    public class LCDBacklightTestStep : TestStep
    {
        /// <summary>
        /// The off and on readings start at 0 and are reported as lcd_off and lcd_on; no limit
        /// check is made in this file.
        /// </summary>
        [TestStepJsonReportStoreAttr("lcd_off")]
        public int LCDBacklightValue_Off = 0;
        [TestStepJsonReportStoreAttr("lcd_on")]
        public int LCDBacklightValue_On = 0;

        public LCDBacklightTestStep()
            : base(TranslationSource.Instance["xf150_lcd_backlight"])
        {

        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new LCDBacklightCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
