// Stand-in for Syncfusion.Pdf.Grid: a grid built from a data source (one column per public property, a header row of
// property names, one row per item), laid out with wrapped cell text and drawn over as many pages as it needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Grid
{
    public enum PdfGridBuiltinStyle { TableGridLight, PlainTable2, GridTable5DarkAccent6 }

    public class PdfGrid
    {
        object dataSource;
        PdfGridBuiltinStyle? builtinStyle;

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                // Only an IEnumerable works as a source in this stub; a DataTable, which
                // Syncfusion's grid also accepts, fails this cast.
                var items = ((IEnumerable)value).Cast<object>().ToList();
                var itemType = value.GetType().GetInterfaces().Append(value.GetType())
                    .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
                if (itemType == null || itemType == typeof(object)) itemType = items.FirstOrDefault()?.GetType();
                var names = itemType?.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name).ToList() ?? new List<string>();
                Columns.Clear(); Headers.Clear(); Rows.Clear();
                foreach (var _ in names) Columns.Add(new PdfGridColumn());
                Headers.Add(new PdfGridRow(names));
                foreach (var item in items)
                    Rows.Add(new PdfGridRow(names.Select(n => item.GetType().GetProperty(n)?.GetValue(item))));
            }
        }

        public PdfGridColumnCollection Columns { get; } = new();
        public PdfGridHeaderCollection Headers { get; } = new();
        public PdfGridRowCollection Rows { get; } = new();
        public PdfGridStyle Style { get; set; } = new();
        public bool RepeatHeader { get; set; }

        public void ApplyBuiltinStyle(PdfGridBuiltinStyle style) => builtinStyle = style;

        public PdfGridLayoutResult Draw(PdfPage page, float x, float y, float width, PdfGridLayoutFormat format)
        {
            var font = Style?.Font ?? new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            var headerFont = builtinStyle == null ? font : font.WithStyle(font.Style | PdfFontStyle.Bold);
            var pad = Style?.CellPadding ?? new PdfPaddings(2, 2, 2, 2);
            var widths = ColumnWidths(width);
            float top = y;
            bool paginate = format == null || format.Layout == PdfLayoutType.Paginate;

            void DrawRow(PdfGridRow row, bool header, int index)
            {
                var rowFont = header ? headerFont : font;
                float height = 0;
                for (int i = 0; i < row.Cells.Count && i < widths.Length; i++)
                {
                    var cellFont = row.Cells[i].Style.Font ?? rowFont;
                    var lines = page.Graphics.Wrap(row.Cells[i].Text, cellFont, widths[i] - pad.Left - pad.Right).Count;
                    height = Math.Max(height, lines * cellFont.Height + pad.Top + pad.Bottom);
                }
                // Rows are never split here: a row that does not fit moves whole to the next page,
                // and one taller than a page runs past its bottom, whereas Syncfusion's grid
                // breaks rows across pages by default.
                if (paginate && y + height > page.GetClientSize().Height && y > 0)
                {
                    var pages = page.Document.Pages;
                    int next = pages.IndexOf(page) + 1;
                    page = next < pages.Count ? pages[next] : pages.Add();
                    y = top = 0;
                    if (!header && RepeatHeader) foreach (var h in Headers) DrawRow(h, true, 0);
                }
                float cx = x;
                for (int i = 0; i < row.Cells.Count && i < widths.Length; i++)
                {
                    var cell = row.Cells[i];
                    var look = Look(header, index);
                    var rect = new RectangleF(cx, y, widths[i], height);
                    page.Graphics.Fill(cell.Style.BackgroundBrush != null ? cell.Style.BackgroundBrush.XColor : look.Back, rect);
                    var text = new RectangleF(cx + pad.Left, y + pad.Top, widths[i] - pad.Left - pad.Right, height - pad.Top - pad.Bottom);
                    page.Graphics.DrawString(cell.Text, cell.Style.Font ?? rowFont, cell.Style.TextBrush ?? look.Text, text,
                        cell.StringFormat.Alignment, cell.StringFormat.LineAlignment);
                    var b = cell.Style.Borders;
                    page.Graphics.Line(b.Top ?? look.Top, cx, y, cx + widths[i], y);
                    page.Graphics.Line(b.Bottom ?? look.Bottom, cx, y + height, cx + widths[i], y + height);
                    page.Graphics.Line(b.Left ?? look.Side, cx, y, cx, y + height);
                    page.Graphics.Line(b.Right ?? look.Side, cx + widths[i], y, cx + widths[i], y + height);
                    cx += widths[i];
                }
                y += height;
            }

            foreach (var header in Headers) DrawRow(header, true, 0);
            for (int r = 0; r < Rows.Count; r++) DrawRow(Rows[r], false, r);
            return new PdfGridLayoutResult(new RectangleF(x, top, widths.Sum(), y - top), page);
        }

        /// <summary>Columns without a width share what the set widths leave; when they don't fit, all shrink alike.</summary>
        float[] ColumnWidths(float width)
        {
            float set = Columns.Where(c => c.Width > 0).Sum(c => c.Width);
            int unset = Columns.Count(c => c.Width <= 0);
            float share = unset == 0 ? 0 : width - set > 0 ? (width - set) / unset : 50;
            var widths = Columns.Select(c => c.Width > 0 ? c.Width : share).ToArray();
            float total = widths.Sum();
            return total > width ? widths.Select(w => w * width / total).ToArray() : widths;
        }

        record CellLook(XColor? Back, PdfBrush Text, PdfPen Top, PdfPen Bottom, PdfPen Side);

        CellLook Look(bool header, int row)
        {
            PdfPen Pen(int r, int g, int b, float w = 0.5f) => new(Color.FromArgb(r, g, b), w);
            var none = PdfPens.Transparent;
            switch (builtinStyle)
            {
                case PdfGridBuiltinStyle.TableGridLight:
                    var light = Pen(191, 191, 191);
                    return new(null, PdfBrushes.Black, light, light, light);
                case PdfGridBuiltinStyle.PlainTable2:
                    var rule = Pen(127, 127, 127);
                    return new(null, PdfBrushes.Black, rule, rule, none);
                case PdfGridBuiltinStyle.GridTable5DarkAccent6:
                    var white = Pen(255, 255, 255);
                    if (header) return new(XColor.FromArgb(112, 173, 71), PdfBrushes.White, white, white, white);
                    return new(row % 2 == 0 ? XColor.FromArgb(197, 224, 179) : XColor.FromArgb(226, 239, 218), PdfBrushes.Black, white, white, white);
                default:
                    return new(null, PdfBrushes.Black, PdfPens.Black, PdfPens.Black, PdfPens.Black);
            }
        }
    }

    public class PdfGridColumn
    {
        public float Width { get; set; }
    }

    public class PdfGridColumnCollection : List<PdfGridColumn> { }
    public class PdfGridRowCollection : List<PdfGridRow> { }
    public class PdfGridHeaderCollection : List<PdfGridRow> { }
    public class PdfGridCellCollection : List<PdfGridCell> { }

    public class PdfGridRow
    {
        internal PdfGridRow(IEnumerable<object> values)
        {
            foreach (var value in values) Cells.Add(new PdfGridCell { Value = value });
        }

        public PdfGridCellCollection Cells { get; } = new();
    }

    public class PdfGridCell
    {
        PdfStringFormat stringFormat;
        PdfGridCellStyle style;

        public object Value { get; set; }
        public PdfStringFormat StringFormat { get => stringFormat ??= new PdfStringFormat(); set => stringFormat = value; }
        public PdfGridCellStyle Style { get => style ??= new PdfGridCellStyle(); set => style = value; }
        internal string Text => Value?.ToString() ?? "";
    }

    public class PdfGridStyle
    {
        public PdfFont Font { get; set; }
        public PdfPaddings CellPadding { get; set; }
    }

    public class PdfGridCellStyle
    {
        public PdfBorders Borders { get; set; } = new();
        public PdfBrush TextBrush { get; set; }
        public PdfBrush BackgroundBrush { get; set; }
        public PdfFont Font { get; set; }
    }

    /// <summary>A cell's own border pens; a side left unset takes the grid's style.</summary>
    public class PdfBorders
    {
        public PdfPen Left { get; set; }
        public PdfPen Right { get; set; }
        public PdfPen Top { get; set; }
        public PdfPen Bottom { get; set; }
        public PdfPen All { set => Left = Right = Top = Bottom = value; }
    }

    public class PdfGridLayoutFormat : PdfLayoutFormat { }

    public class PdfGridLayoutResult : PdfLayoutResult
    {
        public PdfGridLayoutResult(RectangleF bounds, PdfPage page) : base(bounds, page) { }
    }
}
