using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages;
using ALLALIO.RCLComponent.Pages.Account;
using ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;
using Couchbase.Lite;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ALLALIO.Tests;

/// <summary>
/// The administration jobs (settings pages, general-setup tabs, users), with the program's own registrations.
/// </summary>
public class JobsAdminTests : LocalAppTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public override Task InitializeAsync()
    {
        SignIn(a => a.SetRoles("Admin"));
        return Task.CompletedTask;
    }

    [Fact]
    public async Task A_price_typed_in_the_price_list_form_is_saved_with_its_amount()
    {
        // The price box has no Min or Max: the typed amount must not be clamped to 0.
        var page = _ctx.Render<PriceList>();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tr.e-emptyrow")), Wait);

        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Add New").Click());
        await page.InvokeAsync(() => page.Find(".modal .sf-numeric input").Change("25.5"));
        await page.InvokeAsync(() => page.FindAll(".modal input[type=text]").Last().Change("Retail"));
        await page.InvokeAsync(() => page.Find(".modal form").Submit());

        page.WaitForAssertion(() => Assert.Equal("25.50 Retail",
            string.Join(" ", page.Find("tr.e-row").QuerySelectorAll("td").Take(2).Select(td => td.TextContent.Trim())).Replace("GH¢", "")), Wait);
    }

    [Fact]
    public async Task A_location_saved_in_the_geotracking_collection_shows_in_its_grid_and_its_form_takes_decimal_coordinates()
    {
        var page = _ctx.Render<GeoTrackingList>();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tr.e-emptyrow")), Wait);

        // A location arriving later (a save elsewhere, replication) reaches the grid through the live query.
        await Save("geoTracking", "G1", new GeoTracking { Id = "G1", Latitude = 5.6037, Longitude = -0.187 }.ToJson());
        page.WaitForAssertion(() => Assert.Contains("5.6037", page.Find("tr.e-row").TextContent), Wait);

        // The browser refuses a number input's decimals unless its step allows them.
        Assert.All(page.FindAll("#kt_modal_add_geolocation input[type=number]"), i => Assert.Equal("any", i.GetAttribute("step")));
    }
}

/// <summary>The administrator's forced password change, through the sign-in and reset pages against stubs/Servers.</summary>
[Collection(ServersFixture.Collection)]
public sealed class JobsAdminServerTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    [Fact]
    public async Task A_forced_password_change_sends_the_user_from_sign_in_to_set_a_new_password_that_then_signs_in()
    {
        await using var start = new StartApp();
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.RemoveAll<AuthenticationStateProvider>();
        ctx.Services.AddFallbackServiceProvider(start.App.Services);
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        var users = ctx.Services.GetRequiredService<IUserService>();
        var email = $"e{Guid.NewGuid():N}@test.example";
        var user = await users.CreateUser("_default", email, "First#2026");
        Assert.True(await users.CreateCustomUserData("_default", user, new EmployeeDoc { EmployeeNo = "E1", FirstName = "Kofi", LastName = "Boateng" }));
        // What the Users tab's Update Password does with "Force User Password Change" ticked.
        Assert.True(await users.UpdateUser("_default", new CBUser { Id = user.Id, UserName = email, Password = "Temp#2026", ResetPassword = true }));

        var login = ctx.Render<Login2>();
        await login.InvokeAsync(() => login.Find("input[name=email]").Change(email));
        await login.InvokeAsync(() => login.Find("input[name=password]").Change("Temp#2026"));
        await login.InvokeAsync(() => login.FindAll("form")[0].Submit());
        login.WaitForAssertion(() => Assert.EndsWith($"/resetpassword/{user.Id}/{email}", nav.Uri), Wait);

        var reset = ctx.Render<ResetPassword>(ps => ps.Add(p => p.Id, user.Id).Add(p => p.Username, email));
        await reset.InvokeAsync(() => reset.Find("#password").Change("Second#2026"));
        await reset.InvokeAsync(() => reset.Find("#confirmPassword").Change("Second#2026"));
        await reset.InvokeAsync(() => reset.Find("form").Submit());
        reset.WaitForAssertion(() => Assert.EndsWith("/login2", nav.Uri), Wait);

        var auth = ctx.Services.GetRequiredService<IAuthenticationService>();
        var signedIn = await auth.Login(new CBUser { UserName = email, Password = "Second#2026" });
        Assert.True(signedIn.IsAuthSuccessful, signedIn.ErrorMessage);
        await auth.Logout();
    }
}
