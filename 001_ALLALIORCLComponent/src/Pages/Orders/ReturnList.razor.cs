/*
 * Shows a filterable, exportable grid of product returns, grouped by RMA number and kept current
 * by a Couchbase Lite live query. OnInitializedAsync opens the Return collection, starts
 * replication and registers UpdateRecord as the live-query callback. UpdateRecord stores the raw
 * rows and calls LoadReturns, which attaches products to orders and builds ReturnGroupVMs, the
 * list the grid shows. The search box, status dropdown and filter menu each replace SearchQuery,
 * which the grid applies to that list. Export reads the rows the grid currently holds and hands
 * them to the PDF or Excel service. The ReturnComponent modal is reached through a captured
 * reference for creating or viewing a return.
 */
using System.Threading;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using System.Collections;
using System.Linq.Expressions;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Navigations;

namespace ALLALIO.RCLComponent.Pages.Orders;



/// <summary>
/// Page class for the returns list; the whole markup is built in BuildRenderTree and its helper
/// methods.
/// </summary>
[Authorize]
[Route("/orders/returnlist")]
public class ReturnList:PageBase
{


    #region Variables


    /// <summary>
    /// Assigned by the reference capture in BuildGrid. Export reads its view data and visible
    /// columns, so it is null until the grid has rendered once.
    /// </summary>
    SfGrid<ReturnGroupVM> DefaultGrid;

    /// <summary>
    /// Raw return rows from the latest live-query result, one per returned line, so several rows
    /// can share an RMA number.
    /// </summary>
    IList<Data.Models.Return>? Returns { get; set; }

    /// <summary>
    /// One row per RMA number, built by LoadReturns and bound as the grid's DataSource. It is null
    /// until the first live-query result arrives.
    /// </summary>
    IList<ReturnGroupVM>? ReturnGroupVMs { get; set; }

    /// <summary>
    /// Passed to the grid's Query parameter. Each handler assigns a new instance, replacing the
    /// previous filter rather than adding to it.
    /// </summary>
    public Query SearchQuery { get; set; }
    WhereFilter ColumnPredicate = new WhereFilter();
    new List<WhereFilter> Predicate = new List<WhereFilter>();

    /// <summary>
    /// Default period is the whole current year, from 1 January through 31 December. Export formats
    /// both values with .Value, so they must not be null when it runs.
    /// </summary>
    public DateTimeOffset? StartValue {set; get;} = new DateTime(DateTime.Now.Year,1,1);
    public DateTimeOffset? EndValue { set; get; } = new DateTime(DateTime.Now.Year, 12, 31);
    /// <summary>
    /// Field list for the grid's initial search settings in BuildGrid.
    /// </summary>
    public string[] InitSearch = { "ReturnDate" };

    /// <summary>
    /// Also overwritten by the component reference capture in BuildRenderTree, so AddReturn and
    /// ViewReturn use the rendered modal instance.
    /// </summary>
    [Parameter]
    public ReturnComponent returnComponent { get; set; }


    /// <summary>
    /// Two-way value of the status dropdown in the filter menu. It only affects the grid when
    /// Applyfilter runs.
    /// </summary>
    public string Status { get; set; }

    string collectionName = "Return";

    Couchbase.Lite.Collection ReturnCollection { get; set; }



    #endregion

    #region Functions

    /// <summary>
    /// The collection is fetched before replication starts and before the query is built, because
    /// both use it. Each step runs through Task.Run and is awaited in turn.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        InitPredifinedDateRange();

        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        ReturnCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
        await Task.Run(() => CouchbaseService.StartReplication(new List<Couchbase.Lite.Collection>()
        {
            ReturnCollection
        }));



        // The left outer joins keep a return even when its order or employee document is missing;
        // orderData and employeeData are then null. LoadReturns skips returns whose Order is null.
        var query = ReturnCollection
            .CreateQuery(@"select a.id,a.rmaNo,a.returnDate,a.`order`,a.orderNo,a.batchNo,o as orderData,a.reason,a.qtyReturn,a.qtyRecieved,a.remarks,a.status,a.receiveStatus,a.employee,e as employeeData,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.`Return` a left outer join _.`order` o on a.`order`=o.id left outer join _.employee e on a.employee=e.id");

