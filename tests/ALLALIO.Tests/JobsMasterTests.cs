/*
 * Drives the master-data pages (inventory adjustment, employee list, customer list, product form,
 * inventory list and product list) under bUnit, using the program's own service registrations.
 * Each test writes seed documents with Save, renders a page and acts through its markup. It then
 * reads the stored documents back with Docs to check what the page wrote. InitializeAsync runs
 * first: it signs in the user and seeds the product P01 and the reference data it points to. Every
 * UI action goes through InvokeAsync, so it runs on the renderer's dispatcher, and every check on
 * an asynchronous save or reload is polled with WaitForAssertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Customers;
using ALLALIO.RCLComponent.Pages.Employees;
using ALLALIO.RCLComponent.Pages.Products;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor.Popups;

namespace ALLALIO.Tests;

/// <summary>
/// The master-data jobs (customers, stock adjustments) through their pages with the program's own registrations.
/// </summary>
public class JobsMasterTests : LocalAppTest
{
    /// <summary>
    /// Upper bound for every WaitForAssertion poll. Saves, confirmations and list reloads finish
    /// asynchronously, so these checks retry until they pass or this time runs out.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected override string[] Roles => new[] { "Admin", "Employee" };

    public override async Task InitializeAsync()
    {
        // The user is an Admin holding exactly the permission claims the tests below exercise:
        // create and delete adjustments, delete customers, create employees and read products.
        SignIn(a => a.SetRoles("Admin").SetClaims(
            new System.Security.Claims.Claim("Permission", "Permission.InventoryAdjustment.Create"),
            new System.Security.Claims.Claim("Permission", "Permission.InventoryAdjustment.Delete"),
            new System.Security.Claims.Claim("Permission", "Permission.Customers.Delete"),
            new System.Security.Claims.Claim("Permission", "Permission.Employees.Create"),
            new System.Security.Claims.Claim("Permission", "Permission.Products.Read")),
            // The program's printing service, built in the test's scope so its script calls reach bUnit's JS runtime.
            s => s.AddScoped<Append.Blazor.Printing.IPrintingService, Append.Blazor.Printing.PrintingService>());

        // Product P01 refers to brand B1, category K1, size S25 and unit U1 by id. The list tests
        // expect the resolved names (Drinks, 25G, Carton) in their rows, so these documents must
        // exist before any page renders.
        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Alvaro" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Drinks" }.ToJson());
        await Save("productSize", "S25", new ProductSize { Id = "S25", Size = "25G" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Carton" }.ToJson());
        await Save("product", "P01", new Product { Code = "P01", Name = "Pear", BrandId = "B1", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 100, Status = "Active" }.ToJson());
    }

    [Fact]
    public async Task A_new_adjustment_is_refused_while_its_reference_number_is_taken_and_with_a_new_one_sets_the_batchs_stock()
    {
        // Batch B7 starts at 10, so the refused attempt must leave it at 10 and the accepted +5
        // must bring it to 15.
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        // An earlier adjustment, as the adjustment form saves it, under the user's reference number GRN-7.
        await Save("inventoryAdjustment", "A1", new InventoryAdjustment { Id = "A1", RefNo = "R1", ReferenceNumber = "GRN-7", AdjustmentDate = DateTimeOffset.Now,
            ProductCode = "P01", BatchNo = "B7", QtyAvailable = 0, QtyAdjusted = 10, NewQty = 10, Reason = "Count", Status = "Adjusted", AdjustmentType = "Manual" }.ToJson());
        // The dialog provider is a separate render, so confirmation and refusal dialogs, and their
        // OK buttons, are found on dialogs rather than on adj.
        var dialogs = _ctx.Render<SfDialogProvider>();
        var adj = _ctx.Render<InventoryAdjustmentComponent>();
        // Opens the new-adjustment form by calling the component's method directly instead of
        // clicking a button.
        await adj.InvokeAsync(() => adj.Instance.AddAdjustment());

        // The modal's first text input holds the reference number. GRN-7 already belongs to A1, so
        // this submission must be refused.
        await adj.InvokeAsync(() => adj.Find(".modal-body input[type=text]").Change("GRN-7"));
        // The reason is set on the bound model directly rather than through a control.
        adj.Instance.model.Reason = "Count";
        // One line: Pear, batch B7 (10 available), +5.
        await adj.InvokeAsync(() => adj.FindAll("button").Single(b => b.TextContent == "Add New").Click());
        // Opens the product drop-down in the grid's added row and picks Pear. The batch field is
        // then typed into so that matching batch items are listed.
        await adj.InvokeAsync(() => adj.Find("tr.e-addedrow .sf-dd-value").Click());
        await adj.InvokeAsync(() => adj.FindAll("tr.e-addedrow li.sf-item").Single(li => li.TextContent.Contains("Pear")).MouseDown());
        await adj.InvokeAsync(() => adj.Find("tr.e-addedrow input[placeholder='Batch No.']").Input("B7"));
        await adj.InvokeAsync(() => adj.FindAll("tr.e-addedrow li.sf-item").Single(li => li.TextContent.Contains("B7")).MouseDown());
        // Quantity adjusted is +5. Saving the grid row commits the line to the form before the
        // form is submitted.
        await adj.InvokeAsync(() => adj.Find("tr.e-addedrow .sf-numeric input").Change("5"));
        await adj.InvokeAsync(() => adj.Find("tr.e-addedrow button.e-save").Click());

        // Submitting first asks for confirmation. Only after OK does the refusal dialog containing
        // "already exist" appear.
        await adj.InvokeAsync(() => adj.Find("form").Submit());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        dialogs.WaitForAssertion(() => Assert.Contains("already exist", dialogs.Markup), Wait);
        // Nothing was written: A1 is still the only adjustment and batch B7 still holds 10.
        Assert.Single(await Docs("inventoryAdjustment"));
        Assert.Equal(10, (int)(await Docs("inventory")).Single()["qty"]!);
        // Closes the refusal dialog so that the same form, with its line kept, can be submitted
        // again.
        await dialogs.InvokeAsync(() => dialogs.Find(".sf-ok").Click());

        // Only the reference number changes, to the unused GRN-8.
        await adj.InvokeAsync(() => adj.Find(".modal-body input[type=text]").Change("GRN-8"));
        await adj.InvokeAsync(() => adj.Find("form").Submit());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        // Docs(...).Result blocks inside the lambda because WaitForAssertion retries a synchronous
        // action.
        adj.WaitForAssertion(() => Assert.Equal(2, Docs("inventoryAdjustment").Result.Count), Wait);
        var line = (await Docs("inventoryAdjustment")).Single(a => (string?)a["referenceNumber"] == "GRN-8");
        Assert.Equal(5, (int)line["qtyAdjusted"]!);
        Assert.Equal("B7", (string?)line["batchNo"]);
        // The new line is +5 on batch B7, so the stock becomes 10 + 5 = 15.
        Assert.Equal(15, (int)(await Docs("inventory")).Single()["qty"]!);
    }
    [Fact]
    public async Task An_employee_added_in_the_form_is_saved_with_the_chosen_position_and_listed_under_its_name()
    {
        // The position document provides the "Sales Rep" item. The employee document stores its id
        // POS1, while the list row shows its name.
        await Save("position", "POS1", new Position { Id = "POS1", PositionName = "Sales Rep" }.ToJson());
        var page = _ctx.Render<EmployeeList>();
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent == "Add Employee").Click());

        // Employee no., first and last name, code name, email, phone, date of birth, address 1 and 2, city.
        string[] typed = { null!, "Kofi", "Mensah", "KM", "kofi@example.com", "233244000111", null!, "1 High St", null!, "Accra" };
        for (int i = 0; i < typed.Length; i++)
            if (typed[i] != null) await page.InvokeAsync(() => page.FindAll("#kt_modal_employee input")[i].Change(typed[i]));
        // Drop-downs: position, status, country, region.
        foreach (var (index, text) in new[] { (0, "Sales Rep"), (1, "Active"), (2, "Ghana"), (3, "Greater Accra") })
        {
            await page.InvokeAsync(() => page.FindAll("#kt_modal_employee .sf-dd-value")[index].Click());
            await page.InvokeAsync(() => page.FindAll("#kt_modal_employee li.sf-item").First(li => li.TextContent.Trim() == text).MouseDown());
        }
        await page.InvokeAsync(() => page.Find("#kt_modal_employee form").Submit());

        // The page saves asynchronously, so the test polls until exactly one employee document
        // exists.
        page.WaitForAssertion(() => Assert.Single(Docs("employee").Result), Wait);
        var saved = (await Docs("employee")).Single();
        Assert.Equal("POS1", (string?)saved["position"]);
        Assert.Equal("Greater Accra", (string?)saved["region"]);
        // The page assigns the id itself, with no employee no. typed, and the id must start with
        // E.
        Assert.StartsWith("E", (string?)saved["id"]);
        page.WaitForAssertion(() => Assert.Contains("Sales Rep", page.Find("tr.e-row").TextContent), Wait);
    }

    [Fact]
    public async Task The_customer_named_Unknown_is_not_deleted_while_another_customer_is_after_the_confirmation()
    {
        // C0, named Unknown, is the customer whose deletion must be refused; C1 is an ordinary
        // customer.
        await Save("customer", "C0", new Customer { CustomerNo = "C0", CustomerName = "Unknown", Status = "Active" }.ToJson());
        await Save("customer", "C1", new Customer { CustomerNo = "C1", CustomerName = "Adom Stores", Status = "Active" }.ToJson());
        var dialogs = _ctx.Render<SfDialogProvider>();
        var page = _ctx.Render<CustomerList>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tr.e-row").Count), Wait);

        // Opens the named row's action menu, then clicks its Delete link. The row is looked up
        // again after the first click, so that the link is taken from markup rendered with the
        // menu open.
        async Task Delete(string name)
        {
            var row = page.FindAll("tr.e-row").Single(r => r.TextContent.Contains(name));
            await page.InvokeAsync(() => row.QuerySelector(".sf-dropdown-button button")!.Click());
            await page.InvokeAsync(() => page.FindAll("tr.e-row").Single(r => r.TextContent.Contains(name))
                .QuerySelectorAll("a").Single(a => a.TextContent == "Delete").Click());
        }

        await Delete("Unknown");
        // The refusal arrives as a toast through the JS call pageBase.showToast. No confirmation
        // opens, and both customer documents remain.
        Assert.Contains(_ctx.JSInterop.Invocations, i => i.Identifier == "pageBase.showToast" && i.Arguments.Contains("This record cannot be deleted"));
        Assert.DoesNotContain("Are you sure", dialogs.Markup);
        Assert.Equal(2, (await Docs("customer")).Count);

        // An ordinary customer gets the confirmation. After OK, only the customer named Unknown is
        // left.
        await Delete("Adom Stores");
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        page.WaitForAssertion(() => Assert.Equal("Unknown", (string?)Docs("customer").Result.Single()["customerName"]), Wait);
    }
    [Fact]
    public async Task Adjust_Stock_on_a_product_sets_the_batchs_stock_lists_the_adjustment_and_deleting_it_restores_the_stock()
    {
        // Starts with batch B7 at 10 and the reason Count on file.
        var (page, dialogs) = await OpenPearWithBatchB7();
        await AdjustStock(page, dialogs, "B7", 5);

        // 10 + 5 = 15 on batch B7.
        page.WaitForAssertion(() => Assert.Equal(15, (int)Docs("inventory").Result.Single()["qty"]!), Wait);
        var saved = (await Docs("inventoryAdjustment")).Single();
        Assert.Equal("Manual", (string?)saved["adjustmentType"]);
        // qtyAvailable records the stock before the adjustment: 10, not the resulting 15.
        Assert.Equal(10, (int)saved["qtyAvailable"]!);
        // The saved adjustment appears in the product form's adjustment list.
        page.WaitForAssertion(() => Assert.Contains("B7", page.Find("#kt_ecommerce_add_product_adjustment tr.e-row").TextContent), Wait);

        // Deletes that adjustment through its row menu, then confirms.
        await page.InvokeAsync(() => page.Find("#kt_ecommerce_add_product_adjustment tr.e-row .sf-dropdown-button button").Click());
        await page.InvokeAsync(() => page.FindAll("#kt_ecommerce_add_product_adjustment tr.e-row a").Single(a => a.TextContent == "Delete").Click());
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        page.WaitForAssertion(() => Assert.Empty(Docs("inventoryAdjustment").Result), Wait);
        // Deleting the adjustment takes the +5 back off, so batch B7 returns from 15 to 10.
        Assert.Equal(10, (int)(await Docs("inventory")).Single()["qty"]!);
    }
    [Fact]
    public async Task Two_adjustments_of_one_batch_in_one_visit_add_up_on_its_stock()
    {
        var (page, dialogs) = await OpenPearWithBatchB7();
        // The second adjustment must start from the 15 left by the first, not from the 10 loaded
        // when the form opened. Otherwise the result would be 8 instead of 10 + 5 - 2 = 13.
        await AdjustStock(page, dialogs, "B7", 5);
        page.WaitForAssertion(() => Assert.Equal(15, (int)Docs("inventory").Result.Single()["qty"]!), Wait);
        await AdjustStock(page, dialogs, "B7", -2);
        page.WaitForAssertion(() => Assert.Equal(13, (int)Docs("inventory").Result.Single()["qty"]!), Wait);
    }

    /// <summary>Pear's product form, with 10 in batch B7 and the adjustment reason Count on file.</summary>
    private async Task<(IRenderedComponent<ProductForm>, IRenderedComponent<SfDialogProvider>)> OpenPearWithBatchB7()
    {
        // The adjustment reason Count is seeded because AdjustStock picks it from the reason
        // drop-down.
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        await Save("adjustmentReason", "AR1", new AdjustmentReason { Id = "AR1", Reason = "Count" }.ToJson());
        // The dialog provider is rendered before the form so that its dialogs can be found. The
        // form is given product code P01, so it loads Pear.
        var dialogs = _ctx.Render<SfDialogProvider>();
        return (_ctx.Render<ProductForm>(ps => ps.Add(p => p.Code, "P01")), dialogs);
    }

    /// <summary>Adjust Stock on the product form: the batch, the quantity adjusted and the reason Count, then Submit and the confirmation.</summary>
    private static async Task AdjustStock(IRenderedComponent<ProductForm> page, IRenderedComponent<SfDialogProvider> dialogs, string batch, int qty)
    {
        const string Modal = "#kt_modal_adjuststock";
        // Waits until the modal shows Pear, which means the product has loaded, before opening the
        // adjustment.
        page.WaitForAssertion(() => Assert.Contains("Pear", page.Find(Modal).TextContent), Wait);
        await page.InvokeAsync(() => page.FindAll("a").Single(a => a.TextContent.Trim() == "Adjust Stock").Click());
        // Typing the batch number lists the matching batch, which is then picked. The quantity
        // goes in as text, so negative values such as -2 work the same way.
        await page.InvokeAsync(() => page.Find(Modal + " input[placeholder='Batch No.']").Input(batch));
        await page.InvokeAsync(() => page.FindAll(Modal + " li.sf-item").Single(li => li.TextContent.Contains(batch)).MouseDown());
        await page.InvokeAsync(() => page.Find(Modal + " .sf-numeric input").Change(qty.ToString()));
        await page.InvokeAsync(() => page.Find(Modal + " .sf-dd-value").Click());
        await page.InvokeAsync(() => page.FindAll(Modal + " li.sf-item").Single(li => li.TextContent.Contains("Count")).MouseDown());
        await page.InvokeAsync(() => page.Find(Modal + " form").Submit());
        // Confirms the submission; the caller polls the stored stock afterwards.
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
    }
    [Fact]
    public async Task The_inventory_lists_stock_per_batch_with_its_value_filters_by_brand_and_prints_the_list_as_a_PDF()
    {
        // A second brand and product give the brand filter something to exclude. Cola's batch C1
        // holds 3.
        await Save("productBrand", "B2", new ProductBrand { Id = "B2", BrandName = "Zeta" }.ToJson());
        await Save("product", "P02", new Product { Code = "P02", Name = "Cola", BrandId = "B2", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 20, Status = "Active" }.ToJson());
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        await Save("inventory", "I2", new Inventory { Id = "I2", ProductCode = "P02", BatchNo = "C1", Qty = 3 }.ToJson());
        var page = _ctx.Render<InventoryList>();
        // Each row becomes its non-empty cell texts joined by spaces. Sorting the rows makes the
        // P01 row first whatever order the grid uses.
        string[] Rows() => page.FindAll("tr.e-row").Select(r => string.Join(" ", r.QuerySelectorAll("td").Select(td => td.TextContent.Trim()).Where(t => t != ""))).OrderBy(r => r).ToArray();
        page.WaitForAssertion(() => Assert.Equal(2, Rows().Length), Wait);
        Assert.StartsWith("P01 Pear B7 Alvaro Drinks 25G 10", Rows()[0]);
        // The stock value of batch B7 is qty 10 × price 100 = 1000.
        Assert.Contains("1000", Rows()[0]);

        // Filtering by brand Zeta must leave only the P02 row.
        await page.InvokeAsync(() => page.Find("#filterdropdown + .dropdown-menu .sf-dd-value").Click());
        await page.InvokeAsync(() => page.FindAll("li.sf-item").Single(li => li.TextContent.Trim() == "Zeta").MouseDown());
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click());
        page.WaitForAssertion(() => Assert.StartsWith("P02 Cola C1 Zeta", Assert.Single(Rows())), Wait);

        await page.InvokeAsync(() => page.Find("button[title=Print]").Click());
        // Printing makes exactly one JS print call. Its first argument is a string whose part
        // after the comma is base64. The decoded bytes must begin with the PDF header, and the
        // second argument must be true.
        var print = Assert.Single(_ctx.JSInterop.Invocations, i => i.Identifier == "print");
        var pdf = Convert.FromBase64String(((string)print.Arguments[0]!).Split(',')[1]);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        Assert.Equal(true, print.Arguments[1]);
    }
    [Fact]
    public async Task The_product_list_shows_each_products_stock_over_its_batches_filters_by_status_and_deletes_after_the_confirmation()
    {
        // An inactive product, so the status filter has something to select.
        await Save("product", "P02", new Product { Code = "P02", Name = "Old Soda", BrandId = "B1", CategoryId = "K1", SizeId = "S25", UomId = "U1", Price = 20, Status = "Inactive" }.ToJson());
        // Two batches of P01, so its quantity is 10 + 4 = 14.
        await Save("inventory", "I1", new Inventory { Id = "I1", ProductCode = "P01", BatchNo = "B7", Qty = 10 }.ToJson());
        await Save("inventory", "I2", new Inventory { Id = "I2", ProductCode = "P01", BatchNo = "B8", Qty = 4 }.ToJson());
        var dialogs = _ctx.Render<SfDialogProvider>();
        var page = _ctx.Render<ProductList>();
        // Only these two products' rows are counted, which leaves out any other rows the grid
        // shows.
        IEnumerable<AngleSharp.Dom.IElement> Rows() => page.FindAll("tr.e-row").Where(r => r.TextContent.Contains("Pear") || r.TextContent.Contains("Old Soda"));
        page.WaitForAssertion(() => Assert.Equal(2, Rows().Count()), Wait);
        // QTY: the sum over the product's batches, then its unit.
        Assert.Contains("14 Carton", string.Join(" ", Rows().Single(r => r.TextContent.Contains("Pear")).QuerySelectorAll("span").Select(e => e.TextContent.Trim())));

        // Filtering by status Inactive must leave only Old Soda.
        await page.InvokeAsync(() => page.Find("#filterdropdown + .dropdown-menu .sf-dd-value").Click());
        await page.InvokeAsync(() => page.FindAll("li.sf-item").Single(li => li.TextContent.Trim() == "Inactive").MouseDown());
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click());
        page.WaitForAssertion(() => Assert.Contains("Old Soda", Assert.Single(Rows()).TextContent), Wait);

        // The row's buttons: detail toggle, edit, delete.
        await page.InvokeAsync(() => Rows().Single().QuerySelectorAll("button")[2].Click());
        // After the confirmation, P02 is deleted and P01 is the only product document left.
        dialogs.WaitForAssertion(() => dialogs.Find(".sf-ok").Click(), Wait);
        page.WaitForAssertion(() => Assert.Equal("P01", (string?)Docs("product").Result.Single()["id"]), Wait);
    }
}
