using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Charts = Syncfusion.Blazor.Charts;

namespace ALLALIO.RCLComponent.Pages
{
    [Authorize]
    [Route("/")]
    [Route("/dashboard")]
    public class Index : PageBase, IDisposable
    {
        private ListenerToken ListenerToken;

        [Inject] private IGeoLocationService GeoLocation { get; set; }
        [Inject] private SfDialogService DialogService { get; set; }


        [Inject] private ILocationSyncService LocationSyncService { get; set; }

        private IList<Order>? Orders { set; get; } = new List<Order>();
        private IList<OrdersStat> OrderList { set; get; }
        private IList<StatusStat> StatusStats { set; get; }
        private IList<CartonStat> CartonStats { set; get; }
        private IList<ProductSoldStat> ProductSoldStats { set; get; }
        private IList<SalesByCountry> SalesByCountries { set; get; }

        private IList<SalesBySizeLine> SalesBySizesLine { set; get; }
        private IList<SalesBySize> SalesBySizes { set; get; } = new List<SalesBySize>();
        private IList<SalesBySize> SalesBySizesLineData { set; get; }
        private IList<SalesBySize> SalesBySizesLineData1 { set; get; }
        private IList<ProductStat> ProductStats { set; get; }

        private IList<SalesByRegion> SalesByRegions { set; get; }
        private IList<SalesByMarket> SalesByMarkets { set; get; }
        private IList<SalesBySalesRep> SalesBySalesReps { set; get; }

        private string CountryTab { set; get; } = "Country";
        public IList<Package>? Packages { get; set; }
        public IList<Product>? Products { get; set; }
        public int QtyPacked { get; set; }

        private GeoTracking GeoTracking { set; get; } = null!;
        private Collection? GeoTrackingCollection { set; get; }

        private Collection? OrderCollection { set; get; }

        private Collection? PackageCollection { set; get; }

        public DateTime? DateValue { set; get; } = DateTime.Now;

        public DateTime? StartValue { set; get; } = new DateTime(DateTime.Now.Year, 01, 01);
        public DateTime? EndValue { set; get; } = new DateTime(DateTime.Now.Year, 12, 31);

        public string[] palettes = new string[] { "#E94649", "#F6B53F", "#6FAAB0" };

        /// <summary>
        /// Created with the page, so the timer exists even when tracking never starts. Dispose
        /// still releases it.
        /// </summary>
        PeriodicTimer periodicTimer = new PeriodicTimer(TimeSpan.FromSeconds(10));

        public string Device { get; set; } = null!;
        string collectionName = "geoTracking";

