using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using maui = Microsoft.Maui;
using Microsoft.JSInterop;

namespace ALLALIO.AppUI;

/// <summary>
/// Renders nothing; the override leaves the render tree empty.
/// </summary>
public class Main : ComponentBase {
	protected override void BuildRenderTree(RenderTreeBuilder __builder) {
	}
}
