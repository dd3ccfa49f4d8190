using System.IO;
using NORLANIA.FileHandling;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Tests.Norlania
{
    // The PDF reports ask for "Arial" and draw the logo from the data folder; both are shipped.
    public class ReportPdfTests
    {
        [Fact]
        public void ReportFontsAndLogoDrawAndThePdfReopens()
        {
            // The resolver is registered before any XFont is created, so "Arial" resolves to the
            // shipped font.
            ReportFontResolver.Register();
            var document = new PdfDocument();
            XGraphics gfx = XGraphics.FromPdfPage(document.AddPage());
            gfx.DrawString("Prilano® Test Report", new XFont("Arial", 20, XFontStyleEx.BoldItalic), XBrushes.Black, 40, 40);
            // The umlauts check that the font covers characters outside ASCII.
            gfx.DrawString("Seriennummer äöü", new XFont("Arial", 8, XFontStyleEx.Regular), XBrushes.Black, 40, 80);
            gfx.DrawImage(XImage.FromFile(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "zennebex_logo_report.png")), 490, 40, 70, 70);
            var stream = new MemoryStream();
            // Saving with false leaves the stream open, so PdfReader can read it back.
            document.Save(stream, false);

            Assert.Equal(1, PdfReader.Open(stream, PdfDocumentOpenMode.Import).PageCount);
        }
    }
}
