// Stand-in for Syncfusion.Blazor.Grids' SfGrid: the part shared with the non-generic child components (columns and
// settings register here; the generic SfGrid<TValue> draws the table from them).
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Grids
{
    public abstract class SfGridBase : ComponentBase
    {
        internal List<GridColumn> Columns { get; } = new();
        internal List<GridAggregate> Aggregates { get; } = new();
        internal GridSearchSettings SearchSettings { get; set; }
        internal string SearchKey { get; set; }
        internal int PageSize { get; set; } = 12;
        internal RenderFragment<object> RowTemplate { get; set; }
        internal RenderFragment<object> DetailTemplate { get; set; }
        internal GridEditSettings EditSettings { get; set; }
        internal GridSelectionSettings SelectionSettings { get; set; }
        internal object Events { get; set; }
        protected bool Disposed { get; set; }

        internal void AddColumn(GridColumn column)
        {
            Columns.Add(column);
            Redraw();
        }

        internal void RemoveColumn(GridColumn column) => Columns.Remove(column);

        /// <summary>Draws the table again once a child's settings changed.</summary>
        internal void Redraw()
        {
            if (!Disposed) StateHasChanged();
        }
    }
}