        // Registers UpdateRecord as the callback that receives the mapped Return list for this
        // query.
        await CouchbaseService.GetLiveQueryAsync<Data.Models.Return>(query, UpdateRecord);

        await base.OnInitializedAsync();

    }

    

    /// <summary>
    /// Re-runs the product query synchronously on every call, then rebuilds ReturnGroupVMs from the
    /// current Returns list. Returns itself is not fetched again here. The method runs from the
    /// live-query callback, from Refresh, and after the modal reports a successful submit.
    /// </summary>
    private void LoadReturns()
    {
      

        // The inner joins drop any product that lacks a brand, size, category or unit document.
        // Inventory is left-joined and summed per product id, so a product with no inventory still
        // appears.
        var queryProduct = ReturnCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
        var getProduct= queryProduct.Execute().AllResults();
        var products = getProduct!= null ? getProduct.ToCObjects<Data.Models.Product>().ToList() : null;


        // Returns without an Order are skipped, and the product list must not be null. Each
        // order's Product is set to null when no product shares its ProductCode.
        foreach (var ret in Returns)
        {
            if (ret.Order == null) continue;
            ret.Order.Product = products!.FirstOrDefault(p => p.Code == ret.Order.ProductCode);
        }

        // Fields other than the total come from the first row of each group. Example: two rows
        // with RMANo "R1" and QtyReturn 2 and 3 become one grid row "R1" with TotalQtyReturn 5,
        // and its date, order, status and unit taken from the first row.
        ReturnGroupVMs = Returns.GroupBy(g => new {g.RMANo })
               .Select(s => new ReturnGroupVM
               {
                   RMANo = s.Key.RMANo,
                   ReturnDate = s.FirstOrDefault().ReturnDate,
                   OrderNo = s.FirstOrDefault().OrderNo,
                   Status = s.FirstOrDefault().Status,
                   Reason = s.FirstOrDefault().Reason,
                   ReceiveStatus = s.FirstOrDefault().ReceiveStatus,
                   EmployeeName = s.FirstOrDefault().EmployeeName,
                   TotalQtyReturn = s.Sum(a => a.QtyReturn),
                   Unit = s.FirstOrDefault().UnitName
               }).ToList();

    }

 

    /// <summary>
    /// Fires on each keystroke. It matches rows whose OrderNo or RMANo contains the typed text,
    /// ignoring case; typing "r1" matches "RMA-R1-01". Because it replaces SearchQuery, any date or
    /// status filter applied before is dropped.
    /// </summary>
    public void OnInput(Microsoft.AspNetCore.Components.ChangeEventArgs args)
    {
        Predicate = new List<WhereFilter>()
        {
             new WhereFilter(){ Field="OrderNo",value=args.Value,Operator="contains",IgnoreCase=true},
             new WhereFilter(){ Field="RMANo",value=args.Value,Operator="contains",IgnoreCase=true},
            };

        ColumnPredicate = WhereFilter.Or(Predicate);

        SearchQuery = new Query().Where(ColumnPredicate);


    }

    /// <summary>
    /// A cleared selection arrives as null and shows all rows. Otherwise the grid keeps rows whose
    /// Status equals the chosen value, ignoring case.
    /// </summary>
    public void OnStatusChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
    {
        if (args.Value == null)
        {
            SearchQuery = new Query();
        }
        else
        {
            Predicate = new List<WhereFilter>()
            {
                 new WhereFilter(){ Field="Status",value=args.Value,Operator="equal",IgnoreCase=true},
            };

            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }
        
    }

    /// <summary>
    /// Only records the picked range. The grid is not filtered until Applyfilter runs.
    /// </summary>
    private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
    {

        StartValue = args.StartDate;
        EndValue = args.EndDate;
    }

    /// <summary>
    /// Builds one AND filter from the stored period and, if set, the stored status. The dropdown is
    /// then closed.
    /// </summary>
    private async Task Applyfilter()
    {

        Predicate = new List<WhereFilter>()
        {
            new WhereFilter(){ Field="ReturnDate",value=StartValue,Operator="greaterThanOrEqual",IgnoreCase=true},
            new WhereFilter(){ Field="ReturnDate",value=EndValue?.AddDays(1).Subtract(EndValue.Value.TimeOfDay),Operator="lessThan",IgnoreCase=true},
        };


        // An empty or null Status adds no status condition, so only the period applies.
        if (!string.IsNullOrEmpty(Status))
        {
            Predicate.Add(new WhereFilter() { Field = "Status", value = Status, Operator = "equal", IgnoreCase = true });
        }

        ColumnPredicate = WhereFilter.And(Predicate);

        SearchQuery = new Query().Where(ColumnPredicate);

        await this.HideDropDown("filterdropdown");

    }

    /// <summary>
    /// Clears every grid filter, including the typed search. StartValue, EndValue and Status keep
    /// their values, so the picker and dropdown still show them and the next Apply reuses them.
    /// </summary>
    private async Task ResetFilter()
    {
        
        SearchQuery = new Query();
        await HideDropDown("filterdropdown");
    }



    public async Task Export(string type)
    {

        try
        {
            string fileName = $"Return List";
            string title = $"Returns List Report";
            string period = $"Period : {StartValue.Value.ToString("dd MMM yyy")} - {EndValue.Value.ToString("dd MMM yyy")}";


            // Reads the rows the grid currently holds in its view rather than the full
            // ReturnGroupVMs list, so the export follows the active query.
            var filteredData = ((IEnumerable)DefaultGrid.CurrentViewData).Cast<ReturnGroupVM>();
            // The property order here must match the header list built below, because both
            // exporters receive the rows and the headers separately.
            var gridData = filteredData.Select(x => new
            {
                ReturnDate = x.ReturnDate.ToString("dd/MM/yyyy"),
                x.RMANo,
                x.OrderNo,
                x.Reason,
                x.Status,
                x.ReceiveStatus,
                x.EmployeeName,
                x.TotalQtyReturn,
                x.Unit,
               
            }).ToList<object>();
            var columns = await DefaultGrid.GetVisibleColumnsAsync();
            // The grid has nine columns, ending with QTY and ACTIONS. Inserting "Unit" at index 8
            // puts it right after QTY and pushes ACTIONS to index 9. Take(9) then drops ACTIONS,
            // leaving nine headers that line up with the nine anonymous properties.
            columns.Insert(8, new GridColumn() { HeaderText = "Unit" });
            var customColumns = columns.Take(9).Select(x => x.HeaderText).ToList();

            // Only "pdf" and "excel" produce a file; any other type does nothing.
            if (type == "pdf")
            {
                using var pdfStream = new GeneratePDFService().CreateGridPdf(gridData, customColumns, title, period);
                await SaveFile.Save($"{fileName}.pdf", pdfStream, CancellationToken.None);

            }
            else if (type == "excel")
            {


                using var pdfStream = new GenerateExcelService().CreateGridExcel(gridData, title, period, customColumns);
                await SaveFile.Save($"{fileName}.xlsx", pdfStream, CancellationToken.None);

            }
        }

        catch (Exception e)
        {

        }

    }

    /// <summary>
    /// Rebuilds the groups from the last received Returns and refreshes product data, then
    /// re-renders.
    /// </summary>
    private async Task Reload()
    {

        LoadReturns();

        StateHasChanged();
    }

    /// <summary>
    /// The order number is cleared before AddReturn, so the modal starts without one from an
    /// earlier ViewReturn.
    /// </summary>
    private async Task AddReturn()
    {
        returnComponent.OrderNo = null;
        await returnComponent.AddReturn();
        await OpenModal("kt_modal_return");

    }

    /// <summary>
    /// Passes the grouped row's order number first, then loads the return by its RMA number before
    /// the modal opens.
    /// </summary>
    private async Task ViewReturn(ReturnGroupVM record)
    {
        returnComponent.OrderNo = record.OrderNo;
        await returnComponent.ViewReturn(record.RMANo);
        await OpenModal("kt_modal_return");
    }

    /// <summary>
    /// Live-query callback. InvokeAsync runs StateHasChanged on the component's dispatcher, which
    /// is needed when the callback arrives outside it.
    /// </summary>
    private void UpdateRecord(IList<Data.Models.Return> returns)
    {
        Returns = returns;
        LoadReturns();
        InvokeAsync(StateHasChanged);
    }

    private async void RealmChanged(object sender, EventArgs eventArgs)
    {
        await DefaultGrid.Refresh();
    }

    public void Dispose()
    {
    }

    #endregion

    #region Layout

    /// <summary>
    /// Sequence numbers are fixed for each call site. BuildFilterMenu uses 33–73, BuildExportMenu
    /// 80–96, and this method continues at 100, so each position keeps a stable number across
    /// renders for the renderer's diff.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "kt_header");
        builder.AddAttribute(2, "class", "header");
        builder.AddAttribute(3, "data-kt-sticky", "true");
        builder.AddAttribute(4, "data-kt-sticky-name", "header");
        builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
        builder.AddAttribute(8, "id", "kt_header_container");
        builder.AddMarkupContent(9, "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">"
            + "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Returns</h1>"
            + "<ul class=\"breadcrumb fw-semibold fs-base my-1\">"
            + "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>"
            + "<li class=\"breadcrumb-item text-muted\">Order</li>"
            + "<li class=\"breadcrumb-item text-gray-900\">Returns</li></ul></div>");
        builder.OpenComponent<TopWrapper>(10);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "content d-flex flex-column flex-column-fluid");
        builder.AddAttribute(13, "id", "kt_content");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "container-xxl");
        builder.AddAttribute(16, "id", "kt_content_container");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "card card-flush");

        // card header: search box and toolbar
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "card-title");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "d-flex align-items-center position-relative my-1");
        builder.AddMarkupContent(25, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
        builder.OpenElement(26, "input");
        builder.AddAttribute(27, "type", "text");
        builder.AddAttribute(28, "class", "form-control form-control-solid w-250px ps-12");
        builder.AddAttribute(29, "placeholder", "Search Returns");
        // Binds keystrokes to OnInput, so the search updates as the user types rather than on
        // submit.
        builder.AddAttribute(30, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnInput));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");
        BuildFilterMenu(builder);
        BuildExportMenu(builder);

        builder.OpenElement(100, "button");
        builder.AddAttribute(101, "type", "button");
        builder.AddAttribute(102, "class", "btn btn-light-primary");
        builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
        builder.AddAttribute(104, "title", "Refresh");
        builder.AddMarkupContent(105, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
        builder.AddMarkupContent(106, "<span class=\"d-none d-md-inline\">Refresh</span>");
        builder.CloseElement();

        builder.OpenComponent<AuthorizeView>(107);
        // The New Return button is rendered only for users who carry a Permission claim with the
        // value Permission.Returns.Create; other signed-in users see no button.
        builder.AddAttribute(108, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authBuilder =>
        {
            if (authContext.User.HasClaim("Permission", "Permission.Returns.Create"))
            {
                authBuilder.OpenElement(0, "button");
                authBuilder.AddAttribute(1, "class", "btn btn-primary");
                authBuilder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddReturn));
                authBuilder.AddMarkupContent(3, "New Return");
                authBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // card body: returns grid
        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "card-body pt-0");
        BuildGrid(builder);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<ReturnComponent>(200);
        // After a successful submit the modal calls LoadReturns. Because the callback's receiver
        // is this page, the page re-renders afterwards.
        builder.AddComponentParameter(201, "OnSubmitSuccessful", EventCallback.Factory.Create<bool>(this, LoadReturns));
        // Replaces returnComponent with the rendered instance each time the modal renders.
        builder.AddComponentReferenceCapture(202, component => returnComponent = (ReturnComponent)component);
        builder.CloseComponent();

        // Lets template cell content, such as the Actions dropdown, extend past the grid's cell
        // and content bounds.
        builder.AddMarkupContent(203, "<style>\r\n\t.e-grid .e-rowcell.e-templatecell {\r\n\t\toverflow: visible !important;\r\n\t}\r\n\r\n\t.e-grid .e-gridcontent {\r\n\t\toverflow: visible !important;\r\n\t}\r\n</style>");
    }

    private void BuildFilterMenu(RenderTreeBuilder builder)
    {
        builder.OpenElement(33, "div");
        // data-bs-auto-close="false" keeps the menu open while the date picker and status list are
        // in use; Apply and Reset close it through HideDropDown.
        builder.AddMarkupContent(34, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\">"
            + "<i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "dropdown-menu w-300px w-md-325px");
        builder.AddAttribute(37, "aria-labelledby", "filterdropdown");
        builder.AddMarkupContent(38, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div><div class=\"separator border-gray-200\"></div>");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "px-7 py-5");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "mb-10");
        builder.AddMarkupContent(43, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
        builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(44);
        builder.AddComponentParameter(45, "Placeholder", "Choose a Range");
        // StartDate and EndDate are passed one way. Changes come back only through the ValueChange
        // handler, onDateRangeChange.
        builder.AddComponentParameter(46, "StartDate", StartValue);
        builder.AddComponentParameter(47, "EndDate", EndValue);
        builder.AddComponentParameter(48, "ChildContent", (RenderFragment)(pickerBuilder =>
        {
            pickerBuilder.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(0);
            pickerBuilder.AddComponentParameter(1, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
            pickerBuilder.CloseComponent();
            pickerBuilder.OpenComponent<DateRangePickerPresets>(2);
            pickerBuilder.AddComponentParameter(3, "ChildContent", (RenderFragment)(presetBuilder =>
            {
                // Each preset takes four sequence numbers (see AddPreset), so the starts are
                // spaced by ten to avoid overlap.
                AddPreset(presetBuilder, 0, "Today", Today, Today);
                AddPreset(presetBuilder, 10, "This Week", WeekStart, WeekEnd);
                AddPreset(presetBuilder, 20, "This Month", MonthStart, MonthEnd);
                AddPreset(presetBuilder, 30, "Last Month", LastMonthStart, LastMonthEnd);
                AddPreset(presetBuilder, 40, "This Year", YearStart, YearEnd);
                AddPreset(presetBuilder, 50, "Last Year", LastYearStart, LastYearEnd);
            }));
            pickerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "mb-10");
        builder.AddMarkupContent(51, "<label class=\"form-label fs-5 fw-semibold mb-3\">Status:</label>");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "d-flex flex-column flex-wrap fw-semibold");
        builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(54);
        builder.AddComponentParameter(55, "Placeholder", "Status");
        builder.AddComponentParameter(56, "ShowClearButton", true);
        builder.AddComponentParameter(57, "DataSource", (IEnumerable<string>)new string[] { "Approved", "Pending Approval" });
        builder.AddComponentParameter(58, "Value", Status);
        // Only stores the choice; the grid is filtered when Apply runs Applyfilter.
        builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Status = value));
        builder.AddComponentParameter(60, "ValueExpression", (Expression<Func<string>>)(() => Status));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "d-flex justify-content-end");
        builder.OpenElement(63, "button");
        builder.AddAttribute(64, "type", "reset");
        builder.AddAttribute(65, "class", "btn btn-light btn-active-light-primary me-2");
        builder.AddAttribute(66, "data-kt-menu-dismiss", "true");
        builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
        builder.AddContent(68, "Reset");
        builder.CloseElement();
        builder.OpenElement(69, "button");
        builder.AddAttribute(70, "type", "button");
        builder.AddAttribute(71, "class", "btn btn-primary");
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
        builder.AddContent(73, "Apply");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence through sequence+3, so callers must space the numbers at least four apart.
    /// </summary>
    private static void AddPreset(RenderTreeBuilder builder, int sequence, string label, DateTime start, DateTime end)
    {
        builder.OpenComponent<DateRangePickerPreset>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddComponentParameter(sequence + 2, "Start", start);
        builder.AddComponentParameter(sequence + 3, "End", end);
        builder.CloseComponent();
    }

    private void BuildExportMenu(RenderTreeBuilder builder)
    {
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "dropdown");
        builder.AddMarkupContent(82, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\">"
            + "<i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>");
        builder.OpenElement(83, "ul");
        builder.AddAttribute(84, "class", "dropdown-menu w-150px");
        builder.OpenElement(85, "li");
        builder.OpenElement(86, "a");
        builder.AddAttribute(87, "role", "button");
        builder.AddAttribute(88, "class", "dropdown-item px-3");
        // Each menu item captures its export type in a lambda; both call the same Export method.
        builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("excel")));
        builder.AddContent(90, "Export as Excel");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(91, "li");
        builder.OpenElement(92, "a");
        builder.AddAttribute(93, "role", "button");
        builder.AddAttribute(94, "class", "dropdown-item px-3");
        builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("pdf")));
        builder.AddContent(96, "Export as PDF");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfGrid<ReturnGroupVM>>(120);
        // While ReturnGroupVMs is still null before the first live result, the grid has no rows.
        builder.AddComponentParameter(121, "DataSource", ReturnGroupVMs);
        builder.AddComponentParameter(122, "AllowPaging", true);
        builder.AddComponentParameter(123, "AllowSorting", true);
        builder.AddComponentParameter(124, "AllowFiltering", true);
        builder.AddComponentParameter(125, "RowHeight", 60d);
        // The grid re-applies its query when a handler assigns a new SearchQuery and the page
        // re-renders.
        builder.AddComponentParameter(126, "Query", SearchQuery);
        builder.AddComponentParameter(127, "EnableHover", true);
        builder.AddComponentParameter(128, "AllowTextWrap", true);
        builder.AddComponentParameter(129, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            // The initial search looks for the current year's text in ReturnDate, using contains
            // and ignoring case. This parallels the default whole-year StartValue and EndValue.
            gridBuilder.OpenComponent<GridSearchSettings>(0);
            gridBuilder.AddComponentParameter(1, "Fields", InitSearch);
            gridBuilder.AddComponentParameter(2, "Operator", Syncfusion.Blazor.Operator.Contains);
            gridBuilder.AddComponentParameter(3, "Key", DateTimeOffset.Now.Year.ToString());
            gridBuilder.AddComponentParameter(4, "IgnoreCase", true);
            gridBuilder.CloseComponent();
            gridBuilder.OpenComponent<GridColumns>(5);
            gridBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment)BuildGridColumns);
            gridBuilder.CloseComponent();
        }));
        // This capture is the only place DefaultGrid is assigned.
        builder.AddComponentReferenceCapture(130, grid => DefaultGrid = (SfGrid<ReturnGroupVM>)grid);
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", "ReturnDate");
        builder.AddComponentParameter(2, "HeaderText", "RETURN DATE");
        builder.AddComponentParameter(3, "Width", "120");
        builder.AddComponentParameter(4, "Type", ColumnType.Date);
        builder.AddComponentParameter(5, "Format", "dd MMM, yyyy");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(6);
        builder.AddComponentParameter(7, "Field", "RMANo");
        builder.AddComponentParameter(8, "HeaderText", "RMA #");
        builder.AddComponentParameter(9, "Width", "150");
        builder.AddComponentParameter(10, "ClipMode", ClipMode.EllipsisWithTooltip);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(11);
        builder.AddComponentParameter(12, "Field", "OrderNo");
        builder.AddComponentParameter(13, "HeaderText", "SALES ORDER #");
        builder.AddComponentParameter(14, "Visible", true);
        builder.AddComponentParameter(15, "MinWidth", "150");
        builder.AddComponentParameter(16, "ClipMode", ClipMode.EllipsisWithTooltip);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(17);
        builder.AddComponentParameter(18, "Field", "Reason");
        builder.AddComponentParameter(19, "HeaderText", "REASON");
        builder.AddComponentParameter(20, "Width", "150");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(21);
        builder.AddComponentParameter(22, "Field", "Status");
        builder.AddComponentParameter(23, "HeaderText", "STATUS");
        builder.AddComponentParameter(24, "Width", "100");
        builder.AddComponentParameter(25, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            if (context is ReturnGroupVM item)
            {
                // Only "approved", in any case, gets the success badge; every other status,
                // including null, gets the danger badge.
                var badge = item.Status?.ToLower() == "approved" ? "badge badge-light-success" : "badge badge-light-danger";
                cellBuilder.OpenElement(0, "span");
                cellBuilder.AddAttribute(1, "class", badge);
                cellBuilder.AddContent(2, item.Status);
                cellBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(26);
        builder.AddComponentParameter(27, "Field", "ReceiveStatus");
        builder.AddComponentParameter(28, "HeaderText", "RECEIVED STATUS");
        builder.AddComponentParameter(29, "Width", "150");
        builder.AddComponentParameter(30, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            if (context is ReturnGroupVM item)
            {
                // Same rule as the status badge: only "received" gets the success style.
                var badge = item.ReceiveStatus?.ToLower() == "received" ? "badge badge-light-success" : "badge badge-light-danger";
                cellBuilder.OpenElement(0, "span");
                cellBuilder.AddAttribute(1, "class", badge);
                cellBuilder.AddContent(2, item.ReceiveStatus);
                cellBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(31);
        builder.AddComponentParameter(32, "Field", "EmployeeName");
        builder.AddComponentParameter(33, "HeaderText", "CREATED BY");
        builder.AddComponentParameter(34, "Width", "120");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(35);
        builder.AddComponentParameter(36, "Field", "TotalQtyReturn");
        builder.AddComponentParameter(37, "HeaderText", "QTY");
        builder.AddComponentParameter(38, "TextAlign", TextAlign.Center);
        builder.AddComponentParameter(39, "Width", "100");
        builder.AddComponentParameter(40, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            // Renders the total and the unit separated by a space; a total of 5 with unit "pcs"
            // shows as "5 pcs".
            var item = context as ReturnGroupVM;
            cellBuilder.OpenElement(0, "span");
            cellBuilder.AddAttribute(1, "class", "fwbold");
            cellBuilder.AddContent(2, item.TotalQtyReturn);
            cellBuilder.AddContent(3, " ");
            cellBuilder.AddContent(4, item.Unit);
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // Has no Field, so this column holds only the per-row action menu. Export drops it through
        // the Take(9) step.
        builder.OpenComponent<GridColumn>(41);
        builder.AddComponentParameter(42, "HeaderText", "ACTIONS");
        builder.AddComponentParameter(43, "Width", "120");
        builder.AddComponentParameter(44, "TextAlign", TextAlign.Center);
        builder.AddComponentParameter(45, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var record = context as ReturnGroupVM;
            cellBuilder.OpenComponent<Syncfusion.Blazor.SplitButtons.SfDropDownButton>(0);
            cellBuilder.AddComponentParameter(1, "Content", "Actions");
            cellBuilder.AddComponentParameter(2, "CssClass", "e-outline e-primary");
            cellBuilder.AddComponentParameter(3, "PopupContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenElement(0, "div");
                menuBuilder.AddAttribute(1, "class", "menu menu-column menu-rounded menu-gray-600 menu-state-bg-light-primary fw-semibold fs-7 w-125px py-4");
                menuBuilder.AddAttribute(2, "data-kt-menu", "true");
                menuBuilder.OpenElement(3, "div");
                menuBuilder.AddAttribute(4, "class", "menu-item px-3");
                menuBuilder.OpenElement(5, "a");
                menuBuilder.AddAttribute(6, "role", "button");
                // Each row's lambda captures that row's record, so Details opens the modal for the
                // RMA number of the row clicked.
                menuBuilder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewReturn(record)));
                menuBuilder.AddAttribute(8, "class", "menu-link px-3");
                menuBuilder.AddContent(9, "Details");
                menuBuilder.CloseElement();
                menuBuilder.CloseElement();
                menuBuilder.CloseElement();
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion
}
