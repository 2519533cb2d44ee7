// Stand-in for Syncfusion.Blazor.Navigations: the parts of SfTab (items, headers, animation settings), the
// toolbar item, the stepper's steps and event arguments, and the enums the pages set.
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations
{
    public enum ContentLoad { Dynamic }
    public enum HeaderPosition { Top, Bottom, Left, Right }
    public enum OverflowMode { Scrollable, Popup }
    public enum ItemType { Button, Input }

    /// <summary>A container that only renders its children (TabItems, StepperSteps, animation settings).</summary>
    public abstract class ChildContentHolder : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class TabItems : ChildContentHolder { }
    public class TabAnimationSettings : ChildContentHolder { }
    public class StepperSteps : ChildContentHolder { }

    /// <summary>Tab switches are shown without animation here; the effect is accepted.</summary>
    public class TabAnimationPrevious : ComponentBase { [Parameter] public AnimationEffect Effect { get; set; } }
    public class TabAnimationNext : ComponentBase { [Parameter] public AnimationEffect Effect { get; set; } }

    /// <summary>One tab: its header (a TabHeader in ChildContent) and the content shown while it is selected.</summary>
    public class TabItem : ComponentBase, IDisposable
    {
        [CascadingParameter] SfTab Tab { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public RenderFragment ContentTemplate { get; set; }
        internal string HeaderText;

        protected override void OnInitialized() => Tab?.Add(this);
        internal void SetHeader(string text) { HeaderText = text; Tab?.Refresh(); }
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<TabItem>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
        public void Dispose() => Tab?.Remove(this);
    }

    public class TabHeader : ComponentBase
    {
        [CascadingParameter] TabItem Item { get; set; }
        [Parameter] public string Text { get; set; }
        protected override void OnParametersSet() { if (Item != null && Item.HeaderText != Text) Item.SetHeader(Text); }
    }

    public class ToolbarItem : ComponentBase
    {
        [Parameter] public ItemType Type { get; set; }
        [Parameter] public RenderFragment Template { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-toolbar-item");
            builder.AddContent(2, Template);
            builder.CloseElement();
        }
    }

    public class StepperStep : ComponentBase, IDisposable
    {
        [CascadingParameter] SfStepper Stepper { get; set; }
        protected override void OnInitialized() => Stepper?.Add(this);
        public void Dispose() => Stepper?.Remove(this);
    }

    public class StepperChangedEventArgs
    {
        public int ActiveStep { get; set; }
    }

    /// <summary>Raised before the active step changes.</summary>
    public class StepperChangeEventArgs : StepperChangedEventArgs
    {
    }
}
