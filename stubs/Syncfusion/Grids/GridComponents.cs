// Stand-in for Syncfusion.Blazor.Grids' child components: columns, command columns, search/page/edit/selection settings,
// templates, events and aggregates. They render nothing themselves (except their child content) and hand their
// settings to the grid they sit in, which draws the table.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Grids
{
    /// <summary>A settings component of a grid: renders only its child content.</summary>
    public abstract class GridChildBase : ComponentBase
    {
        [CascadingParameter] internal SfGridBase Grid { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class GridColumns : GridChildBase { }

    public class GridColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfGridBase Grid { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string HeaderText { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string MinWidth { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public ColumnType Type { get; set; }
        [Parameter] public TextAlign TextAlign { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool IsPrimaryKey { get; set; }
        [Parameter] public ClipMode ClipMode { get; set; }
        [Parameter] public bool AutoFit { get; set; }
        [Parameter] public bool AllowEditing { get; set; } = true;
        [Parameter] public bool AllowAdding { get; set; } = true;
        [Parameter] public EditType EditType { get; set; }
        [Parameter] public RenderFragment<object> Template { get; set; }
        [Parameter] public RenderFragment<object> EditTemplate { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal List<GridCommandColumn> Commands { get; } = new();
        internal bool HiddenByChooser { get; set; }
        internal bool IsShown => Visible && !HiddenByChooser;
        string shape;

        protected override void OnInitialized() => Grid?.AddColumn(this);

        protected override void OnParametersSet()
        {
            // The grid draws the table from these values: redraw it when one changes (not for templates, which are
            // new delegates on every render of the page).
            var now = $"{Field}|{HeaderText}|{Width}|{Format}|{Type}|{TextAlign}|{Visible}|{IsPrimaryKey}|{AllowEditing}|{Template == null}|{EditTemplate == null}";
            if (shape != null && shape != now) Grid?.Redraw();
            shape = now;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ChildContent == null) return;
            builder.OpenComponent<CascadingValue<GridColumn>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }

        public void Dispose() => Grid?.RemoveColumn(this);
    }

    public class GridCommandColumns : GridChildBase { }

    public class GridCommandColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] GridColumn Column { get; set; }
        [Parameter] public CommandButtonType Type { get; set; }
        [Parameter] public CommandButtonOptions ButtonOption { get; set; }

        protected override void OnInitialized()
        {
            if (Column == null) return;
            Column.Commands.Add(this);
            Column.Grid?.Redraw();
        }

        public void Dispose() => Column?.Commands.Remove(this);
    }

    public class GridSearchSettings : GridChildBase
    {
        [Parameter] public string[] Fields { get; set; }
        [Parameter] public Operator Operator { get; set; } = Operator.Contains;
        [Parameter] public string Key { get; set; }
        [Parameter] public bool IgnoreCase { get; set; } = true;
        string shape;

        protected override void OnParametersSet()
        {
            var now = $"{string.Join(",", Fields ?? Array.Empty<string>())}|{Operator}|{Key}|{IgnoreCase}";
            if (shape == now || Grid == null) return;
            shape = now;
            Grid.SearchSettings = this;
            Grid.SearchKey = Key;
            Grid.Redraw();
        }
    }

    public class GridPageSettings : GridChildBase
    {
        [Parameter] public int PageSize { get; set; } = 12;

        protected override void OnParametersSet()
        {
            if (Grid == null || Grid.PageSize == PageSize) return;
            Grid.PageSize = PageSize;
            Grid.Redraw();
        }
    }

    public class GridTemplates : GridChildBase
    {
        [Parameter] public RenderFragment<object> RowTemplate { get; set; }
        [Parameter] public RenderFragment<object> DetailTemplate { get; set; }

        protected override void OnParametersSet()
        {
            if (Grid == null) return;
            var redraw = (Grid.RowTemplate == null) != (RowTemplate == null) || (Grid.DetailTemplate == null) != (DetailTemplate == null);
            Grid.RowTemplate = RowTemplate;
            Grid.DetailTemplate = DetailTemplate;
            if (redraw) Grid.Redraw();
        }
    }

    public class GridEditSettings : GridChildBase
    {
        [Parameter] public bool AllowAdding { get; set; }
        [Parameter] public bool AllowEditing { get; set; }
        [Parameter] public bool AllowDeleting { get; set; }
        [Parameter] public bool ShowDeleteConfirmDialog { get; set; }
        [Parameter] public EditMode Mode { get; set; }

        protected override void OnParametersSet()
        {
            if (Grid != null) Grid.EditSettings = this;
        }
    }

    public class GridSelectionSettings : GridChildBase
    {
        [Parameter] public SelectionMode Mode { get; set; }
        [Parameter] public SelectionType Type { get; set; }
        [Parameter] public bool PersistSelection { get; set; }

        protected override void OnParametersSet()
        {
            if (Grid != null) Grid.SelectionSettings = this;
        }
    }

    public class GridEvents<TValue> : GridChildBase
    {
        [Parameter] public EventCallback<CommandClickEventArgs<TValue>> CommandClicked { get; set; }
        // Called while the grid draws each cell, so a plain delegate: an EventCallback would re-render the page, and
        // with it the grid, for every cell.
        [Parameter] public Action<QueryCellInfoEventArgs<TValue>> QueryCellInfo { get; set; }

        protected override void OnParametersSet()
        {
            if (Grid != null) Grid.Events = this;
        }
    }

    public class GridAggregates : GridChildBase { }

    /// <summary>One footer row of the grid.</summary>
    public class GridAggregate : GridChildBase, IDisposable
    {
        internal List<GridAggregateColumn> Columns { get; } = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<GridAggregate>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }

        protected override void OnInitialized() => Grid?.Aggregates.Add(this);
        public void Dispose() => Grid?.Aggregates.Remove(this);
    }

    public class GridAggregateColumns : GridChildBase { }

    public class GridAggregateColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] GridAggregate Row { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public AggregateType Type { get; set; }
        [Parameter] public string Format { get; set; }

        protected override void OnInitialized()
        {
            Row?.Columns.Add(this);
            Row?.Grid?.Redraw();
        }

        public void Dispose() => Row?.Columns.Remove(this);
    }
}
