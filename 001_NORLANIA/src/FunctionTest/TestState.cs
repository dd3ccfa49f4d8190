/*
 * Test states as uint values, grouped in tens, with two active states at 10 and 11.
 */
namespace NORLANIA.FunctionTest
{
    public enum TestState: uint
    {
        QUEUED = 0,
        ACTIVE_BUSY = 10,
        ACTIVE_SKIPPABLE = 11,
        PASSED = 20,
        FAILED = 30,
        ABORTED = 40,
    }
}
