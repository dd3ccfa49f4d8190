/*
 * Runs the button-down step. Activate calls the base, wraps a ButtonDownCommand given this step in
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
    public class ButtonDownTestStep : TestStep
    {
        public ButtonDownTestStep()
            : base(TranslationSource.Instance["xf220_button_down"])
        {
        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new ButtonDownCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
