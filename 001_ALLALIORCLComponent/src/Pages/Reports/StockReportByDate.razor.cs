/*
 * Renders a stock report page that pairs each product with its latest inventory adjustment inside
 * a chosen date range. On initialization it opens the Couchbase product and inventoryAdjustment
 * collections and starts their replication. It then loads every product and every adjustment into
 * memory with two SQL++ queries and builds the report rows in GetReport. Apply, Reset and Refresh
 * rebuild those rows from the in-memory lists without querying again, while the date picker only
 * stores the new bounds until Apply is clicked. The search box narrows the Syncfusion grid through
 * a Query, and Export writes the grid's current view data to a PDF or Excel file.
 */
using ALLALIO.RCLComponent.Data.Repositories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Calendars;
using ALLALIO.RCLComponent.Shared;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using Syncfusion.Blazor.Data;

namespace ALLALIO.RCLComponent.Pages.Reports
{
    [Authorize]
    [Route("/report/stockreportbydate")]
    public class StockReportByDate : PageBase, IDisposable
    {
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree once the grid exists; Export
        /// reads its view data and columns, so it is null until the first render has run.
        /// </summary>
        private SfGrid<StockReportByDateVM> DefaultGrid;
        private IList<Product> Products { get; set; }
        private IList<InventoryAdjustment> InventoryAdjustments { get; set; }
        /// <summary>
        /// Rows bound to the grid's DataSource; GetReport replaces the whole list on every call
        /// rather than editing it.
        /// </summary>
        private IList<StockReportByDateVM> StockReportByDateVMs { get; set; }
        /// <summary>
        /// Passed to the grid as its Query parameter; stays null until the first keystroke in the
        /// search box, after which OnInput replaces it each time.
        /// </summary>
        public Query SearchQuery { get; set; }
        /// <summary>
        /// Both bounds start at the moment the page object is created, time of day included;
        /// ResetFilter restores the same kind of value.
        /// </summary>
        public DateTimeOffset? StartValue { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset? EndValue { get; set; } = DateTimeOffset.Now;
        /// <summary>
        /// OnInput rebuilds this filter and the list below it: three case-insensitive contains
        /// filters, with ColumnPredicate as their OR combination.
        /// </summary>
        private WhereFilter ColumnPredicate = new WhereFilter();
        private List<WhereFilter> Predicate = new List<WhereFilter>();
        /// <summary>
        /// The single field searched by the grid's initial GridSearchSettings.
        /// </summary>
        public string[] InitSearch = new[] { "DateUpdated" };
        private Couchbase.Lite.Collection ProductCollection { get; set; }
        private Couchbase.Lite.Collection InventoryCollection { get; set; }

        /// <summary>
        /// Name passed to GetCollection for the products collection; the adjustment collection's
        /// name is written inline in OnInitializedAsync.
        /// </summary>
        string collectionName = "product";

        ///<inheritdoc/>
        protected async override Task OnInitializedAsync()
        {
            // Called before the first await, so its work is done before the first render that
            // Blazor performs when this method yields.
            InitPredifinedDateRange();
            // Each Couchbase call is wrapped in Task.Run so it runs on a thread-pool thread and
            // the await yields to the renderer; the four calls still run one after another.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            ProductCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection("inventoryAdjustment"));
            // Replication is started for these two collections only, passed as a collection
            // expression.
            await Task.Run(() => CouchbaseService.StartReplication([ProductCollection, InventoryCollection]));

            // The inner joins drop any product without a matching brand, size, category and
            // unit-of-measure document, while the left join keeps products with no inventory rows.
            // Group by a.id folds the joined inventory rows into one row per product, summed into
            // inventoryQty.
            var resultProducts = ProductCollection.CreateQuery("select a.id," +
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
                "group by a.id").Execute().AllResults();
            // An empty result yields an empty list, so GetReport always has a non-null list to
            // join.
            Products = resultProducts.Count() > 0
                ? resultProducts?.ToCObjects<Product>().ToList()
                : new List<Product>();

            // Loads every adjustment with no date condition; the range is applied later in memory
            // by GetReport. The outer joins keep adjustments whose product or employee is absent,
            // embedding any matched documents whole as productData and employeeData.
            var resultInventories = InventoryCollection.CreateQuery("select a.id," +
                "a.refNo," +
                "a.adjDate," +
                "a.reason," +
                "a.description," +
                "a.product," +
                "p as productData," +
                "a.qtyAvailable," +
                "a.qtyAdjusted," +
                "a.newQty," +
                "a.referenceNumber," +
                "a.status," +
                "a.price," +
                "a.owner_id," +
                "a.createdDate," +
                "a.updatedBy," +
                "a.updatedDate," +
                "a.employee," +
                "e as employeeData," +
                "a.adjustmentType," +
                "a.batchNo " +
                "from _.inventoryAdjustment a " +
                "left outer join _.product p on a.product=p.id " +
                "left outer join _.employee e on a.employee=e.id").Execute().AllResults();
            // As with products, no rows gives an empty list instead of null.
            InventoryAdjustments = resultInventories?.Count > 0
                ? resultInventories?.ToCObjects<InventoryAdjustment>().ToList()
                : new List<InventoryAdjustment>();

            // The report is built once both lists are loaded, before the base initialization runs.
            await GetReport();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Builds one row per product by joining product Code to adjustment ProductCode, after
        /// keeping only adjustments within the range. The upper bound is midnight after EndValue's
        /// date, so the whole end day counts, while StartValue keeps its time of day. Example:
        /// start 10:00 on day 1 and end 14:00 on day 5 keep adjustments from day 1 at 10:00 up to,
        /// but not including, day 6 at 00:00. A null bound makes the lifted comparison false, so
        /// nothing matches. The method awaits nothing, so it completes synchronously.
        /// </summary>
        private async Task GetReport()
        {
            // A product with no adjustment in range still gets a row, because GroupJoin yields an
            // empty group; FirstOrDefault then returns null without evaluating Max. With several
            // matches, the adjustment with the latest AdjustmentDate is kept, the first one on a
            // tie. Qty reads o.Qty.Value, which throws InvalidOperationException when a product's
            // Qty is null. StockDate falls back to the current time when EndValue is null.
            StockReportByDateVMs = Products
                .GroupJoin(
                    InventoryAdjustments
                    .Where(w => (w.AdjustmentDate >= StartValue && w.AdjustmentDate < EndValue?.Date.AddDays(1))),
                    o => o.Code,
                    i => i.ProductCode,
                    (o, i) => new StockReportByDateVM()
                    {
                        StockDate = EndValue ?? DateTimeOffset.Now,
                        Code = o.Code,
                        Name = o.Name,
                        Size = o.SizeName,
                        Unit = o.UnitName,
                        Qty = o.Qty.Value,
                        Price = o.Price,
                        InventoryAdjustment = i.FirstOrDefault(y => y.AdjustmentDate == i.Max(x => x.AdjustmentDate))
                    }).ToList();
        }

        /// <summary>
        /// Runs on each keystroke; a row passes when the typed text appears, ignoring case, in any
        /// one of Name, Code or Size.
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            this.Predicate = new List<WhereFilter>()
            {
                new WhereFilter() { Field = "Name", value = args.Value, Operator = "contains", IgnoreCase = true },
                new WhereFilter() { Field = "Code", value = args.Value, Operator = "contains", IgnoreCase = true },
                new WhereFilter() { Field = "Size", value = args.Value, Operator = "contains", IgnoreCase = true },
            };
            this.ColumnPredicate = WhereFilter.Or(this.Predicate);

            // A new Query replaces the old one rather than adding to it, so only the latest text
            // filters. It reaches the grid through the Query parameter on the re-render that
            // follows the event.
            SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// Stores the picked bounds only; the rows are not rebuilt until Applyfilter runs, so
        /// leaving the dropdown without Apply keeps the old rows while the bounds have already
        /// changed.
        /// </summary>
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            StartValue = args.StartDate;
            EndValue = args.EndDate;
        }

        /// <summary>
        /// Rebuilds from the already loaded lists, then closes the dropdown by the id
        /// filterdropdown, which matches the filter button's id in BuildRenderTree.
        /// </summary>
        async Task Applyfilter()
        {
            await GetReport();
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// Resetting both bounds to now narrows the range to the rest of today; the rows are
        /// rebuilt before the dropdown closes.
        /// </summary>
        async Task ResetFilter()
        {
            StartValue = DateTimeOffset.Now;
            EndValue = DateTimeOffset.Now;
            await GetReport();
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// Takes rows from the grid's CurrentViewData rather than from StockReportByDateVMs. A type
        /// other than "pdf" or "excel" produces nothing.
        /// </summary>
        public async Task Export(string type)
        {
            // Any exception is caught and discarded, including a null StartValue or EndValue
            // reaching .Value or a null DefaultGrid before the first render, so the export then
            // ends with no file and no message.
            try
            {
                var fileName = "Stock List By Date";
                var title = "Stock List By Date";
                // The yyy pattern prints the year with at least three digits, so a four-digit year
                // appears in full.
                var period = $"Period : {StartValue.Value:dd MMM yyy} - {EndValue.Value:dd MMM yyy}";

                IEnumerable<StockReportByDateVM> a = DefaultGrid.CurrentViewData.Cast<StockReportByDateVM>();
                // Projects each row into nine cells in the grid's column order, so each cell lines
                // up with the header taken below. Dates use dd/MM/yyyy, and money uses the current
                // culture's currency format with two decimals.
                var gridData = a.Select(x => new
                {
                    TransDate = x.DateUpdated.ToString("dd/MM/yyyy"),
                    Code = x.Code,
                    Name = x.Name,
                    Size = x.Size,
                    Unit = x.Unit,
                    QtyBF = x.QtyAvailable,
                    NewQty = x.NewQty,
                    Price =x.UnitPrice.ToString("C2"),
                    Total = x.TotalValue.ToString("C2"),
                }).ToList<object>();

                // Takes the header text of the first nine visible columns, which pair with the
                // nine projected properties only while all nine grid columns stay visible in their
                // declared order.
                var headers = (await DefaultGrid.GetVisibleColumnsAsync()).Take(9).Select(x => x.HeaderText).ToList();

                if (type == "pdf")
                {
                    var generate = new GeneratePDFService();
                    using var pdfStream = generate.CreateGridPdf(gridData, headers, title, period);
                    // The using declaration disposes the stream when the branch ends, after
                    // SaveFile has been awaited.
                    await SaveFile.Save(fileName + ".pdf", pdfStream);
                }
                else if (type == "excel")
                {
                    var generate = new GenerateExcelService();
                    using var pdfStream = generate.CreateGridExcel(gridData, title, period, headers);
                    await SaveFile.Save(fileName + ".xlsx", pdfStream);
                }
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Rebuilds only from the lists loaded at initialization; documents are not queried again
        /// here.
        /// </summary>
        private async Task Reload()
        {
            await GetReport();
        }

        public void Dispose()
        {
        }

        ///<inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page header
            builder.OpenElement(0, "div");
            // Sequence numbers are fixed literals that increase through the method, so Blazor's
            // diff can match frames between renders; each position must keep its number when the
            // markup changes.
            builder.AddAttribute(1, "id", "kt_header");
            builder.AddAttribute(2, "class", "header");
            builder.AddAttribute(3, "data-kt-sticky", "true");
            builder.AddAttribute(4, "data-kt-sticky-name", "header");
            builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
            builder.AddAttribute(8, "id", "kt_header_container");
            builder.AddMarkupContent(9,
                "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" " +
                "data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" " +
                "data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">" +
                "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Stock Report</h1>" +
                "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
                "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>" +
                "<li class=\"breadcrumb-item text-muted\">Report</li>" +
                "<li class=\"breadcrumb-item text-gray-900\">Stock Report By Date</li></ul></div>");
            // TopWrapper renders with no parameters inside the header container.
            builder.OpenComponent<TopWrapper>(10);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Content
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "content d-flex flex-column flex-column-fluid");
            builder.AddAttribute(13, "id", "kt_content");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "container-xxl");
            builder.AddAttribute(16, "id", "kt_content_container");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card card-flush mb-5 mb-xl-10");

            // Card header: search box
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
            builder.AddAttribute(29, "placeholder", "Search Report");
            // Bound to oninput, so filtering follows every keystroke rather than waiting for the
            // field to lose focus.
            builder.AddAttribute(30, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "<div id=\"kt_ecommerce_report_customer_orders_export\" class=\"d-none\"></div>");
            builder.CloseElement();

            // Card toolbar
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

            // Filter dropdown
            builder.OpenElement(34, "div");
            // With data-bs-auto-close set to false the menu stays open while the date picker is
            // used; Apply and Reset close it through HideDropDown.
            builder.AddMarkupContent(35,
                "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" " +
                "data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\">" +
                "<i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
                "<span class=\"d-none d-md-inline\">Filter</span></button>");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "dropdown-menu w-300px w-md-325px");
            builder.AddAttribute(38, "aria-labelledby", "filterdropdown");
            builder.AddMarkupContent(39,
                "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div>" +
                "<div class=\"separator border-gray-200\"></div>");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "px-7 py-5");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "mb-10");
            builder.AddMarkupContent(44, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
            // StartDate and EndDate flow one way into the picker; changes come back only through
            // the ValueChange event below, which writes StartValue and EndValue.
            builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(45);
            builder.AddComponentParameter(46, "Placeholder", "Choose a Range");
            builder.AddComponentParameter(47, "StartDate", StartValue);
            builder.AddComponentParameter(48, "EndDate", EndValue);
            builder.AddAttribute(49, "ChildContent", (RenderFragment)(pickerBuilder =>
            {
                pickerBuilder.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(50);
                pickerBuilder.AddComponentParameter(51, "ValueChange",
                    EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
                pickerBuilder.CloseComponent();
                pickerBuilder.OpenComponent<DateRangePickerPresets>(52);
                pickerBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(presetBuilder =>
                {
                    // Each preset passes a label and a start and end DateTime to AddPreset.
                    AddPreset(presetBuilder, "Today", Today, Today);
                    AddPreset(presetBuilder, "This Week", WeekStart, WeekEnd);
                    AddPreset(presetBuilder, "This Month", MonthStart, MonthEnd);
                    AddPreset(presetBuilder, "Last Month", LastMonthStart, LastMonthEnd);
                    AddPreset(presetBuilder, "This Year", YearStart, YearEnd);
                    AddPreset(presetBuilder, "Last Year", LastYearStart, LastYearEnd);
                }));
                pickerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "d-flex justify-content-end");
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "type", "reset");
            builder.AddAttribute(58, "class", "btn btn-light btn-active-light-primary me-2");
            builder.AddAttribute(59, "data-kt-menu-dismiss", "true");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create(this, ResetFilter));
            builder.AddContent(61, "Reset");
            builder.CloseElement();
            builder.OpenElement(62, "button");
            builder.AddAttribute(63, "type", "button");
            builder.AddAttribute(64, "class", "btn btn-primary");
            builder.AddAttribute(65, "onclick", EventCallback.Factory.Create(this, Applyfilter));
            builder.AddContent(66, "Apply");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Export dropdown
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "dropdown");
            builder.AddMarkupContent(69,
                "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\">" +
                "<i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
                "<span class=\"d-none d-md-inline\">Export Report</span></button>");
            builder.OpenElement(70, "ul");
            builder.AddAttribute(71, "class", "dropdown-menu w-150px");
            builder.OpenElement(72, "li");
            builder.OpenElement(73, "a");
            builder.AddAttribute(74, "role", "button");
            builder.AddAttribute(75, "class", "dropdown-item px-3");
            // Each export item calls Export with the literal type string that selects its branch.
            builder.AddAttribute(76, "onclick", EventCallback.Factory.Create(this, () => Export("excel")));
            builder.AddContent(77, "Export as Excel");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(78, "li");
            builder.OpenElement(79, "a");
            builder.AddAttribute(80, "role", "button");
            builder.AddAttribute(81, "class", "dropdown-item px-3");
            builder.AddAttribute(82, "onclick", EventCallback.Factory.Create(this, () => Export("pdf")));
            builder.AddContent(83, "Export as PDF");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Refresh button
            builder.OpenElement(84, "button");
            builder.AddAttribute(85, "type", "button");
            builder.AddAttribute(86, "class", "btn btn-light-primary");
            // Refresh calls Reload, which rebuilds the rows with the current bounds.
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create(this, Reload));
            builder.AddAttribute(88, "title", "Refresh");
            builder.AddMarkupContent(89, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.AddMarkupContent(90, "<span class=\"d-none d-md-inline\">Refresh</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Card body: report grid
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "card-body pt-0 e-bigger");
            builder.OpenComponent<SfGrid<StockReportByDateVM>>(93);
            // GetReport assigns a new list, and the grid receives it through this parameter on the
            // next render.
            builder.AddComponentParameter(94, "DataSource", StockReportByDateVMs);
            builder.AddComponentParameter(95, "AllowPaging", true);
            builder.AddComponentParameter(96, "AllowSorting", true);
            builder.AddComponentParameter(97, "RowHeight", 60d);
            builder.AddComponentParameter(98, "Query", SearchQuery);
            builder.AddComponentParameter(99, "AllowExcelExport", true);
            builder.AddComponentParameter(100, "AllowPdfExport", true);
            builder.AddAttribute(101, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridSearchSettings>(102);
                gridBuilder.AddComponentParameter(103, "Fields", InitSearch);
                // The initial search targets DateUpdated with NotEqual against the current year as
                // text, ignoring case.
                gridBuilder.AddComponentParameter(104, "Operator", Operator.NotEqual);
                gridBuilder.AddComponentParameter(105, "Key", DateTimeOffset.Now.Year.ToString());
                gridBuilder.AddComponentParameter(106, "IgnoreCase", true);
                gridBuilder.CloseComponent();
                gridBuilder.OpenComponent<GridColumns>(107);
                gridBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    // Nine columns in the same order as Export's projection; DateUpdated and the
                    // two money columns get display formats.
                    AddColumn(columnBuilder, "DateUpdated", "As At", "100", "dd/MM/yyyy");
                    AddColumn(columnBuilder, "Code", "Code", "80");
                    AddColumn(columnBuilder, "Name", "Product Name", "120");
                    AddColumn(columnBuilder, "Size", "Size", "80");
                    AddColumn(columnBuilder, "Unit", "Unit", "80");
                    AddColumn(columnBuilder, "QtyAvailable", "Qty BF", "80");
                    AddColumn(columnBuilder, "NewQty", "New Qty", "80");
                    AddColumn(columnBuilder, "UnitPrice", "Price", "100", "C2");
                    AddColumn(columnBuilder, "TotalValue", "Total", "100", "C2");
                }));
                gridBuilder.CloseComponent();
            }));
            // Captures the grid instance after it is created, giving Export access to
            // CurrentViewData and the visible columns.
            builder.AddComponentReferenceCapture(109, reference => DefaultGrid = (SfGrid<StockReportByDateVM>)reference);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sequence numbers restart at 0 on each call; Blazor accepts this as repeated frames at
        /// the same positions, as in a loop.
        /// </summary>
        private static void AddPreset(RenderTreeBuilder builder, string label, DateTime start, DateTime end)
        {
            builder.OpenComponent<DateRangePickerPreset>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Start", start);
            builder.AddComponentParameter(3, "End", end);
            builder.CloseComponent();
        }

        /// <summary>
        /// Format is set only when given, so other columns keep the grid's default display.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, string field, string headerText, string width, string format = null)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", field);
            builder.AddComponentParameter(2, "HeaderText", headerText);
            builder.AddComponentParameter(3, "Width", width);
            if (format != null)
            {
                builder.AddComponentParameter(4, "Format", format);
            }
            builder.CloseComponent();
        }
    }
}
