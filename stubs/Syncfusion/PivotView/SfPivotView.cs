// Stand-in for the Syncfusion Blazor pivot view component (Syncfusion.Blazor.PivotView.SfPivotView): computes a pivot
// table from its data source settings (rows and columns grouped by their fields, custom groups and date formats, filters,
// values summed, sub and grand totals) and shows it as an HTML table or as an SVG chart of the same numbers; exports the
// table to Excel (handed to the page's ExcelExportStream through JavaScript), to PDF and the chart to PNG/JPEG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Grids;

namespace Syncfusion.Blazor.PivotView
{
    internal sealed class PivotHeaderCell { public string Text, Toggle; public int ColSpan = 1, RowSpan = 1; public bool Expanded; }

    internal sealed class PivotGridRow
    {
        public string Label, Toggle;
        public int Depth;
        public bool Expanded, Grand, Leaf;
        public List<double?> Values = new();
    }

    /// <summary>The table as shown: header rows (the first cell is the corner) and body rows.</summary>
    internal sealed class PivotGrid
    {
        public List<List<PivotHeaderCell>> Header = new();
        public List<PivotGridRow> Rows = new();
        public List<PivotViewFormatSetting> ColumnFormats = new();
        // Data columns that belong in a chart: (series name, column index) of the first value on non-total columns.
        public List<(string Name, int Index)> ChartColumns = new();
    }

