/*
 * Turns a test state into translated display text; it accepts either the TestState enum or its raw
 * uint value. Both overloads map the same cases to the same keys.
 */
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class TestStateFormatter
    {
        public static string format(TestState state)
        {
            switch (state)
            {
                case TestState.QUEUED:
                    return TranslationSource.Instance["xr010_queued"];
                case TestState.ACTIVE_BUSY:
                    return TranslationSource.Instance["xr011_active"];
                // The busy and skippable active states show the same text.
                case TestState.ACTIVE_SKIPPABLE:
                    return TranslationSource.Instance["xr011_active"];
                case TestState.PASSED:
                    return TranslationSource.Instance["xr012_passed"];
                case TestState.FAILED:
                    return TranslationSource.Instance["xr013_failed"];
                case TestState.ABORTED:
                    return TranslationSource.Instance["xr014_aborted"];
                // Any value outside the listed cases, such as an unnamed number cast to TestState,
                // gets the unknown text instead of an exception.
                default:
                    return TranslationSource.Instance["xs085_unknown"];
            }
        }

        /// <summary>
        /// Serves raw numeric states; its cases must stay in step with the enum overload above.
        /// </summary>
        public static string format(uint state)
        {
            switch (state)
            {
                case (uint)TestState.QUEUED:
                    return TranslationSource.Instance["xr010_queued"];
                case (uint)TestState.ACTIVE_BUSY:
                    return TranslationSource.Instance["xr011_active"];
                case (uint)TestState.ACTIVE_SKIPPABLE:
                    return TranslationSource.Instance["xr011_active"];
                case (uint)TestState.PASSED:
                    return TranslationSource.Instance["xr012_passed"];
                case (uint)TestState.FAILED:
                    return TranslationSource.Instance["xr013_failed"];
                case (uint)TestState.ABORTED:
                    return TranslationSource.Instance["xr014_aborted"];
                // An unknown number gives the same fallback text as the enum overload.
                default:
                    return TranslationSource.Instance["xs085_unknown"];
            }
        }
    }
}
