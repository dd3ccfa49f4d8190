using NORLANIA.Models;

namespace NORLANIA.Versioning
{
    /// <summary>
    /// Firmware version of the device whose start-up picture and owner text are built next. It is
    /// set per device before its picture commands are queued, and the picture is laid out for it.
    /// </summary>
    public static class StartupImageMarginRule
    {
        public static BarryVersion FirmwareVersion { get; private set; } = BarryVersion.EMPTY;

        public static void SetVersion(BarryVersion firmwareVersion)
        {
            FirmwareVersion = firmwareVersion;
        }
    }
}
