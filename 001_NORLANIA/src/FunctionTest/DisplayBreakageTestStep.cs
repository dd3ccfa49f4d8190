/*
 * Test step with only a translated display-breakage title and the base TestStep behaviour.
 */
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class DisplayBreakageTestStep : TestStep
    {
        public DisplayBreakageTestStep() : base(TranslationSource.Instance["xf030_display_breakage_scratched"])
        {
        }
    }
}
