/*
 * Builds a customer orders report page from orders stored in a Couchbase Lite collection. On
 * initialization it loads every order, joined with its product, customer, employee and market
 * documents, and keeps the result in Orders. GetReport filters Orders to the chosen date range and
 * groups them by customer name into CustOrders, then derives DoughnutChartPoints for the top
 * customers. BuildRenderTree renders these lists as a searchable grid, a column chart and a
 * doughnut chart, with a date-range filter dropdown and export buttons. The handlers change
 * StartValue, EndValue and TopCustomers and recompute the shared lists, and Export reads rows back
 * through the grid reference captured during rendering.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using NumericWordsConversion;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Charts = Syncfusion.Blazor.Charts;
namespace ALLALIO.RCLComponent.Pages.Reports
{
    /// <summary>
    /// Authorize limits the page to authenticated users, and the route attribute serves it at the
    /// report path. Members used below but not declared here, such as Database, CouchbaseService,
    /// SaveFile and HideDropDown, come from the base class.
    /// </summary>
    [Authorize]
    [Route("/report/customerorders")]
    public class CustomerOrders : PageBase, IDisposable
    {
        /// <summary>
        /// Set by the reference capture in BuildRenderTree once the grid has rendered. Export reads
        /// its current view data and visible columns, so it stays null until the first render.
        /// </summary>
        private SfGrid<CustomerOrdersVM> DefaultGrid;
        /// <summary>
        /// One row per distinct customer name, shown in the grid and the column chart. GetReport
        /// and onChange replace the whole list rather than editing it in place.
        /// </summary>
        public IList<CustomerOrdersVM> CustOrders{ get; set; } = new List<CustomerOrdersVM>();
        /// <summary>
        /// Holds every order loaded at initialization. The date filters work over this in-memory
        /// list and never query the database again.
        /// </summary>
        public IList<Order> Orders { get; set; } = new List<Order>();
        /// <summary>
        /// Holds the search box's filter, which OnInput rebuilds on each keystroke.
        /// </summary>
        private WhereFilter ColumnPredicate = new WhereFilter();
        private List<WhereFilter> Predicate = new List<WhereFilter>();
        /// <summary>
        /// Passed to the grid as its Query parameter, so the search narrows the grid's rows without
        /// changing CustOrders. It is null until the first input.
        /// </summary>
        public Query SearchQuery { get; set; }
        /// <summary>
        /// The default end value has midnight as its time of day; GetReport still includes the
        /// whole end day.
        /// </summary>
        public DateTimeOffset? StartValue { get; set; } = new DateTimeOffset(new DateTime(DateTime.Now.Year, 1, 1));
        public DateTimeOffset? EndValue { get; set; } = new DateTimeOffset(new DateTime(DateTime.Now.Year, 12, 31));
        public string[] InitSearch = new string[] { "OrderDate" };
        private SfDateRangePicker<DateTime> DateRange;
        /// <summary>
        /// Sets how many top customers the charts show. It is nullable because the numeric box can
        /// be emptied, and every reader falls back to five when it is null.
        /// </summary>
        private int? TopCustomers { get; set; } = 5;
        /// <summary>
        /// Names the collection that the orders are read from and that replication is started for.
        /// </summary>
        private string collectionName = "order";
        private Collection OrderCollection { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Runs before the first render, which reads Today, WeekStart and the other preset
            // bounds for the picker.
            InitPredifinedDateRange();
            // Each Couchbase call is wrapped in Task.Run so it runs on a thread-pool thread. The
            // calls are awaited one after another, so the collection exists before replication
            // starts for it.
            Database = await Task.Run(() =>
            CouchbaseService.GetDatabase());
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            // Replication is started only for the order collection. The query below reads whatever
            // is in the local database at that moment.
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>() { OrderCollection }));
            // The left outer joins keep each order even when its product, customer, employee or
            // market is missing. Each joined document comes back under its alias beside the order
            // fields, and AllResults materializes the rows.
            var results = OrderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id").Execute().AllResults();
            // An empty result gives an empty list, so GetReport and the charts still run when
            // there are no orders.
            this.Orders = results.Count > 0 ? results?.ToCObjects<Order>(null).ToList() : new List<Order>();
            // GetReport runs before base initialization, so the first render already has
            // CustOrders and DoughnutChartPoints.
            await GetReport();
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Orders are grouped by customer name alone, so two customers with the same name share one
        /// row, and orders with no customer fall into one row with a null name. Email, phone and
        /// status come from the group's first order. OrderCount counts distinct order numbers,
        /// while ProductCount adds every quantity: rows with order numbers A, A and B and
        /// quantities 2, 1 and 4 give 2 orders and 7 products. Initialization, Applyfilter and
        /// ResetFilter call this method.
        /// </summary>
        private async Task GetReport()
        {
            // Only orders whose OrderDate falls from StartValue through the whole of EndValue's
            // day are kept. The start is compared as a full date-time, while onChange compares
            // only the date parts, so the two paths can disagree on start-day orders.
            CustOrders = this.Orders.Where(w =>
            w.OrderDate.DateTime >= this.StartValue &&
            w.OrderDate.DateTime < this.EndValue?.Date.AddDays(1))
            .GroupBy(g => new
            {
                g.Customer?.CustomerName,
            }).Select(x => new CustomerOrdersVM
            {
                CustomerName = x.Key.CustomerName,
                Email = x.FirstOrDefault().Customer?.Email,
                Phone = x.FirstOrDefault().Customer?.Phone,
                Status = x.FirstOrDefault().Customer?.Status,
                OrderCount = x.DistinctBy(a => a.OrderNo).Count(),
                ProductCount = x.Sum(c => c.Qty),
                Total = x.Sum(d => d.TotalDue),
            }).ToList();
            // The base for the doughnut percentages is the sum over the top N customers only,
            // not over every customer. Each share is therefore relative to that group, and the
            // shares add up to about 100. This method takes TopCustomers, falling back to five
            // when it is empty, as OnInputTopCustomers does.
            var grandTotal = CustOrders.OrderByDescending(o => o.Total).Take(TopCustomers ?? 5).Sum(s => s.Total);
            // Worked example: with TopCustomers at 3 and top totals of 500, 300 and 200,
            // grandTotal is 1000 and the shares are 50, 30 and 20. Math.Round's default to-even
            // rule rounds them to two places. With no customers in range the selection is empty,
            // so no division runs.
            DoughnutChartPoints = CustOrders.OrderByDescending(o => o.Total).Take(TopCustomers ?? 5).Select(s => new DoughnutData
            {
                Customer = s.CustomerName,
                Total = s.Total,
                Perc = (double)Math.Round((decimal)((s.Total * 100) / grandTotal).Value, 2)
            }).ToList();
        }
        /// <summary>
        /// Runs on every keystroke in the search box and builds a case-insensitive contains match
        /// on CustomerName, so typing "an" keeps any name holding that substring. The report is not
        /// recomputed and the charts keep showing all customers in range. Only the grid's view
        /// changes, and the callback's re-render hands the new SearchQuery to the grid.
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            Predicate = new List<WhereFilter>() {
                new WhereFilter()
                 {
                     Field = "CustomerName",
                     value = args.Value,
                     Operator = "contains",
                     IgnoreCase = true
                 }
             };
            // Or over this one-filter list gives that filter alone.
            ColumnPredicate = WhereFilter.Or(Predicate);
            SearchQuery = new Query().Where(ColumnPredicate);
        }
        /// <summary>
        /// Handles the Apply button. The picker's ValueChange only stored the new range, so the
        /// report is rebuilt here. The filter dropdown is then closed through the id of the button
        /// that opens it.
        /// </summary>
        private async Task Applyfilter()
        {
            await GetReport();
            await HideDropDown("filterdropdown");
        }
        /// <summary>
        /// Unlike Apply, this runs GetReport with the default range whatever the picker held. The
        /// re-render that follows pushes the new values back into the picker's StartDate and
        /// EndDate parameters.
        /// </summary>
        private async Task ResetFilter()
        {
            // Reset returns the range to the default of 1 Jan through 31 Dec of the current year.
            StartValue = new DateTimeOffset(new DateTime(DateTime.Now.Year, 1, 1));
            EndValue = new DateTimeOffset(new DateTime(DateTime.Now.Year, 12, 31));
            await GetReport();
            await this.HideDropDown("filterdropdown");
        }
        /// <summary>
        /// Writes the rows the grid holds to a PDF or an Excel file named Customer Orders. A type
        /// other than "pdf" or "excel" writes nothing.
        /// </summary>
        public async Task Export(string type)
        {

            try
            {
                var fileName = "Customer Orders";
                var title = "Customer Orders";
                // The period header shows both ends of the current range as day, short month name
                // and year.
                var period = $"Period : {this.StartValue.Value:dd MMM yyy} - {this.EndValue.Value:dd MMM yyy}";
                // Rows come from the grid's current view rather than from CustOrders, so the
                // export follows what the grid holds.
                var _data = DefaultGrid.CurrentViewData.Cast<CustomerOrdersVM>();
                // Total is formatted as currency with two decimals, matching the grid column's C2
                // format, so the file receives text rather than a number.
                var gridData = _data.Select(x => new
                {
                    CustomerName = x.CustomerName,
                    Email = x.Email,
                    Phone = x.Phone,
                    Status = x.Status,
                    OrderCount = x.OrderCount,
                    ProductCount = x.ProductCount,
                    Total = x.Total.Value.ToString("C2"),
                }).ToList<object>();
                // Only the first seven visible headers are used, one per field in the row object,
                // in the grid's column order.
                var visibleColumns = (await DefaultGrid.GetVisibleColumnsAsync()).Take(7).Select(x => { return x.HeaderText; }).ToList();
                if (type == "pdf")
                {
                    // The using declaration disposes the stream when the branch returns, after
                    // SaveFile.Save has been awaited.
                    GeneratePDFService gpdf = new();
                    using MemoryStream pdfStream = gpdf.CreateGridPdf(gridData, visibleColumns, title, period);
                    await SaveFile.Save(fileName + ".pdf", pdfStream);
                    return;
                }
                if (type == "excel")
                {
                    // CreateGridExcel takes the headers as its last argument, unlike
                    // CreateGridPdf, and its stream is likewise disposed on return.
                    GenerateExcelService gpdf = new();
                    using MemoryStream pdfStream = gpdf.CreateGridExcel(gridData, title, period, visibleColumns);
                    await SaveFile.Save(fileName + ".xlsx", pdfStream);
                    return;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Bound to the picker's ValueChange event. It only stores the range, and nothing is
        /// recomputed until Apply.
        /// </summary>
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            this.StartValue = args.StartDate;
            this.EndValue = args.EndDate;
        }
        /// <summary>
        /// Stores the range and recomputes the report at once. Unlike GetReport, it compares date
        /// parts only and includes both end days in full. For example, an order at 09:00 on the
        /// start day is kept even when StartValue carries a later time of day.
        /// </summary>
        private void onChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            this.StartValue = args.StartDate;
            this.EndValue = args.EndDate;
            CustOrders = this.Orders.Where(w =>
            w.OrderDate.Date >= this.StartValue.Value.Date &&
            w.OrderDate.Date <= this.EndValue.Value.Date)
            .GroupBy(g => new
            {
                g.Customer?.CustomerName,
            }).Select(x => new CustomerOrdersVM
            {
                CustomerName = x.Key.CustomerName,
                Email = x.FirstOrDefault().Customer?.Email,
                Phone = x.FirstOrDefault().Customer?.Phone,
                Status = x.FirstOrDefault().Customer?.Status,
                OrderCount = x.DistinctBy(a => a.OrderNo).Count(),
                ProductCount = x.Sum(c => c.Qty),
                Total = x.Sum(d => d.TotalDue),
            }).ToList();
            // Takes a fixed top five whatever TopCustomers holds. It uses the same percentage rule
            // as GetReport, so totals of 400 and 100 give shares of 80 and 20.
            var grandTotal = CustOrders.OrderByDescending(o => o.Total).Take(5).Sum(s => s.Total);
            DoughnutChartPoints = CustOrders.OrderByDescending(o => o.Total).Take(5).Select(s => new DoughnutData
            {
                Customer = s.CustomerName,
                Total = s.Total,
                Perc = (double)Math.Round((decimal)((s.Total * 100) / grandTotal).Value, 2)
            }).ToList();
            // Forces a re-render with the new lists.
            StateHasChanged();
        }
        /// <summary>
        /// Source of the doughnut chart. Each point's Perc is its share of the top-N sum, so the
        /// list is rebuilt whenever CustOrders or the count changes.
        /// </summary>
        public List<DoughnutData> DoughnutChartPoints { get; set; } = new List<DoughnutData>();
        /// <summary>
        /// Runs on each input in the Top Customers box and rebuilds only the doughnut points,
        /// working from the existing CustOrders without refiltering by date. An empty box gives
        /// five; otherwise the text is converted, so "3" keeps three customers. The column chart
        /// and both titles read TopCustomers directly on the re-render.
        /// </summary>
        public void OnInputTopCustomers(ChangeEventArgs args)
        {
            // args.Value is cast to string for the empty check. Convert.ToInt32 then parses the
            // text, or receives the boxed 5 when the text is empty.
            TopCustomers = Convert.ToInt32(string.IsNullOrEmpty((string)args.Value) ? 5 : args.Value);
            var grandTotal = CustOrders.OrderByDescending(o => o.Total).Take(TopCustomers.Value).Sum(s => s.Total);
            DoughnutChartPoints = CustOrders.OrderByDescending(o => o.Total).Take(TopCustomers.Value).Select(s => new DoughnutData
            {
                Customer = s.CustomerName,
                Total = s.Total,
                Perc = (double)Math.Round((decimal)((s.Total * 100) / grandTotal).Value, 2)
            }).ToList();
            StateHasChanged();
        }
        public void Dispose()
        {
        }
        /// <summary>
        /// Builds the page by hand: a header with a breadcrumb, then a card holding the search,
        /// filter and export controls and the grid, then a row with the top-customer box and two
        /// charts. Each call site has a fixed sequence number so the renderer can diff frames
        /// between renders. Every Open must be paired with its Close in nesting order, and nested
        /// RenderFragment lambdas supply child content.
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
            builder.AddMarkupContent(9,
                "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">" +
                "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Customer Orders</h1>" +
                "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
                "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>" +
                "<li class=\"breadcrumb-item text-muted\">Report</li>" +
                "<li class=\"breadcrumb-item text-gray-900\">Customer Orders</li></ul></div>");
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
            builder.AddAttribute(18, "class", "card card-flush mb-5 mb-xl-10");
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
            // Each keystroke calls OnInput. The callback is tied to this component, so the page
            // re-renders afterwards.
            builder.AddAttribute(30, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "<div id=\"kt_ecommerce_report_customer_orders_export\" class=\"d-none\"></div>");
            builder.CloseElement();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

            builder.OpenElement(34, "div");
            // Auto-close is off, so the filter dropdown stays open on outside clicks. Applyfilter
            // and ResetFilter close it through this button's id.
            builder.AddMarkupContent(35, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\"><i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "dropdown-menu w-300px w-md-325px");
            builder.AddAttribute(38, "aria-labelledby", "filterdropdown");
            builder.AddMarkupContent(39, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div><div class=\"separator border-gray-200\"></div>");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "px-7 py-5");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "mb-10");
            builder.AddMarkupContent(44, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
            // The picker receives StartValue and EndValue as parameters. Its changes flow back
            // only through the ValueChange event below, not through two-way binding.
            builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(45);
            builder.AddComponentParameter(46, "Placeholder", "Choose a Range");
            builder.AddComponentParameter(47, "StartDate", StartValue);
            builder.AddComponentParameter(48, "EndDate", EndValue);
            builder.AddAttribute(49, "ChildContent", (RenderFragment)(pickerContent =>
            {
                // Attaches onDateRangeChange to the picker's ValueChange.
                pickerContent.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(50);
                pickerContent.AddComponentParameter(51, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
                pickerContent.CloseComponent();
                // Each preset fills the picker with a named range. Picking one only updates the
                // stored values through ValueChange, so Apply is still needed.
                pickerContent.OpenComponent<DateRangePickerPresets>(52);
                pickerContent.AddAttribute(53, "ChildContent", (RenderFragment)(presets =>
                {
                    presets.OpenComponent<DateRangePickerPreset>(54);
                    presets.AddComponentParameter(55, "Label", "Today");
                    presets.AddComponentParameter(56, "Start", Today);
                    presets.AddComponentParameter(57, "End", Today);
                    presets.CloseComponent();
                    presets.OpenComponent<DateRangePickerPreset>(58);
                    presets.AddComponentParameter(59, "Label", "This Week");
                    presets.AddComponentParameter(60, "Start", WeekStart);
                    presets.AddComponentParameter(61, "End", WeekEnd);
                    presets.CloseComponent();
                    presets.OpenComponent<DateRangePickerPreset>(62);
                    presets.AddComponentParameter(63, "Label", "This Month");
                    presets.AddComponentParameter(64, "Start", MonthStart);
                    presets.AddComponentParameter(65, "End", MonthEnd);
                    presets.CloseComponent();
                    presets.OpenComponent<DateRangePickerPreset>(66);
                    presets.AddComponentParameter(67, "Label", "Last Month");
                    presets.AddComponentParameter(68, "Start", LastMonthStart);
                    presets.AddComponentParameter(69, "End", LastMonthEnd);
                    presets.CloseComponent();
                    presets.OpenComponent<DateRangePickerPreset>(70);
                    presets.AddComponentParameter(71, "Label", "This Year");
                    presets.AddComponentParameter(72, "Start", YearStart);
                    presets.AddComponentParameter(73, "End", YearEnd);
                    presets.CloseComponent();
                    presets.OpenComponent<DateRangePickerPreset>(74);
                    presets.AddComponentParameter(75, "Label", "Last Year");
                    presets.AddComponentParameter(76, "Start", LastYearStart);
                    presets.AddComponentParameter(77, "End", LastYearEnd);
                    presets.CloseComponent();
                }));
                pickerContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "d-flex justify-content-end");
            builder.OpenElement(80, "button");
            builder.AddAttribute(81, "type", "reset");
            builder.AddAttribute(82, "class", "btn btn-light btn-active-light-primary me-2");
            builder.AddAttribute(83, "data-kt-menu-dismiss", "true");
            // The reset button runs ResetFilter, which also closes the dropdown.
            builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
            builder.AddContent(85, "Reset");
            builder.CloseElement();
            builder.OpenElement(86, "button");
            builder.AddAttribute(87, "type", "button");
            builder.AddAttribute(88, "class", "btn btn-primary");
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
            builder.AddContent(90, "Apply");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "dropdown");
            builder.AddMarkupContent(93, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\"><i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>");
            builder.OpenElement(94, "ul");
            builder.AddAttribute(95, "class", "dropdown-menu w-150px");
            builder.OpenElement(96, "li");
            builder.OpenElement(97, "a");
            builder.AddAttribute(98, "role", "button");
            builder.AddAttribute(99, "class", "dropdown-item px-3");
            // Each export item passes a type string to Export, and the string must match the
            // checks there.
            builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("excel")));
            builder.AddContent(101, "Export as Excel");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(102, "li");
            builder.OpenElement(103, "a");
            builder.AddAttribute(104, "role", "button");
            builder.AddAttribute(105, "class", "dropdown-item px-3");
            builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("pdf")));
            builder.AddContent(107, "Export as PDF");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "card-body pt-0 e-bigger");
            // The grid shows CustOrders with SearchQuery applied on top, and paging and sorting
            // happen inside the grid.
            builder.OpenComponent<SfGrid<CustomerOrdersVM>>(110);
            builder.AddComponentParameter(111, "DataSource", CustOrders);
            builder.AddComponentParameter(112, "AllowPaging", true);
            builder.AddComponentParameter(113, "AllowSorting", true);
            builder.AddComponentParameter(114, "RowHeight", 60d);
            builder.AddComponentParameter(115, "AllowResizing", true);
            builder.AddComponentParameter(116, "AllowTextWrap", true);
            builder.AddComponentParameter(117, "Query", SearchQuery);
            builder.AddAttribute(118, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<GridColumns>(119);
                gridContent.AddAttribute(120, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(121);
                    columns.AddComponentParameter(122, "Field", "CustomerName");
                    columns.AddComponentParameter(123, "HeaderText", "Customer Name");
                    columns.AddComponentParameter(124, "Width", "120");
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(125);
                    columns.AddComponentParameter(126, "Field", "Email");
                    columns.AddComponentParameter(127, "HeaderText", "Email");
                    columns.AddComponentParameter(128, "Width", "120");
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(129);
                    columns.AddComponentParameter(130, "Field", "Phone");
                    columns.AddComponentParameter(131, "HeaderText", "Phone");
                    columns.AddComponentParameter(132, "Width", "100");
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(133);
                    columns.AddComponentParameter(134, "Field", "Status");
                    columns.AddComponentParameter(135, "HeaderText", "Status");
                    columns.AddComponentParameter(136, "Width", "80");
                    // The Status column uses a template that receives the row as an object and
                    // casts it back to CustomerOrdersVM.
                    columns.AddAttribute(137, "Template", (RenderFragment<object>)(context => statusCell =>
                    {
                        var row = context as CustomerOrdersVM;
                        statusCell.OpenElement(138, "div");
                        // A Status of "active", in any casing, shows green and anything else shows
                        // red, as does a null Status.
                        statusCell.AddAttribute(139, "class", "badge badge-light-" + (row.Status?.ToLower() == "active" ? "success" : "danger"));
                        statusCell.AddContent(140, row.Status);
                        statusCell.CloseElement();
                    }));
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(141);
                    columns.AddComponentParameter(142, "Field", "OrderCount");
                    columns.AddComponentParameter(143, "HeaderText", "No. Orders");
                    columns.AddComponentParameter(144, "Width", "100");
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(145);
                    columns.AddComponentParameter(146, "Field", "ProductCount");
                    columns.AddComponentParameter(147, "HeaderText", "No. Products");
                    columns.AddComponentParameter(148, "Width", "100");
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(149);
                    columns.AddComponentParameter(150, "Field", "Total");
                    columns.AddComponentParameter(151, "HeaderText", "Total");
                    // C2 shows totals as currency with two decimals in the current culture.
                    columns.AddComponentParameter(152, "Format", "C2");
                    columns.AddComponentParameter(153, "Width", "100");
                    columns.CloseComponent();
                }));
                gridContent.CloseComponent();
            }));
            // The captured reference lets Export reach the grid's view data and columns.
            builder.AddComponentReferenceCapture(154, grid => DefaultGrid = (SfGrid<CustomerOrdersVM>)grid);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(155, "div");
            builder.AddAttribute(156, "class", "row g-5 g-xl-10 mb-5 mb-xl-10");
            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "col-12 fv-row");
            // Min sets the box's lower limit of 1. Two paths update TopCustomers: oninput calls
            // OnInputTopCustomers, which also rebuilds the doughnut, and ValueChanged assigns the
            // bound value.
            builder.OpenComponent<SfNumericTextBox<int?>>(159);
            builder.AddComponentParameter(160, "Min", (int?)1);
            builder.AddComponentParameter(161, "Width", "200px");
            builder.AddComponentParameter(162, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnInputTopCustomers(e)));
            builder.AddComponentParameter(163, "Placeholder", "Top Customers");
            builder.AddComponentParameter(164, "ShowSpinButton", false);
            builder.AddComponentParameter(165, "Value", TopCustomers);
            builder.AddComponentParameter(166, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => TopCustomers = value));
            builder.AddComponentParameter(167, "ValueExpression", (System.Linq.Expressions.Expression<Func<int?>>)(() => TopCustomers));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(168, "div");
            builder.AddAttribute(169, "class", "col-xl-6");
            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "card card-flush h-md-100");
            builder.OpenElement(172, "div");
            builder.AddAttribute(173, "class", "card-body d-flex flex-column flex-center");
            // The column chart reads the top customers straight from CustOrders. It therefore
            // follows TopCustomers on each render, even when DoughnutChartPoints was built with
            // another count.
            builder.OpenComponent<Charts.SfChart>(174);
            // The titles print TopCustomers, the same count both charts use.
            builder.AddComponentParameter(175, "Title", $"Top {TopCustomers} Customers By Value");
            // A cleared picker leaves the ends null, and they then print as empty text.
            builder.AddComponentParameter(176, "SubTitle", StartValue?.ToString("dd-MMM-yyyy") + " - " + EndValue?.ToString("dd-MMM-yyyy"));
            // The x axis treats customer names as categories with an interval of 1, so each name
            // gets its own label.
            builder.AddAttribute(177, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<Charts.ChartPrimaryXAxis>(178);
                chart.AddComponentParameter(179, "ValueType", Charts.ValueType.Category);
                chart.AddComponentParameter(180, "Interval", 1d);
                chart.CloseComponent();
                chart.OpenComponent<Charts.ChartPrimaryYAxis>(181);
                chart.AddComponentParameter(182, "Title", "Value");
                chart.AddComponentParameter(183, "IntervalType", Charts.IntervalType.Auto);
                chart.CloseComponent();
                chart.OpenComponent<Charts.ChartSeriesCollection>(184);
                chart.AddAttribute(185, "ChildContent", (RenderFragment)(seriesCollection =>
                {
                    seriesCollection.OpenComponent<Charts.ChartSeries>(186);
                    // Ordering by Total descending and taking TopCustomers, or five when it is
                    // empty, gives the same selection GetReport uses for the doughnut.
                    seriesCollection.AddComponentParameter(187, "DataSource", (IEnumerable<object>)CustOrders.OrderByDescending(o => o.Total).Take(TopCustomers ?? 5));
                    seriesCollection.AddComponentParameter(188, "XName", "CustomerName");
                    seriesCollection.AddComponentParameter(189, "YName", "Total");
                    seriesCollection.AddComponentParameter(190, "Type", Charts.ChartSeriesType.Column);
                    seriesCollection.AddComponentParameter(191, "ColumnSpacing", 0.2);
                    seriesCollection.AddComponentParameter(192, "ColumnWidth", 0.2);
                    seriesCollection.AddAttribute(193, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<Charts.ChartMarker>(194);
                        series.AddAttribute(195, "ChildContent", (RenderFragment)(marker =>
                        {
                            marker.OpenComponent<Charts.ChartDataLabel>(196);
                            marker.AddComponentParameter(197, "Visible", true);
                            marker.AddComponentParameter(198, "Position", Charts.LabelPosition.Top);
                            marker.AddAttribute(199, "ChildContent", (RenderFragment)(dataLabel =>
                            {
                                dataLabel.OpenComponent<Charts.ChartDataLabelFont>(200);
                                dataLabel.AddComponentParameter(201, "FontWeight", "600");
                                dataLabel.CloseComponent();
                            }));
                            marker.CloseComponent();
                        }));
                        series.CloseComponent();
                    }));
                    seriesCollection.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "col-xl-6");
            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "card h-md-100");
            builder.OpenElement(206, "div");
            builder.AddAttribute(207, "class", "card-body pb-0");
            // The doughnut plots Perc from DoughnutChartPoints. An InnerRadius of 40% makes the
            // hole, and ExplodeIndex 0 pulls out the first point, which is the largest customer.
            builder.OpenComponent<Charts.SfAccumulationChart>(208);
            builder.AddComponentParameter(209, "Title", $"Top {TopCustomers} Customers (%)");
            builder.AddComponentParameter(210, "SubTitle", StartValue?.ToString("dd-MMM-yyyy") + " - " + EndValue?.ToString("dd-MMM-yyyy"));
            builder.AddAttribute(211, "ChildContent", (RenderFragment)(accChart =>
            {
                accChart.OpenComponent<Charts.AccumulationChartLegendSettings>(212);
                accChart.AddComponentParameter(213, "Visible", true);
                accChart.CloseComponent();
                accChart.OpenComponent<Charts.AccumulationChartSeriesCollection>(214);
                accChart.AddAttribute(215, "ChildContent", (RenderFragment)(accSeriesCollection =>
                {
                    accSeriesCollection.OpenComponent<Charts.AccumulationChartSeries>(216);
                    // The cast relies on IEnumerable covariance, so the chart receives the same
                    // list.
                    accSeriesCollection.AddComponentParameter(217, "DataSource", (IEnumerable<object>)DoughnutChartPoints);
                    accSeriesCollection.AddComponentParameter(218, "XName", "Customer");
                    accSeriesCollection.AddComponentParameter(219, "YName", "Perc");
                    accSeriesCollection.AddComponentParameter(220, "Name", "Customers");
                    accSeriesCollection.AddComponentParameter(221, "InnerRadius", "40%");
                    accSeriesCollection.AddComponentParameter(222, "Explode", true);
                    accSeriesCollection.AddComponentParameter(223, "ExplodeOffset", "10%");
                    accSeriesCollection.AddComponentParameter(224, "ExplodeIndex", 0d);
                    accSeriesCollection.AddAttribute(225, "ChildContent", (RenderFragment)(accSeries =>
                    {
                        accSeries.OpenComponent<Charts.AccumulationDataLabelSettings>(226);
                        accSeries.AddComponentParameter(227, "Visible", true);
                        // Data labels read DataLabelMappingName from each point and show the
                        // customer name and share together.
                        accSeries.AddComponentParameter(228, "Name", "DataLabelMappingName");
                        accSeries.AddComponentParameter(229, "Position", Charts.AccumulationLabelPosition.Outside);
                        accSeries.CloseComponent();
                    }));
                    accSeriesCollection.CloseComponent();
                }));
                accChart.CloseComponent();
                accChart.OpenComponent<Charts.AccumulationChartLegendSettings>(230);
                accChart.AddComponentParameter(231, "Visible", true);
                accChart.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(232, "<div class=\"row g-5 g-xl-10 mb-5 mb-xl-10\"><div class=\"col-12\"></div></div>");
            builder.CloseElement();
            builder.CloseElement();
        }
        /// <summary>
        /// Holds one doughnut point. DataLabelMappingName joins the customer name and Perc, so a
        /// Perc of 42.5 labels as the name, a colon and 42.5.
        /// </summary>
        public class DoughnutData
        {
            public string Customer { get; set; }
            public double? Total { get; set; }
            public double? Perc { get; set; }
            public string DataLabelMappingName => $"{Customer} : {Perc}";
        }
    }
}
