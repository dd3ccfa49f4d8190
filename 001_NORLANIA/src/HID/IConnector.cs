/*
 * Declares one call that connects through a given HIDDriver and returns a bool.
 */
using NORLANIA.HID.Driver;

namespace NORLANIA.HID
{
    public interface IConnector
    {
        bool connect(HIDDriver driver);
    }
}
