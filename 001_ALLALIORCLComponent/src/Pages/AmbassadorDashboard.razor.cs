/*
 * Renders a sales dashboard for the signed-in brand ambassador from a local Couchbase Lite
 * database. OnInitializedAsync starts replication for the order and brandAmbassador collections
 * and loads the user's assignment. If one exists, it also loads every order and attaches each
 * order's product, keeping the results in Orders, BrandAmbassador and ProductCodes. RefreshChart
 * then reduces Orders to the orders in the ambassador's country, for assigned product codes,
 * inside StartValue–EndValue, and builds the grouped lists that BuildRenderTree draws as charts
 * and a table. Changing the date range and pressing Refresh both rerun RefreshChart over the
 * orders already in memory, so the loading step must run before any of these.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Claims;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages;


/// <summary>
/// Requires an authenticated user. The page is built in code: BuildRenderTree writes the markup and
/// chart components, and the nested row classes below are the shapes the charts and the table bind
/// to by property name.
/// </summary>
[Microsoft.AspNetCore.Authorization.Authorize]
[Route("/ambassador/dashboard")]
public class AmbassadorDashboard : PageBase, IDisposable
{
    private DotNetObjectReference<AmbassadorDashboard> dotNetHelper;

    /// <summary>
    /// One flattened row per order that passed the filter in RefreshChart, with values copied from
    /// the order, its Product and its Market. Every grouped list is computed from these rows.
    /// </summary>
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
        public double? Discount { get; set; }
        public double? SubTotal { get; set; }

        /// <summary>
        /// Applies Discount as a percentage of SubTotal. For example, SubTotal 200 and Discount 10
        /// give 200 − 200 × 0.10 = 180. A null Discount counts as 0, so the result equals SubTotal,
        /// and a null SubTotal yields null.
        /// </summary>
        public double? Total
        {
            get
            {

                return SubTotal - (SubTotal * ((Discount ?? 0) / 100));
            }
        }


        public string Status { get; set; }
        public string SaleType { get; set; }
        public string ImageUrl { get; set; }
    }

    public class StatusStat
    {
        public string Status { get; set; }
        public int OrderCount { get; set; }
        public double Total { get; set; }
    }

    public class CartonStat
    {
        public string Status { get; set; }
        public int Qty { get; set; }
    }

    public class ProductSoldStat
    {
        public string SalesType { get; set; }
        public double Total { get; set; }
        public double Perc { get; set; }

        public string Fill { get; set; }
    }

    /// <summary>
    /// One bar per distinct Country among the filtered rows, holding the sum of their Total. Drawn
    /// by the Country tab.
    /// </summary>
    public class SalesByCountry
    {
        public string Country { get; set; }
        public double Total { get; set; }
    }

    /// <summary>
    /// One bar per distinct Region among the filtered rows. Drawn by the Region/State tab with N2
    /// axis labels.
    /// </summary>
    public class SalesByRegion
    {
        public string Region { get; set; }
        public double Total { get; set; }
    }

    /// <summary>
    /// One bar per distinct market name among the filtered rows. Drawn by the Market tab.
    /// </summary>
    public class SalesByMarket
    {
        public string Market { get; set; }
        public double Total { get; set; }
    }

    /// <summary>
    /// One slice per size. Total is the size's sales and Perc is its share of all filtered sales in
    /// percent, rounded to two decimals; the pie chart plots Perc.
    /// </summary>
    public class SalesBySize
    {
        public string Size { get; set; }
        public double Total { get; set; }
        public double Perc { get; set; }
    }

    /// <summary>
    /// One point per size per calendar month. Period is the first day of that month, which is the x
    /// value of the sizes comparison line chart.
    /// </summary>
    public class SalesBySizeLine
    {
        public DateTime Period { get; set; }
        public string Size { get; set; }
        public double Total { get; set; }
    }

    /// <summary>
    /// One table row per product code, with display fields from the product and Qty and Total
    /// summed over its orders.
    /// </summary>
    public class ProductStat
    {
        public string ImageUrl { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Brand { get; set; }
        public string Size { get; set; }
        public double Total { get; set; }
        public int Qty { get; set; }
    }



    /// <summary>
    /// All orders read at initialization, held in memory. RefreshChart re-filters this same set on
    /// every call, so a new date range or a Refresh never reads the database again.
    /// </summary>
    IQueryable<Order> Orders { get; set; }

    /// <summary>
    /// The signed-in user's first matching assignment, or null when there is none. RefreshChart
    /// reads its employee's country.
    /// </summary>
    BrandAmbassador BrandAmbassador { get; set; }

    /// <summary>
    /// The rows that survived the last RefreshChart filter. It is replaced as a whole on each call
    /// and is the only source for the grouped lists that follow.
    /// </summary>
    IList<OrdersStat> OrderList { get; set; }
    IList<StatusStat> StatusStats { get; set; }
    IList<CartonStat> CartonStats { get; set; }
    IList<ProductSoldStat> ProductSoldStats { get; set; }
    IList<SalesByCountry> SalesByCountries { get; set; }
    IList<SalesBySize> SalesBySizes { get; set; }
    IList<SalesBySizeLine> SalesBySizesLine { get; set; }
    IList<SalesBySize> SalesBySizesLineData { get; set; }
    IList<SalesBySize> SalesBySizesLineData1 { get; set; }
    IList<ProductStat> ProductStats { get; set; }

    IList<SalesByRegion> SalesByRegions { get; set; }
    IList<SalesByMarket> SalesByMarkets { get; set; }


    /// <summary>
    /// Defaults to 1 January through 31 December of the current year. The DateTime values convert
    /// implicitly to DateTimeOffset with the local offset. The picker writes both back through
    /// onChange.
    /// </summary>
    public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 01, 01);
    public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
    public DateTime MinDate { get; set; }
    public DateTime MaxDate { get; set; }


    /// <summary>
    /// Text shown after "Sales Performace - " in the second card's header. Each tab's click handler
    /// changes it.
    /// </summary>
    private string CountryTab { get; set; } = "Country";


    /// <summary>
    /// Loads everything the page shows, in this order: database and collections, replication, the
    /// user's assignment, orders with products, and then the first RefreshChart. The first render
    /// can happen at the first await that does not finish at once, which is why the render code
    /// checks several lists for null.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        InitPredifinedDateRange();
        // The picker's whole range: every preset and any typed date lies within it.
        MinDate = new DateTime(1900, 01, 01);
        MaxDate = new DateTime(2099, 12, 31);
        // Task.Run moves each blocking Couchbase call onto a thread-pool thread so the UI is not
        // held while the database opens.
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        // The null-forgiving operator only quiets the compiler; it performs no check at run time.
        var orderCollection = await Task.Run(() => CouchbaseService.GetCollection("order")!);
        var ambassadorCollection = await Task.Run(() => CouchbaseService.GetCollection("brandAmbassador")!);
        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { orderCollection, ambassadorCollection }));

        // The signed-in user's assignment, with its employee joined as the Brand Ambassadors list joins it.
        var ambassadorQuery = ambassadorCollection.CreateQuery("select a.id,a.ambassador,a.products,a.startDate,a.endDate,b.* as employee from _.brandAmbassador a left outer join _.employee b on a.ambassador=b.id where a.ambassador=$employeeNo");
        // Binds $employeeNo in the query text to the profile's employee number, so only
        // assignments whose ambassador field equals it are returned.
        ambassadorQuery.Parameters.SetString("employeeNo", CurrentUserProfile?.EmployeeNo);
        // Only the first result is used when several assignments match; no match leaves
        // BrandAmbassador null.
        BrandAmbassador = ambassadorQuery.Execute().AllResults()?.ToCObjects<BrandAmbassador>().FirstOrDefault();
        // Falls back to an empty list, so Contains in RefreshChart is false for every order rather
        // than failing on a null list.
        ProductCodes = BrandAmbassador?.Products?.Select(x => x.ProductCode).ToList() ?? new List<string>();

        // Orders with their market, and their product joined with its lookups (sizes and brands are read from it).
        // A user with no assignment has no orders to show, so the page stays without figures.
        var orders = new List<Order>();
        if (BrandAmbassador != null)
        {
            // Reads every order in the collection, with no filter by user, country or date;
            // RefreshChart applies those filters later. Left outer joins keep orders whose
            // product, customer, employee or market is missing.
            var orderResults = orderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id").Execute().AllResults();
            // An empty result keeps the empty list instead of converting the result set.
            orders = orderResults.Count > 0 ? orderResults.ToCObjects<Order>().ToList() : orders;
            // Inner joins drop any product lacking a matching brand, size, category or unit row.
            // The left join on inventory, with group by a.id, sums inventory quantity per product
            // while keeping products that have no stock rows.
            var productResults = orderCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
            var products = productResults.Count > 0 ? productResults.ToCObjects<Product>().ToList() : new List<Product>();
            // Links each order to its product by a linear search of the product list, so the cost
            // grows with orders × products. An order whose code matches no product gets a null
            // Product.
            foreach (var order in orders)
            {
                order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode);
            }
        }
        // AsQueryable wraps the list, so every later query on Orders still runs in memory.
        Orders = orders.AsQueryable();

        // Builds the figures before base initialization finishes, so they exist by the render that
        // follows.
        await RefreshChart();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Product codes from the ambassador's assignment. Only orders for these codes reach OrderList.
    /// </summary>
    List<string> ProductCodes { get; set; }
    /// <summary>
    /// Rebuilds OrderList and every grouped list from Orders using the current StartValue and
    /// EndValue. It awaits each grouping in turn on a thread-pool thread and requests a render at
    /// the end. With no assignment, Orders is empty, so the predicate, which reads BrandAmbassador,
    /// never runs. If either date is null, every row is rejected and all lists come out empty. The
    /// end bound is the day after EndValue's date and is exclusive: an end of 31 Dec gives a bound
    /// of 1 Jan 00:00, so every order on 31 Dec counts.
    /// </summary>
    private async Task RefreshChart()
    {
        // Orders is materialized with ToList before filtering, so every order is loaded and the
        // predicate runs in memory. A null Product on any order throws here, and orders with no
        // Market are left out.
        OrderList = Orders.ToList().Where(w => w.Market != null && w.Market.Country == BrandAmbassador.Employee.Country &&
        this.ProductCodes.Contains(w.Product.Code) &&
                                               (StartValue.HasValue && w.OrderDate.DateTime >= StartValue.Value) &&
                                               (EndValue.HasValue && w.OrderDate.DateTime < EndValue.Value.Date.AddDays(1)))
                                .Select(x => new OrdersStat
                                {
                                    Id = x.Id.ToString(),
                                    OrderNo = x.OrderNo,
                                    OrderDate = x.OrderDate,
                                    Code = x.Product.Code,
                                    Product = x.Product.Name,
                                    Size = x.Product.SizeName,
                                    Brand = x.Product.BrandName,
                                    Country = x.Market != null ? x.Market.Country : "",
                                    Region = x.Market != null ? x.Market.Region : "",
                                    Market = x.Market != null ? x.Market.Name : "",
                                    Price = x.Price,
                                    Qty = x.Qty,
                                    QtyDelivered = x.QtyDelivered,
                                    Discount = x.Discount,
                                    SubTotal = x.Total,
                                    Status = x.Status,
                                    SaleType = x.SaleType,
                                    ImageUrl = x.Product.ImageUrl
                                }).ToList();

        // Groups on an anonymous type whose equality is by value, so rows with the same country
        // string fall into one group. Sum over double? skips nulls and returns 0 rather than null,
        // so the .Value calls here and in the later groupings do not throw.
        SalesByCountries = await Task.Run(() => OrderList.GroupBy(g => new
        {
            g.Country
        })
                              .Select(s => new SalesByCountry { Country = s.Key.Country, Total = s.Sum(x => x.Total).Value }).ToList());

        // Same grouping as countries but on Region. Rows whose market had no region fall into one
        // group keyed by null.
        SalesByRegions = await Task.Run(() => OrderList.GroupBy(g => new
        {
            g.Region
        })
                       .Select(s => new SalesByRegion { Region = s.Key.Region, Total = s.Sum(x => x.Total).Value }).ToList());

        // Groups by the market name copied into OrdersStat.Market. Distinct markets that share a
        // name therefore share one bar.
        SalesByMarkets = await Task.Run(() => OrderList.GroupBy(g => new
        {
            g.Market
        })
                      .Select(s => new SalesByMarket { Market = s.Key.Market, Total = s.Sum(x => x.Total).Value }).ToList());


        // The total of all filtered rows. It is the denominator for each size's Perc and is 0 when
        // OrderList is empty.
        var sumTotal = OrderList.Sum(x => x.Total);

        // Perc = size sum × 100 / overall sum, rounded through decimal to two places. For example,
        // 250 of 1000 gives 25.00 and 1 of 3 gives 33.33. A zero overall sum gives 0 instead of
        // dividing by zero.
        SalesBySizes = await Task.Run(() => OrderList.GroupBy(g => new
        {
            g.Size,
        })
                              .Select(s => new SalesBySize
                              {
                                  Size = s.Key.Size,
                                  Total = s.Sum(x => x.Total).Value,
                                  Perc = sumTotal.Value == 0 ? 0 : (double)Math.Round((decimal)(s.Sum(c => c.Total.Value) * 100 / sumTotal.Value), 2)
                              }).ToList());

        // Name, brand, size and image come from the group's first row. All rows of one code carry
        // the same Product, because orders were matched to products by that code.
        ProductStats = await Task.Run(() => OrderList.GroupBy(g => new
        {
            g.Code
        })
                             .Select(s => new ProductStat { Code = s.Key.Code, Name = s.FirstOrDefault().Product, Brand = s.FirstOrDefault().Brand, Size = s.FirstOrDefault().Size, ImageUrl = s.FirstOrDefault().ImageUrl, Total = s.Sum(x => x.Total).Value, Qty = s.Sum(x => x.Qty) }).ToList());

        // Groups by month, year and size, taken from the offset's own clock. For example, orders
        // of size 5G on 3 Mar and 20 Mar of one year form one point with Period 1 Mar and their
        // summed Total.
        SalesBySizesLine = await Task.Run(() => OrderList.GroupBy(g => new
        {
            g.OrderDate.Month,
            g.OrderDate.Year,
            g.Size,
        })
                             .Select(s => new SalesBySizeLine
                             {
                                 Size = s.Key.Size,
                                 Period = new DateTime(s.Key.Year, s.Key.Month, 1),
                                 Total = s.Sum(x => x.Total).Value
                             }).ToList());

        // Requests a render once all lists are rebuilt. This is needed on the initialization path,
        // where no event callback triggers one.
        StateHasChanged();

    }


    private async void RealmChanged(object sender, EventArgs eventArgs)
    {
        await RefreshChart();

    }

    /// <summary>
    /// Bound to the Refresh button. It recomputes from the orders loaded at initialization and
    /// issues no new query.
    /// </summary>
    private async Task Refresh()
    {
        await RefreshChart();
    }

    public void Dispose()
    {
    }
    /// <summary>
    /// Receives the picker's new range. Either end may be null, which leaves every list empty on
    /// the recompute.
    /// </summary>
    private async Task onChange(RangePickerEventArgs<DateTimeOffset?> args)
    {
        StartValue = args.StartDate;
        EndValue = args.EndDate;

        await RefreshChart();
    }

    /// <summary>
    /// Builds the markup by hand with RenderTreeBuilder. Each sequence number must stay fixed for
    /// its call site so the diff can match frames between renders, and numbering restarts at 0
    /// inside every RenderFragment lambda because each fragment has its own frame list. The layout
    /// is a header, a toolbar, a row with the size pie and the country/region/market tabs, and a
    /// row with the products table and the size line chart.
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
            "<h1 class=\"text-dark fw-bolder my-1 fs-2\">Dashboard <small class=\"text-muted fs-6 fw-normal ms-1\"></small></h1>" +
            "<ul class=\"breadcrumb fw-bold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"/\" class=\"text-muted\">Home</a></li>" +
            "<li class=\"breadcrumb-item text-dark\">Dashboard</li></ul></div>");
        // TopWrapper is placed in the header container next to the title block.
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

        // Date range and refresh toolbar
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "d-flex d-flex-row justify-content-end gap-5 mb-10");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "w-100 w-sm-50 w-xl-25 e-bigger");
        // StrictMode keeps the typed value within Min and Max, which OnInitializedAsync sets.
        builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(21);
        // Placeholder shows while no range is chosen. StartDate and EndDate are read from the
        // page's current values on every render.
        builder.AddComponentParameter(22, "Placeholder", "Choose a Range");
        builder.AddComponentParameter(23, "StrictMode", true);
        builder.AddComponentParameter(24, "StartDate", StartValue);
        builder.AddComponentParameter(25, "EndDate", EndValue);
        builder.AddComponentParameter(26, "Min", MinDate);
        builder.AddComponentParameter(27, "Max", MaxDate);
        // The picker's child content carries its event hookup and its preset list, built in this
        // nested fragment.
        builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(picker =>
        {
            picker.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(0);
            // An EventCallback created with this page as receiver re-renders the page after
            // onChange finishes.
            picker.AddComponentParameter(1, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onChange));
            picker.CloseComponent();
            picker.OpenComponent<DateRangePickerPresets>(2);
            picker.AddComponentParameter(3, "ChildContent", (RenderFragment)(presets =>
            {
                // Six fixed presets; the preset boundary values are read from inherited members on
                // each render.
                BuildPreset(presets, "Today", Today, Today);
                BuildPreset(presets, "This Week", WeekStart, WeekEnd);
                BuildPreset(presets, "This Month", MonthStart, MonthEnd);
                BuildPreset(presets, "Last Month", LastMonthStart, LastMonthEnd);
                BuildPreset(presets, "This Year", YearStart, YearEnd);
                BuildPreset(presets, "Last Year", LastYearStart, LastYearEnd);
            }));
            picker.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(29, "button");
        builder.AddAttribute(30, "type", "button");
        builder.AddAttribute(31, "class", "btn btn-light-primary");
        // A button click runs Refresh, and the EventCallback re-renders the page afterwards.
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
        builder.AddMarkupContent(33, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>Refresh");
        builder.CloseElement();
        builder.CloseElement();

        // First row: sizes pie and country/region/market bars
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "row g-5 g-xl-10");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "col-xl-4 mb-md-5 mb-xl-10");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "card h-md-100");
        builder.AddMarkupContent(40, "<div class=\"card-header position-relative py-0 border-bottom-1\"><div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales Performace - Sizes</h3></div></div>");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "card-body pb-0");
        // A pie of SalesBySizes. Each slice is a size and its y value is Perc, so slices show
        // percentage shares rather than totals.
        builder.OpenComponent<SfAccumulationChart>(43);
        builder.AddComponentParameter(44, "EnableBorderOnMouseMove", false);
        builder.AddComponentParameter(45, "EnableAnimation", true);
        builder.AddComponentParameter(46, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<AccumulationChartTooltipSettings>(0);
            chart.AddComponentParameter(1, "Header", "");
            // ${point.x} and ${point.y} are chart placeholders for the slice's size and its Perc
            // value.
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
                seriesCollection.AddComponentParameter(1, "DataSource", (IEnumerable<object>)SalesBySizes);
                seriesCollection.AddComponentParameter(2, "XName", "Size");
                seriesCollection.AddComponentParameter(3, "YName", "Perc");
                seriesCollection.AddComponentParameter(4, "Radius", "60%");
                seriesCollection.AddComponentParameter(5, "Name", "Browser");
                seriesCollection.AddComponentParameter(6, "StartAngle", 30d);
                seriesCollection.AddComponentParameter(7, "InnerRadius", "0%");
                // Pulls the first slice (index 0) out from the pie by ExplodeOffset.
                seriesCollection.AddComponentParameter(8, "ExplodeIndex", 0d);
                seriesCollection.AddComponentParameter(9, "Explode", true);
                seriesCollection.AddComponentParameter(10, "ExplodeOffset", "10%");
                seriesCollection.AddComponentParameter(11, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<AccumulationDataLabelSettings>(0);
                    series.AddComponentParameter(1, "Visible", true);
                    series.AddComponentParameter(2, "Name", "Total");
                    series.AddComponentParameter(3, "Format", "N1");
                    // Data labels sit outside the slices in N1 format, one decimal.
                    series.AddComponentParameter(4, "Position", Syncfusion.Blazor.Charts.AccumulationLabelPosition.Outside);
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
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "col-xl-8 mb-md-5 mb-xl-10");
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "card h-md-100");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "card-header position-relative py-0 border-bottom-1");
        builder.OpenElement(53, "h3");
        builder.AddAttribute(54, "class", "card-title text-gray-800 fw-bold");
        builder.AddContent(55, "Sales Performace - ");
        // The header text follows whichever tab was clicked last.
        builder.AddContent(56, CountryTab);
        builder.CloseElement();
        builder.OpenElement(57, "ul");
        builder.AddAttribute(58, "class", "nav nav-stretch nav-pills nav-pills-custom d-flex mt-4");
        builder.AddAttribute(59, "role", "tablist");

        builder.OpenElement(60, "li");
        builder.AddAttribute(61, "class", "nav-item p-0 ms-0");
        builder.AddAttribute(62, "role", "presentation");
        builder.OpenElement(63, "a");
        builder.AddAttribute(64, "class", "nav-link btn btn-color-gray-500 flex-center px-3 active");
        // The click only updates CountryTab; switching the visible pane is done by Bootstrap
        // through data-bs-toggle and href, which target the pane ids below.
        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { CountryTab = "Country"; }));
        builder.AddAttribute(66, "data-kt-timeline-widget-4", "tab");
        builder.AddAttribute(67, "data-bs-toggle", "tab");
        builder.AddAttribute(68, "href", "#kt_timeline_widget_4_tab_country");
        builder.AddAttribute(69, "aria-selected", "true");
        builder.AddAttribute(70, "role", "tab");
        builder.AddMarkupContent(71, "<span class=\"nav-text fw-semibold fs-4 mb-3\">Country</span><span class=\"bullet-custom position-absolute z-index-2 w-100 h-1px top-100 bottom-n100 bg-primary rounded\"></span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(72, "li");
        builder.AddAttribute(73, "class", "nav-item p-0 ms-0");
        builder.AddAttribute(74, "role", "presentation");
        builder.OpenElement(75, "a");
        builder.AddAttribute(76, "class", "nav-link btn btn-color-gray-500 flex-center px-3");
        builder.AddAttribute(77, "data-kt-timeline-widget-4", "tab");
        builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { CountryTab = "Region/State"; }));
        builder.AddAttribute(79, "data-bs-toggle", "tab");
        builder.AddAttribute(80, "href", "#kt_timeline_widget_4_tab_region");
        builder.AddAttribute(81, "aria-selected", "false");
        builder.AddAttribute(82, "role", "tab");
        builder.AddAttribute(83, "tabindex", "-1");
        builder.AddMarkupContent(84, "<span class=\"nav-text fw-semibold fs-4 mb-3\">Region/State</span><span class=\"bullet-custom position-absolute z-index-2 w-100 h-1px top-100 bottom-n100 bg-primary rounded\"></span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(85, "li");
        builder.AddAttribute(86, "class", "nav-item p-0 ms-0");
        builder.AddAttribute(87, "role", "presentation");
        builder.OpenElement(88, "a");
        builder.AddAttribute(89, "class", "nav-link btn btn-color-gray-500 flex-center px-3");
        builder.AddAttribute(90, "data-kt-timeline-widget-4", "tab");
        builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { CountryTab = "Market"; }));
        builder.AddAttribute(92, "data-bs-toggle", "tab");
        builder.AddAttribute(93, "href", "#kt_timeline_widget_4_tab_market");
        builder.AddAttribute(94, "aria-selected", "false");
        builder.AddAttribute(95, "role", "tab");
        builder.AddAttribute(96, "tabindex", "-1");
        builder.AddMarkupContent(97, "<span class=\"nav-text fw-semibold fs-4 mb-3\">Market</span><span class=\"bullet-custom position-absolute z-index-2 w-100 h-1px top-100 bottom-n100 bg-primary rounded\"></span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "card-body pb-0");
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "tab-content");

        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "tab-pane blockui active show");
        builder.AddAttribute(104, "id", "kt_timeline_widget_4_tab_country");
        builder.AddAttribute(105, "role", "tabpanel");
        builder.AddAttribute(106, "aria-labelledby", "country-tab");
        builder.AddAttribute(107, "data-kt-timeline-widget-4-blockui", "true");
        builder.AddAttribute(108, "style");
        // The country chart passes no y format, so its axis uses the chart default; the region and
        // market charts pass N2.
        BuildSalesChart(builder, (IEnumerable<object>)SalesByCountries, "Country", null);
        builder.CloseElement();

        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "tab-pane blockui");
        builder.AddAttribute(111, "id", "kt_timeline_widget_4_tab_region");
        builder.AddAttribute(112, "role", "tabpanel");
        builder.AddAttribute(113, "aria-labelledby", "region-tab");
        builder.AddAttribute(114, "data-kt-timeline-widget-4-blockui", "true");
        builder.AddAttribute(115, "style");
        BuildSalesChart(builder, (IEnumerable<object>)SalesByRegions, "Region", "N2");
        builder.CloseElement();

        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "tab-pane blockui");
        builder.AddAttribute(118, "id", "kt_timeline_widget_4_tab_market");
        builder.AddAttribute(119, "role", "tabpanel");
        builder.AddAttribute(120, "aria-labelledby", "market-tab");
        builder.AddAttribute(121, "data-kt-timeline-widget-4-blockui", "true");
        builder.AddAttribute(122, "style");
        BuildSalesChart(builder, (IEnumerable<object>)SalesByMarkets, "Market", "N2");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Second row: products table and sizes comparison
        builder.OpenElement(123, "div");
        builder.AddAttribute(124, "class", "row g-5 g-xl-10");

        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "col-xl-5");
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "class", "card h-md-75");
        builder.AddMarkupContent(129, "<div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales By Products</h3></div>");
        builder.OpenElement(130, "div");
        builder.AddAttribute(131, "class", "card-body pb-0 card-scroll h-100");
        // ProductStats is null until the first RefreshChart completes, and the first render can
        // come before that. Without this check, OrderByDescending would fail on null.
        if (ProductStats != null)
        {
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "table-responsive");
            builder.OpenElement(134, "table");
            builder.AddAttribute(135, "class", "table table-row-dashed align-middle gs-0 gy-3 my-0");
            builder.AddMarkupContent(136,
                "<thead><tr class=\"fs-7 fw-bold text-gray-500 border-bottom-0\">" +
                "<th class=\"p-0 pb-3 min-w-175px text-start\">ITEM</th>" +
                "<th class=\"p-0 pb-3 min-w-50px text-start\">SIZE</th>" +
                "<th class=\"p-0 pb-3 min-w-100px text-end\">QTY SOLD</th>" +
                "<th class=\"p-0 pb-3 min-w-100px text-end\">TOTAL SALES</th></tr></thead>");
            builder.OpenElement(137, "tbody");
            // Rows are listed from highest to lowest total sales; a tie keeps the grouped order,
            // since OrderByDescending is stable.
            foreach (var c in ProductStats.OrderByDescending(x => x.Total))
            {
                builder.OpenElement(138, "tr");
                builder.OpenElement(139, "td");
                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "class", "d-flex align-items-center");
                builder.OpenElement(142, "div");
                builder.AddAttribute(143, "class", "symbol symbol-50px me-3");
                builder.OpenElement(144, "img");
                builder.AddAttribute(145, "src", c.ImageUrl);
                builder.AddAttribute(146, "class");
                builder.AddAttribute(147, "alt");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(148, "div");
                builder.AddAttribute(149, "class", "d-flex justify-content-start flex-column");
                builder.OpenElement(150, "a");
                builder.AddAttribute(151, "href", "#");
                builder.AddAttribute(152, "class", "text-gray-800 fw-bold text-hover-primary mb-1 fs-6");
                builder.AddContent(153, c.Name);
                builder.CloseElement();
                builder.OpenElement(154, "span");
                builder.AddAttribute(155, "class", "text-gray-500 fw-semibold d-block fs-7");
                builder.AddContent(156, c.Brand);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(157, "td");
                builder.AddAttribute(158, "class", "pe-0");
                builder.OpenElement(159, "span");
                builder.AddAttribute(160, "class", "text-gray-600 fw-bold fs-6");
                builder.AddContent(161, c.Size);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(162, "td");
                builder.AddAttribute(163, "class", "text-end pe-0");
                builder.OpenElement(164, "span");
                builder.AddAttribute(165, "class", "badge badge-light-primary fs-base");
                builder.AddContent(166, c.Qty);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(167, "td");
                builder.AddAttribute(168, "class", "text-end pe-0");
                builder.OpenElement(169, "span");
                builder.AddAttribute(170, "class", "text-gray-600 fw-bold fs-6");
                // "N" formats with group separators and two decimals in the current culture.
                builder.AddContent(171, c.Total.ToString("N"));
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

        builder.OpenElement(172, "div");
        builder.AddAttribute(173, "class", "col-xl-7");
        builder.OpenElement(174, "div");
        builder.AddAttribute(175, "class", "card h-md-100");
        builder.AddMarkupContent(176, "<div class=\"card-header position-relative py-0 border-bottom-1\"><h3 class=\"card-title text-gray-800 fw-bold\">Sales - Sizes Comparison</h3></div>");
        builder.OpenElement(177, "div");
        builder.AddAttribute(178, "class", "card-body pb-0");
        // Skips the chart while SalesBySizesLine is still null, because BuildSizeLineSeries
        // filters it.
        if (SalesBySizesLine != null)
        {
            builder.OpenComponent<SfChart>(179);
            builder.AddComponentParameter(180, "ChildContent", (RenderFragment)(chart =>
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
                // DateTimeCategory gives each distinct Period its own category labelled by month
                // abbreviation. A range spanning two years therefore shows a separate label for
                // the same month in each year.
                chart.AddComponentParameter(3, "ValueType", Syncfusion.Blazor.Charts.ValueType.DateTimeCategory);
                chart.AddComponentParameter(4, "Format", "MMM");
                chart.AddComponentParameter(5, "EdgeLabelPlacement", Syncfusion.Blazor.Charts.EdgeLabelPlacement.Shift);
                chart.AddComponentParameter(6, "ChildContent", (RenderFragment)(axis =>
                {
                    axis.OpenComponent<ChartAxisMajorGridLines>(0);
                    axis.AddComponentParameter(1, "Width", 0d);
                    axis.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartPrimaryYAxis>(7);
                chart.AddComponentParameter(8, "Title", "Total Sales");
                chart.AddComponentParameter(9, "IntervalType", Syncfusion.Blazor.Charts.IntervalType.Auto);
                // Asks for y-axis ticks every 1000 units of sales.
                chart.AddComponentParameter(10, "Interval", 1000d);
                chart.AddComponentParameter(11, "ChildContent", (RenderFragment)(axis =>
                {
                    axis.OpenComponent<ChartAxisLineStyle>(0);
                    axis.AddComponentParameter(1, "Width", 0d);
                    axis.CloseComponent();
                    axis.OpenComponent<ChartAxisMajorTickLines>(2);
                    axis.AddComponentParameter(3, "Width", 0d);
                    axis.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartTooltipSettings>(12);
                chart.AddComponentParameter(13, "Enable", true);
                chart.CloseComponent();

                chart.OpenComponent<ChartSeriesCollection>(14);
                chart.AddComponentParameter(15, "ChildContent", (RenderFragment)(seriesCollection =>
                {
                    // Only the sizes "25G" and "5G" are drawn as lines. Rows of any other size in
                    // SalesBySizesLine stay off this chart.
                    BuildSizeLineSeries(seriesCollection, "25G", 7d, Syncfusion.Blazor.Charts.ChartShape.Circle);
                    BuildSizeLineSeries(seriesCollection, "5G", 6d, Syncfusion.Blazor.Charts.ChartShape.Rectangle);
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartLegendSettings>(16);
                chart.AddComponentParameter(17, "EnableHighlight", true);
                chart.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Adds one picker preset with a label and start and end dates. It always uses sequence numbers
    /// 0 to 3 within the builder it is given.
    /// </summary>
    private static void BuildPreset(RenderTreeBuilder builder, string label, DateTime start, DateTime end)
    {
        builder.OpenComponent<DateRangePickerPreset>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Start", start);
        builder.AddComponentParameter(3, "End", end);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws a column chart of Total against the given category property and serves all three tabs.
    /// A null yFormat omits the Format parameter so the chart's default label format applies; xName
    /// must match a property of the row type in dataSource.
    /// </summary>
    private static void BuildSalesChart(RenderTreeBuilder builder, IEnumerable<object> dataSource, string xName, string yFormat)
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
            chart.AddComponentParameter(3, "ValueType", Syncfusion.Blazor.Charts.ValueType.Category);
            // Interval 1 labels every category, and Trim shortens long labels instead of rotating
            // them, since LabelRotation is 0.
            chart.AddComponentParameter(4, "Interval", 1d);
            chart.AddComponentParameter(5, "LabelIntersectAction", Syncfusion.Blazor.Charts.LabelIntersectAction.Trim);
            chart.AddComponentParameter(6, "LabelRotation", 0d);
            chart.CloseComponent();

            chart.OpenComponent<ChartPrimaryYAxis>(7);
            chart.AddComponentParameter(8, "Title", "Total Sales");
            chart.AddComponentParameter(9, "IntervalType", Syncfusion.Blazor.Charts.IntervalType.Auto);
            if (yFormat != null)
            {
                chart.AddComponentParameter(10, "Format", yFormat);
            }
            // Axis ticks every 1000 units of sales, as on the line chart.
            chart.AddComponentParameter(11, "Interval", 1000d);
            chart.CloseComponent();

            chart.OpenComponent<ChartSeriesCollection>(12);
            chart.AddComponentParameter(13, "ChildContent", (RenderFragment)(seriesCollection =>
            {
                seriesCollection.OpenComponent<ChartSeries>(0);
                seriesCollection.AddComponentParameter(1, "TooltipMappingName", "MappingName");
                seriesCollection.AddComponentParameter(2, "DataSource", dataSource);
                seriesCollection.AddComponentParameter(3, "XName", xName);
                // Every row type passed here exposes Total, so the y value is always the summed
                // sales.
                seriesCollection.AddComponentParameter(4, "YName", "Total");
                seriesCollection.AddComponentParameter(5, "ColumnSpacing", 0.2);
                seriesCollection.AddComponentParameter(6, "Type", Syncfusion.Blazor.Charts.ChartSeriesType.Column);
                seriesCollection.AddComponentParameter(7, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<ChartMarker>(0);
                    series.AddComponentParameter(1, "ChildContent", (RenderFragment)(marker =>
                    {
                        marker.OpenComponent<ChartDataLabel>(0);
                        // The top-positioned data labels are configured but hidden.
                        marker.AddComponentParameter(1, "Visible", false);
                        marker.AddComponentParameter(2, "Position", Syncfusion.Blazor.Charts.LabelPosition.Top);
                        marker.AddComponentParameter(3, "ChildContent", (RenderFragment)(label =>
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

            chart.OpenComponent<ChartLegendSettings>(14);
            chart.AddComponentParameter(15, "Visible", true);
            chart.AddComponentParameter(16, "EnableHighlight", true);
            chart.CloseComponent();

            chart.OpenComponent<ChartTooltipSettings>(17);
            // The tooltip is shared, so hovering a category shows every series' value at that
            // point together.
            chart.AddComponentParameter(18, "Header", "<b>${point.tooltip}</b>");
            chart.AddComponentParameter(19, "Enable", true);
            chart.AddComponentParameter(20, "Shared", true);
            chart.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one line series for a single size. The Where filter is an exact, case-sensitive string
    /// match and is evaluated lazily when the chart reads the data.
    /// </summary>
    private void BuildSizeLineSeries(RenderTreeBuilder builder, string size, double markerSize, Syncfusion.Blazor.Charts.ChartShape shape)
    {
        builder.OpenComponent<ChartSeries>(0);
        // The filter binds to whatever list SalesBySizesLine holds at render time. A later
        // RefreshChart replaces the list, and the next render rebinds the series to it.
        builder.AddComponentParameter(1, "DataSource", (IEnumerable<object>)SalesBySizesLine.Where(x => x.Size == size));
        builder.AddComponentParameter(2, "Name", size);
        builder.AddComponentParameter(3, "XName", "Period");
        builder.AddComponentParameter(4, "Width", 2d);
        builder.AddComponentParameter(5, "Opacity", 1d);
        builder.AddComponentParameter(6, "YName", "Total");
        builder.AddComponentParameter(7, "Type", Syncfusion.Blazor.Charts.ChartSeriesType.Line);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(series =>
        {
            series.OpenComponent<ChartMarker>(0);
            series.AddComponentParameter(1, "Visible", true);
            // Width and height both take markerSize, so markers stay square: 7 units for 25G
            // circles and 6 for 5G rectangles.
            series.AddComponentParameter(2, "Width", markerSize);
            series.AddComponentParameter(3, "Height", markerSize);
            series.AddComponentParameter(4, "IsFilled", true);
            series.AddComponentParameter(5, "Shape", shape);
            series.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
