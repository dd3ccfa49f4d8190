using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// An empty white preview, shown for a picture that is to be cleared on the device.
    /// </summary>
    public static class BlankBitmapSource
    {
        public static BitmapSource Instance { get; } = Create();

        private static BitmapSource Create()
        {
            int width = SyvalixImageInfo.DISPLAY_WIDTH;
            int height = SyvalixImageInfo.DISPLAY_HEIGHT;
            int stride = (width + 7) / 8;
            byte[] pixels = new byte[stride * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 0xFF;
            BitmapSource bitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.BlackWhite, null, pixels, stride);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
