/*
 * Renders an authorized report page that totals sold quantity and sold amount per product size in
 * a pivot table and chart, with date, member and type filters and several export actions.
 * Initialization opens the order collection, starts replication for it and loads every order
 * joined to its related documents into Orders. GetReport then attaches product details to each
 * order and projects the orders inside the StartValue–EndValue range into PivotOrdersBySize rows
 * held in OrderVMs, which the pivot binds to. Filter and date changes only reach the pivot when
 * Apply or Refresh runs GetReport again. Export handlers work through the PivotView reference that
 * BuildRenderTree captures.
 */
namespace ALLALIO.RCLComponent.Pages.Reports.Sales;
using System.IO;
using System.Threading;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;

/// <summary>
/// Routing maps the path to this component, and the Authorize attribute puts the router's
/// authorization check in front of it.
/// </summary>
[Authorize]
[Route("/report/sales/salesordersbysize")]
public class SalesOrdersBySize: PageBase
{


    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it is null until the
    /// pivot has been rendered once; the export, apply and reset handlers dereference it and are
    /// reached only from UI events after that.
    /// </summary>
    private SfPivotView<PivotOrdersBySize> PivotView { get; set; }


    /// <summary>
    /// The steps run strictly in sequence: the collection handle must exist before replication
    /// starts and before the query uses it, and Orders must be filled before GetReport reads it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {

        // Runs before the first await, so whatever it prepares is in place before Blazor can
        // render the component for the first time.
        InitPredifinedDateRange();

        // Each await here lets Blazor render the page before data arrives, so the first renders
        // see OrderVMs still null.
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        // The handle returned here is the one both queries in this class are run through.
        OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

        // Replication is started for a list holding only the order collection.
        await Task.Run(() => this.CouchbaseService.StartReplication(new List<Collection> {
           OrderCollection

        }));


        // Selects each order's own fields and, through left outer joins on product, customer,
        // employee and market, attaches the matching documents as productData, customerData,
        // salesRepData and marketData. A left join keeps the order even when no matching document
        // exists for one of those aliases. AllResults materializes every row at once.
        var results = OrderCollection.CreateQuery(
            "select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id")
            .Execute().AllResults();

        // With no rows a fresh empty list is used, so after this line Orders is a list that
        // GetReport can iterate.
        Orders = results.Count > 0 ? results?.ToCObjects<Order>().ToList() : new List<Order>();



        // Must follow the assignment of Orders, because GetReport reads it directly.
        await GetReport();



        // The base page's initialization runs only after the report rows have been built.
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Rebuilds the pivot rows from the in-memory Orders list. Products are re-queried on every
    /// call, but orders are not, so Orders stays as it was loaded during initialization.
    /// </summary>
    private async Task GetReport()
    {
        // Brand, size, category and unit of measure are inner joins, so a product lacking any one
        // of those four references drops out of the result. The inventory join is a left join, so
        // products with no stock rows stay, and sum(i.qty) grouped by a.id totals each product's
        // inventory quantity.
        var results = OrderCollection.CreateQuery(
         "select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id")
         .Execute().AllResults();

        // Same empty handling as for orders: no rows gives an empty list, so the lookup below
        // never runs against null.
        var products = results.Count > 0 ? results?.ToCObjects<ALLALIO.RCLComponent.Data.Models.Product>().ToList() : new List<ALLALIO.RCLComponent.Data.Models.Product>();

        // Each order's Product is overwritten on every call; when several products share a Code
        // the first one returned wins, and when none matches Product becomes null.
        foreach (var order in this.Orders)
        {

            order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode);


        }

        // Both bounds are inclusive and each order is compared by its date only. With the default
        // range of 1 January to 31 December, an order at 23:59 on 31 December has OrderDate.Date
        // equal to the EndValue, so it is kept. If either bound is null the lifted comparison is
        // false, so every order is dropped and OrderVMs is empty. An order with no matched product
        // gets a null Size.
        OrderVMs = this.Orders.Where(x => x.OrderDate.Date >= StartValue && x.OrderDate.Date <= EndValue).Select(x => new PivotOrdersBySize
        {

            OrderDate = x.OrderDate.Date,
            Size = x.Product?.SizeName,
            Qty = x.QtySold,
            Total = x.TotalSold.Value

        }).ToList();

