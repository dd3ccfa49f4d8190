/*
 * Runs a CheckButtonCommand for Tester2Button.BUTTON_MIDDLE between two console messages, which
 * mark where the mark-button step begins and ends in the log.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class ButtonMarkCommand : ProtocolCommandBase
    {
        private ButtonMARKTestStep _buttonMARKTestStep;

        public ButtonMarkCommand(ButtonMARKTestStep buttonMARKTestStep)
        {
            _buttonMARKTestStep = buttonMARKTestStep;
        }

        public override void Execute()
        {
            Console.WriteLine("Button mark...");
			new CheckButtonCommand(Tester2Button.BUTTON_MIDDLE).Execute();
            Console.WriteLine("Button mark... - end");
        }
    }
}
