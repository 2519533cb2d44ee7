/*
 * Builds a sales-by-market report page with a Syncfusion pivot table and chart, fed from orders
 * held in Couchbase Lite collections. On initialisation the page opens the database and collection
 * and starts replication. It then loads every order together with its joined product, customer,
 * employee and market documents, and calls GetReport. GetReport re-queries products, attaches them
 * to the orders, keeps the orders inside the chosen date range and flattens them into
 * PivotOrdersByMarket rows for the pivot. The filter menu edits the shared FilterSettings list
 * through selectedIndex, and Apply pushes that list to the pivot. Export actions use the PivotView
 * reference captured during rendering, so they only work after the first render.
 */
using Microsoft.AspNetCore.Authorization;

namespace ALLALIO.RCLComponent.Pages.Reports.Sales;

using System.IO;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using Syncfusion.PdfExport;
using System.Linq;
using System.Linq.Expressions;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;
using ToolbarItems = Syncfusion.Blazor.PivotView.ToolbarItems;

/// <summary>
/// Routable at the given path, and reachable only by users who pass the authorization check.
/// </summary>
[Authorize]
[Route("/report/sales/salesordersbymarket")]
public class SalesOrdersByMarket : PageBase
{

    #region [Property]

    /// <summary>
    /// Members currently checked in the Members multiselect. ChangeField reloads this from the
    /// chosen field's FilterSettings entry, so switching fields shows the picks made earlier for
    /// that field.
    /// </summary>
    string[] selectedItems;
    /// <summary>
    /// Bound to the Fields dropdown. It stays null until the user picks a field, while the
    /// "Country" placeholder is shown.
    /// </summary>
    string selectedField;
    /// <summary>
    /// Bound to the Filter Type dropdown. Only the exact text "Include" maps to FilterType.Include;
    /// any other value, including null before a pick, maps to Exclude.
    /// </summary>
    string selectedType;
    /// <summary>
    /// Position of the current field in both dropDownData and FilterSettings: 0 Country, 1 Region,
    /// 2 Market, 3 Product, 4 Size. It starts at 0 to match the "Country" placeholder.
    /// </summary>
    int selectedIndex;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree. Every export and filter method dereferences
    /// it, so they depend on the pivot having rendered at least once.
    /// </summary>
    private SfPivotView<PivotOrdersByMarket> PivotView { get; set; }
    /// <summary>
    /// Drives the Apply button's Disabled attribute. It starts false and is recomputed only in
    /// MembersChange.
    /// </summary>
    private bool disabled;

    /// <summary>
    /// The order here must match the order of FilterSettings and the index mapping in ChangeField.
    /// Otherwise a choice in the dropdown would edit the wrong filter entry.
    /// </summary>
    private List<string> dropDownData = new List<string> { "Country", "Region", "Market", "Product", "Size" };
    private List<string> typeData = new List<string> { "Include", "Exclude" };
    /// <summary>
    /// Values offered in the Members multiselect. GetReport and ChangeField point it at one of the
    /// per-field lists below.
    /// </summary>
    private List<string> memberData;
    /// <summary>
    /// Each per-field list holds the distinct values of that field among the date-filtered rows, in
    /// order of first appearance. If an order has no market or no matched product, the list gets
    /// one null entry.
    /// </summary>
    private List<string> countryData;
    private List<string> regionData;
    private List<string> marketData;
    private List<string> productData;
    private List<string> sizeData;
    /// <summary>
    /// Holds one entry per field, in dropDownData order, each starting as Exclude with an empty
    /// item array, so applying them unchanged hides nothing. Applyfilter hands this same list
    /// object to the pivot.
    /// </summary>
    public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting>
    {
        new PivotViewFilterSetting { Name = "Country", Type = FilterType.Exclude, Items = new string[0] },
        new PivotViewFilterSetting { Name = "Region", Type = FilterType.Exclude, Items = new string[0] },
        new PivotViewFilterSetting { Name = "Market", Type = FilterType.Exclude, Items = new string[0] },
        new PivotViewFilterSetting { Name = "Product", Type = FilterType.Exclude, Items = new string[0] },
        new PivotViewFilterSetting { Name = "Size", Type = FilterType.Exclude, Items = new string[0] }
    };
    /// <summary>
    /// Name passed to GetCollection. The collection it yields is replicated, and both report
    /// queries are created from it.
    /// </summary>
    private string collectionName;
    /// <summary>
    /// Loaded only in OnInitializedAsync. GetReport, which Apply and Refresh both call, re-queries
    /// products but reuses this list of orders.
    /// </summary>
    public IList<Order> Orders { get; set; }
    /// <summary>
    /// Flat rows bound as the pivot's DataSource. GetReport replaces the whole list each time it
    /// runs.
    /// </summary>
    public IList<PivotOrdersByMarket> OrderVMs { get; set; }