        // Distinct over strings keeps one entry per size name, and counts null as one value when
        // any row has no size.
        sizeData = OrderVMs.Select(x => x.Size).Distinct().ToList();
        // Both fields now refer to the same list, which is what the Members multiselect shows as
        // its data source.
        memberData = sizeData; 
    }

    /// <summary>
    /// Flat row type the pivot binds to. Its property names are the field names used as strings by
    /// the row, value and format settings in BuildRenderTree (Size, Qty, Total, OrderDate), so
    /// renaming one needs the matching string changed there too.
    /// </summary>
    public class PivotOrdersBySize
    {

        public DateTime OrderDate { get; set; }
        public string Size { get; set; }
        public int Qty { get; set; }
        public double Total { get; set; }
    }


    /// <summary>
    /// The two PDF menu items call this with false and with true, and withChart is passed straight
    /// to ExportToPdfAsync. The pivot builds the document into a MemoryStream that is handed to
    /// SaveFile under a fixed name and disposed when the method returns.
    /// </summary>
    public async Task ExportPDF(bool withChart)
    {
        try
        {


            // The header band is 50 units high, with the title at Y 5 and the period line at Y 30,
            // so both fit inside it. The dd/MM/yyy pattern prints at least three year digits, so
            // any four-digit year comes out in full, just as with yyyy.
            PdfExportProperties pdfExportProperties = new PdfExportProperties
            {
                FileName = "Sales Report by Size",
                Header = new PdfHeader()
                {

                    FromTop = 0,
                    Height = 50,
                    Contents = new List<PdfHeaderFooterContent> { new PdfHeaderFooterContent {

                        Type = Syncfusion.Blazor.Grids.ContentType.Text,
                        Value = "Sales By Size",
                        Position = new PdfPosition
                        {

                            X =0,
                            Y = 5
                        },
                        Style = new PdfContentStyle {

                            TextBrushColor = "#000000",
                            FontSize=13
                        }

                    },
                    new PdfHeaderFooterContent {

                        Type = Syncfusion.Blazor.Grids.ContentType.Text,
                        Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                        Position = new PdfPosition
                        {

                            X =0,
                            Y = 30
                        },
                        Style = new PdfContentStyle {

                            TextBrushColor = "#000000",
                            FontSize=10
                        }
                    }

                    }

                },

                IncludeTemplateColumn = true,
                PageOrientation = Syncfusion.Blazor.Grids.PageOrientation.Portrait

            };
            
            

            using MemoryStream memoryStream = await this.PivotView.ExportToPdfAsync(pdfExportProperties,withChart,true);
            // A new CancellationToken is the default non-cancelable token, so the save cannot be
            // cancelled from here.
            await this.SaveFile.Save("Sales Report by Size.pdf", memoryStream, new CancellationToken());

        }
        catch (Exception)
        {

            // A bare throw rethrows the caught exception with its original stack trace, so the
            // caller sees the same failure.
            throw;
        }
    }


    /// <summary>
    /// Asks the pivot for a PNG image of its chart as a Base64 string, decodes it into bytes and
    /// saves them as an image file.
    /// </summary>
    public async Task ExportChart()
    {

        try
        {

            var outputBase64 =await this.PivotView.ExportToChartAsync(Syncfusion.Blazor.Charts.ExportType.PNG, "Chart",null,true);

            using MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(outputBase64));

            // This file name matches the chart's own title rather than the report file names used
            // by the other exports.
            await this.SaveFile.Save("Sales Analysis by Size.png", memoryStream, new CancellationToken());


        }
        catch (Exception)
        {

            
        }


    }

    /// <summary>
    /// Nothing in this method saves a file; the .xlsx save in this class happens in
    /// ExcelExportStream, which receives Base64 content from script.
    /// </summary>
    public async Task ExportExcel()
    {


        // HeaderRows = 2 reserves two rows above the pivot data. Row 1 carries the title and row 2
        // the period, each as a single cell spanning 11 columns, centered across that span.
        ExcelExportProperties excelExportProperties = new ExcelExportProperties
        {
            FileName = "Sales Report by Size",
            Header = new ExcelHeader()
            {

                HeaderRows = 2,
                Rows = new List<ExcelRow>()
                {

                    new ExcelRow
                    {

                        Index=1,
                        Cells = new List<ExcelCell>{

                            new ExcelCell()
                            {

                                Index=1,
                RowSpan = 1,
                ColSpan =11,
                        Value="Sales By Size",
                        Style = new ExcelStyle()
                        {

                            FontColor="#000000",
                            Bold = true,
                            FontSize =20,
                            Italic = true,
                            HAlign = Syncfusion.Blazor.Grids.ExcelHorizontalAlign.Center
                        }

                            }

                        }


                    },

                    new ExcelRow
                    {

                        Index=2,
                        Cells = new List<ExcelCell>{

                            new ExcelCell()
                            {

                                Index=2,
                RowSpan = 1,
                ColSpan =11,
                        Value=$"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                        Style = new ExcelStyle()
                        {

                            FontColor="#000000",
                            Bold = true,
                            FontSize =14,
                            Italic = true,
                            HAlign = Syncfusion.Blazor.Grids.ExcelHorizontalAlign.Center
                        }

                            }

                        }


                    }


                }


            },
           
        
        


        };

        // The export is awaited, so an exception thrown by it reaches the click handler that
        // called ExportExcel.
        await this.PivotView.ExportToExcelAsync(excelExportProperties, false, null, true, false);
    }


    private async void ExportCompleted(object args)
    {


    }





    /// <summary>
    /// Two-way bound to the Members multiselect. ChangeField reloads it from the current filter
    /// setting so that earlier choices show again.
    /// </summary>
    string[] selectedItems;
    /// <summary>
    /// Two-way bound to the Fields dropdown.
    /// </summary>
    string selectedField;
    /// <summary>
    /// Holds "Include" or "Exclude" from typeData. ChangeField and ChangeOrder map anything other
    /// than the exact string "Include", null included, to Exclude.
    /// </summary>
    string selectedType;
    /// <summary>
    /// Index into FilterSettings for the entry the filter handlers edit; ChangeField resets it to
    /// 0, the Size entry.
    /// </summary>
    int selectedIndex = 0;
    /// <summary>
    /// Drives the Apply button's Disabled attribute and is recomputed by MembersChange.
    /// </summary>
    bool disabled = false;


    /// <summary>
    /// Data source of the Fields dropdown.
    /// </summary>
    List<string> dropDownData;
    /// <summary>
    /// The two filter type choices. They are compared as literal strings, so changing their text
    /// changes how ChangeField and ChangeOrder map them.
    /// </summary>
    List<string> typeData = new List<string> { "Include", "Exclude" };
    /// <summary>
    /// Data source of the Members multiselect; GetReport points it at sizeData.
    /// </summary>
    List<string> memberData;
    List<string> productData;
    /// <summary>
    /// Distinct size names from the most recent GetReport run.
    /// </summary>
    List<string> sizeData;



    /// <summary>
    /// Index 0 targets the Size field. Both entries start as Exclude with an empty item list, and
    /// an Exclude filter with no items hides nothing. MembersChange reads indexes 0 and 1, so the
    /// list needs at least two entries.
    /// </summary>
    public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting>
    {
        new PivotViewFilterSetting { Name = "Size", Type = FilterType.Exclude, Items = new string[0] },
        new PivotViewFilterSetting { Type = FilterType.Exclude, Items = new string[0] }
    };

    /// <summary>
    /// Passed to CouchbaseService.GetCollection during initialization to choose the collection the
    /// queries run against.
    /// </summary>
    private string collectionName;

    /// <summary>
    /// Runs when the Fields dropdown changes. It returns to the first filter setting, swaps the
    /// member list, loads that setting's current items into the multiselect and reapplies the
    /// chosen Include or Exclude type to it.
    /// </summary>
    void ChangeField(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string,string> args)
    {

        this.selectedIndex = 0;

        this.memberData = this.productData;
        this.selectedItems = ((PivotFilterSetting)this.FilterSettings[this.selectedIndex]).Items;


        ((PivotFilterSetting)this.FilterSettings[this.selectedIndex]).Type = this.selectedType == "Include" ? FilterType.Include : FilterType.Exclude;


    }

    /// <summary>
    /// Stores the checked members in the current filter setting. The pivot only sees them when
    /// Applyfilter assigns FilterSettings.
    /// </summary>
    void MembersChange(Syncfusion.Blazor.DropDowns.MultiSelectChangeEventArgs<string[]> args)
    {

        
        ((PivotFilterSetting)this.FilterSettings[this.selectedIndex]).Items = args.Value;

        // Only null counts here, not an empty array. Both entries start with empty arrays, so the
        // button starts enabled and is disabled only once both Items are null.
        this.disabled = ((PivotFilterSetting)this.FilterSettings[0]).Items == null && ((PivotFilterSetting)this.FilterSettings[1]).Items == null;


    }

    /// <summary>
    /// Applies the Filter Type choice to the current filter setting. Anything other than "Include"
    /// becomes Exclude.
    /// </summary>
    void ChangeOrder(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string,string> args)
    {
        ((PivotFilterSetting)this.FilterSettings[this.selectedIndex]).Type = this.selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
    }


    /// <summary>
    /// Only stores the new bounds; the rows keep the old range until Apply or Refresh calls
    /// GetReport. The chart title reads these values directly, so after the next render it may show
    /// the new range while the data still reflects the old one.
    /// </summary>
    private void onDateRangeChange(Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?> args)
    {

        StartValue = args.StartDate;
        EndValue = args.EndDate;


    }

    /// <summary>
    /// Order matters: GetReport first rebuilds OrderVMs for the current date range, then the filter
    /// list is given to the pivot, then the filter dropdown is closed.
    /// </summary>
    async Task Applyfilter()
    {

        await this.GetReport();
        this.PivotView.DataSourceSettings.FilterSettings = this.FilterSettings;
        await HideDropDown("filterdropdown");
    }

    /// <summary>
    /// Empties the pivot's filter list and closes the dropdown; the date range and OrderVMs stay as
    /// they are.
    /// </summary>
    async Task ResetFilter()
    {
        this.PivotView.DataSourceSettings.FilterSettings.Clear();
        await HideDropDown("filterdropdown");
    }

    /// <summary>
    /// GetReport replaces OrderVMs with a new list. StateHasChanged queues a render so the pivot
    /// receives that list.
    /// </summary>
    async Task Reload()
    {

        await GetReport();
        this.StateHasChanged();
    }



    /// <summary>
    /// Defaults cover the current calendar year. The implicit DateTime conversion gives these
    /// values the local time zone offset.
    /// </summary>
    public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);


    /// <summary>
    /// Midnight on 31 December; since order dates are cut to the day before comparing, orders at
    /// any time on that day are still counted.
    /// </summary>
    public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
    /// <summary>
    /// Set once during initialization and used by both queries.
    /// </summary>
    private Collection OrderCollection { get; set; }

    public List<PdfHeaderFooterContent> HeaderContent = new List<PdfHeaderFooterContent>();
    /// <summary>
    /// Passed to the pivot's Toolbar parameter; it stays empty here.
    /// </summary>
    public List<ToolbarItems> PivotToolbar = new List<ToolbarItems>();


    /// <summary>
    /// The full order set loaded during initialization, before any date filtering. GetReport sets
    /// each order's Product in place.
    /// </summary>
    public IList<Order> Orders { get; set; }


    /// <summary>
    /// The rows the pivot binds to; null until GetReport first runs, then replaced with a new list
    /// on each run.
    /// </summary>
    public IList<PivotOrdersBySize> OrderVMs { get; set; }

    /// <summary>
    /// Script can call this method by the name ExcelExportStream through the object reference
    /// registered in OnAfterRenderAsync. An invalid Base64 string makes Convert.FromBase64String
    /// throw FormatException before anything is saved.
    /// </summary>
    [JSInvokable("ExcelExportStream")]
    public async Task ExcelExportStream(string base64str)
    {

        using MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64str));
        
        await this.SaveFile.Save("Sales Report by Size.xlsx", memoryStream, new CancellationToken());
    }


    /// <summary>
    /// Registration happens only on the first render, so the script receives a single reference for
    /// the life of the component.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {


            var dotNetHelper = DotNetObjectReference.Create(this);
            // The DotNetObjectReference is passed as the one argument of
            // GLOBAL.SetDotnetReference; it is what lets script call the JSInvokable method on
            // this instance.
            await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", args: new object[] { dotNetHelper });

        }
    }

    /// <summary>
    /// The render tree is built by hand. The sequence number in each builder call must stay the
    /// same for that call site across renders so the diff can match frames; the numbers need not be
    /// contiguous, which is why they have gaps. The layout is a header, a card toolbar with the
    /// filter dropdown, export menu and refresh button, and the pivot below it.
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
        // AddMarkupContent inserts this HTML as it is, without encoding, for the static page title
        // and breadcrumb.
        builder.AddMarkupContent(9, "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\"><h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Sales By Size</h1>\n<ul class=\"breadcrumb fw-semibold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>\n<li class=\"breadcrumb-item text-muted\">Report</li>\n<li class=\"breadcrumb-item text-gray-900\">Sales By Size</li></ul></div>\n");
        builder.OpenComponent<ALLALIO.RCLComponent.Shared.TopWrapper>(10);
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
        builder.AddMarkupContent(22, "<div class=\"card-title\"></div>\n");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

        builder.OpenElement(25, "div");
        // data-bs-auto-close="false" keeps the filter menu open while the user works in the
        // pickers inside it. It is closed by id through HideDropDown("filterdropdown").
        builder.AddMarkupContent(26, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\"><i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>\n");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "dropdown-menu w-300px w-md-325px");
        builder.AddAttribute(29, "aria-labelledby", "filterdropdown");
        builder.AddMarkupContent(30, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div>\n<div class=\"separator border-gray-200\"></div>\n");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "px-7 py-5");

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "mb-10");
        builder.AddMarkupContent(35, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>\n");
        // StartDate and EndDate are passed one way with no changed callbacks, so a new range
        // reaches the page only through onDateRangeChange.
        builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDateRangePicker<DateTimeOffset?>>(36);
        builder.AddComponentParameter(37, "Placeholder", "Choose a Range");
        builder.AddComponentParameter(38, "StartDate", StartValue);
        builder.AddComponentParameter(39, "EndDate", EndValue);
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(picker =>
        {
            picker.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerEvents<DateTimeOffset?>>(41);
            picker.AddComponentParameter(42, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
            picker.CloseComponent();
            // Each preset fills both ends of the range from the page's preset values. Choosing one
            // raises the same ValueChange event as a manual pick.
            picker.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPresets>(44);
            picker.AddAttribute(45, "ChildContent", (RenderFragment)(presets =>
            {
                presets.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(46);
                presets.AddComponentParameter(47, "Label", "Today");
                presets.AddComponentParameter(48, "Start", Today);
                presets.AddComponentParameter(49, "End", Today);
                presets.CloseComponent();
                presets.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(51);
                presets.AddComponentParameter(52, "Label", "This Week");
                presets.AddComponentParameter(53, "Start", WeekStart);
                presets.AddComponentParameter(54, "End", WeekEnd);
                presets.CloseComponent();
                presets.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(56);
                presets.AddComponentParameter(57, "Label", "This Month");
                presets.AddComponentParameter(58, "Start", MonthStart);
                presets.AddComponentParameter(59, "End", MonthEnd);
                presets.CloseComponent();
                presets.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(61);
                presets.AddComponentParameter(62, "Label", "Last Month");
                presets.AddComponentParameter(63, "Start", LastMonthStart);
                presets.AddComponentParameter(64, "End", LastMonthEnd);
                presets.CloseComponent();
                presets.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(66);
                presets.AddComponentParameter(67, "Label", "This Year");
                presets.AddComponentParameter(68, "Start", YearStart);
                presets.AddComponentParameter(69, "End", YearEnd);
                presets.CloseComponent();
                presets.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(71);
                presets.AddComponentParameter(72, "Label", "Last Year");
                presets.AddComponentParameter(73, "Start", LastYearStart);
                presets.AddComponentParameter(74, "End", LastYearEnd);
                presets.CloseComponent();
            }));
            picker.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "mb-10");
        builder.AddMarkupContent(78, "<label class=\"form-label fs-5 fw-semibold mb-3\">Fields:</label>\n");
        // Two-way bound through the ValueChanged lambda and ValueExpression. The separate
        // ValueChange event runs ChangeField.
        builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(79);
        builder.AddComponentParameter(80, "Placeholder", "Country");
        builder.AddComponentParameter(81, "DataSource", (IEnumerable<string>)dropDownData);
        builder.AddComponentParameter(82, "Value", selectedField);
        builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedField = value));
        builder.AddComponentParameter(84, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedField));
        builder.AddAttribute(85, "ChildContent", (RenderFragment)(dropDown =>
        {
            dropDown.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(86);
            dropDown.AddComponentParameter(87, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string>>(this, ChangeField));
            dropDown.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "mb-10");
        builder.AddMarkupContent(91, "<label class=\"form-label fs-5 fw-semibold mb-3\">Members:</label>\n");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "d-flex flex-column flex-wrap fw-semibold");
        // A checkbox-mode multiselect, two-way bound to selectedItems, with its members drawn from
        // memberData. Its ValueChange event runs MembersChange.
        builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfMultiSelect<string[], string>>(94);
        builder.AddComponentParameter(95, "AllowFiltering", false);
        builder.AddComponentParameter(96, "ShowClearButton", false);
        builder.AddComponentParameter(97, "Mode", Syncfusion.Blazor.DropDowns.VisualMode.CheckBox);
        builder.AddComponentParameter(98, "DataSource", (IEnumerable<string>)memberData);
        builder.AddComponentParameter(99, "Placeholder", "Select Members");
        builder.AddComponentParameter(100, "ShowDropDownIcon", true);
        builder.AddComponentParameter(101, "Value", selectedItems);
        builder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string[]>(this, value => selectedItems = value));
        builder.AddComponentParameter(103, "ValueExpression", (System.Linq.Expressions.Expression<Func<string[]>>)(() => selectedItems));
        builder.AddAttribute(104, "ChildContent", (RenderFragment)(multiSelect =>
        {
            multiSelect.OpenComponent<Syncfusion.Blazor.DropDowns.MultiSelectEvents<string[], string>>(105);
            multiSelect.AddComponentParameter(106, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.MultiSelectChangeEventArgs<string[]>>(this, MembersChange));
            multiSelect.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "mb-10");
        builder.AddMarkupContent(110, "<label class=\"form-label fs-5 fw-semibold mb-3\">Filter Type:</label>\n");
        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "d-flex flex-column flex-wrap fw-semibold");
        // Two-way bound to selectedType. Its ValueChange event runs ChangeOrder.
        builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(113);
        builder.AddComponentParameter(114, "Placeholder", "Exclude");
        builder.AddComponentParameter(115, "DataSource", (IEnumerable<string>)typeData);
        builder.AddComponentParameter(116, "Value", selectedType);
        builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedType = value));
        builder.AddComponentParameter(118, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedType));
        builder.AddAttribute(119, "ChildContent", (RenderFragment)(dropDown =>
        {
            dropDown.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(120);
            dropDown.AddComponentParameter(121, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string>>(this, ChangeOrder));
            dropDown.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(123, "div");
        builder.AddAttribute(124, "class", "d-flex justify-content-end");
        builder.OpenElement(125, "button");
        builder.AddAttribute(126, "type", "button");
        builder.AddAttribute(127, "class", "btn btn-primary");
        // Blazor renders the attribute when disabled is true, which disables the button, and
        // leaves it out when disabled is false.
        builder.AddAttribute(128, "Disabled", disabled);
        // Passing the async method to the EventCallback makes Blazor re-render the component after
        // the returned task completes.
        builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
        builder.AddContent(130, "Apply");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "dropdown");
        builder.AddMarkupContent(134, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\"><i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>\n");
        builder.OpenElement(135, "ul");
        builder.AddAttribute(136, "class", "dropdown-menu w-200px");
        builder.OpenElement(137, "li");
        builder.OpenElement(138, "a");
        builder.AddAttribute(139, "role", "button");
        builder.AddAttribute(140, "class", "dropdown-item px-3");
        // Starts the Excel export; the file itself is saved in ExcelExportStream.
        builder.AddAttribute(141, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
        builder.AddContent(142, "Export as Excel");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(144, "li");
        builder.OpenElement(145, "a");
        builder.AddAttribute(146, "role", "button");
        builder.AddAttribute(147, "class", "dropdown-item px-3");
        // Table-only export: withChart is false.
        builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportPDF(false)));
        builder.AddContent(149, "Export as PDF");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(151, "li");
        builder.OpenElement(152, "a");
        builder.AddAttribute(153, "role", "button");
        builder.AddAttribute(154, "class", "dropdown-item px-3");
        // Same export path with withChart set to true.
        builder.AddAttribute(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportPDF(true)));
        builder.AddContent(156, "Export All as PDF");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(158, "li");
        builder.OpenElement(159, "a");
        builder.AddAttribute(160, "role", "button");
        builder.AddAttribute(161, "class", "dropdown-item px-3");
        builder.AddAttribute(162, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportChart()));
        builder.AddContent(163, "Export Chart");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(165, "button");
        builder.AddAttribute(166, "type", "button");
        builder.AddAttribute(167, "class", "btn btn-light-primary");
        // Refresh re-runs GetReport with the current date range without touching the filter
        // settings.
        builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
        builder.AddAttribute(169, "title", "Refresh");
        builder.AddMarkupContent(170, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i>");
        builder.AddMarkupContent(171, "<span class=\"d-none d-md-inline\">Refresh</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(173, "div");
        builder.AddAttribute(174, "class", "card-body pt-5");
        builder.OpenComponent<SfPivotView<PivotOrdersBySize>>(175);
        builder.AddComponentParameter(176, "Width", "100%");
        builder.AddComponentParameter(177, "Height", "100%");
        builder.AddComponentParameter(178, "MinHeight", "500px");
        builder.AddComponentParameter(179, "ShowToolbar", true);
        builder.AddComponentParameter(180, "Toolbar", PivotToolbar);
        builder.AddComponentParameter(181, "AllowPdfExport", true);
        builder.AddComponentParameter(182, "AllowExcelExport", true);
        builder.AddComponentParameter(183, "EnableVirtualization", true);
        builder.AddComponentParameter(184, "ShowGroupingBar", false);
        builder.AddComponentParameter(185, "AllowGrouping", true);
        builder.AddComponentParameter(186, "ShowFieldList", true);
        builder.AddComponentParameter(187, "AllowConditionalFormatting", true);
        builder.AddComponentParameter(188, "AllowNumberFormatting", true);
        builder.AddComponentParameter(189, "AllowCalculatedField", true);
        builder.AddComponentParameter(190, "Target", "kt_content_container");
        builder.AddAttribute(191, "ChildContent", (RenderFragment)(pivot =>
        {
            pivot.OpenComponent<PivotViewDisplayOption>(192);
            // View.Both shows both the table and the chart, and Primary.Table makes the table the
            // main view.
            pivot.AddComponentParameter(193, "Primary", Syncfusion.Blazor.PivotView.Primary.Table);
            pivot.AddComponentParameter(194, "View", Syncfusion.Blazor.PivotView.View.Both);
            pivot.CloseComponent();

            pivot.OpenComponent<PivotViewDataSourceSettings<PivotOrdersBySize>>(196);
            // The pivot receives whatever list OrderVMs refers to at render time, so replacing the
            // list and re-rendering is how new data reaches it.
            pivot.AddComponentParameter(197, "DataSource", (IEnumerable<PivotOrdersBySize>)OrderVMs);
            pivot.AddComponentParameter(198, "ExpandAll", false);
            pivot.AddComponentParameter(199, "EnableSorting", true);
            pivot.AddAttribute(200, "ChildContent", (RenderFragment)(settings =>
            {
                settings.OpenComponent<PivotViewRows>(201);
                settings.AddAttribute(202, "ChildContent", (RenderFragment)(rows =>
                {
                    rows.OpenComponent<PivotViewRow>(203);
                    // Rows are grouped by Size. A null size from an order without a product forms
                    // its own group.
                    rows.AddComponentParameter(204, "Name", "Size");
                    rows.CloseComponent();
                }));
                settings.CloseComponent();

                settings.OpenComponent<PivotViewValues>(206);
                settings.AddAttribute(207, "ChildContent", (RenderFragment)(values =>
                {
                    values.OpenComponent<PivotViewValue>(208);
                    // Qty and Total are the value fields aggregated for each size, by default as
                    // sums.
                    values.AddComponentParameter(209, "Name", "Qty");
                    values.AddComponentParameter(210, "Caption", "Qty Sold");
                    values.CloseComponent();
                    values.OpenComponent<PivotViewValue>(212);
                    values.AddComponentParameter(213, "Name", "Total");
                    values.AddComponentParameter(214, "Caption", "Sold Amount");
                    values.CloseComponent();
                }));
                settings.CloseComponent();

                settings.OpenComponent<PivotViewFormatSettings>(216);
                settings.AddAttribute(217, "ChildContent", (RenderFragment)(formats =>
                {
                    formats.OpenComponent<PivotViewFormatSetting>(218);
                    // This format applies only when OrderDate is placed on an axis, which users
                    // can do through the field list enabled above.
                    formats.AddComponentParameter(219, "Name", "OrderDate");
                    formats.AddComponentParameter(220, "Type", Syncfusion.Blazor.PivotView.FormatType.DateTime);
                    formats.AddComponentParameter(221, "Format", "dd/MM/yyyy");
                    formats.CloseComponent();
                    formats.OpenComponent<PivotViewFormatSetting>(223);
                    formats.AddComponentParameter(224, "Name", "Qty");
                    // N0 prints a whole number with group separators, so under en-US a Qty of 1234
                    // shows as 1,234.
                    formats.AddComponentParameter(225, "Format", "N0");
                    formats.CloseComponent();
                    formats.OpenComponent<PivotViewFormatSetting>(227);
                    formats.AddComponentParameter(228, "Name", "Total");
                    // C formats Total as currency in the current culture, with group separators.
                    formats.AddComponentParameter(229, "Format", "C");
                    formats.AddComponentParameter(230, "UseGrouping", true);
                    formats.CloseComponent();
                }));
                settings.CloseComponent();
            }));
            pivot.CloseComponent();

            pivot.OpenComponent<PivotViewGridSettings>(232);
            pivot.CloseComponent();

            pivot.OpenComponent<PivotChartSettings>(234);
            // A null bound prints as empty text, because the null-conditional call yields null
            // inside the interpolation.
            pivot.AddComponentParameter(235, "Title", $"Sales Analysis By Size ({StartValue?.ToString("dd/MM/yyyy")} - {EndValue?.ToString("dd/MM/yyyy")})");
            pivot.AddAttribute(236, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<PivotChartSeries>(237);
                chart.AddComponentParameter(238, "Type", Syncfusion.Blazor.PivotView.ChartSeriesType.Line);
                chart.AddAttribute(239, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<PivotChartPrimaryYAxis>(240);
                    series.AddAttribute(241, "ChildContent", (RenderFragment)(axis =>
                    {
                        axis.OpenComponent<PivotChartPrimaryYAxisBorder>(242);
                        // A border width of 0 hides the primary Y axis border line.
                        axis.AddComponentParameter(243, "Width", 0);
                        axis.CloseComponent();
                    }));
                    series.CloseComponent();

                    series.OpenComponent<PivotChartMarkerSettings>(245);
                    series.AddAttribute(246, "ChildContent", (RenderFragment)(marker =>
                    {
                        marker.OpenComponent<PivotChartMarkerDataLabel>(247);
                        // Data labels are shown on each point of the line series, with white fill
                        // and automatic placement.
                        marker.AddComponentParameter(248, "Visible", true);
                        marker.AddComponentParameter(249, "Fill", "white");
                        marker.AddComponentParameter(250, "Position", Syncfusion.Blazor.PivotView.LabelPosition.Auto);
                        marker.CloseComponent();
                    }));
                    series.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            pivot.CloseComponent();

            pivot.OpenComponent<PivotViewEvents<PivotOrdersBySize>>(252);
            pivot.AddComponentParameter(253, "ExportCompleted", new Action<object>(ExportCompleted));
            pivot.CloseComponent();
        }));
        // Runs when the pivot instance is created, assigning the PivotView property that the
        // export and filter handlers use.
        builder.AddComponentReferenceCapture(254, value => PivotView = (SfPivotView<PivotOrdersBySize>)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
