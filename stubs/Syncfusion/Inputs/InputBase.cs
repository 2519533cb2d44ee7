// Stand-in for Syncfusion.Blazor.Inputs: value binding shared by the text, masked and numeric boxes, the change
// event arguments, the float-label setting and the numeric box's events.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Syncfusion.Blazor.Inputs
{
    public enum FloatLabelType { Never, Always, Auto }

    /// <summary>Raised after the value changed.</summary>
    public class ChangeEventArgs<T>
    {
        public T Value { get; set; }
    }

    /// <summary>Value, ValueChanged and ValueExpression (what @bind-Value passes); attributes that are no parameter go on the input.</summary>
    public abstract class SfInputValueBase<TValue> : ComponentBase
    {
        [CascadingParameter] EditContext EditContext { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool Readonly { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string ID { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> AdditionalAttributes { get; set; }

        /// <summary>Sets the page's field, tells the edit form, then returns whether the value changed.</summary>
        protected async Task<bool> SetValue(TValue value)
        {
            if (EqualityComparer<TValue>.Default.Equals(value, Value)) { StateHasChanged(); return false; }
            Value = value;
            await ValueChanged.InvokeAsync(value);
            if (EditContext != null && ValueExpression != null)
                EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
            return true;
        }
    }

    public class NumericTextBoxEvents<TValue> : ComponentBase
    {
        [CascadingParameter] SfNumericTextBox<TValue> Parent { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TValue>> ValueChange { get; set; }
        protected override void OnInitialized() { if (Parent != null) Parent.Events = this; }
    }
}
