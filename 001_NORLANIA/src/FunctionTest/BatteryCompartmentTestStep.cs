/*
 * Declares a test step that has only a translated title and no behaviour beyond the TestStep base.
 */
using NORLANIA.Models;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class BatteryCompartmentTestStep : TestStep
    {
        public BatteryCompartmentTestStep() : base(TranslationSource.Instance["xf050_battery_compartment"])
        {
        }
    }
}
