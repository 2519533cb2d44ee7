using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.Tests;

/// <summary>
/// The dashboard and the reports over orders, payments and stock in the database (written as the app's pages write
/// them), with the program's own registrations.
/// </summary>
public class JobsReportsTests : LocalAppTest
{
    static readonly int Year = DateTime.Today.Year;

    protected override string[] Roles => new[] { "Admin", "Manager", "Employee" };

    public override async Task InitializeAsync()
    {
        SignIn();

        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Alvaro" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Drinks" }.ToJson());
        await Save("productSize", "S25", new ProductSize { Id = "S25", Size = "25G" }.ToJson());
        await Save("productSize", "S5", new ProductSize { Id = "S5", Size = "5G" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Carton" }.ToJson());
        await Save("product", "P01", new Product { Code = "P01", Name = "Pear", BrandId = "B1", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 100, Status = "Active" }.ToJson());
        await Save("product", "P02", new Product { Code = "P02", Name = "Lemon", BrandId = "B1", CategoryId = "K1", SizeId = "S5", UomId = "U1", Price = 40, Status = "Active" }.ToJson());
        await Save("employee", "E1", new Employee { EmployeeNo = "E1", FirstName = "Kojo", LastName = "Asante" }.ToJson());
        await Save("customer", "C1", new Customer { CustomerNo = "C1", CustomerName = "Adom Stores" }.ToJson());
        await Save("customer", "C2", new Customer { CustomerNo = "C2", CustomerName = "Kumasi Traders" }.ToJson());
        await Save("market", "M1", new Market { Id = "M1", Name = "Makola", Region = "Greater Accra", Country = "Ghana" }.ToJson());
        await Save("market", "M2", new Market { Id = "M2", Name = "Kejetia", Region = "Ashanti", Country = "Ghana" }.ToJson());
        // Order lines as OrderForm writes them: this year 10 Pear delivered (1000) and 18 Lemon sold of 20 (720);
        // last year 3 Pear delivered (300).
        await SaveOrder("L1", "O1", new DateTime(Year, 3, 10), "P01", "C1", "M1", 100, 10, 10, 0);
        await SaveOrder("L2", "O1", new DateTime(Year, 3, 10), "P02", "C1", "M1", 40, 20, 20, 2);
        await SaveOrder("L3", "O2", new DateTime(Year, 1, 2), "P02", "C2", "M2", 40, 5, 0, 0);
        await SaveOrder("L4", "O3", new DateTime(Year - 1, 6, 5), "P01", "C2", "M2", 100, 3, 3, 0);
        // Payments as OrderManage writes them: this year 1000 and 800 from Adom Stores, 500 from Kumasi Traders; one last year.
        await SavePayment("Y1", "O1", "C1", new DateTime(Year, 3, 12), "Cash", 1000);
        await SavePayment("Y2", "O1", "C1", new DateTime(Year, 4, 2), "Mobile Money", 800);
        await SavePayment("Y3", "O2", "C2", new DateTime(Year, 1, 20), "Cheque", 500);
        await SavePayment("Y4", "O3", "C2", new DateTime(Year - 1, 6, 6), "Cash", 300);
    }

    Task SaveOrder(string id, string no, DateTime date, string product, string customer, string market, double price, int qty, int delivered, int returned) =>
        Save("order", id, new Order
        {
            Id = id, OrderNo = no, OrderDate = new DateTimeOffset(date.AddHours(10)), ProductCode = product, CustomerNo = customer, SalesRepNo = "E1", MarketNo = market,
            Price = price, Qty = qty, QtyDelivered = delivered, QtyReturned = returned, Total = price * qty, Status = "Confirmed", ItemStatus = "Completed"
        }.ToJson());

    Task SavePayment(string id, string order, string customer, DateTime date, string mode, double amount) =>
        Save("payment", id, new Payment { Id = id, OrderNo = order, CustomerNo = customer, PaymentDate = new DateTimeOffset(date), PaymentMode = mode, AmountPaid = amount }.ToJson());

    [Fact]
    public void The_dashboard_sums_this_years_sales_and_a_date_range_preset_recomputes_them()
    {
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Index>();
        string Text() => page.Find("#kt_content_container").TextContent;
        page.WaitForAssertion(() => Assert.Contains("1,720.00Total Sales", Text()), TimeSpan.FromSeconds(10));
        Assert.Contains("Qty Ordered35Qty", Text());

        // The presets are DateTime? ranges, as the page's picker is typed.
        ChoosePreset(page, "Last Year");

        page.WaitForAssertion(() => Assert.Contains("300.00Total Sales", Text()));
        Assert.Contains("Qty Ordered3Qty", Text());
    }

    [Fact]
    public async Task The_ambassador_dashboard_shows_the_signed_in_ambassadors_sales_of_the_assigned_products()
    {
        // Without an assignment the page has no figures, and Refresh works.
        var page = _ctx.Render<AmbassadorDashboard>();
        string[][] Rows() => page.FindAll("#kt_content_container table tbody tr").Select(tr => tr.QuerySelectorAll("td").Select(td => td.TextContent.Trim()).ToArray()).ToArray();
        page.WaitForAssertion(() => Assert.NotNull(page.Find("#kt_content_container table")), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Contains("Refresh")).Click());
        Assert.Empty(Rows());

        // The signed-in user's employee (E1), in Ghana, assigned Pear as the Brand Ambassadors list saves it.
        await Save("employee", "E1", new Employee { EmployeeNo = "E1", FirstName = "Kojo", LastName = "Asante", Country = "Ghana" }.ToJson());
        await Save("brandAmbassador", "BA1", new BrandAmbassador { Id = "BA1", EmployeeId = "E1", Products = new List<AmbassadorProduct> { new() { ProductCode = "P01" } },
            StartDate = new DateTimeOffset(new DateTime(Year, 1, 1)), EndDate = new DateTimeOffset(new DateTime(Year, 12, 31)) }.ToJson());
        page = _ctx.Render<AmbassadorDashboard>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "PearAlvaro", "25G", "10", 1000.0.ToString("N") }, Assert.Single(Rows())), TimeSpan.FromSeconds(10));

        ChoosePreset(page, "Last Year");
        page.WaitForAssertion(() => Assert.Equal(new[] { "PearAlvaro", "25G", "3", 300.0.ToString("N") }, Assert.Single(Rows())));
        ChoosePreset(page, "Today");
        page.WaitForAssertion(() => Assert.Empty(Rows()));
    }

    // A body row of a pivot: its cells.
    static string[] Row<T>(IRenderedComponent<T> page, string header) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.FindAll("table.e-pivot-table tbody tr").Single(tr => tr.QuerySelector("th")!.TextContent.TrimStart('+', '\u2212') == header)
            .QuerySelectorAll("td").Select(td => td.TextContent).ToArray();

    [Fact]
    public void Customer_orders_by_product_pivots_each_customers_quantities_and_totals_with_the_products_size()
    {
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Reports.CustomersOrdersByProduct>();

        page.WaitForAssertion(() => Assert.Equal(new[] { "Adom Stores", "Kumasi Traders", "Grand Total" },
            page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent)), TimeSpan.FromSeconds(10));
        var adom = Row(page, "Adom Stores");
        Assert.Equal("30", adom[^2]);
        Assert.EndsWith("1,800.00", adom[^1]);
        Assert.EndsWith("500.00", Row(page, "Kumasi Traders")[^1]);
        page.FindAll("table.e-pivot-table thead th").First(th => th.TextContent.EndsWith("Pear")).QuerySelector("span")!.Click();
        Assert.Contains("25G", page.FindAll("table.e-pivot-table thead th").Select(th => th.TextContent));

        // The report's only export is its toolbar's: the workbook is downloaded in the browser.
        page.FindAll("button").First(b => b.TextContent == "Export to Excel").Click();
        var download = Assert.Single(_ctx.JSInterop.Invocations, i => i.Identifier == "sfStandIn.download");
        Assert.Equal("Export.xlsx", download.Arguments[0]);
        Assert.StartsWith("PK", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)download.Arguments[1]!), 0, 2));
    }

    [Fact]
    public void Payments_by_customer_sums_this_years_payments_per_customer()
    {
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Reports.PaymentReport.PaymentByCustomer>();

        // The payment modes stay collapsed under their group, without column grand totals.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Adom Stores", "Kumasi Traders", "Grand Total" },
            page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent)), TimeSpan.FromSeconds(10));
        Assert.EndsWith("1,800.00", Row(page, "Adom Stores").Single());
        Assert.EndsWith("500.00", Row(page, "Kumasi Traders").Single());
        Assert.EndsWith("2,300.00", Row(page, "Grand Total").Single());

        // A cleared date range leaves no payments in the period.
        page.Find(".sf-daterange .sf-clear").Click();
        page.FindAll("button").Single(b => b.TextContent.Contains("Refresh")).Click();
        page.WaitForAssertion(() => Assert.Equal(new[] { "Grand Total" }, page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent)), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Sales_by_size_opens_on_this_years_sales()
    {
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Reports.Sales.SalesOrdersBySize>();

        // Sold: 10 Pear (25G) for 1000 and 18 Lemon (5G) for 720 this year; last year's Pear is left out.
        page.WaitForAssertion(() => Assert.Equal(new[] { "25G", "5G", "Grand Total" },
            page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent)), TimeSpan.FromSeconds(10));
        Assert.Equal("10", Row(page, "25G")[0]);
        Assert.Equal("18", Row(page, "5G")[0]);
        Assert.EndsWith("1,720.00", Row(page, "Grand Total")[1]);
    }

    // The pivot's row headers, without their expand/collapse signs.
    static string[] RowHeaders<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.FindAll("table.e-pivot-table tbody th").Select(th => th.TextContent.TrimStart('+', '\u2212')).ToArray();

    // Chooses an item of one of the Filter menu's lists, found by its placeholder or value.
    static async Task Choose<T>(IRenderedComponent<T> page, string dropDown, string item) where T : Microsoft.AspNetCore.Components.IComponent
    {
        await page.InvokeAsync(() => page.FindAll(".sf-dd-value").First(d => d.TextContent.Trim() == dropDown).Click());
        await page.InvokeAsync(() => page.FindAll("li.sf-item").First(li => li.TextContent.Trim() == item).MouseDown());
    }

    // Filter → Members → member → Apply (the type left at Exclude) leaves the others; Filter Type → Include → Apply leaves it alone.
    static async Task ExcludeThenInclude<T>(IRenderedComponent<T> page, string member, string[] others, string[] alone) where T : Microsoft.AspNetCore.Components.IComponent
    {
        Task Apply() => page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Apply").Click());
        await Choose(page, "Select Members", member);
        await Apply();
        Assert.Equal(others, RowHeaders(page));

        await Choose(page, "Exclude", "Include");
        await Apply();
        Assert.Equal(alone, RowHeaders(page));
    }

    [Fact]
    public async Task Sales_by_products_filter_excludes_a_product_and_then_includes_it_alone()
    {
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Reports.Sales.SalesOrdersByProduct>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "Lemon", "Pear", "Grand Total" }, RowHeaders(page)), TimeSpan.FromSeconds(10));

        // Fields: Product (the Fields list's placeholder reads Country), its member Pear.
        await Choose(page, "Country", "Product");
        await ExcludeThenInclude(page, "Pear", new[] { "Lemon", "Grand Total" }, new[] { "Pear", "Grand Total" });
    }

    [Fact]
    public async Task Sales_by_customers_filter_excludes_a_customer_and_then_includes_it_alone()
    {
        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Reports.Sales.SalesOrdersByCustomer>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "Adom Stores", "Kumasi Traders", "Grand Total" }, RowHeaders(page)), TimeSpan.FromSeconds(10));

        // The members list opens on the default field, Customer.
        await ExcludeThenInclude(page, "Adom Stores", new[] { "Kumasi Traders", "Grand Total" }, new[] { "Adom Stores", "Grand Total" });

        // A cleared date range leaves no orders in the period.
        await page.InvokeAsync(() => page.Find(".sf-daterange .sf-clear").Click());
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Contains("Refresh")).Click());
        Assert.Equal(new[] { "Grand Total" }, RowHeaders(page));
    }

    [Fact]
    public async Task Stock_history_opens_on_this_years_adjustments_by_month()
    {
        // Stock as ProductForm's Adjust Stock writes it: an inventory document per batch and a Manual adjustment;
        // 30 received on 15 Feb, 15 more on 2 Apr (an earlier day of the month).
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "BT1", Qty = 45 }.ToJson());
        foreach (var (id, month, day, available, adjusted) in new[] { ("A1", 2, 15, 0, 30), ("A2", 4, 2, 30, 15) })
            await Save("inventoryAdjustment", id, new InventoryAdjustment { Id = id, RefNo = "R" + id, AdjustmentDate = new DateTimeOffset(new DateTime(Year, month, day)), Reason = "Received",
                ProductCode = "P01", BatchNo = "BT1", QtyAvailable = available, QtyAdjusted = adjusted, NewQty = available + adjusted, ReferenceNumber = id, Status = "Adjusted", AdjustmentType = "Manual" }.ToJson());

        var page = _ctx.Render<ALLALIO.RCLComponent.Pages.Reports.Stock.StockReportHistory>();
        void AssertMonths()
        {
            Assert.Equal(new[] { "", "Apr", "Feb", "Mar", "Grand Total" },
                page.FindAll("table.e-pivot-table thead tr").First().QuerySelectorAll("th").Select(th => th.TextContent));
            // A month with an adjustment shows its new quantity; March, without one, the current stock.
            Assert.Equal(new[] { "45", "30", "45", "120" }, Row(page, "Pear"));
        }
        page.WaitForAssertion(AssertMonths, TimeSpan.FromSeconds(10));

        // Clearing the period and refreshing keeps this year's report.
        await page.InvokeAsync(() => page.Find(".sf-datepicker .sf-clear").Click());
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Contains("Refresh")).Click());
        AssertMonths();
    }
}
