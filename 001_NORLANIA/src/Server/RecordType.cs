/*
 * Record kinds numbered from zero: history, update, test and device.
 */
namespace NORLANIA.Server
{
    public enum RecordType
    {
        history = 0,
        update = 1,
        test = 2,
        device = 3
    }
}
