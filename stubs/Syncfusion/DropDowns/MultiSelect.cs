// Stand-in for Syncfusion.Blazor.DropDowns: the multi-select's events, field settings, change arguments and modes.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>
    /// Lacks Syncfusion's Delimiter mode.
    /// </summary>
    public enum VisualMode { Default, Box, CheckBox }

    public class MultiSelectChangeEventArgs<TValue>
    {
        public TValue Value { get; set; }
    }

    public class MultiSelectFieldSettings : DropDownListFieldSettings { }

    public class MultiSelectEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter] SfMultiSelect<TValue, TItem> Parent { get; set; }
        [Parameter] public EventCallback<MultiSelectChangeEventArgs<TValue>> ValueChange { get; set; }
        protected override void OnInitialized() { if (Parent != null) Parent.Events = this; }
    }
}
