/*
 * Adds an IJSRuntime extension that sends a file name, with the bytes as Base64 text, to the
 * JavaScript function saveAsFile.
 */
using Microsoft.JSInterop;

namespace ALLALIO.RCLComponent.Helper
{
    public static class FileUtil
    {
        public static async ValueTask<object> SaveAs(this IJSRuntime js,
    string filename, byte[] data)
        {
            return await js.InvokeAsync<object>(
                "saveAsFile",
                filename, Convert.ToBase64String(data));
        }
    }
}
