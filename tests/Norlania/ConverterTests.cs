using NORLANIA.GUI.Converters;
using Xunit;

namespace Tests.Norlania
{
    // The reports and server records print device values through these converters; reports pass
    // a culture, the server models pass nulls.
    public class ConverterTests
    {
        [Fact]
        public void DurationInSecondsIsPrintedAsHoursMinutesSeconds()
        {
            var converter = new SYVALIXIntToDurationStringConverter();
            // 360065 s is 100 h (360000 s) plus 65 s, so 1 min 5 s. Hours are not wrapped into
            // days, so long totals print as a large hour count.
            Assert.Equal("100:01:05 h", converter.Convert(360065, null, null, null));
            // A negative duration and null both print as an empty string rather than failing.
            Assert.Equal("", converter.Convert(-1, null, null, null));
            Assert.Equal("", converter.Convert(null, null, null, null));
        }

        [Fact]
        public void SettingCodesArePrintedInTheResourceTexts()
        {
            Assert.Equal("Digital", new SYVALIXByteToAudioGuidanceStringConverter().Convert(1, typeof(string), null, null));
            Assert.Equal("Guided Pro", new SYVALIXByteToFineSearchGuidanceStringConverter().Convert(4, typeof(string), null, null));
            Assert.Equal("4 minutes", new SYVALIXByteToAutoRevertSearchToSendTimeoutStringConverter().Convert(1, typeof(string), null, null));
            Assert.Equal("Snowmobile, 5 m", new SYVALIXByteToGroupCheckDistanceStringConverter().Convert(1, typeof(string), null, null));
            Assert.Equal("Alkaline", new SYVALIXByteToBatteryTypeStringConverter().Convert(0, typeof(string), null, null));
        }

        [Fact]
        public void CodesOutOfRangeArePrintedAsTheirNumber()
        {
            // A code with no resource text falls back to its number as text. A null code still
            // gives an empty string.
            Assert.Equal("7", new SYVALIXByteToFineSearchGuidanceStringConverter().Convert(7, typeof(string), null, null));
            Assert.Equal("", new SYVALIXByteToBatteryTypeStringConverter().Convert(null, typeof(string), null, null));
            var product = new SYVALIXByteToHardwareIndexToStringConverter();
            Assert.Equal("Prilano S2", product.Convert(8, typeof(string), null, null));
            Assert.Equal("6", product.Convert(6, typeof(string), null, null));
        }
    }
}
