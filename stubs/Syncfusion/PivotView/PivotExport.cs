// Stand-in for the Syncfusion Blazor pivot view's exports: the shown pivot table written as an Excel workbook
// (ClosedXML) or a PDF document (PDFsharp), each under the header the page's export properties describe.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Syncfusion.Blazor.Grids;

namespace Syncfusion.Blazor.PivotView
{
    internal static class PivotExport
    {
        /// <summary>A summed value as the pivot shows it: with the field's .NET format, or grouped digits.</summary>
        public static string Text(double? v, PivotViewFormatSetting f)
        {
            if (v == null) return "";
            var format = string.IsNullOrEmpty(f?.Format) ? (f?.UseGrouping == false ? "0.##" : "#,0.##") : f.Format;
            try { return v.Value.ToString(format, CultureInfo.CurrentCulture); }
            catch (FormatException) { return v.Value.ToString(CultureInfo.CurrentCulture); }
        }

        /// <summary>The Excel number format for a .NET one (N0, N2, C, C2, P1, F2).</summary>
        static string ExcelFormat(string f)
        {
            if (string.IsNullOrEmpty(f)) return "#,##0.##";
            var kind = char.ToUpperInvariant(f[0]);
            var digits = f.Length > 1 && int.TryParse(f.Substring(1), out var n) ? n : 2;
            var dec = digits > 0 ? "." + new string('0', digits) : "";
            return kind switch
            {
                'N' => "#,##0" + dec,
                'C' => "\"" + CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol + "\"#,##0" + dec,
                'P' => "0" + dec + "%",
                'F' => "0" + dec,
                _ => "General"
            };
        }

        public static byte[] Excel(PivotGrid grid, ExcelExportProperties props)
        {
            using var workbook = new XLWorkbook();
            var ws = workbook.AddWorksheet("Sheet1");
            var next = 1;
            if (props?.Header != null)
            {
                next = WriteRows(ws, props.Header.Rows, 0);
                next = Math.Max(next, props.Header.HeaderRows) + 1;
            }

            // Column headers: the corner cell spans all header rows; the others follow it.
            var taken = new HashSet<(int, int)>();
            for (int r = 0; r < grid.Header.Count; r++)
            {
                var col = 1;
                foreach (var cell in grid.Header[r])
                {
                    while (taken.Contains((r, col))) col++;
                    var row = next + r;
                    ws.Cell(row, col).Value = cell.Text;
                    ws.Cell(row, col).Style.Font.Bold = true;
                    for (int i = 0; i < cell.RowSpan; i++)
                        for (int j = 0; j < cell.ColSpan; j++) taken.Add((r + i, col + j));
                    if (cell.ColSpan > 1 || cell.RowSpan > 1) ws.Range(row, col, row + cell.RowSpan - 1, col + cell.ColSpan - 1).Merge();
                    col += cell.ColSpan;
                }
            }
            next += grid.Header.Count;
            foreach (var gridRow in grid.Rows)
            {
                var label = ws.Cell(next, 1);
                label.Value = gridRow.Label;
                label.Style.Alignment.Indent = Math.Max(0, gridRow.Depth - 1);
                if (gridRow.Grand) ws.Row(next).Style.Font.Bold = true;
                for (int i = 0; i < gridRow.Values.Count; i++)
                {
                    if (gridRow.Values[i] is not double v) continue;
                    var c = ws.Cell(next, i + 2);
                    c.Value = v;
                    c.Style.NumberFormat.Format = ExcelFormat(grid.ColumnFormats[i]?.Format);
                }
                next++;
            }
            if (props?.Footer != null) WriteRows(ws, props.Footer.Rows, next);
            ws.Columns().AdjustToContents();
            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return stream.ToArray();
        }

        /// <summary>Writes the export properties' rows (1-based Index, cells with spans and styles) below row offset; returns the last row used.</summary>
        static int WriteRows(IXLWorksheet ws, List<ExcelRow> rows, int offset)
        {
            var last = offset;
            foreach (var row in rows ?? new())
                foreach (var cell in row.Cells ?? new())
                {
                    int r = offset + Math.Max(1, row.Index), c = Math.Max(1, cell.Index);
                    var target = ws.Cell(r, c);
                    target.Value = cell.Value;
                    int r2 = r + Math.Max(1, cell.RowSpan) - 1, c2 = c + Math.Max(1, cell.ColSpan) - 1;
                    var range = ws.Range(r, c, r2, c2);
                    if (r2 > r || c2 > c) range.Merge();
                    last = Math.Max(last, r2);
                    var s = cell.Style;
                    if (s == null) continue;
                    range.Style.Font.Bold = s.Bold;
                    range.Style.Font.Italic = s.Italic;
                    if (s.FontSize > 0) range.Style.Font.FontSize = s.FontSize;
                    if (!string.IsNullOrEmpty(s.FontColor)) range.Style.Font.FontColor = XLColor.FromHtml(s.FontColor);
                    range.Style.Alignment.Horizontal = s.HAlign switch
                    {
                        ExcelHorizontalAlign.Center => XLAlignmentHorizontalValues.Center,
                        ExcelHorizontalAlign.Right => XLAlignmentHorizontalValues.Right,
                        ExcelHorizontalAlign.Fill => XLAlignmentHorizontalValues.Fill,
                        _ => XLAlignmentHorizontalValues.Left
                    };
                }
            return last;
        }

