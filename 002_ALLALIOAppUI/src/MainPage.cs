using Microsoft.AspNetCore.Components.WebView.Maui;

namespace ALLALIO.AppUI;

/// <summary>
/// The one page: a BlazorWebView showing the host page with the root component Main in its #app element.
/// </summary>
public class MainPage : ContentPage
{
    public MainPage()
    {
        var blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html" };
        blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Main) });
        Content = blazorWebView;
    }
}
