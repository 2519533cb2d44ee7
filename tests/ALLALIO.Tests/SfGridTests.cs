using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;
using ALLALIO.RCLComponent.Pages.Products;
using ALLALIO.RCLComponent.Pages.Reports;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.Tests;

/// <summary>
/// List pages through the grid stand-in, with the program's own registrations (MauiProgram's).
/// </summary>
public class SfGridTests : LocalAppTest
{
    // The pages load and hear of saved records on other threads (Task.Run, live queries).
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Only the Admin role is set up here. Each test saves the records it needs itself.
    /// </summary>
    public override Task InitializeAsync()
    {
        SignIn(a => a.SetRoles("Admin"));
        return Task.CompletedTask;
    }

    /// <summary>
    /// The trimmed text of the first cell of each grid body row, in display order.
    /// </summary>
    private static string[] Rows(IRenderedComponent<AdjustmentReasonList> page) =>
        page.FindAll("tr.e-row").Select(r => r.QuerySelectorAll("td")[0].TextContent.Trim()).ToArray();

    [Fact]
    public async Task Reasons_saved_through_the_list_page_appear_in_its_grid_and_its_search_narrows_them()
    {
        // Saved before Render, so the page's first load already finds the record.
        await Save("adjustmentReason", "R1", new AdjustmentReason { Id = "R1", Reason = "Expired" }.ToJson());
        var page = _ctx.Render<AdjustmentReasonList>();
        // The stored reason shows once the page has opened its collection and live query.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Expired" }, Rows(page)), Wait);

        // Each pass opens the modal, types a reason and submits it, leaving one more stored
        // reason.
        foreach (var reason in new[] { "Damaged in transit", "Stock count correction" })
        {
            // The live query re-renders the page from another thread: find and act in one dispatch.
            await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Add Reason").Click());
            await page.InvokeAsync(() => page.Find("#kt_modal_reason input[type=text]").Change(reason));
            await page.InvokeAsync(() => page.Find("#kt_modal_reason form").Submit());
        }

        // One stored reason plus two added makes 3 rows once the live query has caught up. The
        // order is checked sorted, because arrival order is not asserted.
        page.WaitForAssertion(() => Assert.Equal(3, Rows(page).Length), Wait);
        Assert.Equal(new[] { "Damaged in transit", "Expired", "Stock count correction" }, Rows(page).OrderBy(r => r));

        // The search ignores case: "COUNT" matches only "Stock count correction".
        await page.InvokeAsync(() => page.Find("input[placeholder='Search...']").Input("COUNT"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Stock count correction" }, Rows(page)), Wait);
        // An empty search brings back all three rows.
        await page.InvokeAsync(() => page.Find("input[placeholder='Search...']").Input(""));
        page.WaitForAssertion(() => Assert.Equal(3, Rows(page).Length), Wait);
    }

    [Fact]
    public async Task The_list_page_shows_its_records_a_page_at_a_time_and_sorts_them_by_a_clicked_header()
    {
        // Ids R01..R14 ascend while the reasons descend. i=1 gives 'a'+13 = "Reason n", and i=14
        // gives "Reason a".
        for (var i = 1; i <= 14; i++)
            await Save("adjustmentReason", $"R{i:00}", new AdjustmentReason { Id = $"R{i:00}", Reason = $"Reason {(char)('a' + 14 - i)}" }.ToJson());

        var page = _ctx.Render<AdjustmentReasonList>();

        // The page size is 12, so 14 items make 2 pages with 2 rows on the second.
        page.WaitForAssertion(() => Assert.Equal(12, Rows(page).Length), Wait);
        Assert.Contains("1 of 2 pages (14 items)", page.Find(".e-pager").TextContent);
        await page.InvokeAsync(() => page.FindAll(".e-pager .page-link").Single(b => b.TextContent == "2").Click());
        // Unsorted, the grid keeps id order, so page 2 holds R13 and R14, i.e. "Reason b" and
        // "Reason a".
        Assert.Equal(new[] { "Reason b", "Reason a" }, Rows(page));

        // After an ascending sort on REASON, page 1 runs from "Reason a" to "Reason l", the first
        // 12 letters.
        await page.InvokeAsync(() => page.FindAll("th").Single(th => th.TextContent.Trim() == "REASON").Click());
        await page.InvokeAsync(() => page.FindAll(".e-pager .page-link").Single(b => b.TextContent == "1").Click());
        Assert.Equal("Reason a", Rows(page)[0]);
        Assert.Equal("Reason l", Rows(page)[11]);
    }

    [Fact]
    public async Task An_adjustments_items_are_added_edited_cancelled_and_deleted_through_the_grids_command_columns()
    {
        // The product's brand, category, size and unit are saved first. The item row shows the
        // brand name alongside the product name.
        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Coco Farms" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Food" }.ToJson());
        await Save("productSize", "S1", new ProductSize { Id = "S1", Size = "1kg" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Bag" }.ToJson());
        await Save("product", "P1", new Product { Code = "P1", Name = "Cocoa powder", BrandId = "B1", CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 5, Status = "Active" }.ToJson());
        var adjustment = _ctx.Render<InventoryAdjustmentComponent>();
        // An adjustment has to be open before its items grid offers "Add New".
        await adjustment.InvokeAsync(() => adjustment.Instance.AddAdjustment());
        string[] Items() => adjustment.FindAll("tr.e-row").Select(r => r.QuerySelectorAll("td")[0].TextContent.Trim()).ToArray();

        // A new item: a row in edit mode whose product is picked in its edit template, kept by Save.
        adjustment.FindAll("button").Single(b => b.TextContent == "Add New").Click();
        var added = adjustment.Find("tr.e-addedrow");
        added.QuerySelector(".sf-dd-value")!.Click();
        adjustment.FindAll("tr.e-addedrow li.sf-item").Single(li => li.TextContent.Contains("Cocoa powder")).MouseDown();
        adjustment.Find("tr.e-addedrow button.e-save").Click();
        // Once saved, no added row is left in edit mode and the item becomes an ordinary row.
        Assert.Empty(adjustment.FindAll("tr.e-addedrow"));
        Assert.Single(Items());
        Assert.Contains("Cocoa powder", Items()[0]);
        Assert.Contains("Coco Farms", Items()[0]);

        // Edit opens the row's editors; Cancel leaves the item as it was.
        adjustment.Find("tr.e-row button.e-edit").Click();
        // Edit mode shows the product drop-down exactly once.
        Assert.Single(adjustment.FindAll("tr.e-editedrow .sf-dd-value"));
        adjustment.Find("tr.e-editedrow button.e-cancel").Click();
        Assert.Empty(adjustment.FindAll("tr.e-editedrow"));
        Assert.Contains("Cocoa powder", Items()[0]);

        adjustment.Find("tr.e-row button.e-delete").Click();
        Assert.Empty(Items());
    }

    [Fact]
    public async Task The_stock_reports_search_keeps_the_rows_whose_name_code_or_size_contains_the_text()
    {
        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Coco Farms" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Food" }.ToJson());
        await Save("productSize", "S1", new ProductSize { Id = "S1", Size = "1kg" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Bag" }.ToJson());
        foreach (var (code, name) in new[] { ("P1", "Cocoa powder"), ("P2", "Sunflower oil"), ("P3", "Coconut flakes") })
            await Save("product", code, new Product { Code = code, Name = name, BrandId = "B1", CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 5, Status = "Active" }.ToJson());
        var report = _ctx.Render<StockReportByDate>();
        // The product name is in the third cell. Names are sorted, so grid order does not matter.
        string[] Names() => report.FindAll("tr.e-row").Select(r => r.QuerySelectorAll("td")[2].TextContent.Trim()).OrderBy(n => n).ToArray();
        report.WaitForAssertion(() => Assert.Equal(new[] { "Cocoa powder", "Coconut flakes", "Sunflower oil" }, Names()), Wait);

        async Task Search(string text) => await report.InvokeAsync(() => report.Find("input[placeholder='Search Report']").Input(text));
        // "COCO" matches two names regardless of case. "p2" matches a code, and "1KG" matches the
        // size that all three share.
        await Search("COCO");
        report.WaitForAssertion(() => Assert.Equal(new[] { "Cocoa powder", "Coconut flakes" }, Names()), Wait);
        await Search("p2");
        report.WaitForAssertion(() => Assert.Equal(new[] { "Sunflower oil" }, Names()), Wait);
        await Search("1KG");
        report.WaitForAssertion(() => Assert.Equal(3, Names().Length), Wait);
    }
}
