using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ALLALIO.AppUI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ALLALIO.Tests;

public class StartTests
{
    [Fact]
    public async Task The_app_serves_the_host_page_and_the_Blazor_script()
    {
        await using var start = new StartApp();
        // The client's base address is the first URL the started app listens on.
        await start.App.StartAsync();
        using var http = new HttpClient { BaseAddress = new Uri(start.App.Urls.First()) };

        var page = await http.GetStringAsync("/privacypolicy");
        Assert.Contains("<div id=\"app\">", page);
        // The host page has to mount Main into the app div under the name 'main'.
        Assert.Contains("Blazor.rootComponents.add(document.querySelector('#app'), 'main'", page);
        var script = await http.GetAsync("/_framework/blazor.server.js");
        Assert.True(script.IsSuccessStatusCode, $"blazor.server.js: {script.StatusCode}");
    }

    [Fact]
    public async Task The_router_renders_a_page_through_Main()
    {
        await using var start = new StartApp();
        await using var ctx = Context(start, "/privacypolicy");

        var main = ctx.Render<Main>();

        // The router may render the page after the first pass, so the check is retried until the
        // markup shows it.
        main.WaitForAssertion(() => Assert.Contains("<h1 class=\"fw-bold fs-2qx text-gray-800 mb-10\">Privacy Policy</h1>", main.Markup));
    }

    [Fact]
    public async Task A_visitor_who_is_not_signed_in_is_sent_to_the_sign_in_page()
    {
        await using var start = new StartApp();
        await using var ctx = Context(start, "/profile");
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        ctx.Render<Main>();

        // Without a signed-in user, /profile ends at /login2.
        Assert.EndsWith("/login2", navigation.Uri);
    }

    static BunitContext Context(StartApp start, string uri)
    {
        var ctx = new BunitContext();
        // The program's services, its sign-in state among them, in place of bUnit's placeholders.
        ctx.Services.RemoveAll<AuthenticationStateProvider>();
        ctx.Services.RemoveAll<IAuthorizationService>();
        // Services that the test context does not register come from the program's container.
        ctx.Services.AddFallbackServiceProvider(start.App.Services);
        // Navigating before Render means the router sees this address on its first pass.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(uri);
        return ctx;
    }
}