        /// <summary>
        /// Only the header's text contents are drawn and the footer of the properties is never
        /// drawn, unlike Syncfusion's PDF export, which also draws the footer.
        /// </summary>
        public static MemoryStream Pdf(PivotGrid grid, PdfExportProperties props, byte[] chartPng)
        {
            Syncfusion.Pdf.DejaVuFontResolver.EnsureInstalled();
            var landscape = props?.PageOrientation == PageOrientation.Landscape;
            const double margin = 30;
            var doc = new PdfDocument();
            XGraphics gfx = null;
            PdfPage page = null;
            void NewPage()
            {
                gfx?.Dispose();
                page = doc.AddPage();
                page.Width = XUnit.FromPoint(landscape ? 842 : 595);
                page.Height = XUnit.FromPoint(landscape ? 595 : 842);
                gfx = XGraphics.FromPdfPage(page);
            }
            NewPage();
            double pageW = page.Width.Point, pageH = page.Height.Point, width = pageW - 2 * margin;
            var y = margin;
            if (props?.Header != null)
            {
                foreach (var content in props.Header.Contents ?? new())
                {
                    if (content.Type != ContentType.Text || string.IsNullOrEmpty(content.Value)) continue;
                    var size = content.Style?.FontSize > 0 ? content.Style.FontSize : 12;
                    var brush = new XSolidBrush(Color(content.Style?.TextBrushColor));
                    gfx.DrawString(content.Value, new XFont("DejaVu Sans", size), brush,
                        margin + (content.Position?.X ?? 0), margin + props.Header.FromTop + (content.Position?.Y ?? 0), XStringFormats.TopLeft);
                }
                y = margin + props.Header.FromTop + props.Header.Height + 10;
            }

            var columns = 1 + grid.ColumnFormats.Count;
            var labelW = Math.Min(160, width * 0.3);
            var dataW = columns > 1 ? (width - labelW) / (columns - 1) : 0;
            var fontSize = dataW < 45 ? 6 : 8;
            var rowH = fontSize * 2.2;
            var font = new XFont("DejaVu Sans", fontSize);
            var bold = new XFont("DejaVu Sans", fontSize, XFontStyleEx.Bold);
            double X(int col) => col == 0 ? margin : margin + labelW + (col - 1) * dataW;

            void Cell(string text, int col, int span, double top, double height, XFont f, bool right, double indent = 0)
            {
                double x = X(col), w = X(col + span) - x;
                gfx.DrawRectangle(XPens.LightGray, x, top, w, height);
                text = Fit(gfx, text ?? "", f, w - 4 - indent);
                gfx.DrawString(text, f, XBrushes.Black, new XRect(x + 2 + indent, top, w - 4 - indent, height), right ? XStringFormats.CenterRight : XStringFormats.CenterLeft);
            }

            void Header()
            {
                if (props != null && !props.IncludeHeaderRow) return;
                var taken = new HashSet<(int, int)>();
                for (int r = 0; r < grid.Header.Count; r++)
                {
                    var col = 0;
                    foreach (var cell in grid.Header[r])
                    {
                        while (taken.Contains((r, col))) col++;
                        for (int i = 0; i < cell.RowSpan; i++)
                            for (int j = 0; j < cell.ColSpan; j++) taken.Add((r + i, col + j));
                        Cell(cell.Text, col, cell.ColSpan, y + r * rowH, rowH * cell.RowSpan, bold, false);
                        col += cell.ColSpan;
                    }
                }
                y += grid.Header.Count * rowH;
            }

            Header();
            foreach (var row in grid.Rows)
            {
                if (y + rowH > pageH - margin) { NewPage(); y = margin; Header(); }
                var f = row.Grand ? bold : font;
                Cell(row.Label, 0, 1, y, rowH, f, false, Math.Max(0, row.Depth - 1) * 8);
                for (int i = 0; i < row.Values.Count; i++) Cell(Text(row.Values[i], grid.ColumnFormats[i]), i + 1, 1, y, rowH, f, true);
                y += rowH;
            }

            if (chartPng != null)
            {
                NewPage();
                using var image = XImage.FromStream(new MemoryStream(chartPng));
                var h = width * image.PixelHeight / image.PixelWidth;
                gfx.DrawImage(image, margin, margin, width, h);
            }
            gfx.Dispose();
            var stream = new MemoryStream();
            doc.Save(stream, false);
            stream.Position = 0;
            return stream;
        }

        static XColor Color(string hex)
        {
            if (hex != null && hex.StartsWith("#") && hex.Length == 7 && int.TryParse(hex.Substring(1), NumberStyles.HexNumber, null, out var rgb))
                return XColor.FromArgb((rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
            return XColors.Black;
        }

        static string Fit(XGraphics gfx, string text, XFont font, double width)
        {
            if (gfx.MeasureString(text, font).Width <= width) return text;
            while (text.Length > 1 && gfx.MeasureString(text + "…", font).Width > width) text = text.Substring(0, text.Length - 1);
            return text + "…";
        }
    }
}
