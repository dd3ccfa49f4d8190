using TaldaLia.HID;
using Xunit;

namespace Tests.TaldaLia
{
    // Shares the HID driver singletons with the fake link of CommandTests.
    [Collection("HID link")]
    public class HidWrapperTests
    {
        [Fact]
        public void WithoutDongleOrTesterAttachedNeitherLinkConnects()
        {
            HidWrapper hid = HidWrapper.Instance();
            Assert.False(hid.Connect());
            Assert.False(hid.ConnectTester());
            Assert.False(hid.DeviceConnected);
            Assert.False(hid.HidDriverInstanceTester.DeviceConnected);
        }
    }
}
