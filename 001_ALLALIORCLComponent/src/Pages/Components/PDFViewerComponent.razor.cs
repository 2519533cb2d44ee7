/*
 * Builds by hand a Blazor component that shows a Syncfusion PDF viewer inside a modal dialog that
 * starts hidden. The render tree captures references to the dialog and the viewer. When the dialog
 * opens, the bytes held in memoryStream are loaded into the viewer as a base64 data URL, so
 * memoryStream must be set before the dialog is shown. LoadViewer loads a stream that is passed
 * in, in the same way, then requests a re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SfPdfViewer;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace ALLALIO.RCLComponent.Pages.Components
{
	[Microsoft.AspNetCore.Authorization.Authorize]
	public class PDFViewerComponent : ComponentBase, IDisposable
	{
		public SfDialog Dialog;
		public SfPdfViewer2 Viewer { get; set; }
		public MemoryStream memoryStream { get; set; }

		public bool Render { get; set; }

		[Parameter]
		public string DocumentPath { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<SfDialog>(0);
			builder.AddAttribute(1, "Target", "#target");
			builder.AddAttribute(2, "Width", "100%");
			builder.AddAttribute(3, "Visible", false);
			builder.AddAttribute(4, "IsModal", true);
			builder.AddAttribute(5, "ShowCloseIcon", true);
			builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildDialogContent);
			builder.AddComponentReferenceCapture(17, component => Dialog = (SfDialog)component);
			builder.CloseComponent();
		}

		private void BuildDialogContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<SfPdfViewer2>(7);
			builder.AddAttribute(8, "DownloadFileName", "Invoice");
			builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildViewerEvents);
			// Viewer stays null until the dialog content has rendered, so LoadViewer and OnOpen
			// depend on this capture having run.
			builder.AddComponentReferenceCapture(13, component => Viewer = (SfPdfViewer2)component);
			builder.CloseComponent();
			builder.AddMarkupContent(14, "\r\n\t");
			builder.OpenComponent<DialogEvents>(15);
			builder.AddAttribute(16, "OnOpen", EventCallback.Factory.Create<BeforeOpenEventArgs>(this, OnOpen));
			builder.CloseComponent();
		}

		private void BuildViewerEvents(RenderTreeBuilder builder)
		{
			builder.OpenComponent<PdfViewerEvents>(10);
			builder.AddAttribute(11, "PrintEnd", EventCallback.Factory.Create<PrintEndEventArgs>(this, PrintEnds));
			builder.AddAttribute(12, "PrintStart", EventCallback.Factory.Create<PrintStartEventArgs>(this, PrintStarts));
			builder.CloseComponent();
		}

		public async void OnOpen(BeforeOpenEventArgs args)
		{

			// ToArray copies the whole buffer whatever the stream's Position is; every 3 bytes
			// become 4 base64 characters.
			string base64 = Convert.ToBase64String(memoryStream.ToArray());
			await Viewer.LoadAsync("data:application/pdf;base64," + base64, null);
		}



		public async Task LoadViewer(MemoryStream stream)
		{
			string base64 = Convert.ToBase64String(stream.ToArray());
			await Viewer.LoadAsync("data:application/pdf;base64," + base64, null);
			StateHasChanged();
		}

		public async void PrintStarts(PrintStartEventArgs args)
		{
		}
		public async void PrintEnds(PrintEndEventArgs args)
		{

		}


		/// <summary>
		/// Explicit implementation, so Dispose is reachable only through IDisposable, which Blazor
		/// calls when it removes the component.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (Viewer != null)
			{
				Viewer.Dispose();
			}
		}

	}
}