        protected override async Task OnInitializedAsync()
        {
            InitPredifinedDateRange();
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            GeoTrackingCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName)!);
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection("order")!);
            PackageCollection = await Task.Run(() => CouchbaseService.GetCollection("package")!);

            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { GeoTrackingCollection }));
            var query = GeoTrackingCollection.CreateQuery($@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
            // The query is executed twice: once to count rows and again to materialize them, so
            // each call runs the full product join two times. When nothing matches, Products is an
            // empty list rather than null, which keeps the per-order product lookup in
            // RefreshChart from throwing.
            Products = ((query.Execute().AllResults()?.Count > 0 ? query.Execute().AllResults()?.ToCObjects<Product>().ToList() : new List<Product>()))!;

            var packageQuery = GeoTrackingCollection.CreateQuery($@"select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id");
            var pkResult = packageQuery.Execute().AllResults();
            Packages = pkResult?.Count > 0 ? pkResult?.ToCObjects<Package>().ToList() : new List<Package>();

            var query1 = GeoTrackingCollection.CreateQuery($@"select a.id,a.latitude,a.longitude,a.owner_id,a.salesRep,a.updatedDate,e as employee from _.geoTracking a left outer join _.employee e on a.salesRep=e.id where a.owner_id=$userId");
            query1.Parameters.SetString("userId", CurrentUserProfile!.id);
            var gResult = query1.Execute().AllResults()?.ToCObjects<GeoTracking>();

            if (gResult != null)
            {
                // Only the first matching document is used. If the user has several geoTracking
                // rows, every row after the first is ignored.
                GeoTracking = gResult.FirstOrDefault()!;
            }

            await RefreshChart();

            Device = await jsRuntime.InvokeAsync<string>("isDevice");

            // Tracking runs only for a user who already has a geoTracking document with owner_id
            // equal to their profile id. Users without one never start the timer.
            if (GeoTracking != null)
            {
                if (GeoLocation.isAvailable)
                {
                    // Keeps prompting until location services report enabled. Declining the alert
                    // breaks the loop, and the timer starts anyway.
                    while (!GeoLocation.IsLocation())
                    {
                        if (!await CustomAlert(Data.Constants.ToastLevel.Warning, "Location Service Not Enable", "Please enable location service and try again", "btn btn-warning"))
                            break;
                    }

                    RunTimer();

                }
            }

            await base.OnInitializedAsync();
        }

        private async Task RefreshChart()
        {
            try
            {
                var query1 = GeoTrackingCollection.CreateQuery($"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id");
                var result1 = query1.Execute().AllResults();
                Orders = result1?.Count > 0 ? result1?.ToCObjects<Order>().ToList() : new List<Order>();

                foreach (var item in Orders!)
                {
                    // Rewrites each order's Product by matching ProductCode against the Products
                    // list loaded in OnInitializedAsync. A code with no match sets Product to
                    // null, so the null-conditional reads below yield null for Code, Name, Size
                    // and Brand. Those orders then group together under a null key.
                    item.Product = Products!.FirstOrDefault(x => x.Code == item.ProductCode)!;
                }


                OrderList = new List<OrdersStat>();
                IList<Order> OrderData = new List<Order>();

                // Role scoping: a Manager sees every order, an Employee sees only orders whose
                // SalesRepNo equals their EmployeeNo, and any other role falls through to every
                // order as well.
                if (CurrentUserProfile!.Roles.Contains("Manager"))
                {
                    OrderData = Orders!.ToList();
                }
                else if (CurrentUserProfile!.Roles.Contains("Employee"))
                {
                    OrderData = Orders!.ToList().Where(x => x.SalesRepNo == CurrentUserProfile!.EmployeeNo).ToList();
                }
                else
                {
                    OrderData = Orders!.ToList();
                }


                // The range runs from StartValue through the whole day of EndValue. The comparisons
                // use the DateTime part of the offset, which drops the offset itself. A null
                // StartValue or EndValue makes the lifted comparison false for every order, which
                // leaves OrderList empty.
                OrderList = OrderData.Where(w => w.OrderDate.DateTime >= StartValue && w.OrderDate.DateTime < EndValue?.Date.AddDays(1))
                .Select(x => new OrdersStat
                {
                    Id = x.Id.ToString(),
                    OrderNo = x.OrderNo,
                    OrderDate = x.OrderDate,
                    Code = x.Product?.Code,
                    Product = x.Product?.Name,
                    Size = x.Product?.SizeName,
                    Brand = x.Product?.BrandName,
                    SalesRep = x.Employee != null ? x.Employee.EmployeeName : "",
                    Country = x.Market != null ? x.Market.Country : "",
                    Region = x.Market != null ? x.Market.Region : "",
                    Market = x.Market != null ? x.Market.Name : "",
                    Price = x.Price,
                    Qty = x.Qty,
                    QtyDelivered = x.QtyDelivered,
                    QtyReturned = x.QtyReturned,
                    Discount = x.Discount,
                    SubTotal = x.Total,
                    Status = x.Status,
                    SaleType = x.SaleType,
                    ImageUrl = x.Product?.ImageUrl,
                    ItemStatus = x.ItemStatus,
                })
                .ToList();

                // Total here is Price times Qty ordered, not the sold amount. The status card
                // therefore shows order value, while every other breakdown uses TotalSold.
                StatusStats = await Task.Run(() => OrderList.GroupBy(s => new { s.Status })
                        .Select(s => new StatusStat
                        {
                            Status = s.Key.Status,
                            OrderCount = s.Count(),
                            Total = s.Sum(x => x.Total)!.Value,
                        }).ToList());

                // Denominator for the item-status percentages. It is the sum of TotalSold, which
                // is (delivered minus returned) times price, not the ordered total.
                var total = OrderList.Sum(x => x.TotalSold);

                // Rows with a null ItemStatus are excluded here but still counted in total. In
                // that case the percentages sum to less than 100. Example: with TotalSold values
                // of 300 Completed, 100 Pending and 100 null, total is 500, giving 60 and 20.
                ProductSoldStats = await Task.Run(() => OrderList.Where(x => x.ItemStatus != null)
                       .GroupBy(g => new { g.ItemStatus })
                       .Select(s => new ProductSoldStat
                       {
                           ItemStatus = s.Key.ItemStatus,
                           Total = s.Sum(a => a.TotalSold!.Value),
                           Perc = total != 0 ? (double)Math.Round((decimal)(s.Sum(d => d.TotalSold!.Value) * 100 / total)!.Value, 2) : 0,
                           Fill = s.Key.ItemStatus == "Completed" ? "#17C653" : "#e40c1a"
                       }).ToList());

                SalesByCountries = await Task.Run(() => OrderList.GroupBy(g => new { g.Country })
                       .Select(s => new SalesByCountry
                       {
                           Country = s.Key.Country,
                           Total = s.Sum(x => x.TotalSold!)!.Value,
                       }).ToList());

                SalesByRegions = await Task.Run(() => OrderList.GroupBy(g => new { g.Region })
                       .Select(s => new SalesByRegion
                       {
                           Region = s.Key.Region,
                           Total = s.Sum(x => x.TotalSold!)!.Value
                       }).ToList());

                SalesByMarkets = await Task.Run(() => OrderList.GroupBy(g => new { g.Market })
                      .Select(s => new SalesByMarket
                      {
                          Market = s.Key.Market,
                          Total = s.Sum(x => x.TotalSold!)!.Value
                      }).ToList());

                var totalSold = OrderList.Sum(x => x.TotalSold);
                SalesBySizes = await Task.Run(() => OrderList.GroupBy(g => new { g.Size })
                   .Select(s => new SalesBySize
                   {
                       Size = s.Key.Size,
                       Total = s.Sum(x => x.TotalSold!)!.Value,
                       Perc = totalSold != 0 ? (double)Math.Round((decimal)(s.Sum(c => c.TotalSold!.Value) * 100 / totalSold)!.Value, 2) : 0
                   }).ToList());

                ProductStats = await Task.Run(() => OrderList.GroupBy(g => new { g.Code })
                   .Select(s => new ProductStat
                   {
                       Code = s.Key.Code,
                       Name = s.FirstOrDefault()!.Product,
                       Brand = s.FirstOrDefault()!.Brand,
                       Size = s.FirstOrDefault()!.Size,
                       ImageUrl = s.FirstOrDefault()!.ImageUrl,
                       Total = s.Sum(x => x.TotalSold!)!.Value,
                       Qty = s.FirstOrDefault()!.Qty,
                   }).ToList());

                // Buckets by calendar month and size. Period is the first day of the month, so 14
                // March 2024 and 30 March 2024 both fall under 1 March 2024. The result is sorted
                // so the line series plot in date order.
                SalesBySizesLine = await Task.Run(() => OrderList
                    .GroupBy(g => new { month = g.OrderDate.Month, year = g.OrderDate.Year, g.Size })
                    .Select(s => new SalesBySizeLine
                    {
                        Period = new DateTime(s.Key.year, s.Key.month, 1),
                        Size = s.Key.Size,
                        Total = s.Sum(x => x.TotalSold!)!.Value,
                    }).OrderBy(o => o.Period).ToList());

                // A new seeded Random is created on every refresh, so each sales rep's bar colour
                // changes whenever the chart refreshes. The color variable is never used.
                Random rand = new Random();
                // X6 formatting of a value below 0x1000000 always gives six hex digits, for
                // example 255 becomes #0000FF.
                string color = String.Format("#{0:X6}", rand.Next(0x1000000));

                SalesBySalesReps = await Task.Run(() => OrderList
                    .GroupBy(g => new { g.SalesRep })
                    .Select(s => new SalesBySalesRep
                    {
                        SalesRep = s.Key.SalesRep,
                        Total = s.Sum(x => x.TotalSold!)!.Value,
                        FillColor = String.Format("#{0:X6}", rand.Next(0x1000000))
                    }).ToList());

                await InvokeAsync(StateHasChanged);

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Async void: exceptions escape to the synchronization context. RefreshChart catches its
        /// own exceptions, which keeps this handler from throwing.
        /// </summary>
        private async void HandleCollectionChange(object? sender, CollectionChangedEventArgs e)
        {
            await RefreshChart();
        }

        /// <summary>
        /// RefreshChart re-queries the order collection and overwrites Orders, so the records
        /// passed in here do not reach the charts.
        /// </summary>
        public async void UpdateRecord(IList<Order> records)
        {
            Orders = records;

            foreach (var item in Orders!)
            {
                item.Product = Products!.FirstOrDefault(x => x.Code == item.ProductCode)!;
            }

            await RefreshChart();
        }

        private async void RealmChanged(object? sender, EventArgs eventArgs)
        {
            await RefreshChart();
        }

        private async Task Refresh()
        {
            await RefreshChart();
        }

        /// <summary>
        /// Both dates can be null when the picker is cleared. The filter then matches nothing and
        /// the cards show zero.
        /// </summary>
        private async Task onChange(RangePickerEventArgs<DateTime?> args)
        {
            StartValue = args.StartDate;
            EndValue = args.EndDate;
            await RefreshChart();
        }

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
                "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">"
                + "<h1 class=\"text-dark fw-bolder my-1 fs-2\">Dashboard <small class=\"text-muted fs-6 fw-normal ms-1\"></small></h1>"
                + "<ul class=\"breadcrumb fw-bold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"/\" class=\"text-muted\">Home</a></li>"
                + "<li class=\"breadcrumb-item text-dark\">Dashboard</li></ul></div>");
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
            builder.AddAttribute(18, "class", "d-flex d-flex-row justify-content-end gap-5 mb-10");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "w-250px w-sm-50 w-xl-25 e-bigger");
            builder.OpenComponent<SfDateRangePicker<DateTime?>>(21);
            builder.AddComponentParameter(22, "StrictMode", false);
            builder.AddComponentParameter(23, "Placeholder", "Choose a Range");
            builder.AddComponentParameter(24, "StartDate", StartValue);
            builder.AddComponentParameter(25, "EndDate", EndValue);
            builder.AddComponentParameter(26, "ChildContent", (RenderFragment)(picker =>
            {
                picker.OpenComponent<DateRangePickerEvents<DateTime?>>(0);
                picker.AddComponentParameter(1, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTime?>>(this, onChange));
                picker.CloseComponent();
                picker.OpenComponent<DateRangePickerPresets>(2);
                picker.AddComponentParameter(3, "ChildContent", (RenderFragment)(presets =>
                {
                    presets.OpenRegion(0);
                    RenderPreset(presets, "This Week", WeekStart, WeekEnd);
                    presets.CloseRegion();
                    presets.OpenRegion(1);
                    RenderPreset(presets, "This Month", MonthStart, MonthEnd);
                    presets.CloseRegion();
                    presets.OpenRegion(2);
                    RenderPreset(presets, "Last Month", LastMonthStart, LastMonthEnd);
                    presets.CloseRegion();
                    presets.OpenRegion(3);
                    RenderPreset(presets, "This Year", YearStart, YearEnd);
                    presets.CloseRegion();
                    presets.OpenRegion(4);
                    RenderPreset(presets, "Last Year", LastYearStart, LastYearEnd);
                    presets.CloseRegion();
                }));
                picker.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(27, "button");
            builder.AddAttribute(28, "type", "button");
            builder.AddAttribute(29, "class", "btn btn-light-primary");
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
            builder.AddMarkupContent(31, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>  ");
            builder.AddContent(32, Device != null && Device.Contains("mobile") ? "" : "Refresh");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row g-5 g-xl-10 mb-xl-10");
            builder.OpenRegion(35);
            RenderStatusCard(builder);
            builder.CloseRegion();
            builder.OpenRegion(36);
            RenderCartonCard(builder);
            builder.CloseRegion();
            builder.OpenRegion(37);
            RenderTotalSalesCard(builder);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "row g-5 g-xl-10");
            builder.OpenRegion(40);
            RenderSizesCard(builder);
            builder.CloseRegion();
            builder.OpenRegion(41);
            RenderPerformanceCard(builder);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "row g-5 g-xl-10");
            builder.OpenRegion(44);
            RenderProductsCard(builder);
            builder.CloseRegion();
            builder.OpenRegion(45);
            RenderSizesComparisonCard(builder);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "row g-5 g-xl-10");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "col-md-12");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "card h-md-100");
            builder.AddMarkupContent(52, "<div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales Peformance -  Sales Rep</h3></div>");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "card-body pb-0 card-scroll h-75");
            builder.OpenRegion(55);
            RenderColumnChart(builder, SalesBySalesReps, "SalesRep", "N2", null, "FillColor");
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private static void RenderPreset(RenderTreeBuilder builder, string label, DateTime start, DateTime end)
        {
            builder.OpenComponent<DateRangePickerPreset>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Start", start);
            builder.AddComponentParameter(3, "End", end);
            builder.CloseComponent();
        }

        /// <summary>
        /// Matching is case-insensitive. Any unknown status falls back to a red span rather than a
        /// div. A null status throws on ToLower.
        /// </summary>
        private static (string Element, string Color) StatusBadge(string status)
        {
            switch (status.ToLower())
            {
                case "completed":
                case "closed":
                    return ("div", "success");
                case "incompleted":
                case "refunded":
                case "confirmed":
                case "processing":
                    return ("div", "info");
                case "pending":
                case "draft":
                    return ("div", "warning");
                case "cancelled":
                    return ("div", "danger");
                default:
                    return ("span", "danger");
            }
        }

        private void RenderStatusCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-4 col-lg-4 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-flush h-md-100 mb-5 mb-xl-10");
            if (StatusStats != null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header pt-5 mb-6");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card-title d-flex flex-column");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex align-items-center");
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "fs-2hx fw-bold text-gray-900 me-2 lh-1 ls-n2");
                builder.AddContent(12, StatusStats.Sum(x => x.OrderCount));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(13, "<span class=\"text-gray-500 pt-1 fw-semibold fs-6\">Orders</span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "card-body py-0 px-0");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "table-responsive mx-9 mt-n6");
                builder.OpenElement(18, "table");
                builder.AddAttribute(19, "class", "table table-row-dashed align-middle gs-0 gy-4");
                builder.AddMarkupContent(20, "<thead><tr><th class=\"min-w-100px\"></th><th class=\"min-w-100px text-end pe-0\"></th><th class=\"text-end min-w-50px\"></th></tr></thead>");
                builder.OpenElement(21, "tbody");
                foreach (var stat in StatusStats)
                {
                    var (element, badgeColor) = StatusBadge(stat.Status);

                    builder.OpenElement(22, "tr");
                    builder.OpenElement(23, "td");
                    builder.OpenElement(24, "span");
                    builder.AddAttribute(25, "class", "text-gray-600 fw-bold fs-6");
                    builder.AddContent(26, stat.Status);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(27, "td");
                    builder.AddAttribute(28, "class", "pe-0 text-end");
                    builder.OpenElement(29, element);
                    builder.AddAttribute(30, "class", $"fw-bold fs-6 me-1 badge badge-light-{badgeColor}");
                    builder.AddContent(31, stat.Total.ToString("C2"));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(32, "td");
                    builder.AddAttribute(33, "class", "pe-0 text-end");
                    builder.OpenElement(34, element);
                    builder.AddAttribute(35, "class", $"fw-bold fs-6 badge badge-{badgeColor}");
                    builder.AddContent(36, stat.OrderCount);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(37, "<span>Loading</span>");
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderCartonCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-4 col-lg-4 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-flush bgi-no-repeat bgi-size-contain bgi-position-x-center border-0 h-md-100 mb-5 mb-xl-10");
            builder.AddAttribute(4, "style", "background-color: #080655");
            if (OrderList != null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "card-header pt-5");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card-title d-flex flex-column");
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "fs-2hx fw-bold text-white me-2 lh-1 ls-n2");
                builder.AddContent(11, OrderList.Sum(x => x.QtySold));
                builder.CloseElement();
                builder.AddMarkupContent(12, "<span class=\"text-white opacity-50 pt-1 fw-semibold fs-6\">Carton(s) Sold</span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "card-body py-0 px-0");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "table-responsive mx-9 mt-n6");
                builder.OpenElement(17, "table");
                builder.AddAttribute(18, "class", "table table-row-dashed align-middle gs-0 gy-4 text-white");
                builder.AddMarkupContent(19, "<thead><tr><th class=\"min-w-100px\"></th><th class=\"text-end min-w-50px\"></th></tr></thead>");
                builder.OpenElement(20, "tbody");
                builder.OpenRegion(21);
                RenderQtyRow(builder, "Qty Ordered", OrderList.Sum(x => x.Qty));
                builder.CloseRegion();
                builder.OpenRegion(22);
                RenderQtyRow(builder, "Qty Delivered", OrderList.Sum(x => x.QtyDelivered));
                builder.CloseRegion();
                builder.OpenRegion(23);
                RenderQtyRow(builder, "Qty Returned", OrderList.Sum(x => x.QtyReturned));
                builder.CloseRegion();
                builder.OpenRegion(24);
                RenderQtyRow(builder, "Qty Sold", OrderList.Sum(x => x.QtySold));
                builder.CloseRegion();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void RenderQtyRow(RenderTreeBuilder builder, string label, int qty)
        {
            builder.OpenElement(0, "tr");
            builder.AddMarkupContent(1, $"<td><span class=\"fw-bold fs-6\">{label}</span></td>");
            builder.OpenElement(2, "td");
            builder.AddAttribute(3, "class", "pe-0 text-end");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "fw-bold fs-6");
            builder.AddContent(6, qty);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderTotalSalesCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-4 col-lg-4 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-flush h-md-100 mb-5 mb-xl-10");
            if (ProductSoldStats != null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header pt-5");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card-title d-flex flex-column");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex align-items-center");
                builder.AddMarkupContent(10, "<span class=\"fs-4 fw-semibold text-gray-500 me-1 align-self-start\">GH₵ </span>");
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, "class", "fs-2hx fw-bold text-gray-900 me-2 lh-1 ls-n2");
                builder.AddContent(13, ProductSoldStats.Sum(s => s.Total).ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(14, "<span class=\"text-gray-500 pt-1 fw-semibold fs-6\">Total Sales</span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "card-body pt-2 pb-4 d-flex flex-wrap align-items-center");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "d-flex flex-center me-5 pt-2");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "id", "kt_card_widget_17_chart");
                builder.AddAttribute(21, "style", "min-width: 70px; min-height: 70px");
                builder.AddAttribute(22, "data-kt-size", "70");
                builder.AddAttribute(23, "data-kt-line", "11");
                builder.OpenComponent<SfAccumulationChart>(24);
                builder.AddComponentParameter(25, "Height", "120");
                builder.AddComponentParameter(26, "Width", "120");
                builder.AddComponentParameter(27, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<AccumulationChartSeriesCollection>(0);
                    chart.AddComponentParameter(1, "ChildContent", (RenderFragment)(seriesCollection =>
                    {
                        seriesCollection.OpenComponent<AccumulationChartSeries>(0);
                        seriesCollection.AddComponentParameter(1, "DataSource", ProductSoldStats);
                        seriesCollection.AddComponentParameter(2, "XName", "ItemStatus");
                        seriesCollection.AddComponentParameter(3, "YName", "Perc");
                        seriesCollection.AddComponentParameter(4, "PointColorMapping", "Fill");
                        seriesCollection.AddComponentParameter(5, "Name", "Item Status");
                        seriesCollection.AddComponentParameter(6, "InnerRadius", "70%");
                        seriesCollection.AddComponentParameter(7, "Explode", false);
                        seriesCollection.AddComponentParameter(8, "ExplodeIndex", 0d);
                        seriesCollection.AddComponentParameter(9, "ChildContent", (RenderFragment)(series =>
                        {
                            series.OpenComponent<AccumulationDataLabelSettings>(0);
                            series.AddComponentParameter(1, "Visible", false);
                            series.CloseComponent();
                        }));
                        seriesCollection.CloseComponent();
                    }));
                    chart.CloseComponent();
                    chart.OpenComponent<AccumulationChartLegendSettings>(2);
                    chart.AddComponentParameter(3, "Visible", false);
                    chart.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "d-flex flex-column content-justify-center flex-row-fluid");
                foreach (var stat in ProductSoldStats)
                {
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "d-flex fw-semibold align-items-center");
                    builder.AddMarkupContent(32, stat.ItemStatus == "Completed"
                        ? "<div class=\"bullet w-10px h-5px rounded-2 bg-success me-3\"></div>"
                        : "<div class=\"bullet w-10px h-5px rounded-2 bg-danger me-3\"></div>");
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "text-gray-500 fw-bold flex-grow-1 fs-6 me-4");
                    builder.AddContent(35, stat.ItemStatus);
                    builder.CloseElement();
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "fw-bolder text-gray-700 text-xxl-end");
                    builder.AddContent(38, stat.Total.ToString("C2"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderSizesCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-xl-4 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card h-md-100");
            builder.AddMarkupContent(4, "<div class=\"card-header position-relative py-0 border-bottom-1\"><div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales Performace - Sizes</h3></div></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body pb-0");
            if (SalesBySizes != null)
            {
                builder.OpenComponent<SfAccumulationChart>(7);
                builder.AddComponentParameter(8, "EnableBorderOnMouseMove", false);
                builder.AddComponentParameter(9, "EnableAnimation", true);
                builder.AddComponentParameter(10, "EnableSmartLabels", true);
                builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<AccumulationChartTooltipSettings>(0);
                    chart.AddComponentParameter(1, "Header", "");
                    chart.AddComponentParameter(2, "Format", "<b>${point.x}</b><br>Size Perc: <b>${point.y}%</b>");
                    chart.AddComponentParameter(3, "Enable", true);
                    chart.CloseComponent();
                    chart.OpenComponent<AccumulationChartLegendSettings>(4);
                    chart.AddComponentParameter(5, "Visible", true);
                    chart.CloseComponent();
                    chart.OpenComponent<AccumulationChartSeriesCollection>(6);
                    chart.AddComponentParameter(7, "ChildContent", (RenderFragment)(seriesCollection =>
                    {
                        seriesCollection.OpenComponent<AccumulationChartSeries>(0);
                        seriesCollection.AddComponentParameter(1, "DataSource", SalesBySizes);
                        seriesCollection.AddComponentParameter(2, "XName", "Size");
                        seriesCollection.AddComponentParameter(3, "YName", "Perc");
                        seriesCollection.AddComponentParameter(4, "Radius", "60%");
                        seriesCollection.AddComponentParameter(5, "Name", "Sizes");
                        seriesCollection.AddComponentParameter(6, "StartAngle", 70d);
                        seriesCollection.AddComponentParameter(7, "InnerRadius", "0%");
                        seriesCollection.AddComponentParameter(8, "ChildContent", (RenderFragment)(series =>
                        {
                            series.OpenComponent<AccumulationDataLabelSettings>(0);
                            series.AddComponentParameter(1, "Visible", true);
                            series.AddComponentParameter(2, "Name", "Total");
                            series.AddComponentParameter(3, "Format", "N2");
                            series.AddComponentParameter(4, "Position", Charts.AccumulationLabelPosition.Outside);
                            series.AddComponentParameter(5, "ChildContent", (RenderFragment)(label =>
                            {
                                label.OpenComponent<AccumulationChartDataLabelFont>(0);
                                label.AddComponentParameter(1, "Size", "12px");
                                label.AddComponentParameter(2, "FontWeight", "600");
                                label.CloseComponent();
                            }));
                            series.CloseComponent();
                        }));
                        seriesCollection.CloseComponent();
                    }));
                    chart.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(12, "<p>No Data</p>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderPerformanceCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-xl-8 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card h-md-100");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header position-relative py-0 border-bottom-1");
            builder.OpenElement(6, "h3");
            builder.AddAttribute(7, "class", "card-title text-gray-800 fw-bold");
            builder.AddContent(8, "Sales Performace - ");
            builder.AddContent(9, CountryTab);
            builder.CloseElement();
            builder.OpenElement(10, "ul");
            builder.AddAttribute(11, "class", "nav nav-stretch nav-pills nav-pills-custom d-flex mt-4");
            builder.AddAttribute(12, "role", "tablist");
            builder.OpenRegion(13);
            RenderTab(builder, "Country", "country", true);
            builder.CloseRegion();
            builder.OpenRegion(14);
            RenderTab(builder, "Region/State", "region", false);
            builder.CloseRegion();
            builder.OpenRegion(15);
            RenderTab(builder, "Market", "market", false);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "card-body pb-0");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "tab-content");
            builder.OpenRegion(20);
            RenderTabPane(builder, "country", true, SalesByCountries, "Country", null);
            builder.CloseRegion();
            builder.OpenRegion(21);
            RenderTabPane(builder, "region", false, SalesByRegions, "Region", "N2");
            builder.CloseRegion();
            builder.OpenRegion(22);
            RenderTabPane(builder, "market", false, SalesByMarkets, "Market", null);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderTab(RenderTreeBuilder builder, string label, string target, bool active)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item p-0 ms-0");
            builder.AddAttribute(2, "role", "presentation");
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "class", active ? "nav-link btn btn-color-gray-500 flex-center px-3 active" : "nav-link btn btn-color-gray-500 flex-center px-3");
            // Only changes the header text. Showing the pane is left to the data-bs-toggle
            // attribute on the client.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { CountryTab = label; }));
            builder.AddAttribute(6, "data-kt-timeline-widget-4", "tab");
            builder.AddAttribute(7, "data-bs-toggle", "tab");
            builder.AddAttribute(8, "href", $"#kt_timeline_widget_4_tab_{target}");
            builder.AddAttribute(9, "aria-selected", active ? "true" : "false");
            builder.AddAttribute(10, "role", "tab");
            if (!active)
            {
                builder.AddAttribute(11, "tabindex", "-1");
            }
            builder.AddMarkupContent(12, $"<span class=\"nav-text fw-semibold fs-4 mb-3\">{label}</span><span class=\"bullet-custom position-absolute z-index-2 w-100 h-1px top-100 bottom-n100 bg-primary rounded\"></span>");
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void RenderTabPane(RenderTreeBuilder builder, string target, bool active, object? dataSource, string xName, string? tooltipFormat)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", active ? "tab-pane blockui active show" : "tab-pane blockui");
            builder.AddAttribute(2, "id", $"kt_timeline_widget_4_tab_{target}");
            builder.AddAttribute(3, "role", "tabpanel");
            builder.AddAttribute(4, "aria-labelledby", $"{target}-tab");
            builder.AddAttribute(5, "data-kt-timeline-widget-4-blockui", "true");
            builder.AddAttribute(6, "style");
            builder.OpenRegion(7);
            RenderColumnChart(builder, dataSource, xName, "N", tooltipFormat, null);
            builder.CloseRegion();
            builder.CloseElement();
        }

        private static void RenderColumnChart(RenderTreeBuilder builder, object? dataSource, string xName, string yLabelFormat, string? tooltipFormat, string? pointColorMapping)
        {
            builder.OpenComponent<SfChart>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<ChartArea>(0);
                chart.AddComponentParameter(1, "ChildContent", (RenderFragment)(area =>
                {
                    area.OpenComponent<ChartAreaBorder>(0);
                    area.AddComponentParameter(1, "Width", 0d);
                    area.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartPrimaryXAxis>(2);
                chart.AddComponentParameter(3, "ValueType", Charts.ValueType.Category);
                chart.AddComponentParameter(4, "Interval", 1d);
                chart.AddComponentParameter(5, "LabelIntersectAction", Charts.LabelIntersectAction.Trim);
                chart.AddComponentParameter(6, "LabelRotation", 0d);
                chart.CloseComponent();

                chart.OpenComponent<ChartPrimaryYAxis>(7);
                chart.AddComponentParameter(8, "Title", "Total Sales");
                chart.AddComponentParameter(9, "IntervalType", Charts.IntervalType.Auto);
                chart.AddComponentParameter(10, "LabelFormat", yLabelFormat);
                chart.CloseComponent();

                chart.OpenComponent<ChartSeriesCollection>(11);
                chart.AddComponentParameter(12, "ChildContent", (RenderFragment)(seriesCollection =>
                {
                    seriesCollection.OpenComponent<ChartSeries>(0);
                    seriesCollection.AddComponentParameter(1, "TooltipMappingName", "MappingName");
                    seriesCollection.AddComponentParameter(2, "DataSource", dataSource);
                    seriesCollection.AddComponentParameter(3, "XName", xName);
                    seriesCollection.AddComponentParameter(4, "YName", "Total");
                    seriesCollection.AddComponentParameter(5, "ColumnSpacing", 0.2);
                    seriesCollection.AddComponentParameter(6, "Type", Charts.ChartSeriesType.Column);
                    if (pointColorMapping != null)
                    {
                        seriesCollection.AddComponentParameter(7, "PointColorMapping", pointColorMapping);
                    }
                    seriesCollection.AddComponentParameter(8, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<ChartMarker>(0);
                        series.AddComponentParameter(1, "ChildContent", (RenderFragment)(marker =>
                        {
                            marker.OpenComponent<ChartDataLabel>(0);
                            marker.AddComponentParameter(1, "Visible", true);
                            marker.AddComponentParameter(2, "Position", Charts.LabelPosition.Top);
                            marker.AddComponentParameter(3, "Format", "N2");
                            marker.AddComponentParameter(4, "ChildContent", (RenderFragment)(label =>
                            {
                                label.OpenComponent<ChartDataLabelFont>(0);
                                label.AddComponentParameter(1, "FontWeight", "600");
                                label.AddComponentParameter(2, "Color", "#ffffff");
                                label.CloseComponent();
                            }));
                            marker.CloseComponent();
                        }));
                        series.CloseComponent();
                    }));
                    seriesCollection.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartLegendSettings>(13);
                chart.AddComponentParameter(14, "Visible", true);
                chart.AddComponentParameter(15, "EnableHighlight", true);
                chart.CloseComponent();

                chart.OpenComponent<ChartTooltipSettings>(16);
                chart.AddComponentParameter(17, "Header", "<b>${point.tooltip}</b>");
                chart.AddComponentParameter(18, "Enable", true);
                chart.AddComponentParameter(19, "Shared", true);
                if (tooltipFormat != null)
                {
                    chart.AddComponentParameter(20, "Format", tooltipFormat);
                }
                chart.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderProductsCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-xl-5 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card h-md-100");
            builder.AddMarkupContent(4, "<div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales By Products</h3></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body pb-0 card-scroll h-75");
            if (ProductStats != null)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "table-responsive");
                builder.OpenElement(9, "table");
                builder.AddAttribute(10, "class", "table table-row-dashed align-middle gs-0 gy-3 my-0");
                builder.AddMarkupContent(11, "<thead><tr class=\"fs-7 fw-bold text-gray-500 border-bottom-0\">"
                    + "<th class=\"p-0 pb-3 min-w-175px text-start\">ITEM</th>"
                    + "<th class=\"p-0 pb-3 min-w-50px text-start\">SIZE</th>"
                    + "<th class=\"p-0 pb-3 min-w-100px text-end\">QTY SOLD</th>"
                    + "<th class=\"p-0 pb-3 min-w-100px text-end\">TOTAL SALES</th></tr></thead>");
                builder.OpenElement(12, "tbody");
                foreach (var product in ProductStats.OrderByDescending(x => x.Total))
                {
                    builder.OpenElement(13, "tr");
                    builder.OpenElement(14, "td");
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "d-flex align-items-center");
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "symbol symbol-50px me-3");
                    builder.OpenElement(19, "img");
                    builder.AddAttribute(20, "src", product.ImageUrl);
                    builder.AddAttribute(21, "class");
                    builder.AddAttribute(22, "alt");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "d-flex justify-content-start flex-column");
                    builder.OpenElement(25, "a");
                    builder.AddAttribute(26, "href", "#");
                    builder.AddAttribute(27, "class", "text-gray-800 fw-bold text-hover-primary mb-1 fs-6");
                    builder.AddContent(28, product.Name);
                    builder.CloseElement();
                    builder.OpenElement(29, "span");
                    builder.AddAttribute(30, "class", "text-gray-500 fw-semibold d-block fs-7");
                    builder.AddContent(31, product.Brand);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(32, "td");
                    builder.AddAttribute(33, "class", "pe-0");
                    builder.OpenElement(34, "span");
                    builder.AddAttribute(35, "class", "text-gray-600 fw-bold fs-6");
                    builder.AddContent(36, product.Size);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(37, "td");
                    builder.AddAttribute(38, "class", "text-end pe-0");
                    builder.OpenElement(39, "span");
                    builder.AddAttribute(40, "class", "badge badge-light-primary fs-base");
                    builder.AddContent(41, product.Qty);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(42, "td");
                    builder.AddAttribute(43, "class", "text-end pe-0");
                    builder.OpenElement(44, "span");
                    builder.AddAttribute(45, "class", "text-gray-600 fw-bold fs-6");
                    builder.AddContent(46, product.Total.ToString("N"));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderSizesComparisonCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-xl-7 mb-md-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card h-md-100");
            builder.AddMarkupContent(4, "<div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales - Sizes Comparison</h3></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body pb-0");
            if (SalesBySizesLine != null)
            {
                builder.OpenComponent<SfChart>(7);
                builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<ChartArea>(0);
                    chart.AddComponentParameter(1, "ChildContent", (RenderFragment)(area =>
                    {
                        area.OpenComponent<ChartAreaBorder>(0);
                        area.AddComponentParameter(1, "Width", 0d);
                        area.CloseComponent();
                    }));
                    chart.CloseComponent();

                    chart.OpenComponent<ChartPrimaryXAxis>(2);
                    chart.AddComponentParameter(3, "ValueType", Charts.ValueType.DateTime);
                    chart.AddComponentParameter(4, "Interval", 1d);
                    chart.AddComponentParameter(5, "IntervalType", Charts.IntervalType.Months);
                    chart.AddComponentParameter(6, "ChildContent", (RenderFragment)(axis =>
                    {
                        axis.OpenComponent<ChartAxisMajorGridLines>(0);
                        axis.AddComponentParameter(1, "Width", 0d);
                        axis.CloseComponent();
                    }));
                    chart.CloseComponent();

                    chart.OpenComponent<ChartPrimaryYAxis>(7);
                    chart.AddComponentParameter(8, "Title", "Total Sales");
                    chart.AddComponentParameter(9, "IntervalType", Charts.IntervalType.Auto);
                    chart.AddComponentParameter(10, "ChildContent", (RenderFragment)(axis =>
                    {
                        axis.OpenComponent<ChartAxisLineStyle>(0);
                        axis.AddComponentParameter(1, "Width", 0d);
                        axis.CloseComponent();
                        axis.OpenComponent<ChartAxisMajorTickLines>(2);
                        axis.AddComponentParameter(3, "Width", 0d);
                        axis.CloseComponent();
                    }));
                    chart.CloseComponent();

                    chart.OpenComponent<ChartTooltipSettings>(11);
                    chart.AddComponentParameter(12, "Enable", true);
                    chart.CloseComponent();

                    chart.OpenComponent<ChartSeriesCollection>(13);
                    chart.AddComponentParameter(14, "ChildContent", (RenderFragment)(seriesCollection =>
                    {
                        seriesCollection.OpenRegion(0);
                        // Only the sizes "25G" and "5G" are drawn. Other sizes present in
                        // SalesBySizesLine are computed but not plotted.
                        RenderSizeLineSeries(seriesCollection, "25G", 7d, Charts.ChartShape.Circle);
                        seriesCollection.CloseRegion();
                        seriesCollection.OpenRegion(1);
                        RenderSizeLineSeries(seriesCollection, "5G", 6d, Charts.ChartShape.Rectangle);
                        seriesCollection.CloseRegion();
                    }));
                    chart.CloseComponent();

                    chart.OpenComponent<ChartLegendSettings>(15);
                    chart.AddComponentParameter(16, "EnableHighlight", true);
                    chart.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderSizeLineSeries(RenderTreeBuilder builder, string size, double markerSize, Charts.ChartShape shape)
        {
            builder.OpenComponent<ChartSeries>(0);
            // Filtering happens on every render against the current list. The exact string match
            // means a size whose case or spacing differs is left out.
            builder.AddComponentParameter(1, "DataSource", SalesBySizesLine.Where(x => x.Size == size));
            builder.AddComponentParameter(2, "Name", size);
            builder.AddComponentParameter(3, "XName", "Period");
            builder.AddComponentParameter(4, "Width", 2d);
            builder.AddComponentParameter(5, "Opacity", 1d);
            builder.AddComponentParameter(6, "YName", "Total");
            builder.AddComponentParameter(7, "Type", Charts.ChartSeriesType.Line);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<ChartMarker>(0);
                series.AddComponentParameter(1, "Visible", true);
                series.AddComponentParameter(2, "Width", markerSize);
                series.AddComponentParameter(3, "Height", markerSize);
                series.AddComponentParameter(4, "IsFilled", true);
                series.AddComponentParameter(5, "Shape", shape);
                series.CloseComponent();
            }));
            builder.CloseComponent();
        }

        public class OrdersStat
        {
            public string Id { get; set; }
            public string OrderNo { get; set; }
            public DateTimeOffset OrderDate { get; set; }
            public string Code { get; set; }
            public string Product { get; set; }
            public string Brand { get; set; }
            public string Size { get; set; }
            public string SalesRep { get; set; }
            public string Market { get; set; }
            public string Region { get; set; }
            public string Country { get; set; }

            public double Price { get; set; }
            public int Qty { get; set; }
            public int QtyDelivered { get; set; }
            public int QtyReturned { get; set; }
            /// <summary>
            /// Can be negative when more cartons are returned than delivered, and that negative
            /// value flows into TotalSold and every sales sum.
            /// </summary>
            public int QtySold => QtyDelivered - QtyReturned;
            public double? Discount { get; set; }
            public double? SubTotal { get; set; }

            /// <summary>
            /// Null only when Price times Qty is null, which cannot happen with non-nullable
            /// operands. The null-forgiving Value reads above rely on that.
            /// </summary>
            public double? Total => Price * Qty;
            public double? TotalSold => QtySold * Price;
            public string Status { get; set; }
            public string SaleType { get; set; }
            public string ItemStatus { get; set; }
        
            public string ImageUrl { set; get; }

        }

        public class StatusStat
        {
            public string Status { get; set; }
            public int OrderCount { set; get; }
            public double Total { set; get; }
        }

        public class CartonStat
        {
            public string Status { get; set; }
            public int Qty { set; get; }
        }

        public class ProductSoldStat
        {
            public string ItemStatus { get; set; }
            public double Total { set; get; }
            public Double Perc { get; set; }

            public string Fill { get; set; }
        }

        public class SalesByCountry
        {
            public string Country { set; get; }
            public double Total { get; set; }
        }

        public class SalesByRegion
        {
            public string Region { set; get; }
            public double Total { get; set; }
        }

        public class SalesByMarket
        {
            public string Market { set; get; }
            public double Total { get; set; }
        }


        public class SalesBySize
        {
            public string Size { set; get; }
            public double Total { get; set; }
            public Double Perc { get; set; }
        }

        public class SalesBySizeLine
        {
            public DateTime Period { set; get; }
            public string Size { set; get; }
            public double Total { get; set; }
        }

        public class ProductStat
        {
            public string ImageUrl { set; get; }
            public string Code { set; get; }
            public string Name { set; get; }
            public string Brand { get; set; }
            public string Size { get; set; }
            public double Total { get; set; }
            public int Qty { get; set; }
        }

        public class SalesBySalesRep
        {
            public string SalesRep { set; get; }
            public double Total { get; set; }

            public string FillColor { get; set; }
        }

        private async Task UpdateLocation()
        {
            try
            {
                var loc = await GeoLocation.CheckLocationStatus();

                if (!loc)
                {
                    // Repeats the disclosure until the user accepts it. Declining the follow-up
                    // alert breaks out of the loop without consent, and GetCurrentLocation is
                    // still called afterwards.
                    while (!await CustomConfirm(Data.Constants.ToastLevel.Info, "Location Disclosure", "DalvoTra App collects location data to enable tracking sales agents location even when the app is closed or not in use."))
                    {
                        if (!await CustomAlert(Data.Constants.ToastLevel.Error, "Location Permission", "Location permission is required. Please allow permission", "btn btn-danger"))
                            break;
                    }

                }

                await GeoLocation.GetCurrentLocation();

                if (!GeoLocation.isEnable)
                {
                    // Loops for as long as the user keeps confirming the alert. It exits only when
                    // CustomAlert returns false, and execution then continues to read
                    // CurrentLocation even though permission was not granted.
                    while (await CustomAlert(Data.Constants.ToastLevel.Error, "Blocked", "Permission not granted or denied. Please close the app and allow permission", "btn btn-danger"))
                        continue;
                }

                var latitude = GeoLocation.CurrentLocation.Latitude;
                var longitude = GeoLocation.CurrentLocation.Longitude;

                // The document is saved only when both latitude and longitude differ from the
                // stored values. A move along one axis alone, such as due north, leaves the stored
                // position unchanged. GeoTracking itself is never reassigned after the save, so
                // later ticks keep comparing against the position read at page load.
                if (GeoTracking.Latitude != latitude && GeoTracking.Longitude != longitude)
                {
                    var mutableDoc = GeoTrackingCollection.GetDocument(GeoTracking.Id)!.ToMutable();
                    mutableDoc.SetDouble("latitude", latitude);
                    mutableDoc.SetDouble("longitude", longitude);
                    mutableDoc.SetDate("updatedDate", DateTimeOffset.Now);

                    GeoTrackingCollection.Save(mutableDoc);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Fire-and-forget loop that ticks every ten seconds until the timer is disposed. Once the
        /// timer is disposed, WaitForNextTickAsync returns false and the loop ends. Each tick
        /// awaits UpdateLocation before waiting again, so a slow permission prompt delays the next
        /// update rather than overlapping it.
        /// </summary>
        async void RunTimer()
        {
            while (await periodicTimer.WaitForNextTickAsync())
            {
                //UPDATE LOCATION
                await UpdateLocation();
            }
        }

        /// <summary>
        /// Disposing the timer ends the RunTimer loop. No collection change listener is removed
        /// here.
        /// </summary>
        public void Dispose()
        {
            periodicTimer?.Dispose();
            LocationSyncService?.Stop();
        }
    }
}
