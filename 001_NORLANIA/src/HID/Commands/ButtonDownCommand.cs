/*
 * Runs a CheckButtonCommand for Tester2Button.BUTTON_BOTTOM between two console messages, which
 * mark where the button-down step begins and ends in the log.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class ButtonDownCommand : ProtocolCommandBase
    {
        private ButtonDownTestStep _buttonDownTestStep;

        public ButtonDownCommand(ButtonDownTestStep buttonDownTestStep)
        {
            _buttonDownTestStep = buttonDownTestStep;
        }

        public override void Execute()
        {
            Console.WriteLine("Button down...");
            new CheckButtonCommand(Tester2Button.BUTTON_BOTTOM).Execute();
            Console.WriteLine("Button down... - end");
        }
    }
}
