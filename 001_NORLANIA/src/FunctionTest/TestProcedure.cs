/*
 * Numbers test procedure kinds as uint values, with NONE as zero and four other kinds.
 */
namespace NORLANIA.FunctionTest
{
    public enum TestProcedure : uint
    {
        NONE = 0,
        PRILANO_SERVICE = 1,
        WARRANTY_EXCHANGE = 2,
        EXCHANGE_WITHIN_WARRANTY = 3,
        EXCHANGE_OUTSIDE_WARRANTY = 4,
    }
}