    [CascadingTypeParameter(nameof(TValue))]
    public class SfPivotView<TValue> : ComponentBase, ISettingsHost
    {
        [Inject] IJSRuntime JS { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string Width { get; set; }
        /// <summary>
        /// Height is accepted but never applied; only Width and MinHeight reach the style, unlike
        /// Syncfusion's pivot view, which sizes itself to Height.
        /// </summary>
        [Parameter] public string Height { get; set; }
        [Parameter] public string MinHeight { get; set; }
        [Parameter] public string Target { get; set; }
        [Parameter] public bool ShowToolbar { get; set; }
        [Parameter] public List<ToolbarItems> Toolbar { get; set; }
        /// <summary>
        /// ShowFieldList and ShowGroupingBar draw nothing in this stub, unlike Syncfusion's pivot
        /// view, which shows a field list and a grouping bar for them.
        /// </summary>
        [Parameter] public bool ShowFieldList { get; set; }
        [Parameter] public bool ShowGroupingBar { get; set; }
        [Parameter] public bool ShowFieldSearch { get; set; }
        [Parameter] public bool ShowTooltip { get; set; }
        [Parameter] public bool AllowExcelExport { get; set; }
        [Parameter] public bool AllowPdfExport { get; set; }
        /// <summary>
        /// AllowCalculatedField, AllowConditionalFormatting and AllowNumberFormatting add no
        /// dialogs or options here, unlike Syncfusion's pivot view, which offers those features
        /// when they are set.
        /// </summary>
        [Parameter] public bool AllowCalculatedField { get; set; }
        [Parameter] public bool AllowConditionalFormatting { get; set; }
        [Parameter] public bool AllowNumberFormatting { get; set; }
        [Parameter] public bool AllowGrouping { get; set; }
        [Parameter] public bool AllowDrillThrough { get; set; }
        [Parameter] public bool AllowDeferLayoutUpdate { get; set; }
        /// <summary>
        /// EnableVirtualization is ignored and every row is rendered, unlike Syncfusion's pivot
        /// view, which renders only the rows in view when it is set.
        /// </summary>
        [Parameter] public bool EnableVirtualization { get; set; }
        [Parameter] public bool EnableValueSorting { get; set; }

        List<object> ISettingsHost.Parts { get; } = new();
        List<object> Parts => ((ISettingsHost)this).Parts;
        readonly HashSet<string> toggled = new();
        bool? showChart;
        string drawn;

        /// <summary>The data source settings as the pages last gave them; pages set and clear its FilterSettings.</summary>
        public PivotViewDataSourceSettings<TValue> DataSourceSettings => Parts.OfType<PivotViewDataSourceSettings<TValue>>().FirstOrDefault();

        string Signature() => string.Join("|", Parts.OfType<PivotPart>().Select(p => p.Signature()));

        int redraws;
        protected override void OnParametersSet() => redraws = 0;

        protected override void OnAfterRender(bool firstRender)
        {
            // The settings components receive their values after the pivot has drawn; draw again when they changed
            // (a few times at most, should their values differ at every render).
            if (redraws < 3 && Signature() != drawn) { redraws++; StateHasChanged(); }
        }

        // ---------------------------------------------------------------- computing

        sealed class Level
        {
            public string Name, Caption;
            public PivotViewFormatSetting Format;
            public Dictionary<string, string> Groups; // custom group level: member -> group name
        }

        sealed class Node
        {
            public string Label, Path;
            public object Sort;
            public int Depth;
            public readonly List<Node> Children = new();
            public readonly Dictionary<string, Node> ByLabel = new();
        }

        const char Sep = '\u001f';

        PivotViewFormatSetting FormatOf(string name) => Parts.OfType<PivotViewFormatSetting>().FirstOrDefault(f => f.Name == name);

        List<Level> Levels<TField>() where TField : PivotFieldPart
        {
            var levels = new List<Level>();
            foreach (var f in Parts.OfType<TField>())
            {
                var group = Parts.OfType<PivotViewGroupSetting>().FirstOrDefault(g => g.Name == f.Name && g.Type == GroupType.Custom && g.CustomGroups.Count > 0);
                if (group != null)
                    levels.Add(new Level
                    {
                        Name = f.Name, Caption = group.Caption ?? f.Caption ?? f.Name,
                        Groups = group.CustomGroups.SelectMany(g => (g.Items ?? Array.Empty<string>()).Select(i => (i, g.GroupName))).GroupBy(x => x.i).ToDictionary(x => x.Key, x => x.First().GroupName)
                    });
                levels.Add(new Level { Name = f.Name, Caption = f.Caption ?? f.Name, Format = FormatOf(f.Name) });
            }
            return levels;
        }

        static string Member(object raw, PivotViewFormatSetting format)
        {
            if (raw == null) return "(Blank)";
            if (format?.Format != null && raw is IFormattable f && (format.Type != null || raw is DateTime || raw is DateTimeOffset))
                return f.ToString(format.Format, CultureInfo.CurrentCulture);
            return raw.ToString();
        }

        static string Label(object record, Level level, out object sort)
        {
            var raw = ChartPainter.Read(record, level.Name);
            var label = Member(raw, level.Format);
            sort = raw;
            if (level.Groups == null) return label;
            label = level.Groups.TryGetValue(Member(raw, null), out var g) ? g : Member(raw, null);
            sort = label;
            return label;
        }

        bool Kept(object record, IEnumerable<PivotViewFilterSetting> filters)
        {
            foreach (var f in filters)
            {
                if (f?.Items == null || f.Items.Length == 0 || f.Name == null) continue;
                var member = Member(ChartPainter.Read(record, f.Name), FormatOf(f.Name));
                var listed = f.Items.Contains(member);
                if (f.Type == FilterType.Include ? !listed : listed) return false;
            }
            return true;
        }

        bool IsExpanded(string key) => (DataSourceSettings?.ExpandAll ?? false) ^ toggled.Contains(key);

        internal PivotGrid Compute()
        {
            var settings = DataSourceSettings;
            var rows = Levels<PivotViewRow>();
            var cols = Levels<PivotViewColumn>();
            var values = Parts.OfType<PivotViewValue>().ToList();
            var sorting = settings?.EnableSorting ?? true;
            var rowRoot = new Node { Path = "" };
            var colRoot = new Node { Path = "" };
            var cells = new Dictionary<(string, string), double?[]>();

            foreach (var record in (settings?.DataSource ?? Enumerable.Empty<TValue>()).Cast<object>())
            {
                if (!Kept(record, settings.FilterSettings ?? new())) continue;
                var rowPaths = Insert(rowRoot, rows, record);
                var colPaths = Insert(colRoot, cols, record);
                foreach (var r in rowPaths)
                    foreach (var c in colPaths)
                    {
                        if (!cells.TryGetValue((r, c), out var sums)) cells[(r, c)] = sums = new double?[values.Count];
                        for (int v = 0; v < values.Count; v++)
                        {
                            var n = ChartPainter.Number(ChartPainter.Read(record, values[v].Name));
                            if (n != null) sums[v] = (sums[v] ?? 0) + n;
                        }
                    }
            }
            if (sorting) { Sort(rowRoot); Sort(colRoot); }

            var grid = new PivotGrid();
            // Column leaves: collapsed members, expanded members' children followed by the member's total, the grand total.
            var leaves = new List<(Node Node, bool Total, bool Grand)>();
            void Walk(Node n)
            {
                foreach (var c in n.Children)
                {
                    if (c.Children.Count > 0 && IsExpanded("c" + c.Path)) { Walk(c); leaves.Add((c, true, false)); }
                    else leaves.Add((c, false, false));
                }
            }
            if (cols.Count == 0) leaves.Add((colRoot, false, false));
            else
            {
                Walk(colRoot);
                if (settings?.ShowColumnGrandTotals ?? true) leaves.Add((colRoot, false, true));
            }

            var depth = cols.Count == 0 || leaves.Count == 0 ? 0 : leaves.Max(l => l.Grand ? 1 : l.Node.Depth);
            var headerRows = depth + 1;
            grid.Header.Add(new List<PivotHeaderCell> { new() { Text = "", RowSpan = headerRows } });
            for (int level = 1; level <= depth; level++)
            {
                var row = level == 1 ? grid.Header[0] : new List<PivotHeaderCell>();
                if (level > 1) grid.Header.Add(row);
                string lastKey = null;
                for (int i = 0; i < leaves.Count; i++)
                {
                    var (node, total, grand) = leaves[i];
                    string text, key, toggle = null;
                    var rowSpan = 1;
                    // A header that ends above the last level spans the levels below it.
                    if (grand ? level > 1 : node.Depth < level) { lastKey = null; continue; }
                    if (grand) { text = "Grand Total"; key = "grand"; rowSpan = depth; }
                    else
                    {
                        var at = Ancestor(node, level);
                        var own = at == node;
                        text = own && total ? at.Label + " Total" : at.Label;
                        key = at.Path + (own && total ? "#t" : "");
                        if (own) rowSpan = depth - level + 1;
                        // A collapsed member shows "+", an expanded one "-" over its children; its total column none.
                        if (own ? !total && node.Children.Count > 0 : true) toggle = "c" + at.Path;
                    }
                    if (key == lastKey) row[^1].ColSpan += Math.Max(1, values.Count);
                    else row.Add(new PivotHeaderCell { Text = text, ColSpan = Math.Max(1, values.Count), RowSpan = rowSpan, Toggle = toggle, Expanded = toggle != null && IsExpanded(toggle) });
                    lastKey = key;
                }
            }
            var valueRow = depth == 0 ? grid.Header[0] : new List<PivotHeaderCell>();
            if (depth > 0) grid.Header.Add(valueRow);
            foreach (var leaf in leaves)
                foreach (var v in values)
                {
                    valueRow.Add(new PivotHeaderCell { Text = v.Caption ?? v.Name });
                    grid.ColumnFormats.Add(FormatOf(v.Name));
                }
            if (values.Count > 0)
                for (int i = 0; i < leaves.Count; i++)
                    if (!leaves[i].Total && !leaves[i].Grand)
                        grid.ChartColumns.Add((cols.Count == 0 ? values[0].Caption ?? values[0].Name : string.Join(" - ", Ancestors(leaves[i].Node)), i * values.Count));

            void AddRow(Node n, bool grand)
            {
                var expanded = !grand && n.Children.Count > 0 && IsExpanded("r" + n.Path);
                var row = new PivotGridRow
                {
                    Label = grand ? "Grand Total" : n.Label, Depth = n.Depth, Grand = grand, Expanded = expanded,
                    Toggle = !grand && n.Children.Count > 0 ? "r" + n.Path : null, Leaf = !grand && !expanded
                };
                foreach (var (c, _, _) in leaves)
                {
                    cells.TryGetValue((n.Path, c.Path), out var sums);
                    for (int v = 0; v < values.Count; v++) row.Values.Add(sums?[v]);
                }
                grid.Rows.Add(row);
                if (expanded) foreach (var child in n.Children) AddRow(child, false);
            }
            if (rows.Count == 0) AddRow(rowRoot, true);
            else
            {
                foreach (var n in rowRoot.Children) AddRow(n, false);
                AddRow(rowRoot, true);
            }
            return grid;
        }

        /// <summary>Adds the record's members under root, level by level; returns the paths it counts in ("" = total).</summary>
        static List<string> Insert(Node root, List<Level> levels, object record)
        {
            var paths = new List<string> { "" };
            var node = root;
            foreach (var level in levels)
            {
                var label = Label(record, level, out var sort);
                if (!node.ByLabel.TryGetValue(label, out var child))
                {
                    child = new Node { Label = label, Sort = sort, Depth = node.Depth + 1, Path = node.Path.Length == 0 ? label : node.Path + Sep + label };
                    node.ByLabel[label] = child;
                    node.Children.Add(child);
                }
                node = child;
                paths.Add(node.Path);
            }
            return paths;
        }

        static void Sort(Node n)
        {
            n.Children.Sort((a, b) =>
            {
                try { return Comparer<object>.Default.Compare(a.Sort, b.Sort); }
                catch (ArgumentException) { return string.Compare(a.Label, b.Label, StringComparison.CurrentCulture); }
            });
            foreach (var c in n.Children) Sort(c);
        }

        static Node Ancestor(Node n, int depth)
        {
            // Rebuilt from the path: labels up to the given depth.
            if (n.Depth == depth) return n;
            var parts = n.Path.Split(Sep);
            return new Node { Label = parts[depth - 1], Path = string.Join(Sep, parts.Take(depth)), Depth = depth };
        }

        static IEnumerable<string> Ancestors(Node n) => n.Path.Split(Sep);

        internal ChartPlot ChartPlot(PivotGrid grid)
        {
            var series = Parts.OfType<PivotChartSeries>().FirstOrDefault();
            var type = series?.Type ?? ChartSeriesType.Column;
            var labels = Parts.OfType<PivotChartMarkerDataLabel>().FirstOrDefault()?.Visible == true;
            var value = Parts.OfType<PivotViewValue>().FirstOrDefault();
            var format = value == null ? null : FormatOf(value.Name);
            var rows = grid.Rows.Where(r => r.Leaf && !r.Grand).ToList();
            var plot = new ChartPlot
            {
                Title = Parts.OfType<PivotChartSettings>().FirstOrDefault()?.Title,
                YTitle = value?.Caption ?? value?.Name,
                YFormat = format?.Format,
                Categories = rows.Select(r => r.Label).ToList(),
                Legend = true,
                Pie = type is ChartSeriesType.Pie or ChartSeriesType.Doughnut or ChartSeriesType.Funnel or ChartSeriesType.Pyramid,
                InnerRadius = type == ChartSeriesType.Doughnut ? 0.5 : 0,
                Width = 800, Height = 400
            };
            foreach (var (name, index) in grid.ChartColumns)
            {
                var ps = new PlotSeries { Name = name, Kind = type == ChartSeriesType.Line ? "Line" : type == ChartSeriesType.Area ? "Area" : "Column", Marker = type == ChartSeriesType.Line ? "Circle" : null };
                foreach (var r in rows)
                {
                    var v = r.Values[index];
                    ps.Values.Add(v);
                    ps.Colors.Add(null);
                    ps.Labels.Add(labels && v != null ? PivotExport.Text(v, format) : null);
                    ps.Tips.Add($"{r.Label} - {name}: {PivotExport.Text(v, format)}");
                }
                plot.Series.Add(ps);
                if (plot.Pie) break;
            }
            return plot;
        }

        // ---------------------------------------------------------------- drawing

        bool ChartShown()
        {
            var display = Parts.OfType<PivotViewDisplayOption>().FirstOrDefault();
            if (display == null || display.View == View.Table) return false;
            if (display.View == View.Chart) return true;
            return showChart ?? display.Primary == Primary.Chart;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-pivotview sf-pivot");
            builder.AddAttribute(2, "style", $"width:{Width ?? "100%"};min-height:{MinHeight ?? "auto"}");
            builder.OpenComponent<CascadingValue<ISettingsHost>>(3);
            builder.AddComponentParameter(4, "Value", (ISettingsHost)this);
            builder.AddComponentParameter(5, "IsFixed", true);
            builder.AddComponentParameter(6, "ChildContent", ChildContent);
            builder.CloseComponent();

            drawn = Signature();
            var grid = Compute();
            var display = Parts.OfType<PivotViewDisplayOption>().FirstOrDefault();
            // Only Grid, Chart and Export buttons are drawn, and only when both views are on,
            // unlike Syncfusion's pivot view, which draws its toolbar whenever ShowToolbar is set
            // and includes the other listed items.
            if (ShowToolbar && display?.View == View.Both && Toolbar != null)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "sf-pivot-toolbar mb-2");
                foreach (var (item, chart) in new[] { (ToolbarItems.Grid, false), (ToolbarItems.Chart, true) })
                {
                    if (!Toolbar.Contains(item)) continue;
                    builder.OpenElement(12, "button");
                    builder.SetKey(item);
                    builder.AddAttribute(13, "type", "button");
                    builder.AddAttribute(14, "class", "btn btn-sm me-2 " + (ChartShown() == chart ? "btn-primary" : "btn-light"));
                    builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showChart = chart));
                    builder.AddContent(16, chart ? "Chart" : "Grid");
                    builder.CloseElement();
                }
                // The toolbar's Export downloads the table in the browser.
                if (Toolbar.Contains(ToolbarItems.Export))
                    foreach (var (excel, allowed) in new[] { (true, AllowExcelExport), (false, AllowPdfExport) })
                    {
                        if (!allowed) continue;
                        builder.OpenElement(17, "button");
                        builder.SetKey(excel ? "excel" : "pdf");
                        builder.AddAttribute(18, "type", "button");
                        builder.AddAttribute(19, "class", "btn btn-sm btn-light me-2");
                        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadAsync(excel)));
                        builder.AddContent(21, excel ? "Export to Excel" : "Export to PDF");
                        builder.CloseElement();
                    }
                builder.CloseElement();
            }

            if (ChartShown())
            {
                builder.AddMarkupContent(20, "<div class=\"sf-pivot-chart\">" + ChartPainter.Svg(ChartPlot(grid)) + "</div>");
            }
            else RenderTable(builder, grid);
            builder.CloseElement();
        }

        void RenderTable(RenderTreeBuilder b, PivotGrid grid)
        {
            var gs = Parts.OfType<PivotViewGridSettings>().FirstOrDefault();
            b.OpenElement(30, "div");
            b.AddAttribute(31, "class", "sf-pivot-table table-responsive");
            b.OpenElement(32, "table");
            b.AddAttribute(33, "class", "table table-bordered table-sm e-pivot-table");
            b.OpenElement(34, "thead");
            foreach (var header in grid.Header)
            {
                b.OpenElement(35, "tr");
                foreach (var cell in header)
                {
                    b.OpenElement(36, "th");
                    if (cell.ColSpan > 1) b.AddAttribute(37, "colspan", cell.ColSpan);
                    if (cell.RowSpan > 1) b.AddAttribute(38, "rowspan", cell.RowSpan);
                    b.AddAttribute(39, "class", "e-columnsheader");
                    Toggle(b, 40, cell.Toggle, cell.Expanded);
                    b.AddContent(41, cell.Text);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(50, "tbody");
            foreach (var row in grid.Rows)
            {
                b.OpenElement(51, "tr");
                if (row.Grand) b.AddAttribute(52, "class", "fw-bold e-gtot");
                if (gs != null) b.AddAttribute(53, "style", $"height:{gs.RowHeight.ToString(CultureInfo.InvariantCulture)}px");
                b.OpenElement(54, "th");
                b.AddAttribute(55, "class", "e-rowsheader");
                b.AddAttribute(56, "style", $"padding-left:{(Math.Max(0, row.Depth - 1) * 16 + 6)}px");
                Toggle(b, 57, row.Toggle, row.Expanded);
                b.AddContent(58, row.Label);
                b.CloseElement();
                for (int i = 0; i < row.Values.Count; i++)
                {
                    b.OpenElement(59, "td");
                    b.AddAttribute(60, "class", "e-valuescontent text-end");
                    if (gs != null) b.AddAttribute(61, "style", $"min-width:{gs.ColumnWidth.ToString(CultureInfo.InvariantCulture)}px");
                    b.AddContent(62, PivotExport.Text(row.Values[i], grid.ColumnFormats[i]));
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        void Toggle(RenderTreeBuilder b, int seq, string key, bool expanded)
        {
            if (key == null) return;
            b.OpenElement(seq, "span");
            b.AddAttribute(seq + 1, "role", "button");
            b.AddAttribute(seq + 2, "class", "e-expand me-1");
            b.AddAttribute(seq + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { if (!toggled.Remove(key)) toggled.Add(key); }));
            b.AddContent(seq + 4, expanded ? "\u2212" : "+");
            b.CloseElement();
        }

        // ---------------------------------------------------------------- exports

        void Completed(string fileName) => Parts.OfType<PivotViewEvents<TValue>>().FirstOrDefault()?.ExportCompleted?.Invoke(fileName);

        /// <summary>Writes the table (under the header rows of the properties) to an Excel workbook and hands it, as base64,
        /// to the page's [JSInvokable] ExcelExportStream through the reference the page gave GLOBAL.SetDotnetReference.</summary>
        public async Task ExportToExcelAsync(ExcelExportProperties excelExportProperties = null, bool isMultipleExport = false, object workbook = null, bool isBlazorHostedApp = true, bool isBase64 = false)
        {
            var bytes = PivotExport.Excel(Compute(), excelExportProperties);
            // The host page keeps the reference each page registers (GLOBAL.SetDotnetReference) and calls its ExcelExportStream.
            await JS.InvokeVoidAsync("GLOBAL.ExcelExportStream", Convert.ToBase64String(bytes));
            Completed(excelExportProperties?.FileName ?? "Export");
        }

        async Task DownloadAsync(bool excel)
        {
            var name = excel ? "Export.xlsx" : "Export.pdf";
            var bytes = excel ? PivotExport.Excel(Compute(), null) : PivotExport.Pdf(Compute(), null, null).ToArray();
            await JS.InvokeVoidAsync("sfStandIn.download", name, Convert.ToBase64String(bytes));
            Completed(name);
        }

        public Task ExportToExcelAsync(bool isMultipleExport, ExcelExportProperties excelExportProperties) =>
            ExportToExcelAsync(excelExportProperties, isMultipleExport);

        /// <summary>The table as a PDF document; with isMultipleExport the chart follows on its own page.</summary>
        public Task<MemoryStream> ExportToPdfAsync(PdfExportProperties pdfExportProperties = null, bool isMultipleExport = false, bool asMemoryStream = true)
        {
            var grid = Compute();
            var chart = isMultipleExport ? ChartPainter.Image(ChartPlot(grid), ExportType.PNG) : null;
            var stream = PivotExport.Pdf(grid, pdfExportProperties, chart);
            Completed(pdfExportProperties?.FileName ?? "Export");
            return Task.FromResult(stream);
        }

        /// <summary>The chart as a base64 PNG or JPEG image.</summary>
        public Task<string> ExportToChartAsync(ExportType type = ExportType.PNG, string fileName = "Chart", object orientation = null, bool allowDownload = false)
        {
            var image = ChartPainter.Image(ChartPlot(Compute()), type);
            Completed(fileName);
            return Task.FromResult(Convert.ToBase64String(image));
        }
    }
}
