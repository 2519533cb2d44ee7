/*
 * Loads shipment, package, order, customer and product data from Couchbase Lite collections. It
 * attaches each package's product and each shipment's packages, keeps only the shipments the
 * current user's role may see, and groups them by shipment number into the rows of the Syncfusion
 * grid. The search box, status dropdown and date-range picker each rebuild SearchQuery from a
 * fresh predicate list, so only the most recently applied filter is in effect. Export reads the
 * rows the grid currently shows and writes them as PDF or Excel, so initialization must have
 * filled the grid first.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Orders
{
    [Authorize]
    [Route("/warehouse/shipmentlist")]
    public partial class ShippingList : PageBase, IDisposable
{
    private IList<Shipment> Shippings { get; set; }
    private IList<Package> Packages { get; set; }
    /// <summary>
    /// Grid data source, holding one row per distinct shipment number built from Shippings.
    /// </summary>
    private IList<ShippingGroupVM> ShippingGroupVMs { get; set; }
    private Syncfusion.Blazor.Grids.SfGrid<ShippingGroupVM> DefaultGrid;
    /// <summary>
    /// Every filter handler replaces this query, and an empty Query removes all filtering from the
    /// grid.
    /// </summary>
    public Syncfusion.Blazor.Data.Query SearchQuery { get; set; }

    private Syncfusion.Blazor.Data.WhereFilter ColumnPredicate = new Syncfusion.Blazor.Data.WhereFilter();
    /// <summary>
    /// Each handler assigns a new list here instead of adding to the old one; only Applyfilter
    /// appends to the list it has just built.
    /// </summary>
    private List<Syncfusion.Blazor.Data.WhereFilter> Predicate = new List<Syncfusion.Blazor.Data.WhereFilter>();
    /// <summary>
    /// The defaults cover the current calendar year, from January 1 to December 31 at local
    /// midnight, converted implicitly from DateTime.
    /// </summary>
    public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
    public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
    public string[] InitSearch = { "ShipmentDate" };
    public string Status { get; set; }
    private Collection ShipmentCollection { get; set; }
    private Collection ShippingCollection { get; set; }
    private Collection OrderCollection { get; set; }

    /// <summary>
    /// Only supplies the query factory. Each query names its own collections under the default
    /// scope `_`, so the joins can reach package, order, customer and product documents.
    /// </summary>
    private string collectionName = "shipment";
    /// <summary>
    /// Reload calls this again, so every step, including the replication start, runs once per
    /// reload.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        InitPredifinedDateRange();

        // The service calls are synchronous, so Task.Run keeps them off the render thread. The
        // collections must exist before replication starts.
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        ShipmentCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
        ShippingCollection = await Task.Run(() => CouchbaseService.GetCollection("Shipping"));
        OrderCollection = await Task.Run(() => CouchbaseService.GetCollection("order"));

        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { ShipmentCollection, ShippingCollection, OrderCollection }));
        var profile = CurrentUserProfile;
        var customerQuery = ShipmentCollection.CreateQuery("select * from _.customer");
        var result = customerQuery.Execute().AllResults();
        // Holds every customer document. It is used only to filter shipments for employees, and it
        // stays null when the query returns nothing.
        List<Customer>? customers = result?.ToCObjects<Customer>("customer").ToList();

        try
        {
            // Both lists start empty so the grid still has a source if a later step throws.
            Shippings = new List<Shipment>();
            ShippingGroupVMs = new List<ShippingGroupVM>();

            // The left outer join keeps shipments that have no matching customer and returns the
            // joined customer document as customerData.
            var results = ShipmentCollection.CreateQuery(@"select a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.shipment a left outer join _.customer c on a.customer=c.id").Execute().AllResults();
            var shipmentCol = results?.ToCObjects<Shipment>().ToList() ?? new List<Shipment>();

            // Packages are joined to their order and customer. Backticks are needed because order
            // is a reserved word.
            var shipmentQuery = ShipmentCollection.CreateQuery(@"select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id");
            var result2 = shipmentQuery.Execute().AllResults();

            Packages = result2?.ToCObjects<Package>().ToList() ?? new List<Package>();

            // The inner joins drop any product that lacks a brand, size, category or unit. The
            // left join with group by a.id sums inventory quantity per product.
            var products = ShipmentCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
            var productCols = products?.ToCObjects<Product>().ToList() ?? new List<Product>();

            foreach (var package in Packages)
            {
                package.Order.Product = productCols.Where(x => x.Code == package.Order.ProductCode).FirstOrDefault();
            }

            foreach (var shipment in shipmentCol)
            {
                // Packages keep the order of the Packages list, not the order of PackageIds.
                shipment.Packages = Packages.Where(x => shipment.PackageIds.Contains(x.Id)).ToList();
            }

            // Roles are checked in order, so Manager wins. A user with none of these roles, or
            // without the linked employee or customer record, ends up with an empty list.
            if (profile.Roles.Contains("Manager"))
            {
                Shippings = shipmentCol;
            }
            else if (profile.Roles.Contains("Employee") && profile.Employee != null)
            {
                // Membership uses Customer's equality against the full customer list.
                Shippings = shipmentCol.Where(x => customers.Contains(x.Customer)).ToList();
            }
            else if (profile.Roles.Contains("Customer") && profile.Customer != null)
            {
                // Customers see only shipments whose CustomerNo equals their own.
                Shippings = shipmentCol.Where(x => x.Customer.CustomerNo == profile.Customer.CustomerNo).ToList();
            }

            // Each group takes its fields from its first shipment. For example, two shipments
            // numbered S1 give one row that carries only the first shipment's packages.
            ShippingGroupVMs = Shippings.GroupBy(g => new { g.ShipmentNo }).Select(s => new ShippingGroupVM()
            {
                ShipmentNo = s.Key.ShipmentNo,
                ShipmentDate = s.FirstOrDefault().ShipmentDate,
                OrderNo = s.FirstOrDefault().OrderNo,
                CustomerName = s.FirstOrDefault().Customer.CustomerName,
                Status = s.FirstOrDefault().Status,
                Carrier = s.FirstOrDefault().Carrier,
                Packages = s.FirstOrDefault().Packages
            }).ToList();
        }
        catch (Exception)
        {
            // Any failure above shows a toast. The lists keep whatever had been assigned before
            // the failure.
            await ShowToast(ToastLevel.Error, "Error", "An error as occured");
        }
    }

    // Handle search to grid via input
    public void OnInput(Microsoft.AspNetCore.Components.ChangeEventArgs args)
    {
        // The three conditions are ORed and matched case-insensitively. Typing "ab" keeps a row if
        // its order number, shipment number or customer name contains "ab".
        Predicate = new() { new() { Field = "OrderNo", value = args.Value, Operator = "contains", IgnoreCase = true }, new() { Field = "ShipmentNo", value = args.Value, Operator = "contains", IgnoreCase = true }, new() { Field = "CustomerName", value = args.Value, Operator = "contains", IgnoreCase = true } };

        ColumnPredicate = Syncfusion.Blazor.Data.WhereFilter.Or(Predicate);
        SearchQuery = new Syncfusion.Blazor.Data.Query().Where(ColumnPredicate);
    }

    public void OnStatusChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
    {
        // A cleared dropdown sends null, which drops every filter, including any date range.
        if (args.Value == null)
        {
            SearchQuery = new Syncfusion.Blazor.Data.Query();
            return;
        }
        Predicate = new() { new() { Field = "Status", value = args.Value, Operator = "equal", IgnoreCase = true } };

        ColumnPredicate = Syncfusion.Blazor.Data.WhereFilter.And(Predicate);
        SearchQuery = new Syncfusion.Blazor.Data.Query().Where(ColumnPredicate);
    }

    // Handle date range from to
    private void onDateRangeChange(Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?> args)
    {
        // This only stores the dates. Filtering waits until Applyfilter runs.
        StartValue = args.StartDate;
        EndValue = args.EndDate;
    }

    /// <summary>
    /// Uses strict bounds on both ends, unlike the inclusive start that Applyfilter uses.
    /// </summary>
    private void InitFilter() => Predicate = new() { new() { Field = "ShipmentDate", value = StartValue, Operator = "greaterThan", IgnoreCase = true }, new() { Field = "ShipmentDate", value = EndValue, Operator = "lessThan", IgnoreCase = true } };


    // Handle datarange picker
    private async Task Applyfilter()
    {

        // The start bound is inclusive, and the end bound is the day after EndValue, exclusive.
        // With an end of December 31, rows dated earlier than January 1 of the next year are kept,
        // so the whole last day is included.
        Predicate = new() { new() { Field = "ShipmentDate", value = StartValue, Operator = "greaterThanOrEqual", IgnoreCase = true }, new() { Field = "ShipmentDate", value = EndValue?.AddDays(1), Operator = "lessThan", IgnoreCase = true } };
        // The status condition is added only when Status is set, and it is ANDed with the date
        // bounds.
        if (!String.IsNullOrEmpty(Status))
            Predicate.Add(new() { Field = "Status", value = Status, Operator = "equal", IgnoreCase = true });

        ColumnPredicate = Syncfusion.Blazor.Data.WhereFilter.And(Predicate);
        SearchQuery = new Syncfusion.Blazor.Data.Query().Where(ColumnPredicate);

        await HideDropDown("filterdropdown");
    }

    private async Task ResetFilter()
    {
        // Clears all grid filtering. StartValue and EndValue keep the picked dates.
        SearchQuery = new Syncfusion.Blazor.Data.Query();

        await HideDropDown("filterdropdown");
    }

    // Export grid data
    public async Task Export(string type)
    {
        try
        {
            string fileName = "Shipment List";
            string title = "Shipment List Report";
            // The period text comes straight from the picker values.
            string period = $"Period : {StartValue.Value:dd MMM yyy} - {EndValue.Value:dd MMM yyy}";
            // Uses the rows the grid is showing now, so the active filter applies to the export.
            var currentViewData = DefaultGrid.CurrentViewData.Cast<ShippingGroupVM>();

            var gridData = (currentViewData).Select(x => new
            {
                ShipmentDate = x.ShipmentDate.ToString("dd/MM/yyyy"),
                x.ShipmentNo,
                x.OrderNo,
                x.CustomerName,
                x.Carrier,
                x.Status
            }).ToList<dynamic>();

            // The first six visible headers pair by position with the six projected fields, so the
            // grid's column order must match the projection's order.
            var columns = (await DefaultGrid.GetVisibleColumnsAsync()).Take(6).Select(x => x.HeaderText).ToList();
            // Any type other than pdf or excel does nothing.
            if (type == "pdf")
            {
                GeneratePDFService service1 = new();
                using MemoryStream pdfStream = service1.CreateGridPdf(gridData, columns, title, period);

                // The using declaration disposes the stream when this block ends, which is after
                // Save has completed.
                await SaveFile.Save($"{fileName}.pdf", pdfStream);
            }
            else if (type == "excel")
            {
                GenerateExcelService service = new();
                using MemoryStream pdfStream = service.CreateGridExcel(gridData, title, period, columns);


                await SaveFile.Save($"{fileName}.xlsx", pdfStream);
            }
        }
        catch (Exception)
        {
            await ShowToast(ToastLevel.Error, "Error", "An error as occured");
        }
    }

    private async Task Reload()
    {
        await OnInitializedAsync();
    }


    /// <summary>
    /// The signature fits an EventHandler delegate. Because it is async void, the raiser cannot
    /// await the refresh or observe its failures.
    /// </summary>
    private async void RealmChanged(Object sender, EventArgs eventArgs)
    {

        await DefaultGrid.Refresh();

    }

    public void Dispose()
    {

    }

}
}
