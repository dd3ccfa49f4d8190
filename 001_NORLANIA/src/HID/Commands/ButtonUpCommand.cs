/*
 * Runs a CheckButtonCommand for Tester2Button.BUTTON_TOP between two console messages, which mark
 * where the button-up step begins and ends in the log.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class ButtonUpCommand : ProtocolCommandBase
    {
        private ButtonUpTestStep _buttonUpTestStep;

        public ButtonUpCommand(ButtonUpTestStep buttonUpTestStep)
        {
            _buttonUpTestStep = buttonUpTestStep;
        }

        public override void Execute()
        {
            Console.WriteLine("Button up...");
            new CheckButtonCommand(Tester2Button.BUTTON_TOP).Execute();
            Console.WriteLine("Button up... - end");
        }
    }
}
