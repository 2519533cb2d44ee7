// Stand-in for the settings components nested in the Syncfusion Blazor pivot view (Syncfusion.Blazor.PivotView):
// data source, rows, columns, values, filters, formats, custom groups, display, grid, chart and events. Each one
// registers itself with the pivot, which reads their values when it computes and draws its table or chart.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.PivotView
{
    /// <summary>A settings component nested in a pivot view.</summary>
    public abstract class PivotPart : SettingsPart
    {
        /// <summary>The values this part gives the pivot, to tell when the pivot must compute again.</summary>
        internal virtual string Signature() => GetType().Name;
    }

    public class PivotViewDisplayOption : PivotPart
    {
        [Parameter] public Primary Primary { get; set; }
        [Parameter] public View View { get; set; }
        internal override string Signature() => $"display {Primary} {View}";
    }

    public class PivotViewDataSourceSettings<TValue> : PivotPart
    {
        [Parameter] public IEnumerable<TValue> DataSource { get; set; }
        [Parameter] public bool ExpandAll { get; set; }
        [Parameter] public bool EnableSorting { get; set; } = true;
        [Parameter] public bool ShowColumnGrandTotals { get; set; } = true;
        /// <summary>Set by the pages (not a parameter): records whose members are not kept are left out of the table.</summary>
        public List<PivotViewFilterSetting> FilterSettings { get; set; } = new();

        internal override string Signature() =>
            $"data {System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(DataSource)} {DataSource?.Count()} {ExpandAll} {EnableSorting} {ShowColumnGrandTotals} " +
            string.Join(";", (FilterSettings ?? new()).Select(f => $"{f.Name}:{f.Type}:{(f.Items == null ? "-" : string.Join(",", f.Items))}"));
    }

    public class PivotViewColumns : PivotPart { }
    public class PivotViewRows : PivotPart { }
    public class PivotViewValues : PivotPart { }
    public class PivotViewFormatSettings : PivotPart { }
    public class PivotViewGroupSettings : PivotPart { }
    public class PivotViewCustomGroups : PivotPart { }

    /// <summary>A field of the pivot's rows, columns or values.</summary>
    public abstract class PivotFieldPart : PivotPart
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public string Caption { get; set; }
        internal override string Signature() => $"{GetType().Name} {Name} {Caption}";
    }

    public class PivotViewColumn : PivotFieldPart { }
    public class PivotViewRow : PivotFieldPart { }
    public class PivotViewValue : PivotFieldPart { }

    public class PivotViewFormatSetting : PivotPart
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public FormatType? Type { get; set; }
        [Parameter] public bool UseGrouping { get; set; } = true;
        internal override string Signature() => $"format {Name} {Format} {Type} {UseGrouping}";
    }

    /// <summary>Custom grouping of a field's members: the members listed in a group are shown under the group's name.</summary>
    public class PivotViewGroupSetting : PivotPart
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public GroupType Type { get; set; }
        internal readonly List<PivotViewCustomGroup> CustomGroups = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<PivotViewGroupSetting>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }

        internal override string Signature() =>
            $"group {Name} {Caption} {Type} " + string.Join(";", CustomGroups.Select(g => g.GroupName + ":" + string.Join(",", g.Items ?? Array.Empty<string>())));
    }

    public class PivotViewCustomGroup : PivotPart
    {
        [CascadingParameter] internal PivotViewGroupSetting Group { get; set; }
        [Parameter] public string GroupName { get; set; }
        [Parameter] public string[] Items { get; set; }

        protected override void OnInitialized() { base.OnInitialized(); Group?.CustomGroups.Add(this); }
        internal override string Signature() => $"custom {GroupName} {string.Join(",", Items ?? Array.Empty<string>())}";
    }

    public class PivotViewGridSettings : PivotPart
    {
        [Parameter] public double ColumnWidth { get; set; } = 110;
        [Parameter] public double RowHeight { get; set; } = 36;
        [Parameter] public bool AllowSelection { get; set; }
        internal override string Signature() => $"grid {ColumnWidth} {RowHeight}";
    }

    public class PivotViewSelectionSettings : PivotPart
    {
        [Parameter] public Syncfusion.Blazor.Grids.SelectionMode Mode { get; set; }
        [Parameter] public PivotTableSelectionType Type { get; set; }
        [Parameter] public PivotCellSelectionMode CellSelectionMode { get; set; }
    }

    public class PivotChartSettings : PivotPart
    {
        [Parameter] public string Title { get; set; }
        internal override string Signature() => $"chart {Title}";
    }

    public class PivotChartSeries : PivotPart
    {
        [Parameter] public ChartSeriesType Type { get; set; } = ChartSeriesType.Column;
        internal override string Signature() => $"series {Type}";
    }

    public class PivotChartPrimaryYAxis : PivotPart { }

    public class PivotChartPrimaryYAxisBorder : PivotPart
    {
        // The pages pass a plain int (0).
        [Parameter] public int Width { get; set; }
    }

    public class PivotChartMarkerSettings : PivotPart { }

    public class PivotChartMarkerDataLabel : PivotPart
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public string Fill { get; set; }
        [Parameter] public LabelPosition Position { get; set; }
        internal override string Signature() => $"label {Visible}";
    }

    public class PivotViewEvents<TValue> : PivotPart
    {
        /// <summary>Called after each export with the export's file name (the pages pass a plain delegate).</summary>
        [Parameter] public Action<object> ExportCompleted { get; set; }
    }
}
