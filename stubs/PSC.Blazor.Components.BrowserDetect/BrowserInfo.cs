// Stand-in for PSC.Blazor.Components.BrowserDetect (not to be had here): the code only declares a property of this type.
namespace PSC.Blazor.Components.BrowserDetect;

public class BrowserInfo
{
}
