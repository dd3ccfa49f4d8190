using System.Drawing;
using System.IO;
using NORLANIA.FileHandling;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Norlania
{
    // The chosen start-up picture is kept as JSON (startup info file) and sent to the device in its
    // picture format.
    // JsonConvert itself cannot be used under Mono: its reflection meets the WPF BitmapSource
    // property, so the converter that the attribute registers is called directly.
    public class StartupImageTests
    {
        private static readonly SyvalixImageInfoJSONSerializer Converter = new SyvalixImageInfoJSONSerializer();

        private static string ToJson(SyvalixImageInfo info)
        {
            var text = new StringWriter();
            Converter.WriteJson(new JsonTextWriter(text), info, JsonSerializer.CreateDefault());
            return text.ToString();
        }

        private static SyvalixImageInfo FromJson(string json) =>
            (SyvalixImageInfo)Converter.ReadJson(new JsonTextReader(new StringReader(json)), typeof(SyvalixImageInfo), null, JsonSerializer.CreateDefault());

        [Fact]
        public void ImageFromFileSurvivesTheJsonRoundTripInDeviceFormat()
        {
            string file = Path.Combine(Path.GetTempPath(), "norlania_startup_test.png");
            using (var bmp = new Bitmap(256, 128))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 0, 0, 128, 128);
                bmp.Save(file);
            }
            var info = new SyvalixImageInfo { File = file };
            byte[] sent = info.SyvalixPicture.writeRawBlob();

            string json = ToJson(info);
            File.Delete(file);
            var restored = FromJson(json);

            Assert.Equal(file, restored.File);
            Assert.Equal(sent, restored.SyvalixPicture.writeRawBlob());
            Assert.Equal(4 + 128 * 64 / 8, sent.Length);
        }

        [Fact]
        public void ClearStaysTheSharedInstanceAndTextIsRebuilt()
        {
            Assert.Same(SyvalixImageInfo.CLEAR_INSTANCE,
                FromJson(ToJson(SyvalixImageInfo.CLEAR_INSTANCE)));

            var owner = new SyvalixImageInfo { Text = "Prilano S2\r\n" };
            var restored = FromJson(ToJson(owner));
            Assert.False(restored.Clear);
            Assert.Equal(owner.SyvalixPicture.writeRawBlob(), restored.SyvalixPicture.writeRawBlob());
        }
    }
}
