// Stand-in for Syncfusion.Blazor.DropDowns: the state shared by the drop-down list, combo box, auto-complete and
// multi-select (data source, field settings, Query, filter text, the open popup, value binding).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>Lets the field-settings children (which know no type arguments) tell their list which fields to show.</summary>
    public interface IDropDownFields { void SetFields(string text, string value); }

    /// <summary>Lets DropDownListTemplates&lt;TItem&gt; hand its templates to the list of the same item type.</summary>
    public interface IDropDownTemplates<TItem> { void SetTemplates(RenderFragment<TItem> itemTemplate, RenderFragment<TItem> valueTemplate, bool first); }

    public abstract class DropDownCore<TValue, TItem> : ComponentBase, IDropDownFields, IDropDownTemplates<TItem>
    {
        [CascadingParameter] EditContext EditContext { get; set; }

        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public bool ShowClearButton { get; set; }
        [Parameter] public bool Readonly { get; set; }
        [Parameter] public string PopupWidth { get; set; }
        [Parameter] public string ID { get; set; }
        [Parameter] public Query Query { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected string TextField, ValueField;
        protected RenderFragment<TItem> ItemTemplate, ValueTemplate;
        protected bool IsOpen, Typing;
        protected string FilterText = "";

        void IDropDownFields.SetFields(string text, string value)
        {
            if (TextField == text && ValueField == value) return;
            TextField = text; ValueField = value;
            StateHasChanged();
        }

        void IDropDownTemplates<TItem>.SetTemplates(RenderFragment<TItem> itemTemplate, RenderFragment<TItem> valueTemplate, bool first)
        {
            ItemTemplate = itemTemplate; ValueTemplate = valueTemplate;
            if (first) StateHasChanged();
        }

        /// <summary>The items the popup offers: the data source, narrowed by Query and then by the typed filter text.</summary>
        protected IEnumerable<TItem> SourceItems()
        {
            var items = DataSource ?? Enumerable.Empty<TItem>();
            return Query == null ? items : Query.Apply(items);
        }

        protected IEnumerable<TItem> VisibleItems()
        {
            var items = SourceItems();
            if (string.IsNullOrEmpty(FilterText)) return items;
            return items.Where(i => MatchesFilter(ItemText(i) ?? ""));
        }

        protected virtual bool MatchesFilter(string text) => text.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase);

        protected string ItemText(TItem item) =>
            item is null ? null : DataOperations.ToText(string.IsNullOrEmpty(TextField) || item is string ? item : DataOperations.GetValue(item, TextField));

        protected object ItemValue(TItem item) =>
            item is null ? null : string.IsNullOrEmpty(ValueField) || item is string ? item : DataOperations.GetValue(item, ValueField);

        protected bool HasValue(TValue value) => value is not null && !(value is string s && s.Length == 0);

        /// <summary>Converts an item's value (or typed text) to the type the page binds.</summary>
        protected static T ConvertTo<T>(object value)
        {
            if (value is null) return default;
            if (value is T t) return t;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value is string s && string.IsNullOrWhiteSpace(s) && target != typeof(string)) return default;
            return (T)Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        protected void Toggle()
        {
            if (Readonly) return;
            IsOpen = !IsOpen;
            FilterText = ""; Typing = false;
        }

        protected void Close() { IsOpen = false; FilterText = ""; Typing = false; }

        protected void OnFilterInput(ChangeEventArgs e) { FilterText = e.Value?.ToString() ?? ""; IsOpen = Typing = true; }

        /// <summary>Sets the bound value: the page's field first, then the edit form learns the field changed.</summary>
        protected async Task SetValue(TValue value)
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
            if (EditContext != null && ValueExpression != null)
                EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }
    }
}
