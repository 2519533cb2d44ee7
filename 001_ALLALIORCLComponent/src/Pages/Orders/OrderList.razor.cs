/*
 * Shows a sales order list page. On initialization it opens the order and employee collections of
 * the local Couchbase Lite database, starts replication for them, runs one joined query over every
 * order line, narrows the rows by the user's role and folds them into one summary row per order
 * number. The summaries feed either a desktop grid or a compact mobile grid, chosen by a
 * JavaScript device check, and the render tree is built by hand in BuildRenderTree. Search text,
 * the status dropdown and the date range never touch the data: they only rebuild the shared
 * SearchQuery, which the grid applies over OrderGroupVMs on its next render. Delete and Reload
 * both end by rerunning OnInitializedAsync, so the whole load, including the replication start
 * call, repeats each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Append.Blazor.Printing;
using BCrypt.Net;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MimeKit.Cryptography;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.SplitButtons;
using Collection = Couchbase.Lite.Collection;

namespace ALLALIO.RCLComponent.Pages.Orders;

/// <summary>
/// Requires an authenticated user and answers the orders list route; PageBase supplies the database
/// service, toasts, dialogs, date presets and the current user profile used below.
/// </summary>
[Microsoft.AspNetCore.Authorization.Authorize]
[Route("/orders/orderlist")]
public class OrderList : PageBase, IDisposable
{
    #region Variables

    /// <summary>
    /// Scratch filter state shared by OnInput, OnStatusChanged, Applyfilter and Initfilter. Each
    /// call replaces Predicate wholesale and combines it into ColumnPredicate, so filters from
    /// different controls never stack: typing in the search box discards an applied date or status
    /// filter, and applying a filter discards the search text.
    /// </summary>
    WhereFilter ColumnPredicate = new WhereFilter();
    List<WhereFilter> Predicate = new List<WhereFilter>();
    /// <summary>
    /// The default range is the whole current calendar year, from 1 January to 31 December at
    /// midnight. The date picker writes its choice back here through onDateRangeChange, and
    /// Applyfilter and Export read it.
    /// </summary>
    public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
    public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);

    /// <summary>
    /// References captured from the rendered grids through AddComponentReferenceCapture; only the
    /// one matching MobileGrid is assigned, so DefaultGrid stays null on mobile and ListGrid stays
    /// null on desktop.
    /// </summary>
    private SfGrid<OrderGroupVM> DefaultGrid;
    private SfGrid<OrderGroupVM> ListGrid;
    /// <summary>
    /// Field list handed to the grid's search settings, together with the current year as the
    /// search key.
    /// </summary>
    public string[] InitSearch = new string[] { "OrderDate" };
    string collectionName = "order";
    /// <summary>
    /// Orders holds the raw order-line rows visible to this user, and DeleteRecord walks it to find
    /// documents; OrderGroupVMs holds one summary per order number and is the grid's data source. A
    /// null OrderGroupVMs is what makes the page show the loading spinner.
    /// </summary>
    private IList<Order> Orders { get; set; }
    private IList<OrderGroupVM> OrderGroupVMs { get; set; }
    /// <summary>
    /// Grid query rebuilt by every filter method; an empty Query means no filtering.
    /// </summary>
    public Query SearchQuery { get; set; }
    /// <summary>
    /// Null until the device check in OnInitializedAsync finishes, so BuildRenderTree renders
    /// neither grid before then; true selects the mobile row layout and hides the export menu.
    /// </summary>
    public bool? MobileGrid;
    /// <summary>
    /// True when the profile roles contain Customer; it hides the sales rep and market columns and
    /// selects the six-field export.
    /// </summary>
    bool IsCustomer { get; set; }
    private bool  IsMobile{get;set;}
     public PSC.Blazor.Components.BrowserDetect.BrowserInfo Info { get; set; }
    /// <summary>
    /// Bound two ways to the status dropdown; only Applyfilter reads it, so picking a status has no
    /// effect until Apply is clicked.
    /// </summary>
    public string Status { get; set; }
    #endregion

    /// <summary>
    /// Collections looked up on every initialization; OrderCollection also runs the joined query
    /// and the deletes.
    /// </summary>
    private Collection OrderCollection { get; set; }
    private Collection EmployeeCollection { get; set; }


    /// <summary>
    /// Loads everything the page shows. The order of steps matters: the collections must exist
    /// before replication starts and before the query runs, and MobileGrid must be set before a
    /// grid can render. The database calls are wrapped in Task.Run so they run off the calling
    /// thread.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        InitPredifinedDateRange();
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
        EmployeeCollection = await Task.Run(() => CouchbaseService.GetCollection("employee"));
        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { OrderCollection, EmployeeCollection}));
        // The script's result is a string; any value containing "mobile" selects the mobile grid,
        // anything else the desktop grid.
        var isMobileDevice = await jsRuntime.InvokeAsync<string>("isDevice");
        if (isMobileDevice.Contains("mobile"))
        {
            MobileGrid = true;
        }
        else
        {
            MobileGrid = false;
        }
        var IsLocalhost = await jsRuntime.InvokeAsync<string>("isDevice");

        if (CurrentUserProfile.Roles.Contains("Customer"))
        {
            IsCustomer = true;
        }
        try
        {
            // Assigning an empty list first means that, if the query or grouping below throws, the
            // spinner is replaced by an empty grid rather than shown forever.
            OrderGroupVMs = new List<OrderGroupVM>();
            // One query returns every order line with the matching product, customer, employee and
            // market documents nested as productData, customerData, salesRepData and marketData.
            // The left outer joins keep lines whose referenced document is missing, so such a line
            // still appears, with that nested value empty.
            var sql =
            "select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData "+
            "from _.`order` as o "+
            "left outer join _.product p on o.product=p.id "+
            "left outer join _.customer c on o.customer=c.id "+
            "left outer join _.employee e on o.salesRep=e.id "+
            "left outer join _.market m on o.market=m.id"; 
            // Execute runs the query once and AllResults reads every row into memory before
            // mapping.
            var orders = OrderCollection.CreateQuery(sql).Execute().AllResults();
            // An empty result gives a new empty list, so the role filter and grouping below always
            // have a list to work on.
            var orderList = orders.Count() > 0? orders?.ToCObjects<Order>().ToList(): new List<Order>();
            // The role decides which lines are kept. Manager sees every line; Employee keeps only
            // lines whose linked employee number equals the profile's EmployeeNo, so lines with no
            // linked employee drop out; every other role, Customer included, gets the full list.
            // Manager is checked first, so a profile holding both Manager and Employee sees
            // everything.
            if (CurrentUserProfile.Roles.Contains("Manager"))
            {
                Orders = orderList;
            }
            else if (CurrentUserProfile.Roles.Contains("Employee"))
            {
                // Looks up the current employee with its position name; $empNo is bound as a query
                // parameter from the profile rather than spliced into the SQL text.
                var sqlEmp =
                    "select a.id,a.employeeNo,a.firstName,a.lastName,a.dateOfBirth,a.email,a.phone,a.addressLine1,a.addressLine2,a.codeName,a.city,a.region,a.country,a.status,a.position,b.positionName from _.employee a left outer join _.position b on a.position=b.id where a.id=$empNo";
                var queryEmployee = EmployeeCollection.CreateQuery(sqlEmp);
                queryEmployee.Parameters.SetString("empNo", CurrentUserProfile.EmployeeNo);
                var emp = queryEmployee.Execute().AllResults();
                var employee = emp?.ToCObjects<Employee>().FirstOrDefault();

                Orders = orderList.Where(x => x.Employee?.EmployeeNo == CurrentUserProfile?.EmployeeNo).ToList();
            }
            else
            {
                Orders = orderList;

            }

            // Several documents can share one OrderNo, one per line, and each group becomes one
            // summary. Header fields come from the group's first line and only the total is
            // aggregated: the summed line Totals less Sum × (Discount / 100). For lines of 150 and
            // 50 with Discount 10 that is 200 − 200 × 10 / 100, which with fractional arithmetic
            // gives 180. A missing customer, employee or market gives an empty string, a missing
            // payment status gives "Unpaid", and ModifiedDate falls back to CreatedDate. Newest
            // order dates come first.
            OrderGroupVMs = Orders.GroupBy(g => g.OrderNo).Select(x => new OrderGroupVM()
            {
                OrderNo = x.Key,
                CustomerName = x.FirstOrDefault().Customer != null ? x.FirstOrDefault().Customer.CustomerName : "",
                OrderDate = x.FirstOrDefault().OrderDate,
                ModifiedDate = x.FirstOrDefault().UpdatedDate ?? x.FirstOrDefault().CreatedDate,
                Status = x.FirstOrDefault().Status,
                Discount = x.FirstOrDefault().Discount,
                TotalAmount = x.Sum(s => s.Total) - (x.Sum(s => s.Total) * ((x.FirstOrDefault().Discount) / 100)),
                PaymentStatus = x.FirstOrDefault().PaymentStatus != null ? x.FirstOrDefault().PaymentStatus : "Unpaid",
                SalesRep = x.FirstOrDefault().Employee != null ? x.FirstOrDefault()?.Employee.EmployeeName : "",
                Market = x.FirstOrDefault().Market != null ? x.FirstOrDefault().Market.Name : "",
                CreatedBy = x.FirstOrDefault().CreatedBy
            }).OrderByDescending(o => o.OrderDate).ToList();
        }
        catch (Exception ex)
        {
            // Any failure in the query or grouping ends here with a generic toast, and
            // OrderGroupVMs keeps the empty list assigned at the start of the try block.
            await ShowToast(ToastLevel.Error, "Error", "An error as occured");
        }
        await base.OnInitializedAsync();
    }

    public void EditRecord(string orderNo)
    {
        // Client-side navigation to the order details page for this order number; forceLoad false
        // keeps the running app instance.
        navigationManager.NavigateTo("orders/orderdetails/" + orderNo, false);
    }

    /// <summary>
    /// Deletes a whole order, meaning every document whose line shares the record's order number,
    /// after the user confirms. Lines are found in Orders, the role-filtered list from the last
    /// load, so only lines this user could see are removed.
    /// </summary>
    private async Task DeleteRecord(OrderGroupVM record)
    {
        try
        {
            // A null order number is shown as an empty string in the confirmation prompt.
            if (await ConfirmDeleteDialog(record.OrderNo ?? ""))
            {
                Orders.Where(x => x.OrderNo == record.OrderNo).ToList().ForEach(x =>
                {
                  
                    // Each line is fetched again by its document id; a document that is already
                    // gone comes back null and is skipped instead of being deleted.
                    var order = OrderCollection.GetDocument(x.Id);
                    if (order is not null)
                    {
                        OrderCollection.Delete(order);
                    }

                });

                record = null;

                await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
                // Rerunning the full initialization rebuilds Orders and OrderGroupVMs from the
                // database so the deleted order leaves the grid; it also repeats the collection
                // lookups and the replication start.
                await OnInitializedAsync();
            }
        }
        catch (Exception ex)
        {
            await ShowToast(ToastLevel.Error, "Error", "An error as occured");
        }
    }

    /// <summary>
    /// Search box handler, fired on every keystroke. It keeps rows whose OrderNo or CustomerName
    /// contains the typed text, ignoring case: for input "ab", an order number "SO-AB12" and a
    /// customer "Tabor" both match. It replaces any status or date filter held in SearchQuery.
    /// </summary>
    public void OnInput(Microsoft.AspNetCore.Components.ChangeEventArgs args)
    {
        Predicate = new List<WhereFilter>() { new WhereFilter(){
 Field= "OrderNo",  value= args.Value,  Operator= "contains",  IgnoreCase= true
},
   new WhereFilter(){
 Field= "CustomerName",  value= args.Value,  Operator= "contains",  IgnoreCase= true
} };
        // Or makes a match in either field enough; Applyfilter joins its conditions with And
        // instead.
        ColumnPredicate = WhereFilter.Or(Predicate);
        SearchQuery = new Query().Where(ColumnPredicate);
    }

    /// <summary>
    /// Alternate status handler. A cleared selection arrives as null and resets SearchQuery to no
    /// filter at all, which drops any search text or date range too; any other value keeps only
    /// rows whose Status equals it, ignoring case.
    /// </summary>
    public void OnStatusChanged(ChangeEventArgs<string, string> args)
    {
        if (args.Value is null)
        {
            SearchQuery = new Query();
            return;
        }

        Predicate = new List<WhereFilter>() { new WhereFilter(){
 Field= "Status",  value= args.Value,  Operator= "equal",  IgnoreCase= true
} };
        ColumnPredicate = WhereFilter.And(Predicate);
        SearchQuery = new Query().Where(ColumnPredicate);
    }

    /// <summary>
    /// Stores the picker's range without filtering anything; nothing changes in the grid until
    /// Applyfilter runs. Either end can be null.
    /// </summary>
    private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
    {
        StartValue = args.StartDate;
        EndValue = args.EndDate;
    }

    /// <summary>
    /// Handler for the Apply button: builds the date range condition plus, when chosen, the status
    /// condition, joins them with And, then closes the filter dropdown.
    /// </summary>
    private async Task Applyfilter()
    {
        // The start bound is inclusive, and the end bound is one day past EndValue with lessThan,
        // so the whole last day counts even when dates carry times. For 1 Jan to 31 Dec, an order
        // at 31 Dec 15:00 is kept because it falls before 1 Jan of the next year at midnight.
        Predicate = new List<WhereFilter>(2){new WhereFilter(){
 Field= "OrderDate",  value= StartValue,  Operator= "greaterThanOrEqual",  IgnoreCase= true
},
   new WhereFilter(){
 Field= "OrderDate",  value= EndValue?.AddDays(1),  Operator= "lessThan",  IgnoreCase= true
}};

        // An empty or null Status adds no status condition, so only the date range applies.
        if (!String.IsNullOrEmpty(Status))
        {
            Predicate.Add(new WhereFilter(){
 Field= "Status",  value= Status,  Operator= "equal",  IgnoreCase= true
});
        }
        ColumnPredicate = WhereFilter.And(Predicate);
        SearchQuery = new Query().Where(ColumnPredicate);
        // The id matches the Filter button rendered in BuildRenderTree.
        await HideDropDown("filterdropdown");
        
    }

    /// <summary>
    /// Date-only filter with both bounds exclusive and no extra day added. For 1 Jan to 31 Dec at
    /// midnight, an order dated exactly 1 Jan at midnight falls outside, and so does anything on 31
    /// Dec from midnight on.
    /// </summary>
    private void Initfilter()
    {
        Predicate = new List<WhereFilter>() { new WhereFilter(){
 Field= "OrderDate",  value= StartValue,  Operator= "greaterThan",  IgnoreCase= true
},
   new WhereFilter(){
 Field= "OrderDate",  value= EndValue,  Operator= "lessThan",  IgnoreCase= true
} };
        ColumnPredicate = WhereFilter.And(Predicate);
        SearchQuery = new Query().Where(ColumnPredicate);
    }

    /// <summary>
    /// Drops every filter, from any control, and closes the dropdown. The Status and date fields
    /// keep their values, so the next Apply restores the same filter.
    /// </summary>
    private async Task ResetFilter()
    {
        SearchQuery = new Query();
        await HideDropDown("filterdropdown");
    }

    /// <summary>
    /// Exports the rows the desktop grid currently shows as a PDF or Excel file; a type other than
    /// "pdf" or "excel" does nothing. The menu that calls it is rendered only on desktop, where
    /// DefaultGrid is captured.
    /// </summary>
    public async Task Export(string type)
    {
        try
        {
            var fileName = "Sales Order List";
            var title = "Sales Order List";
            // The period line in the file comes from the picker values, not from the filter that
            // was applied, and both values must be non-null.
            var period = $"Period : {StartValue.Value.ToString("dd MMM yyy")} - {EndValue.Value.ToString("dd MMM yyy")}";


            // CurrentViewData reflects the grid's view after its query, sorting and paging, not
            // the whole OrderGroupVMs list.
            var gridData = (IEnumerable<OrderGroupVM>)DefaultGrid.CurrentViewData.Cast<OrderGroupVM>();
            List<object> gridFullData = new List<object>();

            // Two shapes of the same rows: the full one with eight fields for staff, and a
            // six-field one without SalesRep and Market for customers. Every TotalAmount must have
            // a value for the currency format.
            var fullrecords = gridData.Select(x => new
            {
                OrderNo = x.OrderNo,
                OrderDate = x.OrderDate.Date.ToString("dd/MM/yyyy"),
                Customer = x.CustomerName,
                SalesRep = x.SalesRep,
                Market = x.Market,
                Status = x.Status,
                PaymentStatus = x.PaymentStatus,
                Total = x.TotalAmount.Value.ToString("C2")
            }).ToList<object>();

            var records = gridData.Select(x => new
            {
                OrderNo = x.OrderNo,
                OrderDate = x.OrderDate.Date.ToString("dd/MM/yyyy"),
                Customer = x.CustomerName,
                Status = x.Status,
                PaymentStatus = x.PaymentStatus,
                Total = x.TotalAmount.Value.ToString("C2")
            }).ToList<object>();


            gridFullData = IsCustomer ? records: fullrecords;


            // Header texts are paired with the row fields by position. For staff the grid shows
            // ten columns, and the first eight, ORDER ID through TOTAL, line up with the eight
            // fields. For customers SALES REP. and MARKET are hidden, so the first six visible
            // columns are ORDER ID, ORDER DATE, CUSTOMER, STATUS, PAYMENT and TOTAL, matching the
            // six fields. Reordering the grid columns would break this pairing.
            var columns = await DefaultGrid.GetVisibleColumnsAsync();
            var visibleColumns = IsCustomer ? columns.Take(6).Select(x => x.HeaderText).ToList() : columns.Take(8).Select(x => x.HeaderText).ToList();

            if (type == "pdf")
            {
                var generatepdf = new GeneratePDFService();

                // The using declaration disposes the generated stream once the save call has
                // returned.
                using var pdfStream = generatepdf.CreateGridPdf(gridFullData, visibleColumns, title, period);
                if (MobileGrid.Value)
                {
                    await SaveFile.Save(fileName + ".pdf", pdfStream);
                }
                else
                {
                    await SaveFile.Save(fileName + ".pdf", pdfStream);
                }
                return;
            }

            if (type == "excel")
            {
                var gen = new GenerateExcelService();
                // The Excel service takes the column list last, unlike the PDF service.
                using var excelStream = gen.CreateGridExcel(gridFullData, title, period, visibleColumns);
                await SaveFile.Save(fileName + ".xlsx", excelStream);
            }

        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Refreshes whichever grid is on screen; MobileGrid must already have a value. As an async
    /// void method, its exceptions are not returned to the caller.
    /// </summary>
    private async void RealmChanged(object sender, EventArgs eventArgs)
    {
        if (MobileGrid.Value)
        {
            await ListGrid.Refresh();
        }
        else
        {
            await DefaultGrid.Refresh();
        }
    }

    /// <summary>
    /// Refresh button handler. It rereads everything by rerunning initialization without touching
    /// SearchQuery, so any active filter stays applied.
    /// </summary>
    private async Task Reload()
    {
        await OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
    }

    public void Dispose()
    {

    }

    /// <summary>
    /// Builds the markup by hand. Sequence numbers are constant per call site so Blazor's diff can
    /// match frames between renders; the two grids, the search settings and the presets live in
    /// regions, which restart numbering at zero inside.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Page header with the title, the breadcrumb and the shared TopWrapper component.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "kt_header");
        builder.AddAttribute(2, "class", "header");
        builder.AddAttribute(3, "data-kt-sticky", "true");
        builder.AddAttribute(4, "data-kt-sticky-name", "header");
        builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
        builder.AddAttribute(8, "id", "kt_header_container");
        builder.AddMarkupContent(9,
            "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">" +
            "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Orders</h1>" +
            "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
            "<li class=\"breadcrumb-item text-muted\"><a role=\"button\" class=\"text-muted text-hover-primary\">Home</a></li>" +
            "<li class=\"breadcrumb-item text-muted\">Order</li>" +
            "<li class=\"breadcrumb-item text-gray-900\">Order Listing</li></ul></div>");
        builder.OpenComponent<TopWrapper>(10);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
        builder.AddAttribute(14, "id", "kt_content");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "container-xxl");
        builder.AddAttribute(17, "id", "kt_content_container");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "card card-flush");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "card-header align-items-center py-5 gap-2 gap-md-5");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "card-title");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "d-flex align-items-center position-relative my-1");
        builder.AddMarkupContent(26, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
        // Search box; each input event calls OnInput.
        builder.OpenElement(27, "input");
        builder.AddAttribute(28, "type", "text");
        builder.AddAttribute(29, "class", "form-control form-control-solid w-250px ps-12");
        builder.AddAttribute(30, "placeholder", "Search Order");
        builder.AddAttribute(31, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnInput));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");
        builder.OpenElement(35, "div");
        builder.AddMarkupContent(36, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\"><i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "dropdown-menu w-300px w-md-325px");
        builder.AddAttribute(39, "aria-labelledby", "filterdropdown");
        builder.AddMarkupContent(40, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div><div class=\"separator border-gray-200\"></div>");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "px-7 py-5");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "mb-10");
        builder.AddMarkupContent(45, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
        // The picker displays StartValue and EndValue but does not write them back itself; the
        // ValueChange event does that through onDateRangeChange.
        builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(46);
        builder.AddAttribute(47, "Placeholder", "Choose a Range");
        builder.AddAttribute(48, "StartDate", StartValue);
        builder.AddAttribute(49, "EndDate", EndValue);
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(pickerBuilder =>
        {
            pickerBuilder.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(51);
            pickerBuilder.AddAttribute(52, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
            pickerBuilder.CloseComponent();
            pickerBuilder.OpenComponent<DateRangePickerPresets>(54);
            pickerBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(presetBuilder =>
            {
                // Preset ranges come from date members of PageBase; each preset gets its own
                // region, with sequences spaced five apart.
                AddPreset(presetBuilder, 56, "Today", Today, Today);
                AddPreset(presetBuilder, 61, "This Week", WeekStart, WeekEnd);
                AddPreset(presetBuilder, 66, "This Month", MonthStart, MonthEnd);
                AddPreset(presetBuilder, 71, "Last Month", LastMonthStart, LastMonthEnd);
                AddPreset(presetBuilder, 76, "This Year", YearStart, YearEnd);
                AddPreset(presetBuilder, 81, "Last Year", LastYearStart, LastYearEnd);
            }));
            pickerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "mb-10");
        builder.AddMarkupContent(88, "<label class=\"form-label fs-5 fw-semibold mb-3\">Status:</label>");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "d-flex flex-column flex-wrap fw-semibold");
        builder.OpenComponent<SfDropDownList<string, string>>(91);
        builder.AddAttribute(92, "Placeholder", "Status");
        builder.AddAttribute(93, "ShowClearButton", true);
        // Fixed list of statuses the filter can choose; the status condition ignores case when
        // matched against the rows.
        builder.AddAttribute(94, "DataSource", (IEnumerable<string>)new string[] { "Draft", "Confirmed", "Closed", "On Hold", "Void", "Pending Approval" });
        builder.AddAttribute(95, "Value", Status);
        // ValueChanged and ValueExpression together give the dropdown two-way binding to Status.
        builder.AddAttribute(96, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Status = value));
        builder.AddAttribute(97, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Status));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(99, "div");
        builder.AddAttribute(100, "class", "d-flex justify-content-end");
        builder.OpenElement(101, "button");
        builder.AddAttribute(102, "type", "reset");
        builder.AddAttribute(103, "class", "btn btn-light btn-active-light-primary me-2");
        builder.AddAttribute(104, "data-kt-menu-dismiss", "true");
        // Reset and Apply both close the dropdown themselves, since the button opens it with
        // auto-close turned off.
        builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
        builder.AddContent(106, "Reset");
        builder.CloseElement();
        builder.OpenElement(108, "button");
        builder.AddAttribute(109, "type", "button");
        builder.AddAttribute(110, "class", "btn btn-primary");
        builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
        builder.AddContent(112, "Apply");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The export menu is rendered only when MobileGrid is false or not yet known.
        if (!MobileGrid.GetValueOrDefault())
        {
            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "dropdown");
            builder.AddMarkupContent(115, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\"><i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>");
            builder.OpenElement(116, "ul");
            builder.AddAttribute(117, "class", "dropdown-menu w-150px");
            builder.OpenElement(118, "li");
            builder.OpenElement(119, "a");
            builder.AddAttribute(120, "role", "button");
            builder.AddAttribute(121, "class", "dropdown-item px-3");
            builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("excel")));
            builder.AddContent(123, "Export as Excel");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(125, "li");
            builder.OpenElement(126, "a");
            builder.AddAttribute(127, "role", "button");
            builder.AddAttribute(128, "class", "dropdown-item px-3");
            builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("pdf")));
            builder.AddContent(130, "Export as PDF");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(131, "button");
        builder.AddAttribute(132, "type", "button");
        builder.AddAttribute(133, "class", "btn btn-light-primary");
        builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
        builder.AddAttribute(135, "title", "Refresh");
        builder.AddMarkupContent(136, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
        builder.AddMarkupContent(137, "<span class=\"d-none d-md-inline\">Refresh</span>");
        builder.CloseElement();
        // Add Order leads to the catalog page rather than to a form on this page.
        builder.AddMarkupContent(139, "<a href=\"/catlog\" class=\"btn btn-primary\">Add Order</a>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "card-body pt-0");
        // Null data shows the spinner; with data loaded but MobileGrid still null, the card body
        // stays empty.
        if (OrderGroupVMs == null)
        {
            builder.AddMarkupContent(143, "<div class=\"loader flex-column\"><div class=\"d-flex align-items-center mt-5\"><span class=\"spinner-border text-primary\" role=\"status\"></span><span class=\"text-muted fs-6 fw-semibold ms-5 visually-hidden\">Loading...</span></div></div>");
        }
        else if (MobileGrid.HasValue)
        {
            if (MobileGrid.Value)
            {
                BuildMobileGrid(builder);
            }
            else
            {
                BuildDefaultGrid(builder);
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // These styles let the drop-down menus in template cells spill outside the grid, and they
        // strip the header and borders from the grid with id MGrid, which is the mobile grid.
        builder.AddMarkupContent(401, "<style>\r\n\t.e-grid .e-rowcell.e-templatecell {\r\n\t\toverflow: visible !important;\r\n\t}\r\n\r\n\t.e-grid .e-gridcontent {\r\n\t\toverflow: visible !important;\r\n\t}\r\n\r\n\t#MGrid.e-grid .e-gridcontent {\r\n\t\tborder-width:0px;\n\t}\r\n\r\n\t#MGrid.e-grid{\r\n\t\tborder-width: 0px;\r\n\t}\r\n\r\n\t#MGrid.e-grid .e-gridheader {\r\n\t\tdisplay: none;\r\n\t}\r\n\r\n\t#MGrid.e-grid>td{\r\n\t\tborder-bottom:1px\r\n\t}\r\n</style>");
    }

    /// <summary>
    /// Mobile grid. It uses the same data source, paging, sorting and SearchQuery as the desktop
    /// grid, but every row is drawn by RenderMobileRow, and the two columns only supply headers,
    /// which the page style hides.
    /// </summary>
    private void BuildMobileGrid(RenderTreeBuilder builder)
    {
        builder.OpenRegion(144);
        builder.OpenComponent<SfGrid<OrderGroupVM>>(0);
        builder.AddAttribute(1, "ID", "MGrid");
        builder.AddAttribute(2, "DataSource", OrderGroupVMs);
        builder.AddAttribute(3, "AllowPaging", true);
        builder.AddAttribute(4, "AllowSorting", true);
        builder.AddAttribute(5, "RowHeight", 60d);
        builder.AddAttribute(6, "Query", SearchQuery);
        builder.AddAttribute(7, "AllowTextWrap", true);
        builder.AddAttribute(8, "EnableHover", true);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            AddSearchSettings(gridBuilder, 10);
            gridBuilder.OpenComponent<GridTemplates>(11);
            // The row template receives the row as object; a context that is not an OrderGroupVM
            // would pass null to RenderMobileRow.
            gridBuilder.AddAttribute(12, "RowTemplate", (RenderFragment<object>)(context => RenderMobileRow(context as OrderGroupVM)));
            gridBuilder.CloseComponent();
            gridBuilder.OpenComponent<GridColumns>(13);
            gridBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<GridColumn>(15);
                columnBuilder.AddAttribute(16, "HeaderText", "Order Info");
                columnBuilder.AddAttribute(17, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                columnBuilder.CloseComponent();
                columnBuilder.OpenComponent<GridColumn>(18);
                columnBuilder.AddAttribute(19, "HeaderText", "Action");
                columnBuilder.AddAttribute(20, "Width", "80");
                columnBuilder.AddAttribute(21, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                columnBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        // Captures the rendered grid into ListGrid so RealmChanged can refresh it.
        builder.AddComponentReferenceCapture(22, grid => ListGrid = (SfGrid<OrderGroupVM>)grid);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws one mobile row as two table cells: the first stacks the order number, date, customer,
    /// total and status badge, and the second holds the Actions drop-down. TotalAmount and Status
    /// must be non-null.
    /// </summary>
    private RenderFragment RenderMobileRow(OrderGroupVM order) => builder =>
    {
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "class", "p-2 border-bottom border-dashed border-gray-400");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-items-center");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "ps-3");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "text-gray-800 fw-bolder fs-5 text-hover-primary mb-1");
        builder.AddContent(8, order.OrderNo);
        builder.CloseElement();
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "text-gray-500 fw-semibold d-block mb-1");
        builder.AddContent(11, "Order Date: ");
        builder.OpenElement(12, "strong");
        builder.AddContent(13, order.OrderDate.ToString("dd/MM/yyyy"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "text-gray-800 fw-semibold d-block");
        builder.AddContent(16, order.CustomerName);
        builder.CloseElement();
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "text-gray-800 fw-semibold d-block");
        builder.AddContent(19, order.TotalAmount.Value.ToString("C2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "ps-3");
        builder.OpenElement(22, "div");
        // The mobile badge mapping knows fewer statuses than the desktop one, so a status such as
        // "completed" gets the success class on desktop and the danger class here.
        builder.AddAttribute(23, "class", GetMobileStatusBadgeClass(order.Status));
        builder.AddContent(24, order.Status);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(25, "td");
        builder.AddAttribute(26, "class", "p-2 text-end border-bottom border-dashed border-gray-400");
        builder.OpenComponent<SfDropDownButton>(27);
        builder.AddAttribute(28, "Content", "Actions");
        builder.AddAttribute(29, "CssClass", "e-outline e-primary e-small");
        // Same actions menu as the desktop grid, built per row.
        builder.AddAttribute(30, "PopupContent", RenderActionsMenu(order));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Desktop grid: ten columns bound to OrderGroupVM fields, with column resizing allowed and the
    /// same SearchQuery and search settings as the mobile grid.
    /// </summary>
    private void BuildDefaultGrid(RenderTreeBuilder builder)
    {
        builder.OpenRegion(249);
        builder.OpenComponent<SfGrid<OrderGroupVM>>(0);
        builder.AddAttribute(1, "DataSource", OrderGroupVMs);
        builder.AddAttribute(2, "AllowPaging", true);
        builder.AddAttribute(3, "AllowSorting", true);
        builder.AddAttribute(4, "RowHeight", 60d);
        builder.AddAttribute(5, "Query", SearchQuery);
        builder.AddAttribute(6, "AllowTextWrap", true);
        builder.AddAttribute(7, "EnableHover", true);
        builder.AddAttribute(8, "AllowResizing", true);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            AddSearchSettings(gridBuilder, 10);
            gridBuilder.OpenComponent<GridColumns>(11);
            gridBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<GridColumn>(13);
                columnBuilder.AddAttribute(14, "Field", "OrderNo");
                columnBuilder.AddAttribute(15, "HeaderText", "ORDER ID");
                columnBuilder.AddAttribute(16, "Visible", true);
                columnBuilder.AddAttribute(17, "Width", "100");
                columnBuilder.AddAttribute(18, "ClipMode", Syncfusion.Blazor.Grids.ClipMode.EllipsisWithTooltip);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(19);
                columnBuilder.AddAttribute(20, "Field", "OrderDate");
                columnBuilder.AddAttribute(21, "HeaderText", "ORDER DATE");
                columnBuilder.AddAttribute(22, "Width", "120");
                columnBuilder.AddAttribute(23, "Type", Syncfusion.Blazor.Grids.ColumnType.Date);
                columnBuilder.AddAttribute(24, "Format", "dd MMM, yyyy");
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(25);
                columnBuilder.AddAttribute(26, "Field", "CustomerName");
                columnBuilder.AddAttribute(27, "HeaderText", "CUSTOMER");
                columnBuilder.AddAttribute(28, "Width", "150");
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(29);
                columnBuilder.AddAttribute(30, "Field", "SalesRep");
                columnBuilder.AddAttribute(31, "HeaderText", "SALES REP.");
                columnBuilder.AddAttribute(32, "Width", "100");
                // The sales rep and market columns are hidden for customers, and Export relies on
                // this hiding to pick its column count.
                columnBuilder.AddAttribute(33, "Visible", !IsCustomer);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(34);
                columnBuilder.AddAttribute(35, "Field", "Market");
                columnBuilder.AddAttribute(36, "HeaderText", "MARKET");
                columnBuilder.AddAttribute(37, "Width", "100");
                columnBuilder.AddAttribute(38, "Visible", !IsCustomer);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(39);
                columnBuilder.AddAttribute(40, "Field", "Status");
                columnBuilder.AddAttribute(41, "HeaderText", "STATUS");
                columnBuilder.AddAttribute(42, "Width", "100");
                // Template columns cast the row object back to OrderGroupVM and draw the value as
                // a badge whose class depends on the value.
                columnBuilder.AddAttribute(43, "Template", (RenderFragment<object>)(context => badgeBuilder =>
                {
                    var row = context as OrderGroupVM;
                    badgeBuilder.OpenElement(0, "div");
                    badgeBuilder.AddAttribute(1, "class", GetStatusBadgeClass(row.Status));
                    badgeBuilder.AddContent(2, row.Status);
                    badgeBuilder.CloseElement();
                }));
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(44);
                columnBuilder.AddAttribute(45, "Field", "PaymentStatus");
                columnBuilder.AddAttribute(46, "HeaderText", "PAYMENT");
                columnBuilder.AddAttribute(47, "Width", "80");
                columnBuilder.AddAttribute(48, "Template", (RenderFragment<object>)(context => badgeBuilder =>
                {
                    var row = context as OrderGroupVM;
                    badgeBuilder.OpenElement(0, "div");
                    badgeBuilder.AddAttribute(1, "class", GetPaymentBadgeClass(row.PaymentStatus));
                    badgeBuilder.AddContent(2, row.PaymentStatus);
                    badgeBuilder.CloseElement();
                }));
                columnBuilder.CloseComponent();

                // TOTAL shows the grouped, discounted amount with two-decimal currency formatting.
                columnBuilder.OpenComponent<GridColumn>(49);
                columnBuilder.AddAttribute(50, "Field", "TotalAmount");
                columnBuilder.AddAttribute(51, "HeaderText", "TOTAL");
                columnBuilder.AddAttribute(52, "Format", "C2");
                columnBuilder.AddAttribute(53, "Width", "100");
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(54);
                columnBuilder.AddAttribute(55, "Field", "ModifiedDate");
                columnBuilder.AddAttribute(56, "HeaderText", "DATE MODIFIED");
                columnBuilder.AddAttribute(57, "Width", "100");
                columnBuilder.AddAttribute(58, "Type", Syncfusion.Blazor.Grids.ColumnType.Date);
                columnBuilder.AddAttribute(59, "Format", "dd/MM/yyyy");
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(60);
                columnBuilder.AddAttribute(61, "HeaderText", "ACTIONS");
                columnBuilder.AddAttribute(62, "Width", "100");
                columnBuilder.AddAttribute(63, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                columnBuilder.AddAttribute(64, "Template", (RenderFragment<object>)(context => actionBuilder =>
                {
                    var record = context as OrderGroupVM;
                    actionBuilder.OpenComponent<SfDropDownButton>(0);
                    actionBuilder.AddAttribute(1, "Content", "Actions");
                    actionBuilder.AddAttribute(2, "CssClass", "e-outline e-primary");
                    actionBuilder.AddAttribute(3, "PopupContent", RenderActionsMenu(record));
                    actionBuilder.CloseComponent();
                }));
                columnBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        // Captures the grid so Export can read its current view and visible columns.
        builder.AddComponentReferenceCapture(65, grid => DefaultGrid = (SfGrid<OrderGroupVM>)grid);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a row's actions menu. View is always offered; Edit and Delete appear only when the
    /// status is "pending approval" or "draft", ignoring case, and Status must be non-null for that
    /// check.
    /// </summary>
    private RenderFragment RenderActionsMenu(OrderGroupVM record) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "menu menu-column menu-rounded menu-gray-600 menu-state-bg-light-primary fw-semibold fs-7 w-125px py-4");
        builder.AddAttribute(2, "data-kt-menu", "true");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "menu-item px-3");
        builder.OpenElement(5, "a");
        builder.AddAttribute(6, "href", "orders/manage/" + record.OrderNo);
        builder.AddAttribute(7, "class", "menu-link px-3");
        builder.AddContent(8, "View");
        builder.CloseElement();
        builder.CloseElement();
        if (record.Status.ToLower() == "pending approval" || record.Status.ToLower() == "draft")
        {
            // Each action sits in an AuthorizeView, so its content renders only for an
            // authenticated user. The user then needs the update permission claim or the Customer
            // role, and also either an Owner_Id claim equal to the order's CreatedBy or the
            // Manager role. For example, a Customer who created the order sees Edit, while a
            // Customer who did not create it and is not a Manager does not.
            builder.OpenComponent<AuthorizeView>(9);
            builder.AddAttribute(10, "Authorized", (RenderFragment<AuthenticationState>)(userContext => editBuilder =>
            {
                if (userContext.User.HasClaim("Permission", "Permission.Orders.Update") || userContext.User.IsInRole("Customer"))
                {
                    if (userContext.User.HasClaim("Owner_Id", record.CreatedBy) || userContext.User.IsInRole("Manager"))
                    {
                        editBuilder.OpenElement(0, "div");
                        editBuilder.AddAttribute(1, "class", "menu-item px-3");
                        editBuilder.OpenElement(2, "a");
                        editBuilder.AddAttribute(3, "role", "button");
                        editBuilder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record.OrderNo)));
                        editBuilder.AddAttribute(5, "class", "menu-link px-3");
                        editBuilder.AddContent(6, "Edit");
                        editBuilder.CloseElement();
                        editBuilder.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<AuthorizeView>(11);
            builder.AddAttribute(12, "Authorized", (RenderFragment<AuthenticationState>)(userContext => deleteBuilder =>
            {
                // Same two-step test as Edit, with the delete permission claim in place of the
                // update one.
                if (userContext.User.HasClaim("Permission", "Permission.Orders.Delete") || userContext.User.IsInRole("Customer"))
                {
                    if (userContext.User.HasClaim("Owner_Id", record.CreatedBy) || userContext.User.IsInRole("Manager"))
                    {
                        deleteBuilder.OpenElement(0, "div");
                        deleteBuilder.AddAttribute(1, "class", "menu-item px-3");
                        deleteBuilder.OpenElement(2, "a");
                        deleteBuilder.AddAttribute(3, "role", "button");
                        deleteBuilder.AddAttribute(4, "class", "menu-link px-3");
                        deleteBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
                        deleteBuilder.AddContent(6, "Delete");
                        deleteBuilder.CloseElement();
                        deleteBuilder.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    };

    /// <summary>
    /// Adds grid search settings wrapped in a region at the given sequence: they search the
    /// InitSearch fields for the current year as text, using Contains and ignoring case.
    /// </summary>
    private void AddSearchSettings(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridSearchSettings>(0);
        builder.AddAttribute(1, "Fields", InitSearch);
        builder.AddAttribute(2, "Operator", Syncfusion.Blazor.Operator.Contains);
        builder.AddAttribute(3, "Key", DateTimeOffset.Now.Year.ToString());
        builder.AddAttribute(4, "IgnoreCase", true);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Adds one date range preset inside its own region, so its inner sequence numbers start at
    /// zero.
    /// </summary>
    private static void AddPreset(RenderTreeBuilder builder, int sequence, string label, DateTime start, DateTime end)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<DateRangePickerPreset>(0);
        builder.AddAttribute(1, "Label", label);
        builder.AddAttribute(2, "Start", start);
        builder.AddAttribute(3, "End", end);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Maps a status to the desktop badge class, ignoring case. Completed and closed get success;
    /// incompleted, refunded, processing and confirmed get info; draft and pending get warning; on
    /// hold gets secondary; anything else, including void and pending approval, gets danger. The
    /// status must be non-null.
    /// </summary>
    private static string GetStatusBadgeClass(string status)
    {
        switch (status.ToLower())
        {
            case "completed":
            case "closed":
                return "badge badge-light-success";
            case "incompleted":
            case "refunded":
            case "processing":
            case "confirmed":
                return "badge badge-light-info";
            case "draft":
            case "pending":
                return "badge badge-light-warning";
            case "on hold":
                return "badge badge-light-secondary";
            default:
                return "badge badge-light-danger";
        }
    }

    /// <summary>
    /// Mobile counterpart with only five known statuses; any other status falls to the danger
    /// class.
    /// </summary>
    private static string GetMobileStatusBadgeClass(string status)
    {
        switch (status.ToLower())
        {
            case "closed":
                return "badge badge-light-success";
            case "confirmed":
                return "badge badge-light-info";
            case "draft":
                return "badge badge-light-warning";
            case "on hold":
                return "badge badge-light-secondary";
            default:
                return "badge badge-light-danger";
        }
    }

    /// <summary>
    /// Only "paid", in any letter case, gets the success class; every other value, including the
    /// "Unpaid" default set during grouping, gets danger.
    /// </summary>
    private static string GetPaymentBadgeClass(string paymentStatus)
    {
        switch (paymentStatus.ToLower())
        {
            case "paid":
                return "badge badge-light-success";
            default:
                return "badge badge-light-danger";
        }
    }
}
