using NORLANIA.HID;
using NORLANIA.Models;
using Xunit;

namespace Tests.Norlania
{
    // Applying settings, factory reset, loading, saving and updating are offered only for devices
    // whose firmware this software handles: the bundled generation, up to the bundled version.
    public class DeviceInfoAndFWCheckerTests
    {
        private static Prilano2 Device(int major, int minor) =>
            new Prilano2 { FirmwareVersionWithSVN = new BarryVersion(major, minor, 1234) };

        [Fact]
        public void BundledGenerationIsSupportedAndOlderOrNewerFirmwareIsRefused()
        {
            Assert.True(DeviceInfoAndFWChecker.is_supported(Device(4, 0)));
            Assert.True(DeviceInfoAndFWChecker.is_supported(Device(4, 20)));
            Assert.False(DeviceInfoAndFWChecker.is_supported(Device(3, 99)));
            Assert.False(DeviceInfoAndFWChecker.is_supported(Device(4, 21)));
        }
    }
}
