// Stand-in for Syncfusion.Pdf: document, pages and page settings, handed on to PDFsharp. Coordinates given to a page are
// in points from the top-left corner of its client area (the page less its margins).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Document = new();

        public PdfDocument()
        {
            DejaVuFontResolver.EnsureInstalled();
            Pages = new PdfPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; } = new();
        public PdfPageCollection Pages { get; }

        public void Save(Stream stream)
        {
            foreach (var page in Pages) page.Graphics.Finish();
            Document.Save(stream, false);
        }

        public void Close(bool completely) => Document.Dispose();
    }

    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        readonly PdfDocument document;
        readonly List<PdfPage> pages = new();
        internal PdfPageCollection(PdfDocument document) => this.document = document;

        public int Count => pages.Count;
        public PdfPage this[int index] => pages[index];
        public int IndexOf(PdfPage page) => pages.IndexOf(page);

        /// <summary>Adds a page with the document's page settings as they are now.</summary>
        public PdfPage Add()
        {
            var page = new PdfPage(document, document.PageSettings.Copy());
            pages.Add(page);
            return page;
        }

        public IEnumerator<PdfPage> GetEnumerator() => pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PdfPage
    {
        internal readonly PdfDocument Document;
        internal readonly PdfSharp.Pdf.PdfPage XPage;

        internal PdfPage(PdfDocument document, PdfPageSettings settings)
        {
            Document = document;
            Section = new PdfSection { PageSettings = settings };
            var size = settings.Size;
            var (w, h) = settings.Orientation == PdfPageOrientation.Landscape
                ? (System.Math.Max(size.Width, size.Height), System.Math.Min(size.Width, size.Height))
                : (size.Width, size.Height);
            XPage = document.Document.AddPage();
            XPage.Width = XUnit.FromPoint(w);
            XPage.Height = XUnit.FromPoint(h);
            Graphics = new PdfGraphics(this);
        }

        public PdfGraphics Graphics { get; }
        public PdfSection Section { get; }

        public SizeF GetClientSize()
        {
            var m = Section.PageSettings.Margins;
            return new SizeF((float)XPage.Width.Point - m.Left - m.Right, (float)XPage.Height.Point - m.Top - m.Bottom);
        }
    }

    public class PdfSection
    {
        public PdfPageSettings PageSettings { get; internal set; }
    }

    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = PdfPageSize.A4;
        public PdfPageOrientation Orientation { get; set; } = PdfPageOrientation.Portrait;
        public PdfMargins Margins { get; set; } = new() { All = 40 };

        public void SetMargins(float all) => Margins.All = all;

        internal PdfPageSettings Copy() => new()
        {
            Size = Size, Orientation = Orientation,
            Margins = new PdfMargins { Left = Margins.Left, Top = Margins.Top, Right = Margins.Right, Bottom = Margins.Bottom }
        };
    }

    public class PdfMargins
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float All { get => Left; set => Left = Top = Right = Bottom = value; }
    }

    public static class PdfPageSize
    {
        public static readonly SizeF A4 = new(595, 842);
        public static readonly SizeF A5 = new(420, 595);
    }

    public enum PdfPageOrientation { Portrait, Landscape }
}
