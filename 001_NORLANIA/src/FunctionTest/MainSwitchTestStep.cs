/*
 * Main-switch test step that passes only its translated title to TestStep and adds no behaviour.
 */
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class MainSwitchTestStep : TestStep
    {
        public MainSwitchTestStep() : base(TranslationSource.Instance["xf020_main_switch"])
        {
        }
    }
}
