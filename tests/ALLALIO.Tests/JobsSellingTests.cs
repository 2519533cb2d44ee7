/*
 * Drives the order form, order list, return, package and shipment components through bUnit over a
 * local database that each test fills itself, then checks the documents the pages stored.
 * InitializeAsync signs in with extra claims, seeds the reference records every test shares, and
 * must run before Save because Save writes through the database SignIn opens. SaveLine and
 * SavePackages write order O1's lines and packages the way the pages would. Each test renders a
 * component, acts on its markup inside InvokeAsync, waits with WaitForAssertion for the
 * asynchronous save, and reads the stored JSON back through Docs, whose keys differ from the model
 * property names (CustomerNo is stored as customer).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Orders;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor.Popups;

namespace ALLALIO.Tests;

/// <summary>
/// The selling and fulfilment jobs (checkout, returns) through their pages with the program's own registrations.
/// </summary>
public class JobsSellingTests : LocalAppTest
{
    /// <summary>
    /// Upper bound for every WaitForAssertion here; renders and database writes finish after the
    /// triggering call returns.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// These are the profile roles written into AccessTokenInfo.CustomData; the bUnit authorization
    /// roles are set separately in InitializeAsync.
    /// </summary>
    protected override string[] Roles => new[] { "Admin", "Manager", "Employee" };

    public override async Task InitializeAsync()
    {
        // The return test's Approve and Receive steps run under these two Permission claims. The
        // service callback runs before the first service is resolved, so removing the HttpClient
        // registration makes resolution fall through to the program's fallback provider.
        SignIn(a => a.SetRoles("Manager").SetClaims(
            new System.Security.Claims.Claim("Permission", "Permission.Returns.Approve"),
            new System.Security.Claims.Claim("Permission", "Permission.Returns.CanReceive")),
            // OrderForm injects an HttpClient: the program's own registration, not bUnit's placeholder.
            s => { foreach (var d in s.Where(d => d.ServiceType == typeof(System.Net.Http.HttpClient)).ToList()) s.Remove(d); });

        // Pear (P01) points at B1, K1, S25 and U1, so every lookup its product query makes finds a
        // record; a product whose brand is missing is left out of that query.
        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Alvaro" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Drinks" }.ToJson());
        await Save("productSize", "S25", new ProductSize { Id = "S25", Size = "25G" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Carton" }.ToJson());
        await Save("product", "P01", new Product { Code = "P01", Name = "Pear", BrandId = "B1", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 100, Status = "Active" }.ToJson());
        // E1 matches the signed-in profile's EmployeeNo and every line's SalesRepNo.
        await Save("employee", "E1", new Employee { EmployeeNo = "E1", FirstName = "Kojo", LastName = "Asante" }.ToJson());
        await Save("market", "M1", new Market { Id = "M1", Name = "Makola", Region = "Greater Accra", Country = "Ghana" }.ToJson());
        // A credit limit of 100000 is far above any order total used here (at most 500).
        await Save("customer", "C1", new Customer { CustomerNo = "C1", CustomerName = "Adom Stores", CreditLimit = 100000 }.ToJson());
    }

    // A line of Adom Stores' confirmed order O1: 5 ordered.
    Task SaveLine(string id, string product, int delivered = 0, int returned = 0) =>
        Save("order", id, new Order { Id = id, OrderNo = "O1", OrderDate = DateTimeOffset.Now, ProductCode = product, CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M1",
            Price = 100, Qty = 5, QtyDelivered = delivered, QtyReturned = returned, Total = 500, Status = "Confirmed" }.ToJson());

    // Packages of one unit of line L1 from batch B7, as PackageComponent saves them.
    async Task SavePackages(string status, params (string Id, string Slip)[] packages)
    {
        // Every package is one unit of P01 for line L1 from batch B7 with the same status; only
        // the id and slip number vary.
        foreach (var (id, slip) in packages)
            await Save("package", id, new Package { Id = id, PackageSlipNo = slip, PackageDate = DateTimeOffset.Now, PackageProductCode = "P01", OrderNo = "O1", OrderId = "L1", BatchNo = "B7", Qty = 1, Status = status, CustomerNo = "C1" }.ToJson());
    }

    [Fact]
    public async Task Checkout_from_the_cart_writes_a_Draft_order_line_and_clears_the_cart()
    {
        // The cart comes from the program's registrations, so OrderForm reads the same instance;
        // it is filled before the form renders so the form loads it.
        var cart = _ctx.Services.GetRequiredService<ICartService>();
        await cart.AddToCart(new CartProduct { Product = new ProductVM { Code = "P01", Name = "Pear", Unit = "Carton", Price = 100 }, Qty = 3, TotalAmount = 300 });
        // Dialogs only appear while an SfDialogProvider is rendered in the same context.
        _ctx.Render<SfDialogProvider>();

        // No OrderNo parameter, so the form starts a new order from the cart.
        var page = _ctx.Render<OrderForm>();
        // Waiting for Pear in the table ensures the cart has been loaded before the market is
        // chosen.
        page.WaitForAssertion(() => Assert.Contains("Pear", page.Find("table").TextContent), Wait);

        // Market: the second drop-down of the form (customer first; it defaults to the first customer).
        await page.InvokeAsync(() => page.FindAll(".sf-dd-value")[1].Click());
        // Syncfusion drop-down items are selected on MouseDown, not Click.
        await page.InvokeAsync(() => page.FindAll("li.sf-item").Single(li => li.TextContent.Contains("Makola")).MouseDown());
        await page.InvokeAsync(() => page.Find("form").Submit());

        var orders = await Docs("order");
        // Docs is re-read on every retry; the wait ends once exactly one order document exists.
        page.WaitForAssertion(() => Assert.Single(orders = Docs("order").Result), Wait);
        var line = orders[0];
        Assert.Equal("Draft", (string?)line["status"]);
        // Customer was never picked: the form defaults to the first customer, and C1 is the only
        // one.
        Assert.Equal("C1", (string?)line["customer"]);
        Assert.Equal("M1", (string?)line["market"]);
        // 3 cartons at 100 each gives a total of 300.
        Assert.Equal(300d, (double)line["total"]!);
        Assert.Empty(await cart.GetAllCart());
    }

    [Fact]
    public async Task Saving_an_existing_order_keeps_each_lines_payment_approval_returned_quantity_and_item_status()
    {
        // Lemon has a valid brand here, so it shows in the form like Pear.
        await Save("product", "P02", new Product { Code = "P02", Name = "Lemon", BrandId = "B1", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 50, Status = "Active" }.ToJson());
        // Both lines carry Paid, Approved and one returned unit; only ItemStatus differs, so a
        // save that reset it per line would show.
        Order Line(string id, string product, string itemStatus) => new Order { Id = id, OrderNo = "O1", OrderDate = DateTimeOffset.Now, ProductCode = product, CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M1",
            Price = 100, Qty = 2, Total = 200, Status = "Draft", ItemStatus = itemStatus, PaymentStatus = "Paid", ApprovalStatus = "Approved", QtyReturned = 1 };
        await Save("order", "L1", Line("L1", "P01", "Fulfilled").ToJson());
        await Save("order", "L2", Line("L2", "P02", "Pending").ToJson());
        _ctx.Render<SfDialogProvider>();

        // Passing OrderNo O1 makes the form load the existing lines instead of the cart.
        var page = _ctx.Render<OrderForm>(ps => ps.Add(p => p.OrderNo, "O1"));
        // Lemon is the second line; seeing it means every line has loaded before the unchanged
        // form is submitted.
        page.WaitForAssertion(() => Assert.Contains("Lemon", page.Find("table").TextContent), Wait);
        await page.InvokeAsync(() => page.Find("form").Submit());

        // The save stamps updatedBy, so its presence on every line shows the save has rewritten
        // them all.
        page.WaitForAssertion(() => Assert.All(Docs("order").Result, line => Assert.NotNull(line["updatedBy"])), Wait);
        var lines = (await Docs("order")).ToDictionary(line => (string)line["id"]!);
        // Comparing one tuple checks all three kept fields on each line at once.
        Assert.All(lines.Values, line => Assert.Equal(("Paid", "Approved", 1), ((string?)line["paymentStatus"], (string?)line["approvalStatus"], (int)line["qtyReturned"]!)));
        Assert.Equal("Fulfilled", (string?)lines["L1"]["itemStatus"]);
        Assert.Equal("Pending", (string?)lines["L2"]["itemStatus"]);
    }

    [Fact]
    public async Task The_order_lists_Today_filter_shows_the_orders_placed_today()
    {
        // The order list asks JS for isDevice; answering desktop makes it render the grid rows
        // (tr.e-row) checked below.
        _ctx.JSInterop.Setup<string>("isDevice").SetResult("desktop");
        // O1 is dated now and O2 a day earlier, so only O1 falls inside Today.
        foreach (var (id, date) in new[] { ("O1", DateTimeOffset.Now), ("O2", DateTimeOffset.Now.AddDays(-1)) })
            await Save("order", id, new Order { Id = id, OrderNo = id, OrderDate = date, ProductCode = "P01", CustomerNo = "C1", SalesRepNo = "E1", MarketNo = "M1", Price = 100, Qty = 1, Total = 100, Status = "Draft" }.ToJson());
        var page = _ctx.Render<OrderList>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("tr.e-row")), Wait);

        ChoosePreset(page, "Today");
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Apply").Click());
        // The first cell of each grid row holds the order number.
        page.WaitForAssertion(() => Assert.Equal(new[] { "O1" }, page.FindAll("tr.e-row").Select(r => r.QuerySelector("td")!.TextContent.Trim())), Wait);
    }

    [Fact]
    public async Task A_return_made_approved_then_received_puts_each_lines_quantity_back_in_its_batch()
    {
        // Lemon's brand is missing, so the product query leaves it out; its line still takes part.
        await Save("product", "P02", new Product { Code = "P02", Name = "Lemon", BrandId = "B9", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 50, Status = "Active" }.ToJson());
        // B7 starts with 10 units of Pear; batch B8 has no stock record at all.
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        // One of Pear's units came back in an earlier return.
        await SaveLine("L1", "P01", delivered: 5, returned: 1);
        // Lemon's line has all 5 delivered and nothing returned yet.
        await SaveLine("L2", "P02", delivered: 5);
        var dialogs = _ctx.Render<SfDialogProvider>();
        var rc = _ctx.Render<ReturnComponent>();
        // OrderNo is set on the instance after rendering; AddReturn then reads it.
        rc.Instance.OrderNo = "O1";
        // Picks Pear's row, or with false the only other row, Lemon's, which the grid shows even
        // though the product query leaves Lemon out.
        AngleSharp.Dom.IElement Row(bool pear) => rc.FindAll("tr.e-row").Single(r => r.TextContent.Contains("Pear") == pear);

        // New Return: each line with its own batch (the first text box of the row) and quantity.
        await rc.InvokeAsync(() => rc.Instance.AddReturn());
        // AddReturn offers one row per order line, two here.
        rc.WaitForAssertion(() => Assert.Equal(2, rc.FindAll("tr.e-row").Count), Wait);
        // Pear goes back to B7 with 2 units, Lemon to the new batch B8 with 1.
        foreach (var (pear, batch, qty) in new[] { (true, "B7", "2"), (false, "B8", "1") })
        {
            await rc.InvokeAsync(() => Row(pear).QuerySelectorAll("input")[0].Change(batch));
            await rc.InvokeAsync(() => Row(pear).QuerySelectorAll("input")[1].Change(qty));
        }
        await rc.InvokeAsync(() => rc.FindAll("input[type=text].form-control")[1].Change("Damaged"));
        await rc.InvokeAsync(() => rc.Find("form").Submit());
        // The OK button only exists once the confirmation dialog opens, so the click is retried
        // until it does.
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        rc.WaitForAssertion(() => Assert.Equal(2, Docs("Return").Result.Count), Wait);
        // The order field holds the line id, so each return is found by its line.
        var made = (await Docs("Return")).ToDictionary(r => (string)r["order"]!);
        Assert.Equal(("B7", "B8"), ((string?)made["L1"]["batchNo"], (string?)made["L2"]["batchNo"]));
        // Both returns share this number: approving and receiving it is checked on both documents.
        var rma = (string)made["L1"]["rmaNo"]!;

        await rc.InvokeAsync(() => rc.Instance.ViewReturn(rma));
        await rc.InvokeAsync(() => rc.FindAll("a").Single(a => a.TextContent == "Approve").Click());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        rc.WaitForAssertion(() => Assert.All(Docs("Return").Result, r => Assert.Equal("Approved", (string?)r["status"])), Wait);

        await rc.InvokeAsync(() => rc.Instance.ViewReturn(rma));
        // Reopening after approval shows the Receive action; the wait holds until it appears.
        rc.WaitForAssertion(() => Assert.Contains(rc.FindAll("a"), a => a.TextContent == "Receive"), Wait);
        // QTY RECEIVED and REMARKS: the third and fourth boxes of the row. One of Pear's two units never arrived.
        foreach (var (pear, qty, remarks) in new[] { (true, "1", "Resealed"), (false, "1", "Torn") })
        {
            await rc.InvokeAsync(() => Row(pear).QuerySelectorAll("input")[2].Change(qty));
            await rc.InvokeAsync(() => Row(pear).QuerySelectorAll("input")[3].Change(remarks));
        }
        await rc.InvokeAsync(() => rc.FindAll("a").Single(a => a.TextContent == "Receive").Click());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);

        // Every return is marked Received, not only the one whose number was opened.
        rc.WaitForAssertion(() => Assert.All(Docs("Return").Result, r => Assert.Equal("Received", (string?)r["receiveStatus"])), Wait);
        var received = (await Docs("Return")).ToDictionary(r => (string)r["order"]!);
        Assert.Equal((1, "Resealed"), ((int)received["L1"]["qtyRecieved"]!, (string?)received["L1"]["remarks"]));
        Assert.Equal((1, "Torn"), ((int)received["L2"]["qtyRecieved"]!, (string?)received["L2"]["remarks"]));
        var stock = (await Docs("inventory")).ToDictionary(i => (string)i["productCode"]!);
        // Stock takes what was received, not what was declared.
        Assert.Equal((11, "B7"), ((int)stock["P01"]["qty"]!, (string?)stock["P01"]["batchNo"]));
        // Batch B8 had no stock record: the one made for it carries its batch.
        Assert.Equal((1, "B8"), ((int)stock["P02"]["qty"]!, (string?)stock["P02"]["batchNo"]));
        // qtyReturned adds the declared quantities: L1 had 1 and declared 2, giving 3; L2 had 0
        // and declared 1.
        Assert.All(await Docs("order"), o => Assert.Equal(o["id"]!.ToString() == "L1" ? 3 : 1, (int)o["qtyReturned"]!));
    }

    [Fact]
    public async Task A_new_package_of_the_month_gets_the_number_after_its_highest_slip()
    {
        // Slip numbers are PKG, the current two-digit year and month, then a three-digit count.
        var prefix = $"PKG{DateTime.Now:yyMM}";
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        await SaveLine("L1", "P01");
        // The database returns the month's second slip first.
        await SavePackages("Not Shipped", ("K1", prefix + "002"), ("K2", prefix + "001"));
        var pc = _ctx.Render<PackageComponent>();
        pc.Instance.OrderNo = "O1";

        // AddPackage proposes the next slip number in the read-only box of the package modal.
        await pc.InvokeAsync(() => pc.Instance.AddPackage());

        pc.WaitForAssertion(() => Assert.Equal(prefix + "003", pc.Find("#kt_modal_package input[readonly]").GetAttribute("value")), Wait);
    }

    [Fact]
    public async Task A_package_refused_for_short_stock_then_corrected_takes_each_batchs_quantity_once()
    {
        // Lemon's brand is missing, as in the return test.
        await Save("product", "P02", new Product { Code = "P02", Name = "Lemon", BrandId = "B9", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 50, Status = "Active" }.ToJson());
        // B7 holds 10 units of Pear; B8 holds only 2 of Lemon.
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        await Save("inventory", "I2", new Inventory { Id = "I2", ProductCode = "P02", BatchNo = "B8", Qty = 2 }.ToJson());
        await SaveLine("L1", "P01");
        await SaveLine("L2", "P02");
        var dialogs = _ctx.Render<SfDialogProvider>();
        var pc = _ctx.Render<PackageComponent>();
        pc.Instance.OrderNo = "O1";
        await pc.InvokeAsync(() => pc.Instance.AddPackage());
        pc.WaitForAssertion(() => Assert.Equal(2, pc.FindAll("tr.e-row").Count), Wait);
        // Fills the quantity box, the first input, of the row naming the product.
        Task Pack(string product, string qty) => pc.InvokeAsync(() => pc.FindAll("tr.e-row").Single(r => r.TextContent.Contains(product)).QuerySelector("input")!.Change(qty));

        // Pear's 3 are taken from its batch before Lemon's 5 are found short; nothing is saved.
        await Pack("Pear", "3");
        // 5 asked against B8's 2 makes the save fail for P02.
        await Pack("Lemon", "5");
        await pc.InvokeAsync(() => pc.Find("form").Submit());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        dialogs.WaitForAssertion(() => Assert.Contains("Insufficient stock for product P02", dialogs.Markup), Wait);
        await dialogs.InvokeAsync(() => dialogs.Find(".sf-ok").Click());
        // The refused save leaves no package behind.
        Assert.Empty(await Docs("package"));

        // Pear stays at 3; only Lemon drops to what B8 holds.
        await Pack("Lemon", "2");
        await pc.InvokeAsync(() => pc.Find("form").Submit());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        pc.WaitForAssertion(() => Assert.Equal(2, Docs("package").Result.Count), Wait);
        var stock = (await Docs("inventory")).ToDictionary(i => (string)i["id"]!, i => (int)i["qty"]!);
        // 10 less 3 leaves 7 in B7 and 2 less 2 leaves 0 in B8; 4 in B7 would mean Pear's 3 had
        // been taken twice.
        Assert.Equal((7, 0), (stock["I1"], stock["I2"]));
    }

    [Fact]
    public async Task Deleting_a_shipment_frees_the_packages_of_all_its_slips_and_a_declined_package_delete_changes_nothing()
    {
        var prefix = $"PKG{DateTime.Now:yyMM}";
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        await SaveLine("L1", "P01");
        await SavePackages("Shipped", ("K1", prefix + "001"), ("K2", prefix + "002"));
        // SHP1 ships both packages, so deleting it must free both.
        await Save("shipment", "SHP1", new Shipment { ShipmentNo = "SHP1", ShipmentDate = DateTimeOffset.Now, PackageIds = new List<string> { "K1", "K2" }, OrderNo = "O1", CustomerNo = "C1", Status = "Shipped" }.ToJson());
        var dialogs = _ctx.Render<SfDialogProvider>();
        var pc = _ctx.Render<PackageComponent>();
        pc.Instance.OrderNo = "O1";
        // Opening slip 001 gives the view with the Delete Shipment and Delete Package links.
        await pc.InvokeAsync(() => pc.Instance.ViewPackage(prefix + "001"));
        // Loose JS interop records each call, so this counts the Record Deleted toasts shown so
        // far.
        int Deleted() => _ctx.JSInterop.Invocations.Count(i => i.Identifier == "pageBase.showToast" && i.Arguments.Contains("Record Deleted"));

        await pc.InvokeAsync(() => pc.FindAll("a").Single(a => a.TextContent == "Delete Shipment").Click());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        // K2 is freed too, although only slip 001 was opened.
        pc.WaitForAssertion(() => Assert.All(Docs("package").Result, k => Assert.Equal("Not Shipped", (string?)k["status"])), Wait);
        Assert.Equal(1, Deleted());

        await pc.InvokeAsync(() => pc.FindAll("a").Single(a => a.TextContent == "Delete Package").Click());
        // Cancel declines the delete; the next wait makes sure the dialog has closed before
        // counting.
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-cancel").Click(), Wait);
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".sf-cancel")), Wait);
        Assert.Equal(2, (await Docs("package")).Count);
        // Still one toast: the declined delete showed none.
        Assert.Equal(1, Deleted());
    }

    [Fact]
    public async Task A_new_shipment_of_the_month_gets_the_number_after_its_highest()
    {
        // Shipment numbers follow the same pattern as slips, with an SHP prefix.
        var prefix = $"SHP{DateTime.Now:yyMM}";
        await SaveLine("L1", "P01");
        foreach (var no in new[] { "001", "002" })
            await Save("shipment", prefix + no, new Shipment { ShipmentNo = prefix + no, ShipmentDate = DateTimeOffset.Now, PackageIds = new List<string>(), OrderNo = "O1", CustomerNo = "C1", Status = "Shipped" }.ToJson());
        var sc = _ctx.Render<ShipmentComponent>();
        sc.Instance.OrderNo = "O1";

        await sc.InvokeAsync(() => sc.Instance.AddShipment());

        // 002 is the highest of the month, so the proposed number ends in 003.
        sc.WaitForAssertion(() => Assert.Contains(sc.FindAll("input"), i => i.GetAttribute("value") == prefix + "003"), Wait);
    }

    [Fact]
    public async Task A_shipment_opened_from_its_slip_saves_a_changed_carrier()
    {
        await SaveLine("L1", "P01");
        await SavePackages("Shipped", ("K1", "PKG2601001"));
        await Save("shipment", "SHP1", new Shipment { ShipmentNo = "SHP1", ShipmentDate = DateTimeOffset.Now, PackageIds = new List<string> { "K1" }, OrderNo = "O1", CustomerNo = "C1", Carrier = "Bus", Status = "Shipped" }.ToJson());
        var dialogs = _ctx.Render<SfDialogProvider>();
        var sc = _ctx.Render<ShipmentComponent>();
        sc.Instance.OrderNo = "O1";

        await sc.InvokeAsync(() => sc.Instance.ViewShipment("SHP1"));
        // The carrier box is found by its loaded value Bus.
        await sc.InvokeAsync(() => sc.FindAll("input").Single(i => i.GetAttribute("value") == "Bus").Change("Courier"));
        await sc.InvokeAsync(() => sc.Find("form").Submit());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);

        sc.WaitForAssertion(() => Assert.Equal("Courier", (string?)Docs("shipment").Result.Single()["carrier"]), Wait);
        // The saved shipment still lists its single package K1 under packages.
        Assert.Equal(new[] { "K1" }, Docs("shipment").Result.Single()["packages"]!.AsArray().Select(k => (string?)k));
    }
}
