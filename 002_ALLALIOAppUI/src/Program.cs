namespace ALLALIO.AppUI;

public static class Program
{
    /// <summary>
    /// What the Windows App SDK's generated entry point does: creates the WinUI application, which builds the
    /// MauiApp and shows it (here: serves it on the URL of setting Maui:Urls until Ctrl+C).
    /// </summary>
    public static void Main(string[] args) => new WinUI.App().Run();
}
