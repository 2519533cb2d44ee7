using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.Tests;

/// <summary>
/// List pages through the grid stand-in, with the program's own registrations (MauiProgram's).
/// </summary>
[Collection("AccessTokenInfo")]
public class SfGridTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("allalio-sfgrid-").FullName;
    private readonly string? _xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public SfGridTests()
    {
        // CouchbaseService keeps its databases under the local application data folder; replication goes nowhere.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);
        AccessTokenInfo.User = new CBUser { UserName = "ama@example.com", Password = "secret" };
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _xdg);
        AccessTokenInfo.User = null;
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    private static BunitContext Context(StartApp start)
    {
        CouchbaseAppConfig.EndpointUrl = "ws://127.0.0.1:9/salesdb";
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddFallbackServiceProvider(start.App.Services);
        ctx.AddAuthorization().SetAuthorized("Ama Mensah").SetRoles("Admin");
        return ctx;
    }

    private static string[] Rows(IRenderedComponent<AdjustmentReasonList> page) =>
        page.FindAll("tr.e-row").Select(r => r.QuerySelectorAll("td")[0].TextContent.Trim()).ToArray();

    [Fact]
    public async Task Reasons_saved_through_the_list_page_appear_in_its_grid_and_its_search_narrows_them()
    {
        await using var start = new StartApp();
        await using var ctx = Context(start);
        var page = ctx.Render<AdjustmentReasonList>();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tr.e-emptyrow")));

        foreach (var reason in new[] { "Damaged in transit", "Expired", "Stock count correction" })
        {
            // The live query re-renders the page from another thread: find and act in one dispatch.
            await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Add Reason").Click());
            await page.InvokeAsync(() => page.Find("#kt_modal_reason input[type=text]").Change(reason));
            await page.InvokeAsync(() => page.Find("#kt_modal_reason form").Submit());
        }

        page.WaitForAssertion(() => Assert.Equal(3, Rows(page).Length));
        Assert.Equal(new[] { "Damaged in transit", "Expired", "Stock count correction" }, Rows(page).OrderBy(r => r));

        await page.InvokeAsync(() => page.Find("input[placeholder='Search...']").Input("COUNT"));
        Assert.Equal(new[] { "Stock count correction" }, Rows(page));
        await page.InvokeAsync(() => page.Find("input[placeholder='Search...']").Input(""));
        Assert.Equal(3, Rows(page).Length);
    }

    [Fact]
    public async Task The_list_page_shows_its_records_a_page_at_a_time_and_sorts_them_by_a_clicked_header()
    {
        await using var start = new StartApp();
        var data = start.App.Services.GetRequiredService<IDatabaseService>();
        data.InitDatabase();
        var reasons = await data.GetCollection("adjustmentReason");
        for (var i = 1; i <= 14; i++)
            reasons.Save(new MutableDocument($"R{i:00}", new AdjustmentReason { Id = $"R{i:00}", Reason = $"Reason {(char)('a' + 14 - i)}" }.ToJson()));
        await using var ctx = Context(start);

        var page = ctx.Render<AdjustmentReasonList>();

        page.WaitForAssertion(() => Assert.Equal(12, Rows(page).Length));
        Assert.Contains("1 of 2 pages (14 items)", page.Find(".e-pager").TextContent);
        page.FindAll(".e-pager .page-link").Single(b => b.TextContent == "2").Click();
        Assert.Equal(new[] { "Reason b", "Reason a" }, Rows(page));

        page.FindAll("th").Single(th => th.TextContent.Trim() == "REASON").Click();
        page.FindAll(".e-pager .page-link").Single(b => b.TextContent == "1").Click();
        Assert.Equal("Reason a", Rows(page)[0]);
        Assert.Equal("Reason l", Rows(page)[11]);
    }
}
