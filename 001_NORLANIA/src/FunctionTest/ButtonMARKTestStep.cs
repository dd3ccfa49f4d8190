/*
 * Runs the MARK button step. Activate calls the base, wraps a ButtonMarkCommand given this step in
 * a RetryAndSkipCommandHelper with a count of 3 and no callback, and awaits its Start.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;

namespace NORLANIA.FunctionTest
{
    public class ButtonMARKTestStep : TestStep
    {
        public ButtonMARKTestStep()
            : base(TranslationSource.Instance["xf230_button_mark"])
        {
        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new ButtonMarkCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
