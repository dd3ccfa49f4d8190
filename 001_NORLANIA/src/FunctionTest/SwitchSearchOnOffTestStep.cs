/*
 * Test step for switching search on and off. Activating it runs a SwitchSearchOnOffCommand bound
 * to this step through RetryAndSkipCommandHelper.
 */
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class SwitchSearchOnOffTestStep : TestStep
    {
        public SwitchSearchOnOffTestStep() : base(TranslationSource.Instance["xf200_switch_search_on_off"])
        {
        }

        public async override void Activate()
        {
            base.Activate();

            await new RetryAndSkipCommandHelper(new SwitchSearchOnOffCommand(this), this).Start();
        }
    }
}
