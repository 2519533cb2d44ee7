// Stand-in for the drawing inside the Syncfusion Blazor charts and the pivot's chart view: one layout of a chart
// (columns, lines, areas, pies), drawn either as SVG markup for the page or with SkiaSharp into a PNG/JPEG for exports.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using SkiaSharp;

namespace Syncfusion.Blazor.Charts
{
    /// <summary>What a chart shows, independent of how it is drawn.</summary>
    internal sealed class ChartPlot
    {
        public string Title, SubTitle, YTitle, YFormat;
        public List<string> Categories = new();
        public List<PlotSeries> Series = new();
        public bool Legend;
        // Pie: the first series over the categories.
        public bool Pie;
        public double Radius = 0.8, InnerRadius, StartAngle;
        public int ExplodeIndex = -1;
        public double ExplodeOffset;
        public double Width = 600, Height = 350;
    }

    internal sealed class PlotSeries
    {
        public string Name;
        public string Kind = "Column"; // Column, Line, Area
        public List<double?> Values = new();
        public List<string> Colors = new();   // per point, null = series colour
        public List<string> Labels = new();   // per point data label, null = none
        public List<string> Tips = new();     // per point tooltip
        public string Marker;                 // Circle, Rectangle or null
        public double MarkerSize = 6, LineWidth = 2;
    }

    internal interface IChartSurface
    {
        void Rect(double x, double y, double w, double h, string fill, string tip);
        void Line(double x1, double y1, double x2, double y2, string stroke, double width);
        void Poly(IList<(double X, double Y)> points, string stroke, double width, string fill);
        void Circle(double cx, double cy, double r, string fill, string tip);
        void Wedge(double cx, double cy, double r, double inner, double a0, double a1, string fill, string tip);
        void Text(double x, double y, string text, double size, string fill, string anchor, bool bold = false);
    }

    internal static class ChartPainter
    {
        static readonly string[] Palette = { "#00bdae", "#404041", "#357cd2", "#e56590", "#f8b883", "#70ad47", "#dd8abd", "#7f84e8", "#7bb4eb", "#ea7a57" };
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Props = new();

        public static string PaletteColor(int i) => Palette[i % Palette.Length];

