/*
 * Declares a test step that has only a translated title and no behaviour beyond the TestStep base.
 */
using NORLANIA.Models;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class CaseAndButtonsTestStep : TestStep
    {
        public CaseAndButtonsTestStep() : base(TranslationSource.Instance["xf040_case_and_buttons"])
        {
        }
    }
}
