// Stand-in for the Syncfusion Blazor chart components (Syncfusion.Blazor.Charts): SfChart and SfAccumulationChart with
// the child settings the pages nest in them. Each chart reads its series' DataSource through XName/YName and draws
// plain SVG (ChartDrawing.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts
{
    /// <summary>A settings component nested in a chart.</summary>
    public abstract class ChartPart : SettingsPart { }

    /// <summary>Shared render cycle of SfChart and SfAccumulationChart: children first, then the SVG, redrawn when the
    /// settings the children gave differ from the ones drawn.</summary>
    public abstract class ChartHostComponent : ComponentBase, ISettingsHost
    {
        List<object> ISettingsHost.Parts { get; } = new();
        internal List<object> Parts => ((ISettingsHost)this).Parts;
        string drawn;

        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string SubTitle { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> OtherAttributes { get; set; }

        internal abstract ChartPlot Plot();

        string Markup() => ChartPainter.Svg(Plot());

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-chart");
            builder.OpenComponent<CascadingValue<ISettingsHost>>(2);
            builder.AddComponentParameter(3, "Value", (ISettingsHost)this);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            drawn = Markup();
            builder.AddMarkupContent(6, drawn);
            builder.CloseElement();
        }

        int redraws;
        protected override void OnParametersSet() => redraws = 0;

        protected override void OnAfterRender(bool firstRender)
        {
            // The nested settings receive their values after this component has drawn; draw again when they changed
            // (a few times at most, should their values differ at every render).
            if (redraws < 3 && Markup() != drawn) { redraws++; StateHasChanged(); }
        }
    }

    public class SfChart : ChartHostComponent
    {
        internal override ChartPlot Plot()
        {
            var x = Parts.OfType<ChartPrimaryXAxis>().FirstOrDefault();
            var y = Parts.OfType<ChartPrimaryYAxis>().FirstOrDefault();
            var tooltip = Parts.OfType<ChartTooltipSettings>().FirstOrDefault();
            var legend = Parts.OfType<ChartLegendSettings>().FirstOrDefault();
            var series = Parts.OfType<ChartSeries>().ToList();
            var plot = new ChartPlot { Title = Title, SubTitle = SubTitle, YTitle = y?.Title, YFormat = y?.LabelFormat ?? y?.Format, Legend = legend?.Visible == true };
            var isDate = x != null && x.ValueType != ValueType.Category;
            // A date axis without a format labels its points by its interval.
            var xFormat = x?.LabelFormat ?? x?.Format ?? (!isDate ? null : x.IntervalType switch { IntervalType.Years => "yyyy", IntervalType.Months => "MMM yyyy", _ => "d" });

            // Categories: every x value of every series, by first appearance (by value on a date axis).
            var keys = new List<(object Raw, string Label)>();
            var rows = series.Select(s => ChartPainter.Items(s.DataSource).Select(item => (Item: item, X: ChartPainter.Read(item, s.XName))).ToList()).ToList();
            foreach (var r in rows)
                foreach (var (_, raw) in r)
                {
                    var label = Label(raw, xFormat);
                    if (!keys.Any(k => Equals(k.Raw, raw) || (!isDate && k.Label == label))) keys.Add((raw, label));
                }
            if (isDate) keys = keys.OrderBy(k => k.Raw as IComparable == null ? 0 : 1).ThenBy(k => k.Raw).ToList();
            plot.Categories = keys.Select(k => k.Label).ToList();

            for (int i = 0; i < series.Count; i++)
            {
                var s = series[i];
                // Only Line and Area keep their shape in this stub; every other series type,
                // spline, bar and stacking ones included, is drawn as a column, whereas Syncfusion
                // draws each type as its own kind of series.
                var ps = new PlotSeries
                {
                    Name = s.Name, LineWidth = s.Width > 0 ? s.Width : 2,
                    Kind = s.Type == ChartSeriesType.Line ? "Line" : s.Type == ChartSeriesType.Area ? "Area" : "Column",
                    Marker = s.Marker?.Visible == true ? s.Marker.Shape.ToString() : null,
                    MarkerSize = s.Marker?.Width > 0 ? s.Marker.Width : 6
                };
                foreach (var _ in keys) { ps.Values.Add(null); ps.Colors.Add(null); ps.Labels.Add(null); ps.Tips.Add(null); }
                foreach (var (item, raw) in rows[i])
                {
                    var k = keys.FindIndex(c => Equals(c.Raw, raw) || (!isDate && c.Label == Label(raw, xFormat)));
                    var v = ChartPainter.Number(ChartPainter.Read(item, s.YName));
                    ps.Values[k] = (ps.Values[k] ?? 0) + (v ?? 0);
                    ps.Colors[k] = ChartPainter.Read(item, s.PointColorMapping)?.ToString();
                    var yText = ChartPainter.Format(ps.Values[k].Value, s.DataLabel?.Format ?? y?.LabelFormat ?? y?.Format);
                    if (s.DataLabel?.Visible == true) ps.Labels[k] = yText;
                    // With no ChartTooltipSettings at all this stub still gives every point a
                    // tooltip; in Syncfusion the tooltip stays off until the settings enable it.
                    if (tooltip?.Enable != false)
                        ps.Tips[k] = ChartPainter.Tip(tooltip?.Format, keys[k].Label, yText, ChartPainter.Read(item, s.TooltipMappingName)?.ToString());
                }
                plot.Series.Add(ps);
            }
            return plot;
        }

        static string Label(object raw, string format) =>
            raw is IFormattable f && !string.IsNullOrEmpty(format) ? f.ToString(format, null) : raw?.ToString() ?? "";
    }

    public class ChartArea : ChartPart { }
    public class ChartAreaBorder : ChartPart { [Parameter] public double Width { get; set; } [Parameter] public string Color { get; set; } }
    public class ChartAxisMajorGridLines : ChartPart { [Parameter] public double Width { get; set; } }
    public class ChartAxisLineStyle : ChartPart { [Parameter] public double Width { get; set; } }
    public class ChartAxisMajorTickLines : ChartPart { [Parameter] public double Width { get; set; } }

    public class ChartPrimaryXAxis : ChartPart
    {
        [Parameter] public ValueType ValueType { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public string LabelFormat { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public EdgeLabelPlacement EdgeLabelPlacement { get; set; }
        [Parameter] public double Interval { get; set; }
        [Parameter] public IntervalType IntervalType { get; set; }
        [Parameter] public LabelIntersectAction LabelIntersectAction { get; set; }
        [Parameter] public double LabelRotation { get; set; }
    }

    public class ChartPrimaryYAxis : ChartPart
    {
        [Parameter] public string Title { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public string LabelFormat { get; set; }
        [Parameter] public double Interval { get; set; }
        [Parameter] public IntervalType IntervalType { get; set; }
    }

    public class ChartSeriesCollection : ChartPart { }

    public class ChartSeries : ChartPart
    {
        [Parameter] public object DataSource { get; set; }
        [Parameter] public string XName { get; set; }
        [Parameter] public string YName { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public ChartSeriesType Type { get; set; }
        /// <summary>
        /// ColumnSpacing, ColumnWidth and Opacity are taken but never drawn in this stub, unlike
        /// Syncfusion, which applies them to the series.
        /// </summary>
        [Parameter] public double ColumnSpacing { get; set; }
        [Parameter] public double ColumnWidth { get; set; }
        [Parameter] public double Opacity { get; set; } = 1;
        [Parameter] public double Width { get; set; } = 2;
        [Parameter] public string TooltipMappingName { get; set; }
        [Parameter] public string PointColorMapping { get; set; }

        internal ChartMarker Marker;
        internal ChartDataLabel DataLabel;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ChartSeries>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public class ChartMarker : ChartPart
    {
        [CascadingParameter] internal ChartSeries Series { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public bool IsFilled { get; set; }
        [Parameter] public double Width { get; set; } = 5;
        [Parameter] public double Height { get; set; } = 5;
        [Parameter] public ChartShape Shape { get; set; }
        protected override void OnInitialized() { base.OnInitialized(); if (Series != null) Series.Marker = this; }
    }

    public class ChartDataLabel : ChartPart
    {
        [CascadingParameter] internal ChartSeries Series { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public LabelPosition Position { get; set; }
        [Parameter] public string Format { get; set; }
        protected override void OnInitialized() { base.OnInitialized(); if (Series != null) Series.DataLabel = this; }
    }

    public class ChartDataLabelFont : ChartPart
    {
        [Parameter] public string Color { get; set; }
        [Parameter] public string FontWeight { get; set; }
        [Parameter] public string Size { get; set; }
    }

    public class ChartTooltipSettings : ChartPart
    {
        [Parameter] public bool Enable { get; set; }
        [Parameter] public bool Shared { get; set; }
        [Parameter] public string Header { get; set; }
        [Parameter] public string Format { get; set; }
    }

    public class ChartLegendSettings : ChartPart
    {
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool EnableHighlight { get; set; }
    }

    /// <summary>Pie and doughnut chart of its (first) series.</summary>
    public class SfAccumulationChart : ChartHostComponent
    {
        [Parameter] public bool EnableAnimation { get; set; }
        [Parameter] public bool EnableBorderOnMouseMove { get; set; }
        [Parameter] public bool EnableSmartLabels { get; set; }

        internal override ChartPlot Plot()
        {
            var s = Parts.OfType<AccumulationChartSeries>().FirstOrDefault();
            var tooltip = Parts.OfType<AccumulationChartTooltipSettings>().FirstOrDefault();
            var legend = Parts.OfType<AccumulationChartLegendSettings>().FirstOrDefault();
            // The pie is always drawn at a fixed 400 by 350 in this stub, whereas Syncfusion's
            // chart takes its container's width by default.
            var plot = new ChartPlot { Title = Title, SubTitle = SubTitle, Pie = true, Legend = legend?.Visible ?? true, Width = 400, Height = 350 };
            if (s == null) return plot;
            plot.Radius = Percent(s.Radius, 0.8);
            plot.InnerRadius = Percent(s.InnerRadius, 0);
            plot.StartAngle = s.StartAngle;
            if (s.Explode) { plot.ExplodeIndex = (int)s.ExplodeIndex; plot.ExplodeOffset = Percent(s.ExplodeOffset, 0.1); }
            var ps = new PlotSeries { Name = s.Name };
            foreach (var item in ChartPainter.Items(s.DataSource))
            {
                var x = ChartPainter.Read(item, s.XName)?.ToString() ?? "";
                var v = ChartPainter.Number(ChartPainter.Read(item, s.YName)) ?? 0;
                var yText = ChartPainter.Format(v, s.DataLabel?.Format);
                plot.Categories.Add(x);
                ps.Values.Add(v);
                ps.Colors.Add(ChartPainter.Read(item, s.PointColorMapping)?.ToString());
                ps.Labels.Add(s.DataLabel?.Visible == true
                    ? (s.DataLabel.Name != null ? ChartPainter.Read(item, s.DataLabel.Name)?.ToString() : null) ?? yText
                    : null);
                // As in SfChart, points get tooltips here when no tooltip settings exist, unlike
                // Syncfusion, where the tooltip is off by default.
                ps.Tips.Add(tooltip?.Enable != false ? ChartPainter.Tip(tooltip?.Format, x, yText, null) : null);
            }
            plot.Series.Add(ps);
            return plot;
        }

        static double Percent(string s, double fallback) =>
            double.TryParse(s?.TrimEnd('%'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var p) ? p / 100 : fallback;
    }

    public class AccumulationChartSeriesCollection : ChartPart { }

    public class AccumulationChartSeries : ChartPart
    {
        [Parameter] public object DataSource { get; set; }
        [Parameter] public string XName { get; set; }
        [Parameter] public string YName { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public string Radius { get; set; } = "80%";
        [Parameter] public string InnerRadius { get; set; } = "0%";
        [Parameter] public string ExplodeOffset { get; set; } = "10%";
        [Parameter] public double StartAngle { get; set; }
        [Parameter] public bool Explode { get; set; }
        [Parameter] public double ExplodeIndex { get; set; }
        [Parameter] public string PointColorMapping { get; set; }

        internal AccumulationDataLabelSettings DataLabel;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<AccumulationChartSeries>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public class AccumulationDataLabelSettings : ChartPart
    {
        [CascadingParameter] internal AccumulationChartSeries Series { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public AccumulationLabelPosition Position { get; set; }
        protected override void OnInitialized() { base.OnInitialized(); if (Series != null) Series.DataLabel = this; }
    }

    public class AccumulationChartDataLabelFont : ChartPart
    {
        [Parameter] public string Size { get; set; }
        [Parameter] public string FontWeight { get; set; }
    }

    public class AccumulationChartTooltipSettings : ChartPart
    {
        [Parameter] public bool Enable { get; set; }
        [Parameter] public string Header { get; set; }
        [Parameter] public string Format { get; set; }
    }

    public class AccumulationChartLegendSettings : ChartPart
    {
        [Parameter] public bool Visible { get; set; } = true;
    }
}
