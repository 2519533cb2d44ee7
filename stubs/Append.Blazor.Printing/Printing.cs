// Stand-in for Append.Blazor.Printing (not to be had here): the printing service the pages inject; it opens the
// given document in the browser's print dialog through a small script module of this library.
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Append.Blazor.Printing;

public class PrintOptions
{
    /// <summary>The document: a URL, or base64 content (a data: URL prefix is allowed) when Base64 is set.</summary>
    public string Printable { get; set; }
    public bool Base64 { get; set; }
    public bool ShowModal { get; set; }
}

public interface IPrintingService
{
    Task Print(PrintOptions options);
}

public class PrintingService : IPrintingService
{
    private readonly IJSRuntime _jsRuntime;

    public PrintingService(IJSRuntime jsRuntime) => _jsRuntime = jsRuntime;

    public async Task Print(PrintOptions options)
    {
        await using var module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Append.Blazor.Printing/print.js");
        await module.InvokeVoidAsync("print", options.Printable, options.Base64, options.ShowModal);
    }
}
