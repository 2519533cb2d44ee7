// Stand-in for Syncfusion.Blazor.Grids' SfGrid: parameters, reference methods and the data work behind the table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.Grids
{
    public partial class SfGrid<TValue>
    {
        [Parameter] public IEnumerable<TValue> DataSource { get; set; }
        [Parameter] public Query Query { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string ID { get; set; }
        [Parameter] public bool AllowPaging { get; set; }
        [Parameter] public bool AllowSorting { get; set; }
        [Parameter] public bool AllowSelection { get; set; } = true;
        [Parameter] public bool AllowTextWrap { get; set; }
        [Parameter] public bool AllowResizing { get; set; }
        [Parameter] public bool AllowReordering { get; set; }
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public bool AllowSearching { get; set; } = true;
        [Parameter] public bool AllowExcelExport { get; set; }
        [Parameter] public bool AllowPdfExport { get; set; }
        [Parameter] public bool EnableHover { get; set; } = true;
        [Parameter] public bool EnableStickyHeader { get; set; }
        [Parameter] public bool ShowColumnChooser { get; set; }
        [Parameter] public double RowHeight { get; set; }
        [Parameter] public string Height { get; set; }
        /// <summary>Toolbar item names ("Search", "ColumnChooser"), as a string array or list.</summary>
        [Parameter] public object Toolbar { get; set; }

        /// <summary>The selected records, in the order they were selected.</summary>
        public List<TValue> SelectedRecords { get; } = new();

        /// <summary>The records of the current page (all records when paging is off).</summary>
        public IEnumerable<object> CurrentViewData => PageOf(ProcessedData()).Cast<object>().ToList();

        int currentPage = 1;
        GridColumn sortColumn;
        bool sortAscending;
        Query lastQuery;
        readonly HashSet<object> expanded = new(ReferenceEqualityComparer.Instance);
        TValue editedOriginal, editedCopy, addedRecord;
        bool preventRender;

        string TableClass => "table align-middle table-row-dashed fs-6 gy-3 e-table" + (EnableHover ? " table-hover" : "") + (AllowTextWrap ? "" : " text-nowrap");

        string RowStyle => RowHeight > 0 ? $"height:{RowHeight.ToString(CultureInfo.InvariantCulture)}px" : null;

        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(Query, lastQuery)) currentPage = 1;
            lastQuery = Query;
        }

        protected override bool ShouldRender() => !preventRender;

        public void Dispose() => Disposed = true;

        // --- reference methods the pages call ---

        public Task Refresh(bool goToFirstPage = false)
        {
            if (goToFirstPage) currentPage = 1;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>Keeps the records where a search field (the search settings' Fields, else every shown column's)
        /// matches the key with the search settings' operator; an empty key shows all records.</summary>
        public Task SearchAsync(string searchString)
        {
            SearchKey = searchString;
            currentPage = 1;
            return InvokeAsync(StateHasChanged);
        }

        public Task<List<GridColumn>> GetVisibleColumnsAsync() => Task.FromResult(Columns.Where(c => c.IsShown).ToList());

        /// <summary>Selects the records at these positions of the grid's data (after query, search and sort).</summary>
        public Task SelectRowsAsync(int[] rowIndexes)
        {
            var all = ProcessedData();
            SelectedRecords.Clear();
            SelectedRecords.AddRange(rowIndexes.Where(i => i >= 0 && i < all.Count).Select(i => all[i]));
            return InvokeAsync(StateHasChanged);
        }

        public Task<int> GetRowIndexByPrimaryKeyAsync(object primaryKey)
        {
            var key = Columns.FirstOrDefault(c => c.IsPrimaryKey)?.Field;
            var view = PageOf(ProcessedData());
            return Task.FromResult(key == null ? -1 : view.FindIndex(r => DataOperations.Compare(DataOperations.GetValue(r, key), "equal", primaryKey, false, false)));
        }

        public void PreventRender(bool preventRender = true) => this.preventRender = preventRender;

        /// <summary>Opens an empty record for editing at the top of the table; saving adds it to the data source.</summary>
        public Task AddRecordAsync()
        {
            if (EditSettings?.AllowAdding != true) return Task.CompletedTask;
            SaveEdit();
            addedRecord = Activator.CreateInstance<TValue>();
            return InvokeAsync(StateHasChanged);
        }

        public Task EndEditAsync()
        {
            SaveEdit();
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>Removes from the data source the records whose field equals that of the given record.</summary>
        public Task DeleteRecordAsync(string fieldName, TValue data)
        {
            var key = DataOperations.GetValue(data, fieldName);
            if (DataSource is IList<TValue> list && !list.IsReadOnly)
                foreach (var record in list.Where(r => DataOperations.Compare(DataOperations.GetValue(r, fieldName), "equal", key, false, false)).ToList())
                    Remove(list, record);
            return InvokeAsync(StateHasChanged);
        }

        // --- data: query, search, sort, page ---

        List<TValue> ProcessedData()
        {
            IEnumerable<TValue> data = DataSource ?? Enumerable.Empty<TValue>();
            if (Query != null) data = Query.Apply(data);
            if (!string.IsNullOrEmpty(SearchKey))
            {
                var fields = SearchSettings?.Fields?.Length > 0
                    ? SearchSettings.Fields
                    : Columns.Where(c => c.IsShown && !string.IsNullOrEmpty(c.Field)).Select(c => c.Field).ToArray();
                var op = SearchSettings == null || SearchSettings.Operator == Operator.None ? "contains" : SearchSettings.Operator.ToString();
                data = new Query().Search(SearchKey, fields, op, SearchSettings?.IgnoreCase ?? true).Apply(data);
            }
            if (sortColumn != null)
            {
                var field = sortColumn.Field;
                Comparison<TValue> compare = (a, b) => DataOperations.CompareValues(DataOperations.GetValue(a, field), DataOperations.GetValue(b, field));
                var sorted = data.ToList();
                // A stable sort: equal values keep the data source's order.
                var order = sorted.Select((r, i) => (r, i)).ToList();
                order.Sort((x, y) => { var c = compare(x.r, y.r); return c != 0 ? (sortAscending ? c : -c) : x.i.CompareTo(y.i); });
                return order.Select(x => x.r).ToList();
            }
            return data.ToList();
        }

        List<TValue> PageOf(List<TValue> all)
        {
            if (!AllowPaging) return all;
            var pages = Math.Max(1, (all.Count + PageSize - 1) / PageSize);
            currentPage = Math.Clamp(currentPage, 1, pages);
            return all.Skip((currentPage - 1) * PageSize).Take(PageSize).ToList();
        }

        void GoToPage(int page) => currentPage = page;

        bool HasTool(string name) => Toolbar switch
        {
            string one => one == name,
            IEnumerable items => items.Cast<object>().Any(i => Equals(i?.ToString(), name)),
            _ => false
        };

        bool CanSort(GridColumn column) => AllowSorting && !string.IsNullOrEmpty(column.Field) && column.Type != ColumnType.CheckBox;

        /// <summary>A header click sorts ascending, then descending, then back to the data source's order.</summary>
        void SortBy(GridColumn column)
        {
            if (!CanSort(column)) return;
            // Only one sort column is kept here, unlike Syncfusion, which can sort by several
            // columns at once.
            if (sortColumn != column) { sortColumn = column; sortAscending = true; }
            else if (sortAscending) sortAscending = false;
            else sortColumn = null;
        }

        // --- selection and detail rows ---

        bool IsSelected(TValue record) => SelectedRecords.Contains(record);

        string RowClass(TValue record, bool editing) => "e-row" + (editing ? " e-editedrow" : "") + (IsSelected(record) ? " e-selected table-active" : "");

        void RowClicked(TValue record)
        {
            if (!AllowSelection) return;
            var multiple = SelectionSettings?.Type == SelectionType.Multiple || Columns.Any(c => c.Type == ColumnType.CheckBox);
            if (multiple) { ToggleSelect(record); return; }
            var was = IsSelected(record);
            SelectedRecords.Clear();
            if (!was) SelectedRecords.Add(record);
        }

        void ToggleSelect(TValue record)
        {
            if (!SelectedRecords.Remove(record)) SelectedRecords.Add(record);
        }

        void SelectAll(List<TValue> all)
        {
            var allSelected = all.Count > 0 && all.All(IsSelected);
            foreach (var record in all) SelectedRecords.Remove(record);
            if (!allSelected) SelectedRecords.AddRange(all);
        }

        void ToggleDetail(TValue record)
        {
            if (!expanded.Remove(record)) expanded.Add(record);
        }

        // --- editing: the row edits a copy of its record; saving copies it back ---

        static TValue Copy(TValue source)
        {
            var copy = Activator.CreateInstance<TValue>();
            CopyInto(source, copy);
            return copy;
        }

        static void CopyInto(TValue source, TValue target)
        {
            foreach (var property in typeof(TValue).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                property.SetValue(target, property.GetValue(source));
        }

        void StartEdit(TValue record)
        {
            if (EditSettings?.AllowEditing != true) return;
            SaveEdit();
            editedOriginal = record;
            editedCopy = Copy(record);
        }

        void SaveEdit()
        {
            if (addedRecord != null)
            {
                if (DataSource is IList<TValue> list && !list.IsReadOnly) list.Insert(0, addedRecord);
                addedRecord = default;
            }
            if (editedOriginal != null) CopyInto(editedCopy, editedOriginal);
            editedOriginal = editedCopy = default;
        }

        void CancelEdit()
        {
            addedRecord = editedOriginal = editedCopy = default;
        }

        void Remove(IList<TValue> list, TValue record)
        {
            list.Remove(record);
            SelectedRecords.Remove(record);
            expanded.Remove(record);
            if (ReferenceEquals(record, editedOriginal)) CancelEdit();
        }

        async Task CommandAsync(GridCommandColumn command, TValue record, bool isAdded)
        {
            if (Events is GridEvents<TValue> events && events.CommandClicked.HasDelegate)
            {
                var args = new CommandClickEventArgs<TValue> { CommandColumn = command, RowData = record };
                await events.CommandClicked.InvokeAsync(args);
            }
            switch (command.Type)
            {
                case CommandButtonType.Edit: StartEdit(record); break;
                case CommandButtonType.Save: SaveEdit(); break;
                case CommandButtonType.Cancel: CancelEdit(); break;
                case CommandButtonType.Delete:
                    if (isAdded) CancelEdit();
                    else if (EditSettings?.AllowDeleting == true && DataSource is IList<TValue> list && !list.IsReadOnly) Remove(list, record);
                    break;
            }
        }

        // --- cells ---

        static string ColumnStyle(GridColumn column)
        {
            var style = "";
            if (!string.IsNullOrEmpty(column.Width)) style += $"width:{Size(column.Width)};";
            if (!string.IsNullOrEmpty(column.MinWidth)) style += $"min-width:{Size(column.MinWidth)};";
            if (column.TextAlign != TextAlign.Left) style += $"text-align:{column.TextAlign.ToString().ToLowerInvariant()};";
            return style.Length == 0 ? null : style;
        }

        static string Size(string value) => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? value + "px" : value;

        /// <summary>The field's value as the column shows it: with the column's Format in the app's culture.</summary>
        static string Display(GridColumn column, object record)
        {
            var value = DataOperations.GetValue(record, column.Field);
            if (value is IFormattable formattable && !string.IsNullOrEmpty(column.Format))
            {
                try { return formattable.ToString(column.Format, CultureInfo.CurrentCulture); }
                catch (FormatException) { }
            }
            return DataOperations.ToText(value);
        }

        static string CellClass(GridEvents<TValue> events, GridColumn column, TValue record)
        {
            if (events?.QueryCellInfo == null) return null;
            var args = new QueryCellInfoEventArgs<TValue> { Column = column, Data = record, Cell = new CellDOM() };
            events.QueryCellInfo(args);
            return args.Cell.Classes.Count == 0 ? null : string.Join(" ", args.Cell.Classes.Select(c => c.Trim()));
        }

        static string Aggregate(GridAggregateColumn summary, List<TValue> all)
        {
            var values = all.Select(r => DataOperations.GetValue(r, summary.Field)).Where(v => v != null).ToList();
            var numbers = values.Where(v => v is IConvertible && v is not string).Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)).ToList();
            // Any type besides these five throws here, unlike Syncfusion, which also computes
            // TrueCount, FalseCount and Custom aggregates.
            object result = summary.Type switch
            {
                AggregateType.Sum => numbers.Sum(),
                AggregateType.Average => numbers.Count == 0 ? 0m : numbers.Average(),
                AggregateType.Max => numbers.Count == 0 ? null : numbers.Max(),
                AggregateType.Min => numbers.Count == 0 ? null : numbers.Min(),
                AggregateType.Count => values.Count,
                _ => throw new NotSupportedException($"Aggregate {summary.Type} is not supported.")
            };
            return result is IFormattable f && !string.IsNullOrEmpty(summary.Format) ? f.ToString(summary.Format, CultureInfo.CurrentCulture) : result?.ToString();
        }

        RenderFragment Cell(GridColumn column, TValue record, bool editing, bool isAdded) => builder =>
        {
            if (column.Type == ColumnType.CheckBox)
            {
                builder.OpenElement(0, "input");
                builder.AddAttribute(1, "type", "checkbox");
                builder.AddAttribute(2, "class", "form-check-input");
                builder.AddAttribute(3, "checked", IsSelected(record));
                builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToggleSelect(record)));
                builder.AddEventStopPropagationAttribute(5, "onclick", true);
                builder.CloseElement();
            }
            else if (column.Commands.Count > 0)
            {
                foreach (var command in column.Commands.Where(c => editing == (c.Type is CommandButtonType.Save or CommandButtonType.Cancel)))
                {
                    builder.OpenElement(10, "button");
                    builder.SetKey(command);
                    builder.AddAttribute(11, "type", "button");
                    builder.AddAttribute(12, "class", $"btn btn-sm btn-light me-1 e-{command.Type.ToString().ToLowerInvariant()} {command.ButtonOption?.CssClass}");
                    builder.AddAttribute(13, "title", command.Type.ToString());
                    builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CommandAsync(command, record, isAdded)));
                    builder.AddEventStopPropagationAttribute(15, "onclick", true);
                    builder.OpenElement(16, "span");
                    builder.AddAttribute(17, "class", command.ButtonOption?.IconCss);
                    builder.CloseElement();
                    builder.AddContent(18, command.Type.ToString());
                    builder.CloseElement();
                }
            }
            else if (editing && column.EditTemplate != null)
            {
                builder.AddContent(20, column.EditTemplate(record));
            }
            else if (editing && !column.IsPrimaryKey && (isAdded ? column.AllowAdding : column.AllowEditing) && !string.IsNullOrEmpty(column.Field) && !column.Field.Contains('.'))
            {
                builder.OpenElement(30, "input");
                builder.AddAttribute(31, "class", "form-control form-control-sm");
                builder.AddAttribute(32, "value", Display(new GridColumn { Field = column.Field }, record));
                builder.AddAttribute(33, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetField(record, column.Field, e.Value?.ToString())));
                builder.CloseElement();
            }
            else if (column.Template != null)
            {
                builder.AddContent(40, column.Template(record));
            }
            else
            {
                builder.AddContent(50, Display(column, record));
            }
        };

        static void SetField(TValue record, string field, string text)
        {
            var property = typeof(TValue).GetProperty(field);
            if (property == null || !property.CanWrite) return;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object value = null;
            if (!string.IsNullOrEmpty(text))
                value = type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.CurrentCulture)
                    : type.IsEnum ? Enum.Parse(type, text)
                    : Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            else if (type == typeof(string)) value = text;
            property.SetValue(record, value);
        }
    }
}
