/*
 * Builds a sales-by-product pivot report page from Couchbase Lite data, with the page written as a
 * hand-built render tree. On initialization it loads every order once, together with its joined
 * product, customer, employee and market documents. GetReport then attaches products to those
 * orders and keeps the orders dated inside the chosen period. It flattens them into
 * PivotOrdersByProduct rows and collects the distinct product and size names for the filter
 * picker. The filter dropdown edits the period, the Product or Size filter list and its
 * include/exclude type; Apply rebuilds the rows and pushes FilterSettings into the pivot, while
 * Refresh only rebuilds the rows. The export actions use the pivot reference captured during
 * rendering, and a JavaScript-invokable method, registered after the first render, saves a base64
 * workbook handed to it.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.IO;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.PivotView;
using System.Threading;
using Syncfusion.Blazor.Navigations;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using Syncfusion.Blazor.Grids;
using ToolbarItems = Syncfusion.Blazor.PivotView.ToolbarItems;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;
using Syncfusion.Blazor.Data;
using ALLALIO.RCLComponent.Interfaces;

namespace ALLALIO.RCLComponent.Pages
{
    namespace Reports.Sales
    {
        [Authorize]
        [Route("/report/sales/salesordersbyproduct")]
        public class SalesOrdersByProduct : PageBase
        {
            /// <summary>
            /// Set by the component reference capture in BuildRenderTree and null until the pivot
            /// has rendered, so the export and filter methods that use it only work after the first
            /// render.
            /// </summary>
            private SfPivotView<PivotOrdersByProduct>? PivotView { get; set; }
            /// <summary>
            /// Every order loaded once in OnInitializedAsync, with its joined lookup data;
            /// GetReport sets each order's Product but never reloads this list.
            /// </summary>
            public IList<Order>? Orders
            {
                get;
                set;
            }
            /// <summary>
            /// Rows bound to the pivot's data source; GetReport replaces this with a new list each
            /// time it runs.
            /// </summary>
            public IList<PivotOrdersByProduct>? OrderVMs
            {
                get;
                set;
            }

            /// <summary>
            /// Start of the report period, defaulting to January 1 of the current year at local
            /// midnight; the DateTime converts implicitly to DateTimeOffset with the local offset.
            /// </summary>
            public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);

            /// <summary>
            /// End of the period, defaulting to December 31 at midnight; because GetReport strips
            /// the time from order dates before comparing, orders later on December 31 still pass
            /// the end check.
            /// </summary>
            public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
            /// <summary>
            /// Values shown in the Members multi-select; ChangeField reloads them from the active
            /// filter's Items.
            /// </summary>
            private string[] selectedItems = [];
            /// <summary>
            /// Bound to the Fields dropdown; ChangeField only distinguishes "Size" from everything
            /// else.
            /// </summary>
            private string selectedField = string.Empty;
            /// <summary>
            /// Bound to the Filter Type dropdown; any value other than "Include", including the
            /// initial empty string, maps to FilterType.Exclude.
            /// </summary>
            private string selectedType = string.Empty;
            /// <summary>
            /// Index into FilterSettings for the filter being edited: 0 for Product, 1 for Size.
            /// </summary>
            private int selectedIndex = 0;

            /// <summary>
            /// Drives the Apply button's disabled state; MembersChange is the only place that sets
            /// it.
            /// </summary>
            private bool disabled = false;
            /// <summary>
            /// Options for the Fields dropdown; only "Size" selects the Size filter, and every
            /// other entry, such as Daily or Customer, edits the Product filter.
            /// </summary>
            private List<string> dropDownData = ["Daily", "Customer", "Sales Rep", "Market", "Product", "Size"];
            private List<string> typeData = ["Include", "Exclude"];
            private List<string> memberData = [];
            /// <summary>
            /// Distinct product names from the current rows, refilled by each GetReport run.
            /// </summary>
            private List<string> productData = [];
            /// <summary>
            /// Distinct size names from the current rows, refilled by each GetReport run.
            /// </summary>
            private List<string> sizeData = [];
            /// <summary>
            /// Two pivot filters whose order matters: selectedIndex 0 addresses Product and 1
            /// addresses Size. Both start as Exclude with an empty item list, so at first nothing
            /// is filtered out.
            /// </summary>
            public List<PivotViewFilterSetting> FilterSettings = [
                new PivotViewFilterSetting { Name = "Product", Type = FilterType.Exclude, Items = [] },
                new PivotViewFilterSetting { Name = "Size", Type = FilterType.Exclude, Items = [] }
            ];

            /// <summary>
            /// Order collection obtained in OnInitializedAsync; both report queries are created
            /// from it.
            /// </summary>
            private Collection? OrderCollection { get; set; }
            /// <summary>
            /// Collection name passed to GetCollection; the query texts name their own collections.
            /// </summary>
            private string collectionName = "order";
            public List<PdfHeaderFooterContent>? HeaderContent = [];
            /// <summary>
            /// Passed to the pivot as its Toolbar parameter; no toolbar items are added to it.
            /// </summary>
            public List<ToolbarItems>? PivotToolbar = [];

            /// <summary>
            /// Runs a fixed sequence: date presets, then database and collection, then replication,
            /// then the order query, and last GetReport, which needs both OrderCollection and
            /// Orders already set.
            /// </summary>
            protected override async Task OnInitializedAsync()
            {
                InitPredifinedDateRange();
                // Task.Run moves each service call onto the thread pool, and the awaits keep the
                // calls in sequence.
                Database = await Task.Run(() => CouchbaseService.GetDatabase());
                OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

                // Replication starts before the query, but the query reads only what is local at
                // that moment; documents that arrive later are not in Orders until the page
                // initializes again.
                await Task.Run(() => CouchbaseService.StartReplication([OrderCollection]));

                // SQL++ query over the default scope that joins every order to its product,
                // customer, employee (as sales rep) and market by id. The left outer joins keep an
                // order whose referenced document is absent, leaving that part of its data empty.
                var orders = OrderCollection.CreateQuery(
                "select o.id," +
                "o.orderNo," +
                "o.orderDate," +
                "o.product," +
                "o.customer," +
                "o.salesRep," +
                "o.market," +
                "o.price," +
                "o.qty," +
                "o.qtyDelivered," +
                "o.discount," +
                "o.discountApplied," +
                "o.total," +
                "o.status," +
                "o.Remarks," +
                "o.owner_id," +
                "o.createdDate," +
                "o.updatedBy," +
                "o.updatedDate," +
                "o.saleType," +
                "o.itemStatus," +
                "o.paymentStatus," +
                "o.approvalStatus," +
                "o.shipmentStatus," +
                "o.qtyReturned," +
                "p as productData," +
                "c as customerData," +
                "e as salesRepData," +
                "m as marketData " +
                "from _.`order` as o " +
                "left outer join _.product p on o.product=p.id " +
                "left outer join _.customer c on o.customer=c.id " +
                "left outer join _.employee e on o.salesRep=e.id " +
                "left outer join _.market m on o.market=m.id")
                .Execute().AllResults();

                // An empty result becomes an empty list, so GetReport can loop over Orders.
                Orders = orders.Count > 0 ? orders?.ToCObjects<Order>().ToList() : [];

                // Builds the first set of pivot rows before the page's first render uses OrderVMs.
                await GetReport();

                await base.OnInitializedAsync();
            }

            /// <summary>
            /// Rebuilds the pivot rows from the in-memory Orders using the current period; it runs
            /// on load, on Apply and on Refresh. The product query reruns each time, so product
            /// changes show up, but orders added after load do not.
            /// </summary>
            private async Task GetReport()
            {

                // Products with inventory totals: rows are grouped by product id, and qty is
                // summed over matching inventory records. The inner joins drop any product lacking
                // a brand, size, category or unit document, while the left join keeps products
                // that have no inventory.
                var productResult = OrderCollection.CreateQuery(
                 "select a.id," +
                 "a.name," +
                 "a.description," +
                 "a.imageUrl," +
                 "a.price," +
                 "a.qty," +
                 "sum(i.qty) as inventoryQty," +
                 "a.qtyOnSelf," +
                 "a.status," +
                 "a.brand," +
                 "a.category," +
                 "a.size," +
                 "a.unit," +
                 "a.owner_id," +
                 "a.createdDate," +
                 "a.updatedDate," +
                 "a.updatedBy," +
                 "b.* as productBrand," +
                 "c.* as productCategory," +
                 "s.* as productSize," +
                 "u.* as productUom " +
                 "from _.product a " +
                 "inner join _.productBrand b on a.brand=b.id " +
                 "inner join productSize s on a.size=s.id " +
                 "inner join productCategory c on a.category=c.id " +
                 "inner join uom u on a.unit=u.id " +
                 "left join _.inventory i on a.id=i.productCode " +
                 "group by a.id")
                 .Execute().AllResults();
                // An empty result becomes an empty list here too, so the lookup below finds
                // nothing instead of failing.
                var products = productResult.Count > 0 ? productResult?.ToCObjects<Product>().ToList() : [];

                // Orders is set by OnInitializedAsync before the first call, and GetReport relies
                // on that.
                foreach (Order order in Orders)
                {
                    // Linear lookup of the order's ProductCode against each product's Code. An
                    // order with no match, including one whose product was dropped by the inner
                    // joins, gets a null Product, which later gives null Product and Size in its
                    // row. The cost grows with orders times products.
                    order.Product = products?.FirstOrDefault(x => x.Code == order.ProductCode);
                }

                // Keeps orders whose date, cut to midnight, lies within StartValue to EndValue
                // inclusive; the DateTime converts to DateTimeOffset for the lifted comparison. If
                // either bound is null the comparison is false and no rows result. Example: an
                // order at 15:00 on the end day becomes 00:00 that day and equals an end value of
                // that midnight, so it passes.
                OrderVMs = this.Orders.Where(x => x.OrderDate.Date >= this.StartValue && x.OrderDate.Date <= this.EndValue).Select(x => new PivotOrdersByProduct()
                {
                    OrderDate = x.OrderDate.Date,
                    Product = x.Product?.Name,
                    Size = x.Product?.SizeName,
                    Qty = x.QtySold,
                    Total = (double)x.TotalSold
                }).ToList();

                // Names come from the filtered rows only, so a product with no order in the period
                // cannot be picked; a null name from an unmatched product stays as one entry.
                productData = OrderVMs.Select(x => x.Product).Distinct().ToList();
                // Size names are built the same way, from the filtered rows only.
                sizeData = OrderVMs.Select(x => x.Size).Distinct().ToList();

                // This assigns the same list instance, not a copy, of the selected field, so the
                // Members picker keeps showing that field's names.
                memberData = selectedIndex == 1 ? sizeData : productData;
            }

            /// <summary>
            /// Builds a landscape PDF with a two-line header, the title at y 5 and the period at y
            /// 30 inside a 50-unit header, and saves it through SaveFile. withChart passes straight
            /// to the pivot export: Export All as PDF sends true and Export as PDF sends false.
            /// </summary>
            public async Task ExportPDF(bool withChart)
            {

                // Exceptions from exporting or saving are caught below and discarded, so a failed
                // export ends with no file and no message.
                try
                {
                    PdfExportProperties exportProperties = new();
                    List<PdfHeaderFooterContent> content =
                    [
                        new() {
                            Type = ContentType.Text,
                            Value = "Sales By Product",
                            Position = new() { X = 0, Y = 5 },
                            Style = new() { TextBrushColor = "#000000", FontSize = 13 }
                        },
                        new() {
                            Type = ContentType.Text,
                            Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                            Position = new() { X = 0, Y = 30 },
                            Style = new() { TextBrushColor = "#000000", FontSize = 10 }
                        },
                    ];
                    PdfHeader header = new() { FromTop = 0, Height = 50, Contents = content };
                    exportProperties.FileName = $"Sales Report by Product";
                    exportProperties.Header = header;
                    // Template columns are included in the exported table.
                    exportProperties.IncludeTemplateColumn = true;
                    exportProperties.PageOrientation = PageOrientation.Landscape;

                    using MemoryStream stream = await PivotView
                        .ExportToPdfAsync(exportProperties, withChart, true);
                    // A new CancellationToken cannot be cancelled, so the save runs to completion
                    // from here; the stream is disposed after the save returns.
                    await SaveFile.Save("Sales Report by Product.pdf", stream, new CancellationToken());

                }
                catch (Exception)
                {
                }


            }

            /// <summary>
            /// Exports the pivot chart as a PNG: the pivot returns base64 text, which is decoded
            /// into a memory stream and saved; failures are caught and discarded as in ExportPDF.
            /// </summary>
            public async Task ExportChart()
            {
                try
                {
                    // The string result is treated as base64; Convert.FromBase64String throws on
                    // other text, and the catch below swallows that.
                    var argsString = await PivotView
                   .ExportToChartAsync(Syncfusion.Blazor.Charts.ExportType.PNG, "Chart", null, true);
                    using MemoryStream stream = new(Convert.FromBase64String(argsString));
                    // Saved under the chart's own file name, separate from the PDF and Excel
                    // names.
                    await SaveFile.Save("Sales Analysis by Product.png", stream, new CancellationToken());
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Exports to Excel with a two-row header: the title in row 1 and the period in row 2,
            /// each a single cell spanning 11 columns. Unlike the PDF and chart paths, this method
            /// does not save a file itself, and the export call's result is not kept.
            /// </summary>
            public async Task ExportExcel()
            {
                //Define ExcelExportProperties
                ExcelExportProperties exportProperties = new();
                ExcelHeader header = new ExcelHeader();
                // Matches the two rows defined in the list below.
                header.HeaderRows = 2;
                List<ExcelRow> rows = new List<ExcelRow>{
                     new ExcelRow{
                        Index = 1,
                        Cells = new List<ExcelCell>{
                            new ExcelCell{
                                Index = 1,
                                RowSpan = 1,
                                ColSpan = 11,
                                Value = "Sales By Product",
                                Style = new ExcelStyle{
                                    FontColor = "#000000",
                                    Bold = true,
                                    FontSize = 20,
                                    Italic = true,
                                    HAlign = ExcelHorizontalAlign.Center
                                }
                            }
                        }
                    },

                     new ExcelRow{
                        Index = 2,
                        Cells = new List<ExcelCell>{
                            new ExcelCell{
                                // This cell starts at column 2, while the title cell in row 1
                                // starts at column 1.
                                Index = 2,
                                RowSpan = 1,
                                ColSpan = 11,
                                Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                                Style = new ExcelStyle{
                                    FontColor = "#000000",
                                    Bold = true,
                                    FontSize = 14,
                                    Italic = true,
                                    HAlign = ExcelHorizontalAlign.Center
                                }
                            }
                        }
                    },

                    };
                // Set row collection to ExcelHeader
                header.Rows = rows;
                exportProperties.FileName = $"Sales Report by Product";
                exportProperties.Header = header;
                // Awaited without a try/catch, so an export failure propagates to the click
                // handler.
                await PivotView.ExportToExcelAsync(exportProperties, false, null, true, false);
            }

            // Can use the completed event, it will trigger while document successfully created
            private async void ExportCompleted(object args)
            {

            }

            /// <summary>
            /// Switches which filter the Members and Type controls edit: "Size" picks index 1 and
            /// any other field picks index 0. The method swaps the member list and shows that
            /// filter's stored Items. It then applies the current type choice to the newly chosen
            /// filter. Example: choosing Size while Filter Type is still empty sets
            /// FilterSettings[1].Type to Exclude.
            /// </summary>
            private void ChangeField(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
            {
                selectedIndex = args.Value == "Size" ? 1 : 0;
                memberData = args.Value == "Size" ? sizeData : productData;
                selectedItems = FilterSettings[selectedIndex].Items;

                FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
            }

            /// <summary>
            /// Stores the picked members on the active filter. disabled becomes true only when both
            /// filters' Items are null; empty arrays count as set, so Apply stays enabled when the
            /// selection is an empty array.
            /// </summary>
            private void MembersChange(Syncfusion.Blazor.DropDowns.MultiSelectChangeEventArgs<string[]> args)
            {
                FilterSettings[selectedIndex].Items = args.Value;
                disabled = !(FilterSettings[0].Items != null || FilterSettings[1].Items != null) ? true : false;
            }

            /// <summary>
            /// Reapplies selectedType to the active filter only; the other filter keeps its type.
            /// </summary>
            private void ChangeOrder(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
            {
                FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
            }

            /// <summary>
            /// Only records the new period; the rows are rebuilt when Apply or Refresh runs
            /// GetReport.
            /// </summary>
            private void onDateRangeChange(Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?> args)
            {
                this.StartValue = args.StartDate;
                this.EndValue = args.EndDate;
            }

            /// <summary>
            /// Rebuilds rows for the chosen period before handing the filter list to the pivot, so
            /// filtering applies to the new rows. It then closes the dropdown whose button has the
            /// id "filterdropdown".
            /// </summary>
            private async Task Applyfilter()
            {
                await GetReport();
                // Set update filtersetting
                PivotView.DataSourceSettings.FilterSettings = FilterSettings;
                await HideDropDown("filterdropdown");
            }

            /// <summary>
            /// Empties the pivot's filter list and closes the dropdown; it neither rebuilds rows
            /// nor changes the period.
            /// </summary>
            private async Task ResetFilter()
            {
                PivotView.DataSourceSettings.FilterSettings.Clear();
                await HideDropDown("filterdropdown");

            }

            /// <summary>
            /// Refresh rebuilds rows from the in-memory orders with the current period and the
            /// latest product data. It then forces a render so the pivot receives the new list; the
            /// pivot filter settings are left unchanged.
            /// </summary>
            private async Task Reload()
            {

                await GetReport();
                StateHasChanged();
            }

            /// <summary>
            /// Entry point JavaScript can call by this name through the reference registered in
            /// OnAfterRenderAsync; it decodes the base64 text and saves it as an .xlsx file.
            /// </summary>
            [JSInvokable("ExcelExportStream")]
            public async Task ExcelExportStream(string base64str)
            {
                using MemoryStream stream = new(Convert.FromBase64String(base64str));
                await SaveFile.Save("Sales Report by Product.xlsx", stream, new CancellationToken());
            }

            /// <summary>
            /// Runs the registration once, on the first render, after the component exists in the
            /// page.
            /// </summary>
            protected override async Task OnAfterRenderAsync(bool firstRender)
            {
                if (firstRender)
                {
                    var objRef = DotNetObjectReference.Create(this);
                    // Hands the reference to the page script so that script can call
                    // ExcelExportStream on this component.
                    await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", objRef);
                }
            }

            /// <summary>
            /// Builds the page by hand with RenderTreeBuilder. Sequence numbers are fixed per call
            /// site so the diff can match frames across renders, and they rise within each builder.
            /// Helper calls reserve a block of numbers: AddPreset at 46 uses 46 to 49, so the next
            /// markup takes 50.
            /// </summary>
            protected override void BuildRenderTree(RenderTreeBuilder builder)
            {
                // Page header
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "id", "kt_header");
                builder.AddAttribute(2, "class", "header");
                builder.AddAttribute(3, "data-kt-sticky", "true");
                builder.AddAttribute(4, "data-kt-sticky-name", "header");
                builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
                builder.AddAttribute(8, "id", "kt_header_container");
                // Static title and breadcrumb markup, emitted as a single markup frame.
                builder.AddMarkupContent(9, "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\"><h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Sales By Product</h1>\r\n\t\t\t\r\n\t\t\t\r\n\t\t\t<ul class=\"breadcrumb fw-semibold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>\r\n\t\t\t\t<li class=\"breadcrumb-item text-muted\">Report</li>\r\n\t\t\t\t<li class=\"breadcrumb-item text-gray-900\">Sales By Product</li></ul></div>\r\n\t\t\r\n\t\t");
                builder.OpenComponent<ALLALIO.RCLComponent.Shared.TopWrapper>(10);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(11, "\r\n\r\n");

                // Content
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
                builder.AddMarkupContent(22, "<div class=\"card-title\"></div>\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

                // Filter menu
                builder.OpenElement(25, "div");
                builder.AddMarkupContent(26, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\"><i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>\r\n\r\n\t\t\t\t\t\t");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "dropdown-menu w-300px w-md-325px");
                builder.AddAttribute(29, "aria-labelledby", "filterdropdown");
                builder.AddMarkupContent(30, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div>\r\n\r\n\t\t\t\t\t\t\t<div class=\"separator border-gray-200\"></div>\r\n\r\n\t\t\t\t\t\t\t");
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "px-7 py-5");

                // Period
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "mb-10");
                builder.AddMarkupContent(35, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t");
                // Date range picker seeded from StartValue and EndValue; its ValueChange event
                // goes to onDateRangeChange, and its presets are built in the nested fragment
                // below.
                builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(36);
                builder.AddComponentParameter(37, "Placeholder", "Choose a Range");
                builder.AddComponentParameter(38, "StartDate", StartValue);
                builder.AddComponentParameter(39, "EndDate", EndValue);
                builder.AddAttribute(40, "ChildContent", (RenderFragment)(pickerContent =>
                {
                    pickerContent.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(41);
                    pickerContent.AddComponentParameter(42, "ValueChange",
                        EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
                    pickerContent.CloseComponent();
                    pickerContent.AddMarkupContent(43, "\r\n\t\t\t\t\t\t\t\t\t\t");
                    pickerContent.OpenComponent<DateRangePickerPresets>(44);
                    pickerContent.AddAttribute(45, "ChildContent", (RenderFragment)(presets =>
                    {
                        // Each AddPreset call consumes four sequence numbers and the spacer after
                        // it takes the fifth: 46 to 49 for Today, 50 for the spacer, 51 for This
                        // Week.
                        AddPreset(presets, 46, "Today", Today, Today);
                        presets.AddMarkupContent(50, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        AddPreset(presets, 51, "This Week", WeekStart, WeekEnd);
                        presets.AddMarkupContent(55, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        AddPreset(presets, 56, "This Month", MonthStart, MonthEnd);
                        presets.AddMarkupContent(60, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        AddPreset(presets, 61, "Last Month", LastMonthStart, LastMonthEnd);
                        presets.AddMarkupContent(65, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        AddPreset(presets, 66, "This Year", YearStart, YearEnd);
                        presets.AddMarkupContent(70, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        AddPreset(presets, 71, "Last Year", LastYearStart, LastYearEnd);
                    }));
                    pickerContent.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(75, "\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");

                // Fields
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "mb-10");
                builder.AddMarkupContent(78, "<label class=\"form-label fs-5 fw-semibold mb-3\">Fields:</label>\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t");
                // Fields dropdown: ValueChanged keeps selectedField bound, and the ValueChange
                // event runs ChangeField to switch the edited filter.
                builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(79);
                builder.AddComponentParameter(80, "Placeholder", "Country");
                builder.AddComponentParameter(81, "DataSource", (IEnumerable<string>)dropDownData);
                builder.AddComponentParameter(82, "Value", selectedField);
                builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedField = value));
                builder.AddComponentParameter(84, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedField));
                builder.AddAttribute(85, "ChildContent", (RenderFragment)(fieldContent =>
                {
                    fieldContent.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(86);
                    fieldContent.AddComponentParameter(87, "ValueChange",
                        EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string>>(this, ChangeField));
                    fieldContent.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(88, "\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");

                // Members
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "mb-10");
                builder.AddMarkupContent(91, "<label class=\"form-label fs-5 fw-semibold mb-3\">Members:</label>\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "d-flex flex-column flex-wrap fw-semibold");
                // Members multi-select in checkbox mode listing memberData; binding keeps
                // selectedItems current, and its ValueChange event runs MembersChange to store the
                // picks on the active filter.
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
                builder.AddAttribute(104, "ChildContent", (RenderFragment)(memberContent =>
                {
                    memberContent.OpenComponent<Syncfusion.Blazor.DropDowns.MultiSelectEvents<string[], string>>(105);
                    memberContent.AddComponentParameter(106, "ValueChange",
                        EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.MultiSelectChangeEventArgs<string[]>>(this, MembersChange));
                    memberContent.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(107, "\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");

                // Filter type
                builder.OpenElement(108, "div");
                builder.AddAttribute(109, "class", "mb-10");
                builder.AddMarkupContent(110, "<label class=\"form-label fs-5 fw-semibold mb-3\">Filter Type:</label>\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t");
                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", "d-flex flex-column flex-wrap fw-semibold");
                // Filter Type dropdown bound to selectedType, with ChangeOrder applying the choice
                // to the active filter.
                builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(113);
                builder.AddComponentParameter(114, "Placeholder", "Exclude");
                builder.AddComponentParameter(115, "DataSource", (IEnumerable<string>)typeData);
                builder.AddComponentParameter(116, "Value", selectedType);
                builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedType = value));
                builder.AddComponentParameter(118, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedType));
                builder.AddAttribute(119, "ChildContent", (RenderFragment)(typeContent =>
                {
                    typeContent.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(120);
                    typeContent.AddComponentParameter(121, "ValueChange",
                        EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string>>(this, ChangeOrder));
                    typeContent.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(122, "\r\n\r\n\t\t\t\t\t\t\t\t");

                // Apply button
                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "d-flex justify-content-end");
                builder.OpenElement(125, "button");
                builder.AddAttribute(126, "type", "button");
                builder.AddAttribute(127, "class", "btn btn-primary");
                // Rendered as disabled while the disabled field is true.
                builder.AddAttribute(128, "Disabled", disabled);
                // Apply rebuilds the rows and then sets the pivot filters.
                builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
                builder.AddContent(130, "Apply");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(131, "\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t");

                // Export menu
                builder.OpenElement(132, "div");
                builder.AddAttribute(133, "class", "dropdown");
                builder.AddMarkupContent(134, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\"><i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>\r\n\r\n\t\t\t\t\t\t");
                builder.OpenElement(135, "ul");
                builder.AddAttribute(136, "class", "dropdown-menu w-200px");
                // AddExportItem takes six sequence numbers per item, so the items start at 137,
                // 144, 151 and 158, with spacer markup between them.
                AddExportItem(builder, 137, "Export as Excel", ExportExcel);
                builder.AddMarkupContent(143, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\r\n\t\t\t\t\t\t\t");
                // Both PDF items call the same method, and only the withChart flag differs.
                AddExportItem(builder, 144, "Export as PDF", () => ExportPDF(false));
                builder.AddMarkupContent(150, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                AddExportItem(builder, 151, "Export All as PDF", () => ExportPDF(true));
                builder.AddMarkupContent(157, "\r\n\t\t\t\t\t\t\t");
                AddExportItem(builder, 158, "Export Chart", () => ExportChart());
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(164, "\r\n\t\t\t\t\t\r\n\r\n\t\t\t\t\t");

                // Refresh button
                builder.OpenElement(165, "button");
                builder.AddAttribute(166, "type", "button");
                builder.AddAttribute(167, "class", "btn btn-light-primary");
                // Refresh rebuilds the rows without touching the filter settings.
                builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
                builder.AddAttribute(169, "title", "Refresh");
                builder.AddMarkupContent(170, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t<span class=\"path2\"></span></i>");
                builder.AddMarkupContent(171, "<span class=\"d-none d-md-inline\">Refresh</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(172, "\r\n\t\t\t\r\n\t\t\t");

                // Pivot view
                builder.OpenElement(173, "div");
                builder.AddAttribute(174, "class", "card-body pt-5");
                // Pivot over OrderVMs that shows table and chart together, with the table as the
                // primary view.
                builder.OpenComponent<SfPivotView<PivotOrdersByProduct>>(175);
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
                builder.AddAttribute(191, "ChildContent", (RenderFragment)(pivotContent =>
                {
                    pivotContent.OpenComponent<PivotViewDisplayOption>(192);
                    pivotContent.AddComponentParameter(193, "Primary", Syncfusion.Blazor.PivotView.Primary.Table);
                    pivotContent.AddComponentParameter(194, "View", Syncfusion.Blazor.PivotView.View.Both);
                    pivotContent.CloseComponent();
                    pivotContent.AddMarkupContent(195, "\r\n\t\t\t\t\t");

                    pivotContent.OpenComponent<PivotViewDataSourceSettings<PivotOrdersByProduct>>(196);
                    // Bound to the current OrderVMs; since GetReport assigns a new list, the next
                    // render passes the new instance.
                    pivotContent.AddComponentParameter(197, "DataSource", (IEnumerable<PivotOrdersByProduct>)OrderVMs);
                    pivotContent.AddComponentParameter(198, "ExpandAll", false);
                    pivotContent.AddComponentParameter(199, "EnableSorting", true);
                    pivotContent.AddAttribute(200, "ChildContent", (RenderFragment)(settings =>
                    {
                        // Rows group by Product and then by Size within each product; OrderDate is
                        // a field of each row but is not placed on an axis here.
                        settings.OpenComponent<PivotViewRows>(201);
                        settings.AddAttribute(202, "ChildContent", (RenderFragment)(pivotRows =>
                        {
                            pivotRows.OpenComponent<PivotViewRow>(203);
                            pivotRows.AddComponentParameter(204, "Name", "Product");
                            pivotRows.CloseComponent();
                            pivotRows.AddMarkupContent(205, "\r\n\t\t\t\t\t\t\t");
                            pivotRows.OpenComponent<PivotViewRow>(206);
                            pivotRows.AddComponentParameter(207, "Name", "Size");
                            pivotRows.CloseComponent();
                        }));
                        settings.CloseComponent();
                        settings.AddMarkupContent(208, "\r\n\t\t\t\t\t\t");

                        // Qty and Total are the measured values, each with its own display
                        // caption.
                        settings.OpenComponent<PivotViewValues>(209);
                        settings.AddAttribute(210, "ChildContent", (RenderFragment)(pivotValues =>
                        {
                            pivotValues.OpenComponent<PivotViewValue>(211);
                            pivotValues.AddComponentParameter(212, "Name", "Qty");
                            pivotValues.AddComponentParameter(213, "Caption", "Qty Sold");
                            pivotValues.CloseComponent();
                            pivotValues.AddMarkupContent(214, "\r\n\t\t\t\t\t\t\t");
                            pivotValues.OpenComponent<PivotViewValue>(215);
                            pivotValues.AddComponentParameter(216, "Name", "Total");
                            pivotValues.AddComponentParameter(217, "Caption", "Sold Amount");
                            pivotValues.CloseComponent();
                        }));
                        settings.CloseComponent();
                        settings.AddMarkupContent(218, "\r\n\t\t\t\t\t\t");

                        // Dates show as day/month/year, Qty as a whole number (N0), and Total as
                        // currency with group separators.
                        settings.OpenComponent<PivotViewFormatSettings>(219);
                        settings.AddAttribute(220, "ChildContent", (RenderFragment)(formats =>
                        {
                            formats.OpenComponent<PivotViewFormatSetting>(221);
                            formats.AddComponentParameter(222, "Name", "OrderDate");
                            formats.AddComponentParameter(223, "Type", Syncfusion.Blazor.PivotView.FormatType.DateTime);
                            formats.AddComponentParameter(224, "Format", "dd/MM/yyyy");
                            formats.CloseComponent();
                            formats.AddMarkupContent(225, "\r\n\t\t\t\t\t\t\t");
                            formats.OpenComponent<PivotViewFormatSetting>(226);
                            formats.AddComponentParameter(227, "Name", "Qty");
                            formats.AddComponentParameter(228, "Format", "N0");
                            formats.CloseComponent();
                            formats.AddMarkupContent(229, "\r\n\t\t\t\t\t\t\t");
                            formats.OpenComponent<PivotViewFormatSetting>(230);
                            formats.AddComponentParameter(231, "Name", "Total");
                            formats.AddComponentParameter(232, "Format", "C");
                            formats.AddComponentParameter(233, "UseGrouping", true);
                            formats.CloseComponent();
                        }));
                        settings.CloseComponent();
                    }));
                    pivotContent.CloseComponent();
                    pivotContent.AddMarkupContent(234, "\r\n\t\t\t\t\t");

                    pivotContent.OpenComponent<PivotViewGridSettings>(235);
                    pivotContent.CloseComponent();
                    pivotContent.AddMarkupContent(236, "\r\n\t\t\t\t\t");

                    pivotContent.OpenComponent<PivotChartSettings>(237);
                    // The chart title embeds the period and is re-evaluated on every render.
                    pivotContent.AddComponentParameter(238, "Title", $"Sales Analysis By Product ({StartValue:dd/MM/yyyy} - {EndValue:dd/MM/yyyy})");
                    pivotContent.AddAttribute(239, "ChildContent", (RenderFragment)(chart =>
                    {
                        chart.OpenComponent<PivotChartSeries>(240);
                        // Line series with visible, auto-positioned white data labels and no
                        // border on the primary y axis.
                        chart.AddComponentParameter(241, "Type", Syncfusion.Blazor.PivotView.ChartSeriesType.Line);
                        chart.AddAttribute(242, "ChildContent", (RenderFragment)(series =>
                        {
                            series.OpenComponent<PivotChartPrimaryYAxis>(243);
                            series.AddAttribute(244, "ChildContent", (RenderFragment)(yAxis =>
                            {
                                yAxis.OpenComponent<PivotChartPrimaryYAxisBorder>(245);
                                yAxis.AddComponentParameter(246, "Width", 0);
                                yAxis.CloseComponent();
                            }));
                            series.CloseComponent();
                            series.AddMarkupContent(247, "\r\n\t\t\t\t\t\t\t");
                            series.OpenComponent<PivotChartMarkerSettings>(248);
                            series.AddAttribute(249, "ChildContent", (RenderFragment)(marker =>
                            {
                                marker.OpenComponent<PivotChartMarkerDataLabel>(250);
                                marker.AddComponentParameter(251, "Visible", true);
                                marker.AddComponentParameter(252, "Fill", "white");
                                marker.AddComponentParameter(253, "Position", Syncfusion.Blazor.PivotView.LabelPosition.Auto);
                                marker.CloseComponent();
                            }));
                            series.CloseComponent();
                        }));
                        chart.CloseComponent();
                    }));
                    pivotContent.CloseComponent();
                    pivotContent.AddMarkupContent(254, "\r\n\t\t\t\t\t");

                    pivotContent.OpenComponent<PivotViewEvents<PivotOrdersByProduct>>(255);
                    pivotContent.AddComponentParameter(256, "ExportCompleted", new Action<object>(ExportCompleted));
                    pivotContent.CloseComponent();
                }));
                // Stores the rendered pivot instance in PivotView; the exports, Apply and
                // ResetFilter all use it.
                builder.AddComponentReferenceCapture(257, value => PivotView = (SfPivotView<PivotOrdersByProduct>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            /// <summary>
            /// Emits one preset using four consecutive sequence numbers starting at sequence, so
            /// callers must leave that gap before their next frame.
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
            /// Emits one menu entry using six sequence numbers, sequence to sequence+5. onClick
            /// becomes the anchor's click callback with this component as receiver, so the
            /// component re-renders after the handler completes.
            /// </summary>
            private void AddExportItem(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick)
            {
                builder.OpenElement(sequence, "li");
                builder.OpenElement(sequence + 1, "a");
                builder.AddAttribute(sequence + 2, "role", "button");
                builder.AddAttribute(sequence + 3, "class", "dropdown-item px-3");
                builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                builder.AddContent(sequence + 5, text);
                builder.CloseElement();
                builder.CloseElement();
            }

            /// <summary>
            /// Flat row the pivot aggregates: one per order in the period, with the date at
            /// midnight and the product and size names, which are null when no product matched. It
            /// also holds the quantity and the total as a double.
            /// </summary>
            public class PivotOrdersByProduct
            {
                public DateTime OrderDate { get; set; }
                public string Product { get; set; }
                public string Size { get; set; }
                public int Qty { get; set; }
                public double Total { get; set; }
            }
        }
    }
}
