// Stand-in for Syncfusion.Pdf (a paid package that is not served here). It holds only the members
// ReportController.GetPDF calls and hands the drawing on to iTextSharp.LGPLv2.Core.
using iTextSharp.text.pdf;

namespace Syncfusion.Drawing
{
    public struct PointF
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>
    /// Syncfusion's PdfFontFamily also has Symbol and ZapfDingbats; this stub has only three
    /// families, and PdfStandardFont turns any value other than Courier or TimesRoman into
    /// Helvetica.
    /// </summary>
    public enum PdfFontFamily
    {
        Helvetica,
        Courier,
        TimesRoman
    }

    public abstract class PdfFont
    {
        internal abstract BaseFont BaseFont { get; }
        public float Size { get; protected set; }
    }

    public class PdfStandardFont : PdfFont
    {
        private readonly PdfFontFamily _family;

        public PdfStandardFont(PdfFontFamily family, float size)
        {
            _family = family;
            Size = size;
        }

        internal override BaseFont BaseFont => BaseFont.CreateFont(
            _family switch
            {
                PdfFontFamily.Courier => BaseFont.COURIER,
                PdfFontFamily.TimesRoman => BaseFont.TIMES_ROMAN,
                _ => BaseFont.HELVETICA
            },
            BaseFont.CP1252,
            false);
    }

    public class PdfBrush
    {
        internal PdfBrush(iTextSharp.text.BaseColor color)
        {
            Color = color;
        }

        internal iTextSharp.text.BaseColor Color { get; }
    }

    public static class PdfBrushes
    {
        /// <summary>
        /// Syncfusion's PdfBrushes has a brush for each named color; this stub has only Black.
        /// </summary>
        public static PdfBrush Black { get; } = new PdfBrush(iTextSharp.text.BaseColor.Black);
    }

    public class PdfGraphics
    {
        private readonly Syncfusion.Pdf.PdfLoadedPage _page;

        internal PdfGraphics(Syncfusion.Pdf.PdfLoadedPage page)
        {
            _page = page;
        }

        /// <summary>
        /// The point is measured from the top left of the page, as Syncfusion measures it.
        /// </summary>
        public void DrawString(string text, PdfFont font, PdfBrush brush, Syncfusion.Drawing.PointF point)
        {
            _page.Drawings.Add(content =>
            {
                content.BeginText();
                content.SetFontAndSize(font.BaseFont, font.Size);
                content.SetColorFill(brush.Color);
                content.SetTextMatrix(point.X, _page.Height - point.Y - font.Size);
                content.ShowText(text);
                content.EndText();
            });
        }
    }
}

namespace Syncfusion.Pdf
{
    public class PdfLoadedPage
    {
        internal PdfLoadedPage(float height)
        {
            Height = height;
            Graphics = new Graphics.PdfGraphics(this);
        }

        internal float Height { get; }
        internal List<Action<PdfContentByte>> Drawings { get; } = new();
        public Graphics.PdfGraphics Graphics { get; }
    }

    public class PdfLoadedPageCollection
    {
        private readonly List<PdfLoadedPage> _pages;

        internal PdfLoadedPageCollection(List<PdfLoadedPage> pages)
        {
            _pages = pages;
        }

        public int Count => _pages.Count;
        /// <summary>
        /// Syncfusion's indexer returns PdfPageBase; this stub returns object, so callers must cast
        /// it to PdfLoadedPage.
        /// </summary>
        public object this[int index] => _pages[index];
        internal PdfLoadedPage Get(int index) => _pages[index];
    }
}

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument : IDisposable
    {
        private readonly byte[] _bytes;

        public PdfLoadedDocument(byte[] bytes)
        {
            _bytes = bytes;
            var reader = new PdfReader(bytes);
            var pages = new List<PdfLoadedPage>();
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                pages.Add(new PdfLoadedPage(reader.GetPageSize(i).Height));
            }
            reader.Close();
            Pages = new PdfLoadedPageCollection(pages);
        }

        public PdfLoadedPageCollection Pages { get; }

        public void Save(Stream stream)
        {
            var reader = new PdfReader(_bytes);
            var output = new MemoryStream();
            var stamper = new PdfStamper(reader, output);
            for (int i = 0; i < Pages.Count; i++)
            {
                foreach (var drawing in Pages.Get(i).Drawings)
                {
                    drawing(stamper.GetOverContent(i + 1));
                }
            }
            stamper.Close();
            reader.Close();
            var bytes = output.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        // Each call above opens and closes its own reader, so nothing stays open to release.
        public void Dispose()
        {
        }
    }
}
