using Newtonsoft.Json;
using ResourceFiles;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// A start-up picture or owner text chosen for the device: an image file, a text, or a picture
    /// restored from JSON. CLEAR_INSTANCE (compared by reference) means "clear it on the device".
    /// </summary>
    [JsonConverter(typeof(SyvalixImageInfoJSONSerializer))]
    public class SyvalixImageInfo
    {
        public static readonly SyvalixImageInfo CLEAR_INSTANCE = new SyvalixImageInfo();

        /// <summary>
        /// Size of the device display in pixels.
        /// </summary>
        public const int DISPLAY_WIDTH = 128;
        public const int DISPLAY_HEIGHT = 64;

        private string _text;
        private string _file;
        private Bitmap _image;

        public bool Clear => ReferenceEquals(this, CLEAR_INSTANCE);

        public string Text
        {
            get => _text;
            set { _text = value; _image = null; }
        }

        public string File
        {
            get => _file;
            set { _file = value; _image = null; }
        }

        /// <summary>
        /// The picture in the device's format, built from the text or else the image file. Null
        /// when there is neither.
        /// </summary>
        public SyvalixPicture SyvalixPicture
        {
            get
            {
                Bitmap image = GetImage();
                if (image == null)
                    return null;
                SyvalixPicture picture = new SyvalixPicture();
                picture.setImage(image);
                return picture;
            }
        }

        /// <summary>
        /// Preview of the picture as the device shows it.
        /// </summary>
        public BitmapSource BitmapSource
        {
            get
            {
                Bitmap image = GetImage();
                if (image == null)
                    return null;
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Position = 0;
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = ms;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
            }
        }

        /// <summary>
        /// Sets the picture directly, e.g. restored from JSON, where neither text nor file is left
        /// to build it from.
        /// </summary>
        public void ManuallySetImage(Bitmap image)
        {
            _image = image;
        }

        private Bitmap GetImage()
        {
            if (_image == null)
            {
                if (_text != null)
                    _image = RenderText(_text);
                else if (_file != null && System.IO.File.Exists(_file))
                    _image = RenderFile(_file);
            }
            return _image;
        }

        /// <summary>
        /// Black text on white, one line per line of the text, centred.
        /// </summary>
        private static Bitmap RenderText(string text)
        {
            Bitmap bmp = new Bitmap(DISPLAY_WIDTH, DISPLAY_HEIGHT);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10, GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.Clear(Color.White);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                g.DrawString(text, font, Brushes.Black, new RectangleF(0, 0, DISPLAY_WIDTH, DISPLAY_HEIGHT), format);
            }
            return bmp;
        }

        /// <summary>
        /// The image scaled to fit the display with its aspect ratio kept, centred on white.
        /// </summary>
        private static Bitmap RenderFile(string file)
        {
            using (Bitmap source = new Bitmap(file))
            {
                double scale = System.Math.Min((double)DISPLAY_WIDTH / source.Width, (double)DISPLAY_HEIGHT / source.Height);
                int width = (int)(source.Width * scale);
                int height = (int)(source.Height * scale);
                Bitmap bmp = new Bitmap(DISPLAY_WIDTH, DISPLAY_HEIGHT);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.DrawImage(source, (DISPLAY_WIDTH - width) / 2, (DISPLAY_HEIGHT - height) / 2, width, height);
                }
                return bmp;
            }
        }
    }
}
