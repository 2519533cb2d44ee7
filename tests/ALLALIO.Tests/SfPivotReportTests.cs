/*
 * Seeds two products with stock in three batches, three markets in two regions and four approved
 * order lines dated now. It then checks the sales orders pivot, its Excel, PDF and chart exports,
 * the current stock report's member filter and the dashboard's chart labels. Every expected figure
 * comes from the seeded quantities and prices, and currency figures go through C, so they follow
 * the culture the tests run under. Exports land in the Saved folder under the app's data
 * directory. The Excel path also needs the test to hand the JS call's payload back to the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Helper;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Reports;
using ALLALIO.RCLComponent.Pages.Reports.Stock;
using ClosedXML.Excel;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;
using UglyToad.PdfPig;

namespace ALLALIO.Tests;

/// <summary>
/// The sales orders report (a pivot view) over orders in the database, with the program's own registrations:
/// the table it computes and the files its exports hand to the user.
/// </summary>
public class SfPivotReportTests : LocalAppTest
{

    public override async Task InitializeAsync()
    {
        SignIn();
        // Both products share one brand, category, size and unit, so the pivots tell them apart
        // only by name.
        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Brandy" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Drinks" }.ToJson());
        await Save("productSize", "S1", new ProductSize { Id = "S1", Size = "500ml" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Bottle" }.ToJson());
        await Save("product", "P07", new Product { Code = "P07", Name = "Juice", BrandId = "B1", CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 2.5 }.ToJson());
        await Save("product", "P08", new Product { Code = "P08", Name = "Water", BrandId = "B1", CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 1 }.ToJson());
        await Save("employee", "E1", new Employee { EmployeeNo = "E1", FirstName = "Kojo", LastName = "Asante" }.ToJson());
        await Save("market", "M1", new Market { Id = "M1", Name = "Makola", Region = "Greater Accra", Country = "Ghana" }.ToJson());
        await Save("market", "M2", new Market { Id = "M2", Name = "Kaneshie", Region = "Greater Accra", Country = "Ghana" }.ToJson());
        await Save("market", "M3", new Market { Id = "M3", Name = "Kejetia", Region = "Ashanti", Country = "Ghana" }.ToJson());
        // Juice holds 10 + 5 = 15 over two batches and Water holds 4: 19 units worth 15 × 2.5 + 4
        // × 1 = 41.5 at list price.
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P07", BatchNo = "B-1", Qty = 10 }.ToJson());
        await Save("inventory", "I2", new Inventory { Id = "I2", ProductCode = "P08", BatchNo = "B-2", Qty = 4 }.ToJson());
        await Save("inventory", "I3", new Inventory { Id = "I3", ProductCode = "P07", BatchNo = "B-3", Qty = 5 }.ToJson());
        // Today: the dashboard counts this year's orders.
        var date = DateTimeOffset.Now;
        // Juice in Makola: 4 + 2 = 6 units for 10 + 5 = 15. Water in Kaneshie: 3 for 3. Juice in
        // Kejetia, in Ashanti: 5 for 12.5.
        await Save("order", "O1", new Order { Id = "O1", OrderNo = "ORD1", OrderDate = date, ProductCode = "P07", CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M1", Price = 2.5, Qty = 4, QtyDelivered = 4, Total = 10, Status = "Approved" }.ToJson());
        await Save("order", "O2", new Order { Id = "O2", OrderNo = "ORD2", OrderDate = date, ProductCode = "P08", CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M2", Price = 1, Qty = 3, QtyDelivered = 3, Total = 3, Status = "Approved" }.ToJson());
        await Save("order", "O3", new Order { Id = "O3", OrderNo = "ORD3", OrderDate = date, ProductCode = "P07", CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M1", Price = 2.5, Qty = 2, QtyDelivered = 2, Total = 5, Status = "Approved" }.ToJson());
        await Save("order", "O4", new Order { Id = "O4", OrderNo = "ORD4", OrderDate = date, ProductCode = "P07", CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M3", Price = 2.5, Qty = 5, QtyDelivered = 5, Total = 12.5, Status = "Approved" }.ToJson());
    }

    // A body row of the pivot: its header and its cells (Juice qty, total, Water qty, total, Grand Total qty, total).
    static string[] Row(IRenderedComponent<SalesOrders> page, string header) =>
        page.FindAll("table.e-pivot-table tbody tr").Single(tr => tr.QuerySelector("th")!.TextContent.EndsWith(header))
            .QuerySelectorAll("td").Select(td => td.TextContent).ToArray();

    /// <summary>
    /// Currency with two decimals in the current culture, as the pivot prints totals.
    /// </summary>
    static string C(double v) => v.ToString("C2");

    [Fact]
    public void The_sales_orders_pivot_sums_quantities_and_totals_per_region_market_and_product()
    {
        var page = _ctx.Render<SalesOrders>();

        page.WaitForAssertion(() => Assert.Equal(new[] { "", "Juice", "Water", "Grand Total" },
            page.FindAll("table.e-pivot-table thead tr").First().QuerySelectorAll("th").Select(th => th.TextContent)), TimeSpan.FromSeconds(10));
        // Rows open collapsed to the first row field (ExpandAll=false): regions, sorted, then the grand total.
        Assert.Equal(new[] { "+Ashanti", "+Greater Accra", "Grand Total" }, page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent));
        // Ashanti has no Water, so those two cells are empty strings.
        Assert.Equal(new[] { "5", C(12.5), "", "", "5", C(12.5) }, Row(page, "Ashanti"));
        // Greater Accra sums Makola and Kaneshie: Juice 6 for 15 and Water 3 for 3, together 9 for
        // 18.
        Assert.Equal(new[] { "6", C(15), "3", C(3), "9", C(18) }, Row(page, "Greater Accra"));
        // Juice totals 6 + 5 = 11 for 27.5, and all products 14 units for 30.5.
        Assert.Equal(new[] { "11", C(27.5), "3", C(3), "14", C(30.5) }, Row(page, "Grand Total"));

        // The span inside the row header is the expand toggle; clicking it opens the region into
        // its markets.
        page.FindAll("table.e-pivot-table tbody th").Single(th => th.TextContent.EndsWith("Greater Accra")).QuerySelector("span")!.Click();

        // The opened header now carries a minus sign (U+2212), with its markets sorted beneath it,
        // while Ashanti stays collapsed.
        Assert.Equal(new[] { "+Ashanti", "\u2212Greater Accra", "Kaneshie", "Makola", "Grand Total" }, page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent));
        Assert.Equal(new[] { "6", C(15), "", "", "6", C(15) }, Row(page, "Makola"));
        Assert.Equal(new[] { "", "", "3", C(3), "3", C(3) }, Row(page, "Kaneshie"));
    }

    [Fact]
    public async Task The_reports_exports_save_the_pivot_as_Excel_through_ExcelExportStream_as_PDF_and_the_chart_as_PNG()
    {
        var page = _ctx.Render<SalesOrders>();
        // Three body rows: the two collapsed regions and the grand total.
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("table.e-pivot-table tbody tr").Count), TimeSpan.FromSeconds(10));
        // The folder the exports below write their files into.
        var saved = Path.Combine(_start.DataDirectory, "Saved");
        // The page registers its .NET reference with the host script when it renders, and the
        // Excel path relies on it.
        Assert.Contains(_ctx.JSInterop.Invocations, i => i.Identifier == "GLOBAL.SetDotnetReference");

        page.FindAll("a.dropdown-item").Single(a => a.TextContent == "Export as Excel").Click();
        // The host page's GLOBAL.ExcelExportStream hands the workbook to the reference the page registered.
        page.WaitForAssertion(() => Assert.Single(_ctx.JSInterop.Invocations["GLOBAL.ExcelExportStream"]));
        var base64 = (string)_ctx.JSInterop.Invocations["GLOBAL.ExcelExportStream"].Single().Arguments[0]!;
        // The test plays the host page: passing the Base64 workbook back to ExcelExportStream
        // makes the page save Report.xlsx.
        await page.InvokeAsync(() => page.Instance.ExcelExportStream(base64));
        using (var workbook = new XLWorkbook(Path.Combine(saved, "Report.xlsx")))
        {
            var sheet = workbook.Worksheets.First();
            // A1 holds the report title above the pivot.
            Assert.Equal("Report", sheet.Cell(1, 1).GetString());
            var grand = sheet.RowsUsed().Single(r => r.Cell(1).GetString() == "Grand Total");
            // Columns 2 to 7 of the grand total row match the pivot's cells: Juice 11 and 27.5,
            // Water 3 and 3, totals 14 and 30.5.
            Assert.Equal(new[] { 11, 27.5, 3, 3, 14, 30.5 }, Enumerable.Range(2, 6).Select(c => grand.Cell(c).GetDouble()));
        }

        page.FindAll("a.dropdown-item").Single(a => a.TextContent == "Export as PDF").Click();
        // The file shows as soon as the save starts; it is read once the save has closed it.
        page.WaitForAssertion(() =>
        {
            using var pdf = PdfDocument.Open(Path.Combine(saved, "Report.pdf"));
            var text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
            // The words come out title first, then the column headers, then the rows, with
            // currency in the culture's format.
            Assert.StartsWith("Report Juice Water Grand Total", text);
            Assert.Contains("Greater Accra 6 " + C(15) + " 3 " + C(3) + " 9 " + C(18), text);
        });

        page.FindAll("a.dropdown-item").Single(a => a.TextContent == "Export Chart").Click();
        // Only the first four bytes are compared: 0x89 followed by the letters PNG.
        page.WaitForAssertion(() => Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Path.Combine(saved, "Chart.png")).Take(4)));
    }

    [Fact]
    public void The_stock_reports_filter_leaves_the_excluded_product_out_of_the_pivot()
    {
        var page = _ctx.Render<StockReportCurrent>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "+Juice", "+Water", "Grand Total" },
            page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent)), TimeSpan.FromSeconds(10));
        // The last body row is the grand total: 19 units worth 41.5.
        Assert.Equal(new[] { "19", C(41.5) }, page.FindAll("table.e-pivot-table tbody tr").Last().QuerySelectorAll("td").Select(td => td.TextContent));

        // Members of the default field (product), filter type left at Exclude.
        page.Find(".sf-multiselect .sf-dd-value").Click();
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".sf-multiselect li.sf-item"), li => li.TextContent.Trim() == "Water"), TimeSpan.FromSeconds(10));
        // Wait blocks because the test is synchronous; the item is picked with a mouse-down event.
        page.InvokeAsync(() => page.FindAll(".sf-multiselect li.sf-item").Single(li => li.TextContent.Trim() == "Water").MouseDown()).Wait();
        page.InvokeAsync(() => page.FindAll("button.btn-primary").Single(b => b.TextContent == "Apply").Click()).Wait();

        Assert.Equal(new[] { "+Juice", "Grand Total" }, page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent));
        // Without Water, 15 Juice at 2.5 each is 37.5.
        Assert.Equal(new[] { "15", C(37.5) }, page.FindAll("table.e-pivot-table tbody tr").Last().QuerySelectorAll("td").Select(td => td.TextContent));

        // Reset brings every product back, and the filter still takes members afterwards.
        page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Reset").Click()).Wait();
        Assert.Equal(new[] { "+Juice", "+Water", "Grand Total" }, page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent));
        // Juice is picked without reopening the list, and after Apply no product row remains, only
        // Grand Total.
        page.InvokeAsync(() => page.FindAll(".sf-multiselect li.sf-item").Single(li => li.TextContent.Trim() == "Juice").MouseDown()).Wait();
        page.InvokeAsync(() => page.FindAll("button.btn-primary").Single(b => b.TextContent == "Apply").Click()).Wait();
        Assert.Equal(new[] { "Grand Total" }, page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent));
    }

    [Fact]
    public void The_dashboards_charts_draw_the_sales_per_country_region_and_sales_rep()
    {
        // The charts call isDevice through JS interop; the answer set up here lets that call
        // return.
        _ctx.JSInterop.Setup<string>("isDevice").SetResult("desktop");
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Index>();

        // Chart labels are SVG text nodes; waiting for the country label shows the charts have
        // drawn.
        page.WaitForAssertion(() => Assert.Contains("Ghana", page.FindAll("svg.sf-chart-svg text").Select(t => t.TextContent)), TimeSpan.FromSeconds(10));
        var labels = page.FindAll("svg.sf-chart-svg text").Select(t => t.TextContent).ToList();
        // The sales rep series is labelled with employee E1's first and last name joined by a
        // space.
        Assert.Contains("Kojo Asante", labels);
        Assert.Contains(30.5.ToString("N2"), labels);  // Ghana, and Kojo Asante's sales
        Assert.Contains(12.5.ToString("N2"), labels);  // Ashanti
        Assert.Contains(18.0.ToString("N2"), labels);  // Greater Accra
    }
}
