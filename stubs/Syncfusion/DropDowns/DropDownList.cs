// Stand-in for Syncfusion.Blazor.DropDowns: the drop-down list, combo box and auto-complete (all drawn by
// SfDropDownBase), their field settings, templates and events, and the change event arguments.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.DropDowns
{
    [CascadingTypeParameter(nameof(TValue))]
    [CascadingTypeParameter(nameof(TItem))]
    public class SfDropDownList<TValue, TItem> : SfDropDownBase<TValue, TItem>
    {
        [Parameter] public FloatLabelType FloatLabelType { get; set; }
        protected override bool FloatLabel => FloatLabelType == FloatLabelType.Always;
    }

    [CascadingTypeParameter(nameof(TValue))]
    [CascadingTypeParameter(nameof(TItem))]
    public class SfComboBox<TValue, TItem> : SfDropDownBase<TValue, TItem>
    {
        /// <summary>A typed text that matches no item is kept as the value.</summary>
        [Parameter] public bool AllowCustom { get; set; } = true;
        protected override bool Editable => true;
        protected override bool CustomValues => AllowCustom;
    }

    [CascadingTypeParameter(nameof(TValue))]
    [CascadingTypeParameter(nameof(TItem))]
    public class SfAutoComplete<TValue, TItem> : SfDropDownBase<TValue, TItem>
    {
        [Parameter] public FilterType FilterType { get; set; } = FilterType.Contains;
        [Parameter] public bool ShowPopupButton { get; set; }
        protected override bool Editable => true;
        protected override bool CustomValues => true;
        protected override bool PopupButton => ShowPopupButton;
        /// <summary>
        /// EndsWith gets no branch of its own here and falls to the base filter, unlike Syncfusion,
        /// which matches the end of the text.
        /// </summary>
        protected override bool MatchesFilter(string text) => FilterType == FilterType.StartsWith
            ? text.StartsWith(FilterText, StringComparison.CurrentCultureIgnoreCase)
            : base.MatchesFilter(text);
    }

    public enum FilterType { StartsWith, EndsWith, Contains }

    /// <summary>Raised after the user changes the value: the new value and the item it came from (null for a typed value).</summary>
    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue Value { get; set; }
        public TItem ItemData { get; set; }
        public bool Cancel { get; set; }
    }

    public class DropDownListFieldSettings : ComponentBase
    {
        [CascadingParameter] IDropDownFields Parent { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string Value { get; set; }
        protected override void OnParametersSet() => Parent?.SetFields(Text, Value);
    }

    public class ComboBoxFieldSettings : DropDownListFieldSettings { }

    public class DropDownListTemplates<TItem> : ComponentBase
    {
        [CascadingParameter] IDropDownTemplates<TItem> Parent { get; set; }
        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }
        [Parameter] public RenderFragment<TItem> ValueTemplate { get; set; }
        bool registered;
        protected override void OnParametersSet()
        {
            Parent?.SetTemplates(ItemTemplate, ValueTemplate, !registered);
            registered = true;
        }
    }

    public class DropDownListEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter] SfDropDownBase<TValue, TItem> Parent { get; set; }
        /// <summary>Public: pages also raise it by hand (custObj.ValueChange.InvokeAsync).</summary>
        [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
        [Parameter] public EventCallback<object> Created { get; set; }
        protected override void OnInitialized() { if (Parent != null) Parent.Events = this; }
        protected override Task OnAfterRenderAsync(bool firstRender) => firstRender ? Created.InvokeAsync(null) : Task.CompletedTask;
    }

    public class AutoCompleteEvents<TValue, TItem> : DropDownListEvents<TValue, TItem> { }
}
