// Stands in for CommunityToolkit.Maui's file saver and toast: the saver writes into the folder of setting
// Maui:FileSaverDirectory (else "Saved" in the app data folder) and returns the file's path; a toast writes
// its text to the console.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace CommunityToolkit.Maui.Storage
{
    public class FileSaverResult
    {
        public FileSaverResult(string filePath, Exception exception)
        {
            FilePath = filePath;
            Exception = exception;
        }

        public string FilePath { get; }
        public Exception Exception { get; }
        public bool IsSuccessful => Exception == null;

        public void EnsureSuccess()
        {
            if (Exception != null) throw Exception;
        }
    }

    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken);
    }

    public sealed class FileSaver : IFileSaver
    {
        public static IFileSaver Default { get; } = new FileSaver();

        public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken)
        {
            try
            {
                var dir = MauiPlatform.Configuration["Maui:FileSaverDirectory"];
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(FileSystem.AppDataDirectory, "Saved");
                Directory.CreateDirectory(dir);
                var path = Path.Combine(dir, Path.GetFileName(fileName));
                // The whole stream is saved, wherever its position was left.
                if (stream.CanSeek) stream.Position = 0;
                await using (var file = File.Create(path))
                    await stream.CopyToAsync(file, cancellationToken);
                return new FileSaverResult(path, null);
            }
            catch (Exception ex)
            {
                return new FileSaverResult(null, ex);
            }
        }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }

    public class Toast : IToast
    {
        string _text;

        public static IToast Make(string message) => new Toast { _text = message };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine(_text);
            return Task.CompletedTask;
        }
    }
}
