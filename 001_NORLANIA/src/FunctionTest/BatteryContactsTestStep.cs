/*
 * Declares a test step that has only a translated title and no behaviour beyond the TestStep base.
 */
using NORLANIA.Models;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class BatteryContactsTestStep : TestStep
    {
        public BatteryContactsTestStep() : base(TranslationSource.Instance["xf060_battery_contacts"])
        {
        }
    }
}
