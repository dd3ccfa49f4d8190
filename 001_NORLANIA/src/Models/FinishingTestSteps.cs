/*
 * A TestStep subtype that only passes its name to the base constructor.
 */
using NORLANIA.FunctionTest;

namespace NORLANIA.Models
{
    public class FinishingTestSteps : TestStep
    {
        public FinishingTestSteps(string name) : base(name)
        {

        }
    }
}
