// Stand-in for the Syncfusion Blazor components' nested settings tags (the chart's and the pivot view's): each one
// registers itself with the component it is nested in, which reads their values when it draws.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor
{
    /// <summary>A component that collects its nested settings (it cascades itself to them).</summary>
    internal interface ISettingsHost
    {
        List<object> Parts { get; }
    }

    /// <summary>A settings component nested in a chart or pivot view: it registers itself with it and renders its children.</summary>
    public abstract class SettingsPart : ComponentBase, IDisposable
    {
        [CascadingParameter] internal ISettingsHost Host { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void OnInitialized() => Host?.Parts.Add(this);
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
        public void Dispose() => Host?.Parts.Remove(this);
    }
}
