/*
 * Runs a CheckButtonCommand for Tester2Button.BUTTON_FRONT_MIDDLE, then waits 6000 ms before
 * logging the end of the step.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class SwitchSearchOnOffCommand : ProtocolCommandBase
    {
        private SwitchSearchOnOffTestStep _switchSearchOnOffTestStep;

        public SwitchSearchOnOffCommand(SwitchSearchOnOffTestStep switchSearchOnOffTestStep)
        {
            _switchSearchOnOffTestStep = switchSearchOnOffTestStep;
        }

        public override void Execute()
        {
            Console.WriteLine("Switch search on/off...");

            new CheckButtonCommand(Tester2Button.BUTTON_FRONT_MIDDLE).Execute();

            // The 6000 ms wait keeps this step running after the button check, before the next
            // step starts.
            new DelayCommand(6000).Execute();
            Console.WriteLine("Switch search on/off... - end");
        }
    }
}
