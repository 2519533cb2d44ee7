// Stand-in for Syncfusion.Pdf.Graphics: fonts, brushes, pens, string formats, bitmaps and text elements, drawn with
// PDFsharp. PDF colours carry no alpha here: a colour with alpha 0 paints nothing, any other paints solid.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        readonly PdfPage page;
        XGraphics gfx;
        internal PdfGraphics(PdfPage page) => this.page = page;

        internal XGraphics X => gfx ??= XGraphics.FromPdfPage(page.XPage);
        internal void Finish() { gfx?.Dispose(); gfx = null; }
        float Left => page.Section.PageSettings.Margins.Left;
        float Top => page.Section.PageSettings.Margins.Top;

        public void DrawImage(PdfImage image, PointF point, SizeF size) =>
            X.DrawImage(image.XImage, Left + point.X, Top + point.Y, size.Width, size.Height);

        public void DrawRectangle(PdfBrush brush, RectangleF rectangle) => Fill(brush?.XColor, rectangle);

        internal void Fill(XColor? color, RectangleF r)
        {
            if (color is XColor c) X.DrawRectangle(new XSolidBrush(c), Left + r.X, Top + r.Y, r.Width, r.Height);
        }

        internal void Line(PdfPen pen, float x1, float y1, float x2, float y2)
        {
            if (pen?.XColor is XColor c) X.DrawLine(new XPen(c, pen.Width), Left + x1, Top + y1, Left + x2, Top + y2);
        }

        /// <summary>Wraps text to the area's width (none when 0 or less), aligns it in the area and returns the text's bounds.</summary>
        internal RectangleF DrawString(string text, PdfFont font, PdfBrush brush, RectangleF area, PdfTextAlignment align, PdfVerticalAlignment valign)
        {
            var lines = Wrap(text, font, area.Width);
            float lineHeight = font.Height, height = lines.Count * lineHeight;
            float y = valign switch
            {
                PdfVerticalAlignment.Middle when area.Height > 0 => area.Y + (area.Height - height) / 2,
                PdfVerticalAlignment.Bottom when area.Height > 0 => area.Y + area.Height - height,
                _ => area.Y
            };
            float minX = float.MaxValue, maxW = 0, top = y;
            var color = (brush ?? PdfBrushes.Black).XColor;
            foreach (var line in lines)
            {
                float w = (float)X.MeasureString(line, font.X).Width;
                // Justify falls to the default branch and is drawn left-aligned in this stub,
                // whereas Syncfusion stretches justified lines to the area's width.
                float x = align switch
                {
                    PdfTextAlignment.Right => area.Right - w,
                    PdfTextAlignment.Center => area.X + (area.Width - w) / 2,
                    _ => area.X
                };
                if (color is XColor c && line.Length > 0)
                    X.DrawString(line, font.X, new XSolidBrush(c), Left + x, Top + y, XStringFormats.TopLeft);
                minX = Math.Min(minX, x); maxW = Math.Max(maxW, w); y += lineHeight;
            }
            return new RectangleF(minX, top, maxW, height);
        }

        internal List<string> Wrap(string text, PdfFont font, float width)
        {
            var lines = new List<string>();
            foreach (var paragraph in (text ?? "").Replace("\t", "    ").Replace("\r", "").Split('\n'))
            {
                if (width <= 0) { lines.Add(paragraph); continue; }
                var line = "";
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && X.MeasureString(candidate, font.X).Width > width) { lines.Add(line); line = word; }
                    else line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }
    }

    public enum PdfFontFamily { Helvetica, Courier, TimesRoman }

    [Flags]
    public enum PdfFontStyle { Regular = 0, Bold = 1, Italic = 2 }

    public abstract class PdfFont
    {
        XFont font;
        protected PdfFont(string familyName, float size, PdfFontStyle style) { FamilyName = familyName; Size = size; Style = style; }
        internal string FamilyName { get; }
        public float Size { get; }
        public PdfFontStyle Style { get; }
        public float Height => (float)X.GetHeight();

        internal XFont X => font ??= new XFont(FamilyName, Size,
            Style.HasFlag(PdfFontStyle.Bold) && Style.HasFlag(PdfFontStyle.Italic) ? XFontStyleEx.BoldItalic
            : Style.HasFlag(PdfFontStyle.Bold) ? XFontStyleEx.Bold : Style.HasFlag(PdfFontStyle.Italic) ? XFontStyleEx.Italic : XFontStyleEx.Regular);

        internal abstract PdfFont WithStyle(PdfFontStyle style);
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size) : this(fontFamily, size, PdfFontStyle.Regular) { }
        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style)
            : base(fontFamily switch { PdfFontFamily.Courier => "Courier", PdfFontFamily.TimesRoman => "Times", _ => "Helvetica" }, size, style)
            => FontFamily = fontFamily;

        public PdfFontFamily FontFamily { get; }
        internal override PdfFont WithStyle(PdfFontStyle style) => new PdfStandardFont(FontFamily, Size, style);
    }

    public struct PdfColor
    {
        public PdfColor(Color color) => Color = color;
        internal Color Color { get; }
        internal XColor? XColor => Color.A == 0 ? null : PdfSharp.Drawing.XColor.FromArgb(Color.R, Color.G, Color.B);
    }

    public abstract class PdfBrush
    {
        internal abstract XColor? XColor { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(Color color) => Color = new PdfColor(color);
        public PdfSolidBrush(PdfColor color) => Color = color;
        public PdfColor Color { get; set; }
        internal override XColor? XColor => Color.XColor;
    }

    public static class PdfBrushes
    {
        public static PdfBrush White => new PdfSolidBrush(Syncfusion.Drawing.Color.White);
        public static PdfBrush Black => new PdfSolidBrush(Syncfusion.Drawing.Color.Black);
    }

    public class PdfPen
    {
        public PdfPen(Color color, float width = 1) { Color = new PdfColor(color); Width = width; }
        public PdfColor Color { get; set; }
        public float Width { get; set; }
        internal XColor? XColor => Color.XColor;
    }

    public static class PdfPens
    {
        public static PdfPen Transparent => new(Syncfusion.Drawing.Color.Transparent);
        public static PdfPen Black => new(Syncfusion.Drawing.Color.Black, 0.5f);
    }

    public enum PdfTextAlignment { Left, Center, Right, Justify }
    public enum PdfVerticalAlignment { Top, Middle, Bottom }

    public class PdfStringFormat
    {
        public PdfStringFormat() { }
        public PdfStringFormat(PdfTextAlignment alignment) => Alignment = alignment;
        public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment) { Alignment = alignment; LineAlignment = lineAlignment; }
        public PdfTextAlignment Alignment { get; set; }
        public PdfVerticalAlignment LineAlignment { get; set; }
    }

    public abstract class PdfImage
    {
        internal XImage XImage { get; init; }
    }

    public class PdfBitmap : PdfImage
    {
        public PdfBitmap(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            XImage = XImage.FromStream(copy);
        }
    }

    public class PdfPaddings
    {
        public PdfPaddings() { }
        public PdfPaddings(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
        public float All { set => Left = Right = Top = Bottom = value; }
    }

    public enum PdfLayoutType { Paginate }

    public class PdfLayoutFormat
    {
        public PdfLayoutType Layout { get; set; }
    }

    public class PdfLayoutResult
    {
        public PdfLayoutResult(RectangleF bounds, PdfPage page = null) { Bounds = bounds; Page = page; }
        public RectangleF Bounds { get; }
        /// <summary>The page the element ended on.</summary>
        public PdfPage Page { get; }
    }

    /// <summary>A piece of text drawn once on a page. At a point it starts there (right-aligned: ends there) and wraps at
    /// the client area's edge; in a rectangle it wraps to the rectangle's width and aligns within it.</summary>
    public class PdfTextElement
    {
        public PdfTextElement(string text, PdfFont font) : this(text, font, null) { }
        public PdfTextElement(string text, PdfFont font, PdfBrush brush) { Text = text; Font = font; Brush = brush; }

        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; }
        public PdfStringFormat StringFormat { get; set; }

        public PdfLayoutResult Draw(PdfPage page, PointF location)
        {
            var align = StringFormat?.Alignment ?? PdfTextAlignment.Left;
            var width = page.GetClientSize().Width;
            var area = align switch
            {
                PdfTextAlignment.Right => new RectangleF(0, location.Y, location.X, 0),
                PdfTextAlignment.Center => new RectangleF(0, location.Y, 2 * location.X, 0),
                _ => new RectangleF(location.X, location.Y, width - location.X, 0)
            };
            // The result always names the page it was given, and text that runs past the page
            // bottom is drawn beyond it here; Syncfusion's text element continues on the following
            // pages by default.
            return new PdfLayoutResult(page.Graphics.DrawString(Text, Font, Brush, area, align, PdfVerticalAlignment.Top), page);
        }

        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle) =>
            new(page.Graphics.DrawString(Text, Font, Brush, layoutRectangle, StringFormat?.Alignment ?? PdfTextAlignment.Left,
                StringFormat?.LineAlignment ?? PdfVerticalAlignment.Top), page);
    }
}
