/*
 * Runs the button-up step. Activate calls the base, wraps a ButtonUpCommand given this step in a
 * RetryAndSkipCommandHelper with a count of 3 and no callback, and awaits its Start.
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
    public class ButtonUpTestStep : TestStep
    {
        public ButtonUpTestStep()
            : base(TranslationSource.Instance["xf210_button_up"])
        {
        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new ButtonUpCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
