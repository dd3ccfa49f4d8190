using PdfSharp.Fonts;
using System;
using System.Collections.Generic;
using System.IO;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Gives the PDF reports their font on every machine: every family the reports ask for
    /// ("Arial") is set in Liberation Sans (same metrics as Arial, SIL Open Font Licence), shipped in
    /// data/fonts. Italic is simulated.
    /// </summary>
    public class ReportFontResolver : IFontResolver
    {
        private static readonly ReportFontResolver Instance = new ReportFontResolver();

        private readonly string _fontFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "fonts");
        private readonly Dictionary<string, byte[]> _fonts = new Dictionary<string, byte[]>();

        /// <summary>
        /// Called before a report draws its first text. PDFsharp takes its font resolver once.
        /// </summary>
        public static void Register()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = Instance;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(bold ? "LiberationSans-Bold" : "LiberationSans-Regular", false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            lock (_fonts)
            {
                if (!_fonts.TryGetValue(faceName, out byte[] font))
                {
                    font = File.ReadAllBytes(Path.Combine(_fontFolder, faceName + ".ttf"));
                    _fonts[faceName] = font;
                }
                return font;
            }
        }
    }
}