        /// <summary>The value of property <paramref name="name"/> of a data item (null when absent).</summary>
        public static object Read(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name)) return null;
            if (item is IDictionary<string, object> d) return d.TryGetValue(name, out var v) ? v : null;
            var p = Props.GetOrAdd((item.GetType(), name), k =>
                k.Item1.GetProperty(k.Item2) ?? k.Item1.GetProperty(k.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase));
            return p?.GetValue(item);
        }

        public static double? Number(object v)
        {
            if (v == null) return null;
            try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch { return null; }
        }

        public static IEnumerable<object> Items(object source) => source is IEnumerable e && source is not string ? e.Cast<object>() : Enumerable.Empty<object>();

        /// <summary>Formats a number with a .NET format ("N2", "C") or a "{value}" template.</summary>
        public static string Format(double v, string format)
        {
            if (string.IsNullOrEmpty(format)) return v.ToString("#,0.##", CultureInfo.CurrentCulture);
            if (format.Contains("{value}")) return format.Replace("{value}", v.ToString("#,0.##", CultureInfo.CurrentCulture));
            try { return v.ToString(format, CultureInfo.CurrentCulture); } catch (FormatException) { return v.ToString(CultureInfo.CurrentCulture); }
        }

        /// <summary>Fills a tooltip template such as "&lt;b&gt;${point.x}&lt;/b&gt;: ${point.y}" and drops its HTML tags.</summary>
        public static string Tip(string template, string x, string y, string tooltip)
        {
            if (string.IsNullOrEmpty(template)) return $"{x}: {y}";
            var s = template.Replace("${point.x}", x).Replace("${point.y}", y).Replace("${point.tooltip}", tooltip ?? x)
                .Replace("<br>", " ").Replace("<br/>", " ");
            // Tags are dropped because the tip ends up as SVG title text. Syncfusion renders them
            // as HTML in its tooltip.
            return System.Text.RegularExpressions.Regex.Replace(s, "<[^>]+>", "");
        }

        public static string Svg(ChartPlot plot)
        {
            var svg = new SvgSurface();
            Draw(plot, svg);
            var w = plot.Width.ToString(CultureInfo.InvariantCulture);
            var h = plot.Height.ToString(CultureInfo.InvariantCulture);
            // Drawn at its own size, shrunk to fit a narrower container.
            return $"<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"sf-chart-svg\" viewBox=\"0 0 {w} {h}\" width=\"{w}\"" +
                   $" style=\"max-width:100%;height:auto\" preserveAspectRatio=\"xMidYMid meet\">{svg.Body}</svg>";
        }

        public static byte[] Image(ChartPlot plot, ExportType type)
        {
            using var bmp = new SKBitmap((int)plot.Width, (int)plot.Height);
            using var canvas = new SKCanvas(bmp);
            canvas.Clear(SKColors.White);
            Draw(plot, new SkiaSurface(canvas));
            using var img = SKImage.FromBitmap(bmp);
            using var data = img.Encode(type == ExportType.JPEG ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90);
            return data.ToArray();
        }

        static string Enc(string s) => WebUtility.HtmlEncode(s ?? "");

        public static void Draw(ChartPlot p, IChartSurface s)
        {
            double top = 10, bottom = p.Height - 10;
            if (!string.IsNullOrEmpty(p.Title)) { s.Text(p.Width / 2, top + 14, p.Title, 15, "#333", "middle", true); top += 22; }
            if (!string.IsNullOrEmpty(p.SubTitle)) { s.Text(p.Width / 2, top + 12, p.SubTitle, 11, "#666", "middle"); top += 18; }
            var legendItems = (p.Pie ? p.Categories.Select((c, i) => (c, SliceColor(p, i)))
                                     : p.Series.Select((x, i) => (x.Name, PaletteColor(i)))).Where(x => !string.IsNullOrEmpty(x.Item1)).ToList();
            if (p.Legend && legendItems.Count > 0)
            {
                bottom -= 20;
                double lx = 10;
                foreach (var (name, color) in legendItems)
                {
                    s.Rect(lx, bottom + 8, 10, 10, color, null);
                    s.Text(lx + 14, bottom + 17, name, 11, "#333", "start");
                    // All entries share one row. Each takes 24 plus about 6.5 per character, so
                    // "Sales" takes 56.5. Syncfusion's legend pages entries that overflow; this
                    // one runs them past the right edge.
                    lx += 24 + 6.5 * name.Length;
                }
                bottom -= 4;
            }
            if (p.Pie) DrawPie(p, s, top, bottom); else DrawCartesian(p, s, top, bottom);
        }

        static string SliceColor(ChartPlot p, int i) =>
            p.Series.Count > 0 && i < p.Series[0].Colors.Count && p.Series[0].Colors[i] != null ? p.Series[0].Colors[i] : PaletteColor(i);

        static void DrawPie(ChartPlot p, IChartSurface s, double top, double bottom)
        {
            if (p.Series.Count == 0) return;
            var series = p.Series[0];
            var values = series.Values.Select(v => Math.Max(0, v ?? 0)).ToList();
            var total = values.Sum();
            double cx = p.Width / 2, cy = (top + bottom) / 2;
            double r = Math.Min(p.Width, bottom - top) / 2 * p.Radius;
            if (total <= 0) { s.Text(cx, cy, "No data", 12, "#666", "middle"); return; }
            double a = p.StartAngle - 90;
            for (int i = 0; i < values.Count; i++)
            {
                var sweep = values[i] / total * 360;
                double ox = 0, oy = 0;
                if (i == p.ExplodeIndex && p.ExplodeOffset > 0)
                {
                    var mid = (a + sweep / 2) * Math.PI / 180;
                    ox = Math.Cos(mid) * r * p.ExplodeOffset; oy = Math.Sin(mid) * r * p.ExplodeOffset;
                }
                var name = i < p.Categories.Count ? p.Categories[i] : "";
                var tip = i < series.Tips.Count ? series.Tips[i] : null;
                if (sweep > 0) s.Wedge(cx + ox, cy + oy, r, r * p.InnerRadius, a, a + sweep, SliceColor(p, i), tip);
                var label = i < series.Labels.Count ? series.Labels[i] : null;
                // Labels sit 14 outside the radius, whereas Syncfusion's pie data labels default
                // to Inside.
                if (label != null && sweep > 0)
                {
                    var mid = (a + sweep / 2) * Math.PI / 180;
                    var lr = r + 14;
                    var lx = cx + ox + Math.Cos(mid) * lr;
                    s.Text(lx, cy + oy + Math.Sin(mid) * lr + 4, label, 11, "#333", Math.Cos(mid) >= 0 ? "start" : "end", true);
                }
                a += sweep;
            }
        }

        static void DrawCartesian(ChartPlot p, IChartSurface s, double top, double bottom)
        {
            double left = 70, right = p.Width - 15;
            bottom -= 28; // x labels
            top += 8;
            if (!string.IsNullOrEmpty(p.YTitle)) { s.Text(10, top + 4, p.YTitle, 11, "#666", "start"); top += 16; }
            var all = p.Series.SelectMany(x => x.Values).Where(v => v.HasValue).Select(v => v.Value).ToList();
            double min = Math.Min(0, all.Count > 0 ? all.Min() : 0), max = Math.Max(0, all.Count > 0 ? all.Max() : 0);
            if (max == min) max = min + 1;
            var step = NiceStep((max - min) / 5);
            min = Math.Floor(min / step) * step; max = Math.Ceiling(max / step) * step;
            double Y(double v) => bottom - (v - min) / (max - min) * (bottom - top);

            for (var v = min; v <= max + step / 2; v += step)
            {
                var y = Y(v);
                s.Line(left, y, right, y, "#e0e0e0", 1);
                s.Text(left - 6, y + 4, Format(v, p.YFormat), 10, "#666", "end");
            }
            s.Line(left, bottom, right, bottom, "#999", 1);

            int n = Math.Max(1, p.Categories.Count);
            double band = (right - left) / n;
            for (int i = 0; i < p.Categories.Count; i++)
            {
                var label = p.Categories[i] ?? "";
                var maxChars = Math.Max(3, (int)(band / 6.5));
                if (label.Length > maxChars) label = label.Substring(0, maxChars - 1) + "…";
                s.Text(left + band * (i + 0.5), bottom + 16, label, 10, "#666", "middle");
            }

            var columns = p.Series.Where(x => x.Kind == "Column").ToList();
            double groupW = band * 0.7, colW = columns.Count > 0 ? groupW / columns.Count : 0;
            for (int si = 0; si < p.Series.Count; si++)
            {
                var ser = p.Series[si];
                var color = PaletteColor(si);
                if (ser.Kind == "Column")
                {
                    int ci = columns.IndexOf(ser);
                    for (int i = 0; i < ser.Values.Count && i < n; i++)
                    {
                        if (ser.Values[i] is not double v) continue;
                        double x = left + band * i + (band - groupW) / 2 + ci * colW;
                        double y0 = Y(0), y1 = Y(v);
                        var fill = i < ser.Colors.Count && ser.Colors[i] != null ? ser.Colors[i] : color;
                        // Each column keeps 90% of its slot, leaving a gap inside a group.
                        // Syncfusion's ColumnSpacing defaults to 0, so its columns touch.
                        s.Rect(x + colW * 0.05, Math.Min(y0, y1), colW * 0.9, Math.Abs(y0 - y1), fill, i < ser.Tips.Count ? ser.Tips[i] : null);
                        if (i < ser.Labels.Count && ser.Labels[i] != null) s.Text(x + colW / 2, Math.Min(y0, y1) - 4, ser.Labels[i], 10, "#333", "middle");
                    }
                }
                else
                {
                    var pts = new List<(double X, double Y)>();
                    var idx = new List<int>();
                    for (int i = 0; i < ser.Values.Count && i < n; i++)
                        if (ser.Values[i] is double v) { pts.Add((left + band * (i + 0.5), Y(v))); idx.Add(i); }
                    if (ser.Kind == "Area" && pts.Count > 0)
                    {
                        var poly = new List<(double X, double Y)>(pts) { (pts[^1].X, Y(0)), (pts[0].X, Y(0)) };
                        s.Poly(poly, color, 1, color);
                    }
                    if (pts.Count > 1) s.Poly(pts, color, ser.LineWidth, null);
                    for (int k = 0; k < pts.Count; k++)
                    {
                        var i = idx[k];
                        var tip = i < ser.Tips.Count ? ser.Tips[i] : null;
                        var r = ser.MarkerSize / 2;
                        if (ser.Marker == "Rectangle") s.Rect(pts[k].X - r, pts[k].Y - r, r * 2, r * 2, color, tip);
                        else s.Circle(pts[k].X, pts[k].Y, ser.Marker == null ? 3 : r, color, tip);
                        if (i < ser.Labels.Count && ser.Labels[i] != null) s.Text(pts[k].X, pts[k].Y - 8, ser.Labels[i], 10, "#333", "middle");
                    }
                }
            }
        }

        static double NiceStep(double raw)
        {
            if (raw <= 0) return 1;
            var mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            var f = raw / mag;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * mag;
        }

        sealed class SvgSurface : IChartSurface
        {
            readonly StringBuilder sb = new();
            public string Body => sb.ToString();
            static string N(double v) => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
            static string T(string tip) => tip == null ? "" : $"<title>{Enc(tip)}</title>";

            public void Rect(double x, double y, double w, double h, string fill, string tip) =>
                sb.Append($"<rect x=\"{N(x)}\" y=\"{N(y)}\" width=\"{N(w)}\" height=\"{N(h)}\" fill=\"{Enc(fill)}\">{T(tip)}</rect>");
            public void Line(double x1, double y1, double x2, double y2, string stroke, double width) =>
                sb.Append($"<line x1=\"{N(x1)}\" y1=\"{N(y1)}\" x2=\"{N(x2)}\" y2=\"{N(y2)}\" stroke=\"{stroke}\" stroke-width=\"{N(width)}\"/>");
            public void Poly(IList<(double X, double Y)> points, string stroke, double width, string fill) =>
                sb.Append($"<{(fill == null ? "polyline" : "polygon")} points=\"{string.Join(" ", points.Select(q => N(q.X) + "," + N(q.Y)))}\" stroke=\"{Enc(stroke)}\" stroke-width=\"{N(width)}\" fill=\"{(fill == null ? "none" : Enc(fill))}\"{(fill == null ? "" : " fill-opacity=\"0.4\"")}/>");
            public void Circle(double cx, double cy, double r, string fill, string tip) =>
                sb.Append($"<circle cx=\"{N(cx)}\" cy=\"{N(cy)}\" r=\"{N(r)}\" fill=\"{Enc(fill)}\">{T(tip)}</circle>");
            public void Wedge(double cx, double cy, double r, double inner, double a0, double a1, string fill, string tip)
            {
                if (a1 - a0 >= 359.99) a1 = a0 + 359.99;
                double R(double a) => a * Math.PI / 180;
                var large = a1 - a0 > 180 ? 1 : 0;
                var d = $"M{N(cx + r * Math.Cos(R(a0)))},{N(cy + r * Math.Sin(R(a0)))} A{N(r)},{N(r)} 0 {large} 1 {N(cx + r * Math.Cos(R(a1)))},{N(cy + r * Math.Sin(R(a1)))} ";
                d += inner > 0
                    ? $"L{N(cx + inner * Math.Cos(R(a1)))},{N(cy + inner * Math.Sin(R(a1)))} A{N(inner)},{N(inner)} 0 {large} 0 {N(cx + inner * Math.Cos(R(a0)))},{N(cy + inner * Math.Sin(R(a0)))} Z"
                    : $"L{N(cx)},{N(cy)} Z";
                sb.Append($"<path d=\"{d}\" fill=\"{Enc(fill)}\" stroke=\"#fff\" stroke-width=\"1\">{T(tip)}</path>");
            }
            public void Text(double x, double y, string text, double size, string fill, string anchor, bool bold = false) =>
                sb.Append($"<text x=\"{N(x)}\" y=\"{N(y)}\" font-size=\"{N(size)}\" fill=\"{fill}\" text-anchor=\"{anchor}\" font-family=\"sans-serif\"{(bold ? " font-weight=\"600\"" : "")}>{Enc(text)}</text>");
        }

        sealed class SkiaSurface : IChartSurface
        {
            readonly SKCanvas c;
            public SkiaSurface(SKCanvas canvas) => c = canvas;
            static SKColor Col(string s) => SKColor.TryParse(s ?? "#000", out var col) ? col : s == "white" ? SKColors.White : SKColors.Gray;
            static SKPaint Fill(string color) => new() { Color = Col(color), IsAntialias = true, Style = SKPaintStyle.Fill };
            static SKPaint Stroke(string color, double w) => new() { Color = Col(color), IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = (float)w };

            public void Rect(double x, double y, double w, double h, string fill, string tip) { using var p = Fill(fill); c.DrawRect((float)x, (float)y, (float)w, (float)h, p); }
            public void Line(double x1, double y1, double x2, double y2, string stroke, double width) { using var p = Stroke(stroke, width); c.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, p); }
            public void Poly(IList<(double X, double Y)> points, string stroke, double width, string fill)
            {
                using var path = new SKPath();
                path.MoveTo((float)points[0].X, (float)points[0].Y);
                foreach (var q in points.Skip(1)) path.LineTo((float)q.X, (float)q.Y);
                if (fill != null) { path.Close(); using var f = Fill(fill); f.Color = f.Color.WithAlpha(100); c.DrawPath(path, f); }
                using var p = Stroke(stroke, width); c.DrawPath(path, p);
            }
            public void Circle(double cx, double cy, double r, string fill, string tip) { using var p = Fill(fill); c.DrawCircle((float)cx, (float)cy, (float)r, p); }
            public void Wedge(double cx, double cy, double r, double inner, double a0, double a1, string fill, string tip)
            {
                using var path = new SKPath();
                var outer = new SKRect((float)(cx - r), (float)(cy - r), (float)(cx + r), (float)(cy + r));
                if (inner > 0)
                {
                    var inn = new SKRect((float)(cx - inner), (float)(cy - inner), (float)(cx + inner), (float)(cy + inner));
                    path.ArcTo(outer, (float)a0, (float)(a1 - a0), true);
                    path.ArcTo(inn, (float)a1, (float)(a0 - a1), false);
                }
                else { path.MoveTo((float)cx, (float)cy); path.ArcTo(outer, (float)a0, (float)(a1 - a0), false); }
                path.Close();
                using var p = Fill(fill); c.DrawPath(path, p);
            }
            public void Text(double x, double y, string text, double size, string fill, string anchor, bool bold = false)
            {
                using var tf = SKTypeface.FromFamilyName("DejaVu Sans", bold ? SKFontStyle.Bold : SKFontStyle.Normal);
                using var font = new SKFont(tf, (float)size);
                using var p = Fill(fill);
                c.DrawText(text ?? "", (float)x, (float)y, anchor == "middle" ? SKTextAlign.Center : anchor == "end" ? SKTextAlign.Right : SKTextAlign.Left, font, p);
            }
        }
    }
}
