using System;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;
using Microsoft.Extensions.DependencyInjection;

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
