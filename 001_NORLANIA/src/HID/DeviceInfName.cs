/*
 * Names three device info items as uint values zero to two.
 */
namespace NORLANIA.HID
{
    public enum DeviceInfName : uint
    {
        FAMILY = 0,
        DEVICE_TYPE = 1,
        HARDWARE_INDEX = 2,
    }
}
