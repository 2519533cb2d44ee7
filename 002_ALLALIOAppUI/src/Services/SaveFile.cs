/*
 * Saves a stream through the injected IFileSaver and, on success, shows a toast with the chosen
 * file path.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Storage;

namespace ALLALIO.AppUI.Services;

public class SaveFile : ALLALIO.RCLComponent.Interfaces.ISaveFile
{
    public readonly IFileSaver _fileSaver;

    public SaveFile(IFileSaver fileSaver)
    {
        _fileSaver = fileSaver;
    }

    public async Task Save(string filename, MemoryStream stream, CancellationToken cancellationToken)
    {
        var result = await _fileSaver.SaveAsync(filename, stream, cancellationToken);

        // An unsuccessful result ends quietly with no toast, so EnsureSuccess below only runs on
        // success.
        if (result.IsSuccessful == false)
        {
            return;
        }

        result.EnsureSuccess();

        await Toast.Make($"File is saved: {result.FilePath}").Show(cancellationToken);
    }

}
