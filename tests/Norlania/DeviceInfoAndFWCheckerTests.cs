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

        // The device sends its version as major, minor, then the revision (little-endian).
        [Fact]
        public void VersionAsTheDeviceSendsItIsReadMajorFirst()
        {
            var version = new BarryVersion(new byte[] { 4, 20, 0xD2, 0x04, 0, 0 });
            Assert.Equal(new BarryVersion(4, 20, 1234), version);
            Assert.True(DeviceInfoAndFWChecker.is_supported(new Prilano2 { FirmwareVersionWithSVN = version }));
        }

        // The dongle's Bluetooth info: version, two unused bytes, the firmware revision, then the build time.
        [Fact]
        public void DonglesBluetoothInfoGivesItsFirmwareRevision()
        {
            var version = new BarryVersion(new byte[] { 1, 3, 0, 0, 0xD2, 0x04, 0, 0, 0x00, 0xF1, 0x53, 0x65 });
            Assert.Equal(new BarryVersion(1, 3, 1234), version);
        }
    }
}
