// Stand-in for Syncfusion.Blazor.SfPdfViewer: the viewer shows the document it is given (a data: URL) in the browser's
// own PDF viewer, with a link to download it.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.SfPdfViewer
{
    public class SfPdfViewer2 : ComponentBase, IDisposable
    {
        string document;

        [Parameter] public string DownloadFileName { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        public async Task LoadAsync(string document, string password)
        {
            this.document = document;
            await InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
            if (document == null) return;
            builder.OpenElement(1, "iframe");
            builder.AddAttribute(2, "class", "e-pdfviewer");
            builder.AddAttribute(3, "title", DownloadFileName);
            builder.AddAttribute(4, "src", document);
            builder.AddAttribute(5, "style", "width:100%;height:75vh;border:0");
            builder.CloseElement();
            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "href", document);
            builder.AddAttribute(8, "download", (DownloadFileName ?? "document") + ".pdf");
            builder.AddContent(9, "Download");
            builder.CloseElement();
        }

        public void Dispose() => document = null;
    }

    /// <summary>The viewer's print events; printing happens in the browser's viewer, which reports none.</summary>
    public class PdfViewerEvents : ComponentBase
    {
        [Parameter] public EventCallback<PrintStartEventArgs> PrintStart { get; set; }
        [Parameter] public EventCallback<PrintEndEventArgs> PrintEnd { get; set; }
    }

    public class PrintStartEventArgs { }
    public class PrintEndEventArgs { }
}