    #endregion [Property]

    #region [Data Filter Parameter]
    /// <summary>
    /// Both bounds default to midnight on 1 January and 31 December of the current year. GetReport
    /// compares them with OrderDate.Date, so an order at 15:00 on 31 December still passes, since
    /// its date at midnight equals EndValue.
    /// </summary>
    public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
    public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);

    #endregion [Data Filter Parameter]

    #region [Data Structure List]

    #endregion [Data Structure List]

    #region [Database Collection]

    /// <summary>
    /// Both report queries are created from this collection, and it is the only collection handed
    /// to StartReplication.
    /// </summary>
    private Collection OrderCollection { get; set; }
    #endregion [Database Collection]

    #region [Pdf Content Object]
    /// <summary>
    /// Rebuilt on every ExportPDF call and used as the PDF page header contents.
    /// </summary>
    public List<PdfHeaderFooterContent> HeaderContent;
    #endregion [PDF Content Object]

    #region [Pivot Grid Position]

    /// <summary>
    /// Items for the pivot toolbar, which is shown because ShowToolbar is true.
    /// </summary>
    public List<ToolbarItems> PivotToolbar;

    #endregion [Pivot Grid Position]

    #region [Functions]
    /// <summary>
    /// The steps run in a fixed order: the collection must exist before replication and querying,
    /// and Orders must be filled before GetReport, which loops over it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Initializes the predefined date range filter
        InitPredifinedDateRange();

        // Retrieves the database
        Database = await Task.Run(() => CouchbaseService.GetDatabase());

        // Retrieves the order collection from the database
        OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

        // Starts database replication
        await Task.Run(async () => await CouchbaseService.StartReplication([OrderCollection]));

        // The left outer joins keep orders whose product, customer, employee or market document is
        // missing. Each joined document comes back whole under its alias (productData,
        // customerData and so on) for mapping onto Order.
        string selectOrders = $"""
            select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total
            ,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,
            p as productData,c as customerData,e as salesRepData,m as marketData
            from _.`order` as o
            left outer join _.product p on o.product=p.id
            left outer join _.customer c on o.customer=c.id
            left outer join _.employee e on o.salesRep=e.id
            left outer join _.market m on o.market=m.id
            """;

        // Fetches all orders using a query
        var resultSet = OrderCollection.CreateQuery(selectOrders).Execute().AllResults();

        // An empty result gives an empty list, so Orders is never null when GetReport iterates it.
        Orders = resultSet.Count > 0 ? resultSet?.ToCObjects<Order>().ToList() : new List<Order>();

        // The report rows and member lists are built before the base initialisation runs, so they
        // exist for the first render.
        await GetReport();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Recomputes everything the pivot and filter menu show. It fetches products, links them to the
    /// cached orders, applies the date range, projects the rows and rebuilds the member lists. It
    /// is called from initialisation, Applyfilter and Reload.
    /// </summary>
    private async Task GetReport()
    {
        // The inner joins drop products that lack a brand, size, category or unit row. The left
        // join keeps products with no inventory, and the GROUP BY on a.id sums their inventory
        // rows. For example, rows with qty 5 and 3 give inventoryQty 8.
        string selectQuery = $"""
            select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size
            ,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom
            from _.product a
            inner join _.productBrand b on a.brand=b.id
            inner join productSize s on a.size=s.id
            inner join productCategory c on a.category=c.id
            inner join uom u on a.unit=u.id
            left join _.inventory i on a.id=i.productCode
            group by a.id
            """;

        // Fetches all products using a query
        var resultSet = OrderCollection.CreateQuery(selectQuery).Execute().AllResults();

        // An empty result again yields an empty list, so the lookup below always has a list to
        // search.
        var products = resultSet.Count > 0 ? resultSet?.ToCObjects<Product>().ToList() : new List<Product>();

        // Matches on product code. If no product has that code, the order's Product becomes null;
        // if several share a code, the first one in query order wins.
        foreach (var order in Orders)
        {
            // A null Product here later shows up as null Product and Size values in the pivot
            // rows.
            order.Product=products.FirstOrDefault(x => x.Code==order.ProductCode);
        }

        // Both bounds are inclusive and time of day is ignored. If StartValue or EndValue is null,
        // the lifted comparison is false, so no rows pass. Every order in range must have a
        // TotalSold value, because calling .Value on an empty nullable throws.
        OrderVMs = Orders
                    .Where(x => x.OrderDate.Date >= StartValue && x.OrderDate.Date <= EndValue)
                    .Select(x => new PivotOrdersByMarket
                    {
                        OrderDate=x.OrderDate.Date,
                        Market=x.Market?.Name,
                        Region=x.Market?.Region,
                        Country=x.Market?.Country,
                        Product=x.Product?.Name,
                        Size=x.Product?.SizeName,
                        Qty=x.QtySold,
                        Total=x.TotalSold.Value
                    }).ToList();

        // Distinct uses the default case-sensitive string comparison, so "North" and "north"
        // become separate members.
        countryData = OrderVMs.Select(x => x.Country).Distinct().ToList();
        regionData = OrderVMs.Select(x => x.Region).Distinct().ToList();
        marketData = OrderVMs.Select(x => x.Market).Distinct().ToList();
        productData = OrderVMs.Select(x => x.Product).Distinct().ToList();
        sizeData = OrderVMs.Select(x => x.Size).Distinct().ToList();

        // The member list follows the selected field. Country is the default field (the Fields
        // placeholder), so the member list starts with countries.
        memberData = selectedIndex == 1?regionData:selectedIndex == 2?marketData:selectedIndex == 3?productData:selectedIndex == 4?sizeData:countryData;
    }

    /// <summary>
    /// withChart is false for the "Export as PDF" menu item and true for "Export All as PDF". The
    /// pivot's current view, including any filters already applied, is what gets exported.
    /// </summary>
    public async Task ExportPDF(bool withChart)
    {
        try
        {
            PdfExportProperties exportProperties = new();
            HeaderContent=[
                new(){
                    // The title sits at Y 5 in size 13 and the period line at Y 30 in size 10.
                    // Both fit inside the 50-unit header defined below.
                    Type=ContentType.Text,
                    Value="Sales By Market",
                    Position=new(){X=0,Y=5},
                    Style=new(){
                        TextBrushColor="#000000",
                        FontSize=13,
                    }
                },
                new(){
                    Type=ContentType.Text,
                    Value=$"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                    Position=new(){X=0,Y=30},
                    Style=new(){
                        TextBrushColor="#000000",
                        FontSize=10,
                    }
                },
            ];

            // The header starts at the top of the page and its height holds both text items.
            PdfHeader header = new()
            {
                FromTop=0,
                Height=50,
                Contents=HeaderContent
            };

            // FileName carries no extension; the name given to SaveFile.Save below decides the
            // saved file name.
            exportProperties.FileName="Sales Report by Market";
            exportProperties.Header=header;
            exportProperties.IncludeTemplateColumn=true;
            exportProperties.PageOrientation=PageOrientation.Portrait;

            // The returned stream is disposed when the using block ends. Save is awaited inside
            // the block, so it finishes reading the stream before disposal.
            using (var result = await PivotView.ExportToPdfAsync(exportProperties, withChart, true))
            {
                await SaveFile.Save("Sales Report by Market.pdf", result);
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// The chart comes back as base64 text, not a stream, so it is decoded to bytes and wrapped in
    /// a MemoryStream for SaveFile.
    /// </summary>
    public async Task ExportChart()
    {
        try
        {
            string base641 = await PivotView.ExportToChartAsync(ExportType.PNG, "Chart", default, true);

            // Text that is not valid base64 throws FormatException here.
            byte[] bytes = Convert.FromBase64String(base641);

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                await SaveFile.Save("Sales Analysis by Market.png", stream);
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Unlike the PDF and chart exports, this method never calls SaveFile itself. ExcelExportStream
    /// saves a workbook that is passed in as base64.
    /// </summary>
    public async Task ExportExcel()
    {
        ExcelExportProperties properties = new();

        properties.FileName="Sales Report by Market";
        // HeaderRows is 2, matching the two rows below: a title and a period line, each spanning
        // 11 columns.
        properties.Header=new ExcelHeader
        {
            HeaderRows=2,
            Rows=[
                new()
                {
                    Index=1,
                    Cells=[
                        new()
                        {
                            Index=1,
                            RowSpan=1,
                            ColSpan=11,
                            Value="Sales By Market",
                            Style=new(){
                                FontColor="#000000",
                                Bold=true,
                                FontSize=20,
                                Italic=true,
                                HAlign=ExcelHorizontalAlign.Center
                            },
                        }
                    ]
                },
                new()
                {
                    Index=2,
                    Cells=[
                        new()
                        {
                            Index=2,
                            RowSpan=1,
                            ColSpan=11,
                            Value=$"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                            Style=new(){
                                FontColor="#000000",
                                Bold=true,
                                FontSize=14,
                                Italic=true,
                                HAlign=ExcelHorizontalAlign.Center
                            },
                        }
                    ]
                },
            ],
        };

        await PivotView.ExportToExcelAsync(properties, false, null, true, false);
    }

    /// <summary>
    /// Receives the pivot's ExportCompleted event, wired in BuildRenderTree. It takes no action.
    /// </summary>
    private async void ExportCompleted(Object args)
    {

    }

    /// <summary>
    /// Maps the chosen field name to its index. Any unrecognised value, "Country" included, maps to
    /// 0. For example, choosing "Market" sets index 2, shows marketData, reloads the checked items
    /// from FilterSettings[2] (an empty array at first), and applies the current Include or Exclude
    /// choice to that entry only.
    /// </summary>
    private void ChangeField(ChangeEventArgs<string, string>args)
    {
        selectedIndex = args.Value == "Region"?1:args.Value == "Market"?2:args.Value == "Product"?3:args.Value == "Size"?4:0;
        memberData = args.Value == "Region"?regionData:args.Value == "Market"?marketData:args.Value == "Product"?productData:args.Value == "Size"?sizeData:countryData;
        selectedItems=FilterSettings[selectedIndex].Items;
        FilterSettings[selectedIndex].Type=selectedType == "Include"?FilterType.Include:FilterType.Exclude;
    }

    /// <summary>
    /// Writes the checked members into the current field's filter entry. Apply stays enabled while
    /// the Country or Region entry holds a non-null array. Both start as empty arrays, so the
    /// button disables only after both have been set to null.
    /// </summary>
    private void MembersChange(Syncfusion.Blazor.DropDowns.MultiSelectChangeEventArgs<string[]?>args)
    {
        FilterSettings[selectedIndex].Items=args.Value;
        disabled=FilterSettings[0].Items != null || FilterSettings[1].Items != null?false:true;
    }

    /// <summary>
    /// Reads selectedType, the value kept by the two-way binding, rather than args. The change
    /// affects only the current field; other fields keep their own type.
    /// </summary>
    private void ChangeOrder(ChangeEventArgs<string, string>args)
    {
        FilterSettings[selectedIndex].Type=selectedType == "Include"?FilterType.Include:FilterType.Exclude;
    }

    /// <summary>
    /// Only stores the range. The rows are not recomputed until Apply runs GetReport, though the
    /// chart title picks up the new range on the next render.
    /// </summary>
    private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?>args)
    {
        StartValue=args.StartDate;
        EndValue=args.EndDate;
    }

    /// <summary>
    /// GetReport runs first so the rows reflect the new date range, and then the filters are handed
    /// to the pivot. HideDropDown is given the id of the filter button.
    /// </summary>
    private async Task Applyfilter()
    {
        await GetReport();
        PivotView.DataSourceSettings.FilterSettings=FilterSettings;
        await HideDropDown("filterdropdown");
    }

    /// <summary>
    /// Clears the filters on the pivot only. FilterSettings, selectedItems and the date range are
    /// untouched, so the next Apply brings them back.
    /// </summary>
    private async Task ResetFilter()
    {
        PivotView.DataSourceSettings.FilterSettings = new List<PivotViewFilterSetting>();
        await HideDropDown("filterdropdown");
    }

    /// <summary>
    /// Recomputes the rows from the cached orders and a fresh product query, then asks for a
    /// re-render so the pivot gets the new list.
    /// </summary>
    private async Task Reload()
    {
        await GetReport();
        StateHasChanged();
    }

    /// <summary>
    /// Exposed to script under the name "ExcelExportStream", using the reference registered in
    /// OnAfterRenderAsync. Invalid base64 input throws before anything is saved.
    /// </summary>
    [JSInvokable("ExcelExportStream")]
    public async Task ExcelExportStream(string base64str)
    {
        using var memoryStream = new MemoryStream(Convert.FromBase64String(base64str));
        await SaveFile.Save("Sales Report by Market.xlsx", memoryStream);
    }

    /// <summary>
    /// The reference is registered only on the first render, so script can call ExcelExportStream
    /// from then on.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if(firstRender)
        {
            var objRef = DotNetObjectReference.Create(this);
            await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", objRef);
        }
    }

    #endregion [Functions]

    #region [Layout]

    /// <summary>
    /// Sequence numbers are fixed per source position so Blazor can diff renders. The helper calls
    /// each reserve a block of numbers, and the gaps between their starting numbers must stay at
    /// least as large as those blocks.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Page header with title and breadcrumb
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
            "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Sales By Market</h1>" +
            "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
            "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>" +
            "<li class=\"breadcrumb-item text-muted\">Report</li>" +
            "<li class=\"breadcrumb-item text-gray-900\">Sales By Market</li>" +
            "</ul></div>");
        // TopWrapper is rendered at the end of the header container, after the title and
        // breadcrumb.
        builder.OpenComponent<TopWrapper>(10);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Page content
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
        builder.AddAttribute(14, "id", "kt_content");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "container-xxl");
        builder.AddAttribute(17, "id", "kt_content_container");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "card card-flush");

        // Card header with filter, export and refresh
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
        builder.AddMarkupContent(22, "<div class=\"card-title\"></div>");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

        // Filter dropdown
        builder.OpenElement(25, "div");
        builder.AddMarkupContent(26,
            "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\">" +
            "<i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
            "<span class=\"d-none d-md-inline\">Filter</span></button>");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "dropdown-menu w-300px w-md-325px");
        builder.AddAttribute(29, "aria-labelledby", "filterdropdown");
        builder.AddMarkupContent(30,
            "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div>" +
            "<div class=\"separator border-gray-200\"></div>");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "px-7 py-5");

        // Period
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "mb-10");
        builder.AddMarkupContent(35, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
        // Shows the range from StartValue and EndValue. Picking a range reaches the page only
        // through the ValueChange handler below.
        builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(36);
        builder.AddComponentParameter(37, "Placeholder", "Choose a Range");
        builder.AddComponentParameter(38, "StartDate", StartValue);
        builder.AddComponentParameter(39, "EndDate", EndValue);
        builder.AddComponentParameter(40, "ChildContent", (RenderFragment)(picker =>
        {
            picker.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(41);
            picker.AddComponentParameter(42, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
            picker.CloseComponent();
            picker.OpenComponent<DateRangePickerPresets>(44);
            picker.AddComponentParameter(45, "ChildContent", (RenderFragment)(presets =>
            {
                // Each preset uses four sequence numbers from its start, so starts spaced by 5 do
                // not collide. The last preset, starting at 71, uses 71 to 74, which stays clear
                // of 76.
                AddPreset(presets, 46, "Today", Today, Today);
                AddPreset(presets, 51, "This Week", WeekStart, WeekEnd);
                AddPreset(presets, 56, "This Month", MonthStart, MonthEnd);
                AddPreset(presets, 61, "Last Month", LastMonthStart, LastMonthEnd);
                AddPreset(presets, 66, "This Year", YearStart, YearEnd);
                AddPreset(presets, 71, "Last Year", LastYearStart, LastYearEnd);
            }));
            picker.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Fields
        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "mb-10");
        builder.AddMarkupContent(78, "<label class=\"form-label fs-5 fw-semibold mb-3\">Fields:</label>");
        builder.OpenComponent<SfDropDownList<string, string>>(79);
        // The "Country" placeholder matches selectedIndex starting at 0.
        builder.AddComponentParameter(80, "Placeholder", "Country");
        builder.AddComponentParameter(81, "DataSource", (IEnumerable<string>)dropDownData);
        builder.AddComponentParameter(82, "Value", selectedField);
        // Value, ValueChanged and ValueExpression together form the same two-way binding as
        // @bind-Value on selectedField.
        builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedField = value));
        builder.AddComponentParameter(84, "ValueExpression", (Expression<Func<string>>)(() => selectedField));
        builder.AddComponentParameter(85, "ChildContent", (RenderFragment)(list =>
        {
            list.OpenComponent<DropDownListEvents<string, string>>(86);
            // The dropdown's ValueChange event drives ChangeField, which switches the member list
            // and the active filter entry.
            list.AddComponentParameter(87, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ChangeField));
            list.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Members
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "mb-10");
        builder.AddMarkupContent(91, "<label class=\"form-label fs-5 fw-semibold mb-3\">Members:</label>");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "d-flex flex-column flex-wrap fw-semibold");
        // A checkbox-mode multiselect whose items come from memberData, so its list changes
        // whenever ChangeField or GetReport repoints memberData.
        builder.OpenComponent<SfMultiSelect<string[], string>>(94);
        builder.AddComponentParameter(95, "AllowFiltering", false);
        builder.AddComponentParameter(96, "ShowClearButton", false);
        builder.AddComponentParameter(97, "Mode", VisualMode.CheckBox);
        builder.AddComponentParameter(98, "DataSource", (IEnumerable<string>)memberData);
        builder.AddComponentParameter(99, "Placeholder", "Select Members");
        builder.AddComponentParameter(100, "ShowDropDownIcon", true);
        builder.AddComponentParameter(101, "Value", selectedItems);
        builder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string[]>(this, value => selectedItems = value));
        builder.AddComponentParameter(103, "ValueExpression", (Expression<Func<string[]>>)(() => selectedItems));
        builder.AddComponentParameter(104, "ChildContent", (RenderFragment)(select =>
        {
            select.OpenComponent<MultiSelectEvents<string[], string>>(105);
            // Every check or uncheck goes through MembersChange into FilterSettings; the pivot
            // sees it only after Apply.
            select.AddComponentParameter(106, "ValueChange", EventCallback.Factory.Create<MultiSelectChangeEventArgs<string[]>>(this, MembersChange));
            select.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Filter type
        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "mb-10");
        builder.AddMarkupContent(110, "<label class=\"form-label fs-5 fw-semibold mb-3\">Filter Type:</label>");
        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "d-flex flex-column flex-wrap fw-semibold");
        builder.OpenComponent<SfDropDownList<string, string>>(113);
        // The "Exclude" placeholder matches the Exclude type every filter entry starts with.
        builder.AddComponentParameter(114, "Placeholder", "Exclude");
        builder.AddComponentParameter(115, "DataSource", (IEnumerable<string>)typeData);
        builder.AddComponentParameter(116, "Value", selectedType);
        builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedType = value));
        builder.AddComponentParameter(118, "ValueExpression", (Expression<Func<string>>)(() => selectedType));
        builder.AddComponentParameter(119, "ChildContent", (RenderFragment)(list =>
        {
            list.OpenComponent<DropDownListEvents<string, string>>(120);
            list.AddComponentParameter(121, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ChangeOrder));
            list.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Apply button
        builder.OpenElement(123, "div");
        builder.AddAttribute(124, "class", "d-flex justify-content-end");
        builder.OpenElement(125, "button");
        builder.AddAttribute(126, "type", "button");
        builder.AddAttribute(127, "class", "btn btn-primary");
        // Blazor leaves out a boolean attribute set to false and renders it when true, so this
        // toggles whether the button is disabled.
        builder.AddAttribute(128, "Disabled", disabled);
        builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
        builder.AddContent(130, "Apply");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Export dropdown
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "dropdown");
        builder.AddMarkupContent(134,
            "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\">" +
            "<i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
            "<span class=\"d-none d-md-inline\">Export Report</span></button>");
        builder.OpenElement(135, "ul");
        builder.AddAttribute(136, "class", "dropdown-menu w-200px");
        // Each menu item uses six sequence numbers from its start, so starts spaced by 7 do not
        // collide. The last item, starting at 158, ends at 163, before 165.
        AddMenuItem(builder, 137, "Export as Excel", ExportExcel);
        // The lambdas fix withChart per item, so one ExportPDF method serves both PDF entries.
        AddMenuItem(builder, 144, "Export as PDF", () => ExportPDF(false));
        AddMenuItem(builder, 151, "Export All as PDF", () => ExportPDF(true));
        AddMenuItem(builder, 158, "Export Chart", () => ExportChart());
        builder.CloseElement();
        builder.CloseElement();

        // Refresh button
        builder.OpenElement(165, "button");
        builder.AddAttribute(166, "type", "button");
        builder.AddAttribute(167, "class", "btn btn-light-primary");
        builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
        builder.AddAttribute(169, "title", "Refresh");
        builder.AddMarkupContent(170, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
        builder.AddMarkupContent(171, "<span class=\"d-none d-md-inline\">Refresh</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Card body with the pivot view
        builder.OpenElement(173, "div");
        builder.AddAttribute(174, "class", "card-body pt-5");
        // Pivot over the flattened rows, with virtualization, field list, calculated fields and
        // formatting options turned on.
        builder.OpenComponent<SfPivotView<PivotOrdersByMarket>>(175);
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
        builder.AddComponentParameter(191, "ChildContent", (RenderFragment)(pivot =>
        {
            pivot.OpenComponent<PivotViewDisplayOption>(192);
            // Shows both the grid and the chart, with the table as the primary view.
            pivot.AddComponentParameter(193, "Primary", Syncfusion.Blazor.PivotView.Primary.Table);
            pivot.AddComponentParameter(194, "View", Syncfusion.Blazor.PivotView.View.Both);
            pivot.CloseComponent();

            pivot.OpenComponent<PivotViewDataSourceSettings<PivotOrdersByMarket>>(196);
            // Receives whatever list OrderVMs holds at render time. After GetReport replaces the
            // list, it takes effect on the next render.
            pivot.AddComponentParameter(197, "DataSource", (IEnumerable<PivotOrdersByMarket>)OrderVMs);
            pivot.AddComponentParameter(198, "ExpandAll", false);
            pivot.AddComponentParameter(199, "EnableSorting", true);
            pivot.AddComponentParameter(200, "ChildContent", (RenderFragment)(settings =>
            {
                settings.OpenComponent<PivotViewColumns>(201);
                // Product with Size nested under it across the columns, and Country, then Region,
                // then Market down the rows. These names must match PivotOrdersByMarket property
                // names exactly.
                settings.AddComponentParameter(202, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<PivotViewColumn>(203);
                    columns.AddComponentParameter(204, "Name", "Product");
                    columns.CloseComponent();
                    columns.OpenComponent<PivotViewColumn>(206);
                    columns.AddComponentParameter(207, "Name", "Size");
                    columns.CloseComponent();
                }));
                settings.CloseComponent();

                settings.OpenComponent<PivotViewRows>(209);
                settings.AddComponentParameter(210, "ChildContent", (RenderFragment)(rows =>
                {
                    rows.OpenComponent<PivotViewRow>(211);
                    rows.AddComponentParameter(212, "Name", "Country");
                    rows.CloseComponent();
                    rows.OpenComponent<PivotViewRow>(214);
                    rows.AddComponentParameter(215, "Name", "Region");
                    rows.CloseComponent();
                    rows.OpenComponent<PivotViewRow>(217);
                    rows.AddComponentParameter(218, "Name", "Market");
                    rows.CloseComponent();
                }));
                settings.CloseComponent();

                settings.OpenComponent<PivotViewValues>(220);
                settings.AddComponentParameter(221, "ChildContent", (RenderFragment)(values =>
                {
                    // Qty and Total are the measured values, shown under the captions "Qty Sold"
                    // and "Sold Amount".
                    values.OpenComponent<PivotViewValue>(222);
                    values.AddComponentParameter(223, "Name", "Qty");
                    values.AddComponentParameter(224, "Caption", "Qty Sold");
                    values.CloseComponent();
                    values.OpenComponent<PivotViewValue>(226);
                    values.AddComponentParameter(227, "Name", "Total");
                    values.AddComponentParameter(228, "Caption", "Sold Amount");
                    values.CloseComponent();
                }));
                settings.CloseComponent();

                settings.OpenComponent<PivotViewFormatSettings>(230);
                settings.AddComponentParameter(231, "ChildContent", (RenderFragment)(formats =>
                {
                    formats.OpenComponent<PivotViewFormatSetting>(232);
                    formats.AddComponentParameter(233, "Name", "OrderDate");
                    formats.AddComponentParameter(234, "Type", Syncfusion.Blazor.PivotView.FormatType.Date);
                    formats.AddComponentParameter(235, "Format", "dd/MM/yyyy");
                    formats.CloseComponent();
                    formats.OpenComponent<PivotViewFormatSetting>(237);
                    formats.AddComponentParameter(238, "Name", "Qty");
                    // N0 shows quantities as whole numbers with group separators. C formats totals
                    // as currency in the current culture.
                    formats.AddComponentParameter(239, "Format", "N0");
                    formats.CloseComponent();
                    formats.OpenComponent<PivotViewFormatSetting>(241);
                    formats.AddComponentParameter(242, "Name", "Total");
                    formats.AddComponentParameter(243, "Format", "C");
                    formats.AddComponentParameter(244, "UseGrouping", true);
                    formats.CloseComponent();
                }));
                settings.CloseComponent();
            }));
            pivot.CloseComponent();

            pivot.OpenComponent<PivotViewGridSettings>(246);
            pivot.CloseComponent();

            pivot.OpenComponent<PivotChartSettings>(248);
            // The title is built at render time. A null bound leaves its slot empty because of the
            // ?. operator.
            pivot.AddComponentParameter(249, "Title", $"Sales Analysis By Market ({StartValue?.ToString("dd/MM/yyyy")} - {EndValue?.ToString("dd/MM/yyyy")})");
            pivot.AddComponentParameter(250, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<PivotChartSeries>(251);
                // A line series with a zero-width Y-axis border and data labels visible on the
                // markers.
                chart.AddComponentParameter(252, "Type", Syncfusion.Blazor.PivotView.ChartSeriesType.Line);
                chart.AddComponentParameter(253, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<PivotChartPrimaryYAxis>(254);
                    series.AddComponentParameter(255, "ChildContent", (RenderFragment)(axis =>
                    {
                        axis.OpenComponent<PivotChartPrimaryYAxisBorder>(256);
                        axis.AddComponentParameter(257, "Width", 0);
                        axis.CloseComponent();
                    }));
                    series.CloseComponent();
                    series.OpenComponent<PivotChartMarkerSettings>(259);
                    series.AddComponentParameter(260, "ChildContent", (RenderFragment)(marker =>
                    {
                        marker.OpenComponent<PivotChartMarkerDataLabel>(261);
                        marker.AddComponentParameter(262, "Visible", true);
                        marker.AddComponentParameter(263, "Fill", "white");
                        marker.AddComponentParameter(264, "Position", Syncfusion.Blazor.PivotView.LabelPosition.Auto);
                        marker.CloseComponent();
                    }));
                    series.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            pivot.CloseComponent();

            pivot.OpenComponent<PivotViewEvents<PivotOrdersByMarket>>(266);
            // Connects the pivot's ExportCompleted event to the handler above.
            pivot.AddComponentParameter(267, "ExportCompleted", new Action<object>(ExportCompleted));
            pivot.CloseComponent();
        }));
        // Blazor requires the capture frame after all parameters and before CloseComponent. It
        // reassigns PivotView whenever the component instance is set.
        builder.AddComponentReferenceCapture(268, value => PivotView = (SfPivotView<PivotOrdersByMarket>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Adds one preset to the date picker, using four consecutive sequence numbers starting at
    /// sequence.
    /// </summary>
    private static void AddPreset(RenderTreeBuilder builder, int sequence, string label, DateTime start, DateTime end)
    {
        builder.OpenComponent<DateRangePickerPreset>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddComponentParameter(sequence + 2, "Start", start);
        builder.AddComponentParameter(sequence + 3, "End", end);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one dropdown item, using six consecutive sequence numbers starting at sequence. The
    /// callback is created with this page as receiver, so the page re-renders after the action's
    /// task completes.
    /// </summary>
    private void AddMenuItem(RenderTreeBuilder builder, int sequence, string text, Func<Task> action)
    {
        builder.OpenElement(sequence, "li");
        builder.OpenElement(sequence + 1, "a");
        builder.AddAttribute(sequence + 2, "role", "button");
        builder.AddAttribute(sequence + 3, "class", "dropdown-item px-3");
        builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, action));
        builder.AddContent(sequence + 5, text);
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion [Layout]

    /// <summary>
    /// One flat row per order in range. Property names double as pivot field names and
    /// FilterSettings names, so renaming a property means renaming those strings too.
    /// </summary>
    public class PivotOrdersByMarket
    {
        public DateTime OrderDate { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string Market { get; set; }
        public string Product { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// Qty holds QtySold and Total holds TotalSold.Value, copied in GetReport.
        /// </summary>
        public int Qty { get; set; }
        public double Total { get; set; }
    }
}
