/*
 * Builds a monthly closing-stock pivot for one chosen year from locally stored product and
 * inventory-adjustment documents. On initialization the page opens two Couchbase Lite collections
 * and starts replication. It then runs one SQL++ query per collection into in-memory lists and
 * calls GetReport, which turns those lists into PivotStock1 rows for the year held in DateValue.
 * BuildRenderTree draws a header, a filter dropdown, an export menu and a Syncfusion pivot bound
 * to PivotStocks; the export and filter handlers work through the pivot reference it captures. The
 * filter controls edit entries of the shared FilterSettings list, chosen by selectedIndex, and
 * Apply rebuilds the rows before handing that list to the pivot.
 */
using System.IO;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Shared;
using ALLALIO.RCLComponent.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.PivotView;
using System.Linq.Expressions;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.PdfExport;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace ALLALIO.RCLComponent.Pages.Reports.Stock
{
    /// <summary>
    /// The component has no markup; it is written as a plain class that overrides BuildRenderTree,
    /// and it is reached at the route given below.
    /// </summary>
    [Authorize]
    [Route("/report/stock/stockreporthistory")]
    public class StockReportHistory : PageBase, IDisposable
    {
        /// <summary>
        /// Set by the component reference capture at the end of RenderPivot, so it stays null until
        /// the pivot has rendered once. The export methods, Applyfilter and ResetFilter all
        /// dereference it, so they depend on that first render having happened.
        /// </summary>
        private SfPivotView<PivotStock1> PivotView { get; set; }

        public ChartSeriesType ChartType = ChartSeriesType.Line;
        /// <summary>
        /// The values shown as checked in the Members multiselect. ChangeField reloads them from
        /// the filter setting of the newly selected field, so switching fields shows that field's
        /// earlier picks.
        /// </summary>
        private string[] selectedItems;
        private string selectedField;
        /// <summary>
        /// Holds "Include" or "Exclude" from typeData through the dropdown binding. ChangeField and
        /// ChangeOrder map any other value, including the initial null, to FilterType.Exclude.
        /// </summary>
        private string selectedType;
        /// <summary>
        /// Index into FilterSettings: 0 is the product filter and 1 is the size filter, matching
        /// the order of dropDownData. ChangeField sets it to 1 only for "Size".
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Starts true, so Apply stays disabled until the first Members change, after which
        /// MembersChange recomputes it.
        /// </summary>
        private bool disabled = true;
        private List<String> dropDownData = new List<string>
    {
        "Product",
        "Size",
    };
        private List<String> typeData = new List<string>
    {
        "Include",
        "Exclude",
    };
        /// <summary>
        /// Options for the Members multiselect. GetReport and ChangeField refill it with either the
        /// distinct product names or sizeData.
        /// </summary>
        private List<string> memberData = new();
        /// <summary>
        /// Distinct sizes from the current rows. It is cached here so that ChangeField can offer it
        /// without recomputing.
        /// </summary>
        private List<string> sizeData = new();

        /// <summary>
        /// Both entries start as Exclude with an empty item list, which excludes nothing. The
        /// position matters: index 0 must stay the ProductName filter and index 1 the Size filter,
        /// because every handler reaches them through selectedIndex. The Name values are the
        /// PivotStock1 property names that the pivot uses as fields.
        /// </summary>
        public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting> {
                          new PivotViewFilterSetting { Name = "ProductName", Type = FilterType.Exclude, Items = new string[] {}},
                          new PivotViewFilterSetting { Name = "Size", Type = FilterType.Exclude, Items = new string[] {} }
      };

        private string collectionName = PVdb.Product.Name;

        public List<PdfHeaderFooterContent> HeaderContent = new List<PdfHeaderFooterContent>();

        /// <summary>
        /// Filled once in OnInitializedAsync. GetReport reuses it on every run, so Refresh and
        /// Apply never re-read the database.
        /// </summary>
        private IList<Product> Products { get; set; }

        /// <summary>
        /// Filled once in OnInitializedAsync, like Products. GetReport filters it by year and month
        /// on each run.
        /// </summary>
        private IList<InventoryAdjustment> InventoryAdjustments { get; set; }
        /// <summary>
        /// Null until GetReport first runs, and RenderPivot shows "Loading" while it is null.
        /// GetReport assigns a fresh list on each call.
        /// </summary>
        public List<PivotStock1> PivotStocks { get; set; }
        public DateTimeOffset? StartValue { get; set; }
        public DateTimeOffset? EndValue { get; set; }
        /// <summary>
        /// Only the year part is read, by GetReport, the exports and the chart title. It starts at
        /// the current date, so the first report covers the current year.
        /// </summary>
        public DateTime? DateValue { get; set; } = DateTime.Now;
        private Collection ProductCollection { get; set; }
        private Collection InventoryCollection { get; set; }

        /// <summary>
        /// One pivot row: a product and size in one month, with the quantity taken from that
        /// month's latest adjustment. Month holds the abbreviated month name in the current
        /// culture. The pivot uses Month as its columns and ProductName and Size as its rows.
        /// </summary>
        public class PivotStock1
        {
            public string Year { get; set; }
            public string Month { get; set; }
            public string ProductName { get; set; }
            public string Size { get; set; }
            public string Unit { get; set; }
            public int Qty { get; set; }
        }

        public class DropDownData
        {
            public string Name { get; set; }
            public ChartSeriesType Value { get; set; }
        }

        List<DropDownData> ChartTypes = new List<DropDownData> {
        new DropDownData { Name = "Line", Value = ChartSeriesType.Line },
        new DropDownData { Name = "Pie", Value = ChartSeriesType.Pie },
        new DropDownData { Name = "Column", Value = ChartSeriesType.Column },
        new DropDownData{Name="Area",Value=ChartSeriesType.Area }
        };

        /// <summary>
        /// Passed as the pivot's Toolbar parameter in RenderPivot.
        /// </summary>
        public List<ToolbarItems> PivotToolbar = new List<ToolbarItems>()
        {
        ToolbarItems.NewConditionalFormatting,ToolbarItems.ConditionalFormatting,ToolbarItems.DrillThrough,
        ToolbarItems.ExcelExport, ToolbarItems.NewFormatting,ToolbarItems.Formatting,
        ToolbarItems.PdfExport, ToolbarItems.NewCalculatedField,ToolbarItems.SubTotal,ToolbarItems.GrandTotal,
        ToolbarItems.FullScreen,ToolbarItems.Grid, ToolbarItems.Chart,
        ToolbarItems.Export,ToolbarItems.SubTotal,ToolbarItems.GrandTotal,
        ToolbarItems.FieldList
        };

        /// <summary>
        /// Opens storage, loads both data sets and builds the first report before the base
        /// initialization runs. Each step needs the previous one: the collections come from the
        /// database, the queries and replication need the collections, and GetReport needs both
        /// loaded lists.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // DateValue starts on today (this year), which GetReport below reads without a check.
            InitPredifinedDateRange();
            // Task.Run moves each storage call off the calling thread, and awaiting each one keeps
            // the calls in order.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            ProductCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection("inventoryAdjustment"));
            // Replication starts before the queries, but the queries read only what is stored
            // locally at that moment. Documents that arrive later appear only after the page
            // initializes again, since nothing else reloads the lists.
            await Task.Run(() => CouchbaseService.StartReplication([ProductCollection, InventoryCollection]));

            // The inner joins to brand, size, category and unit drop any product missing one of
            // those references. The left join to inventory keeps products that have no inventory,
            // and group by a.id gives one row per product with sum(i.qty) as inventoryQty.
            var productQuery = ProductCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
            var productResults = productQuery.Execute().AllResults();
            // An empty result becomes an empty list rather than null, so GetReport can join
            // against Products without a check.
            this.Products = productResults.Count > 0 ? productResults?.ToCObjects<Product>().ToList() : new List<Product>();

            // The left outer joins keep adjustments whose product or employee document is missing;
            // productData and employeeData are simply absent on such rows.
            var inventoryQuery = InventoryCollection.CreateQuery("select a.id,a.refNo,a.adjDate,a.reason,a.description,a.product,p as productData,a.qtyAvailable,a.qtyAdjusted,a.newQty,a.referenceNumber,a.status,a.price,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,e as employeeData,a.adjustmentType,a.batchNo from _.inventoryAdjustment a left outer join _.product p on a.product=p.id left outer join _.employee e on a.employee=e.id");
            var inventoryResults = inventoryQuery.Execute().AllResults();
            InventoryAdjustments = (inventoryResults?.Count > 0) ? inventoryResults?.ToCObjects<InventoryAdjustment>().ToList() : new List<InventoryAdjustment>();

            await GetReport();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Rebuilds PivotStocks from the in-memory lists for DateValue's year. For each month from
        /// the year's first to last adjustment, every product is joined with that month's
        /// adjustments, so each product gets one row per month even with no adjustment. Example:
        /// with 3 products and adjustments falling in March through June, 4 months times 3 products
        /// gives 12 rows. It ends by refreshing the filter member lists.
        /// </summary>
        private async Task GetReport()
        {
            // Reset before the early return, so a year with no adjustments leaves an empty,
            // non-null list and the pivot renders empty instead of showing Loading.
            PivotStocks = new List<PivotStock1>();
            var inventories = InventoryAdjustments.Where(x => x.AdjustmentDate.Year == DateValue.Value.Year).ToList();
            if (inventories.Count == 0)
            {
                return;
            }
            var inventoryDateList = inventories.Select(o => (DateTimeOffset)o.AdjustmentDate).ToList();
            // beginMonth and endMonth are the earliest and latest adjustment timestamps of the
            // year. All of them fall in DateValue's year, so the year test in TakeWhile below
            // holds for those months and the month test ends the sequence.
            var beginMonth = inventoryDateList.Min();
            var endMonth = inventoryDateList.Max();
            // This produces one date per month from beginMonth while its month is on or before
            // endMonth's. With adjustments on 15 Mar and 2 Jun it yields 15 Mar, 15 Apr, 15 May and
            // 15 Jun, so June is shown although 15 Jun is later than 2 Jun. int.MaxValue only serves
            // as an open upper bound, and TakeWhile stops the sequence.
            Enumerable.Range(0, int.MaxValue)
                .Select(offset => beginMonth.AddMonths(offset))
                .TakeWhile(d => d.Year == endMonth.Year && d.Month <= endMonth.Month)
                .ToList()
                .ForEach(x =>
                {
                    // Products is the outer side, so a product with no adjustment in month x still
                    // yields a row. Matches pair product Code with adjustment ProductCode within
                    // month x, the year being already filtered. Among a product's matches the
                    // latest AdjustmentDate wins: with adjustments on 3 Mar and 20 Mar, the 20 Mar
                    // one is kept, and on a tie the first in list order. With no matches
                    // FirstOrDefault returns null without evaluating its predicate. The row's Qty
                    // comes from the view model's NewQty.
                    var result = (
                        (Products).GroupJoin((inventories.Where(w => w.AdjustmentDate.Month == x.Month))
                            , o => o.Code
                            , i => i.ProductCode
                            , (o, i) => new StockReportByDateVM()
                            {
                                StockDate = x.Date,
                                Code = o.Code,
                                Name = o.Name,
                                Size = o.SizeName,
                                Unit = o.UnitName,
                                Qty = o.Qty.Value,
                                Price = o.Price,
                                InventoryAdjustment = i.FirstOrDefault(y => y.AdjustmentDate == i.Max(e => e.AdjustmentDate))
                            })
                        ).Select(s => new PivotStock1()
                        {
                            Month = s.StockDate.ToString("MMM"),
                            ProductName = s.Name,
                            Size = s.Size,
                            Unit = s.Unit,
                            Qty = s.NewQty
                        }).ToList();

                    // Rows from all months collect in one list, which the pivot spreads across
                    // Month columns.
                    PivotStocks.AddRange(result);
                });
            // These member lists feed the filter dropdown. They are rebuilt on every report run,
            // so they only contain names that appear in the current year's rows. memberData
            // follows the selected field.
            sizeData = PivotStocks.Select(x => x.Size).Distinct().ToList();
            memberData = selectedIndex == 1 ? sizeData : PivotStocks.Select(x => x.ProductName).Distinct().ToList();
        }

        /// <summary>
        /// Exports the pivot to PDF through SaveFile. The export menu passes false for "Export as
        /// PDF" and true for "Export All as PDF", and the flag is handed to ExportToPdfAsync as its
        /// second argument.
        /// </summary>
        public async Task ExportPDF(bool withChart)
        {
            try
            {
                // The header band is 50 units tall, with the title at Y 5 and the period line at Y
                // 30 below it. FileName is also reused to name the saved file.
                PdfExportProperties pdfExportProperties = new PdfExportProperties()
                {
                    FileName = "Stock Closing Report",
                    Header = new PdfHeader()
                    {
                        FromTop = 0,
                        Height = 50,
                        Contents = new List<PdfHeaderFooterContent>()
                        {
                            new PdfHeaderFooterContent()
                            {
                                Type=Syncfusion.Blazor.Grids.ContentType.Text,
                                Value="Stock Closing Report",
                                Position=new PdfPosition(){X=0,Y=5},
                                Style=new PdfContentStyle(){ TextBrushColor="#000000",FontSize=13 }
                            },
                            new PdfHeaderFooterContent()
                            {
                                Type=Syncfusion.Blazor.Grids.ContentType.Text,
                                Value="Period:" + DateValue.Value.Year + "",
                                Position=new PdfPosition(){X=0,Y=30},
                                Style=new PdfContentStyle(){ TextBrushColor="#000000",FontSize=10 }
                            }
                        }
                    },
                    PageOrientation = Syncfusion.Blazor.Grids.PageOrientation.Portrait,
                    IncludeHeaderRow = true,
                    IncludeTemplateColumn = true,
                };

                // The stream from the export is disposed once SaveFile.Save has finished with it.
                using (MemoryStream memoryStream = await PivotView.ExportToPdfAsync(pdfExportProperties, withChart, true))
                {
                    await SaveFile.Save($"{pdfExportProperties.FileName}.pdf", memoryStream);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// ExportToChartAsync returns the PNG image as a base64 string, which is decoded into a
        /// stream and saved as "Closing Stock Chart.png".
        /// </summary>
        public async Task ExportChart()
        {
            try
            {
                string chartFileName = "Closing Stock Chart";
                string chartExcelBase64 = await PivotView.ExportToChartAsync(Syncfusion.Blazor.Charts.ExportType.PNG, fileName: chartFileName, allowDownload: true);
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(chartExcelBase64)))
                {
                    await SaveFile.Save($"{chartFileName}.png", memoryStream);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds a two-row title header and hands the whole export to the pivot's
        /// ExportToExcelAsync, so SaveFile is not called here.
        /// </summary>
        public async Task ExportExcel()
        {
            ExcelExportProperties excelProperties = new ExcelExportProperties();
            ExcelHeader excelHeader = new ExcelHeader();
            ExcelFooter excelFooter = new ExcelFooter();

            // Reserves the two rows above the pivot table that the rows defined below fill.
            excelHeader.HeaderRows = 2;
            List<ExcelRow> headerRows = new List<ExcelRow>()
            {
                new ExcelRow()
                {
                    Index = 1,
                    Cells = new List<ExcelCell>()
                    {
                        new ExcelCell()
                        {
                            Index = 1,
                            RowSpan = 1,
                            ColSpan = 11,
                            Value = "Closing Stock Report",
                            Style = new ExcelStyle() {FontColor ="#000000", Bold= true, FontSize=20 ,Italic=true,HAlign = ExcelHorizontalAlign.Center }
                        }
                    }
                },
                new ExcelRow()
                {
                    Index = 2,
                    Cells = new List<ExcelCell>()
                    {
                        new ExcelCell()
                        {
                            Index = 2,
                            RowSpan = 1,
                            ColSpan = 11,
                            Value ="Period:" + DateValue.Value.Year + "",
                            Style = new ExcelStyle() {FontColor = "#000000", Bold= true,FontSize=14, Italic=true, HAlign = ExcelHorizontalAlign.Center}
                        }
                    }
                }
            };

            excelHeader.Rows = headerRows;

            excelProperties.FileName = $"Closing Stock Report";
            excelProperties.Header = excelHeader;

            await PivotView.ExportToExcelAsync(false, excelProperties);
        }

        /// <summary>
        /// Runs when the Fields dropdown changes. "Size" selects index 1 and any other value
        /// selects 0, the product filter. It then refills the member list for that field, restores
        /// that field's earlier picks into selectedItems, and applies the current filter type to
        /// that field's setting.
        /// </summary>
        private void ChangeField(ChangeEventArgs<string, string> args)
        {
            selectedIndex = args.Value == "Size" ? 1 : 0;
            memberData = args.Value == "Size" ? sizeData : PivotStocks.Select(x => x.ProductName).Distinct().ToList();
            // This shares the array reference with the filter setting; MembersChange later
            // replaces the reference on the setting rather than editing the array.
            selectedItems = FilterSettings[selectedIndex].Items;
            FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
        }

        /// <summary>
        /// Stores the checked members on the filter setting of the currently selected field only;
        /// the other field's setting keeps its own items.
        /// </summary>
        private void MembersChange(MultiSelectChangeEventArgs<string[]> args)
        {
            FilterSettings[selectedIndex].Items = args.Value;
            // Apply is disabled only while both settings hold null. The initial empty arrays count
            // as set, so after any member change Apply is enabled unless both lists have become
            // null.
            disabled = (FilterSettings[0].Items == null && FilterSettings[1].Items == null);
        }

        /// <summary>
        /// Reads selectedType, which the Filter Type dropdown's binding sets, rather than the event
        /// arguments, and applies it to the selected field's setting only.
        /// </summary>
        private void ChangeOrder(ChangeEventArgs<string, string> args)
        {
            FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
        }

        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            StartValue = args.StartDate;
            EndValue = args.EndDate;
        }

        /// <summary>
        /// The order matters: rows are first rebuilt for the current DateValue, then the filter
        /// list is given to the pivot. After that the dropdown is closed by the id
        /// "filterdropdown", which matches the button in RenderFilterMenu, and a render is
        /// requested so the pivot picks up both changes.
        /// </summary>
        private async Task Applyfilter()
        {
            await GetReport();
            // Assigns the page's own list instance, not a copy, so the pivot and the filter
            // handlers work on the same setting objects.
            PivotView.DataSourceSettings.FilterSettings = FilterSettings;
            await HideDropDown("filterdropdown");
            StateHasChanged();
        }

        private async Task ResetFilter()
        {
            // Empties the filter list that the pivot currently holds, removing every product and
            // size filter from the view.
            PivotView.DataSourceSettings.FilterSettings.Clear();
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// The Refresh button handler. It rebuilds the rows from the lists already loaded and does
        /// not re-query the collections.
        /// </summary>
        private async Task Reload()
        {
            await GetReport();
            StateHasChanged();
        }

        /// <summary>
        /// Callable from JavaScript under the name "ExcelExportStream". It decodes the base64 text
        /// and saves the result as "Closing Stock Report.xlsx".
        /// </summary>
        [JSInvokable("ExcelExportStream")]
        public async Task ExcelExportStream(string base64str)
        {
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64str)))
            {
                await SaveFile.Save($"Closing Stock Report.xlsx", memoryStream);
            }
        }

        /// <summary>
        /// The reference is handed to the global script only on the first render, so repeated
        /// renders do not create further references; the script needs it to call the JSInvokable
        /// method above.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var dotNetReference = DotNetObjectReference.Create(this);
                await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", dotNetReference);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Sequence numbers are literal and unique for each call site across the helpers: 0–10
        /// header, 12–24 and 134–143 body, 25–99 filter, 101–132 export, 144–211 pivot, then 212
        /// and 214. Blazor's diffing expects each call site to keep a constant number, so new
        /// elements need fresh unused constants.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderHeader(builder);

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
            builder.AddMarkupContent(22, "<div class=\"card-title\"></div>");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");
            // Both menus render inside the toolbar div opened just above, ahead of the Refresh
            // button that follows.
            RenderFilterMenu(builder);
            RenderExportMenu(builder);
            builder.OpenElement(134, "button");
            builder.AddAttribute(135, "type", "button");
            builder.AddAttribute(136, "class", "btn btn-light-primary");
            builder.AddAttribute(137, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
            builder.AddAttribute(138, "title", "Refresh");
            builder.AddMarkupContent(139, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.AddMarkupContent(140, "<span class=\"d-none d-md-inline\">Refresh</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "card-body pt-0");
            // PivotStocks is null only before GetReport first runs. Afterwards an empty year still
            // renders the pivot, just with no rows.
            if (PivotStocks != null)
            {
                RenderPivot(builder);
            }
            else
            {
                builder.AddMarkupContent(212, "<span>Loading</span>");
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Gives the pivot a minimum height of 400px, so an empty or loading report keeps its
            // space.
            builder.AddMarkupContent(214, "<style>\r\n    .e-pivotview {\r\n        min-height: 400px;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Renders the page header with the title, the breadcrumb and the TopWrapper component,
        /// using sequence numbers 0–10.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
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
                + "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Closing Stock Report (Monthly)</h1>"
                + "<ul class=\"breadcrumb fw-semibold fs-base my-1\">"
                + "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>"
                + "<li class=\"breadcrumb-item text-muted\">Stock</li>"
                + "<li class=\"breadcrumb-item text-gray-900\">Closing Stock Report (Monthly)</li></ul></div>");
            builder.OpenComponent<TopWrapper>(10);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFilterMenu(RenderTreeBuilder builder)
        {
            builder.OpenElement(25, "div");
            // With data-bs-auto-close set to false, Bootstrap keeps this dropdown open while the
            // user works with the pickers inside it. It closes when the button is toggled or when
            // Applyfilter or ResetFilter call HideDropDown with this button's id.
            builder.AddMarkupContent(26, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\"><i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "dropdown-menu w-300px w-md-325px");
            builder.AddAttribute(29, "aria-labelledby", "filterdropdown");
            builder.AddMarkupContent(30, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div><div class=\"separator border-gray-200\"></div>");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "px-7 py-5");

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "mb-10");
            builder.AddMarkupContent(35, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
            builder.OpenComponent<SfDatePicker<DateTime?>>(36);
            builder.AddComponentParameter(37, "Format", "yyyy");
            builder.AddComponentParameter(38, "Placeholder", "Select a date");
            builder.AddComponentParameter(39, "Start", CalendarView.Decade);
            builder.AddComponentParameter(40, "Depth", CalendarView.Decade);
            // The picker uses decade view with a yyyy format, so only the year is chosen.
            // GetReport and the exports read nothing but DateValue.Year. Clearing the picker keeps
            // the last year, so DateValue never becomes null.
            builder.AddComponentParameter(41, "Value", DateValue);
            builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => DateValue = value ?? DateValue));
            builder.AddComponentParameter(43, "ValueExpression", (Expression<Func<DateTime?>>)(() => DateValue));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "mb-10");
            builder.AddMarkupContent(47, "<label class=\"form-label fs-5 fw-semibold mb-3\">Fields:</label>");
            // ValueChanged keeps selectedField bound, while the ValueChange event in ChildContent
            // runs ChangeField, which switches which filter setting the other controls edit.
            builder.OpenComponent<SfDropDownList<string, string>>(48);
            builder.AddComponentParameter(49, "Placeholder", "Country");
            builder.AddComponentParameter(50, "DataSource", dropDownData);
            builder.AddComponentParameter(51, "Value", selectedField);
            builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedField = value));
            builder.AddComponentParameter(53, "ValueExpression", (Expression<Func<string>>)(() => selectedField));
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(55);
                events.AddComponentParameter(56, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ChangeField));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "mb-10");
            builder.AddMarkupContent(60, "<label class=\"form-label fs-5 fw-semibold mb-3\">Members:</label>");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "d-flex flex-column flex-wrap fw-semibold");
            // A checkbox-mode multiselect listing memberData. Its value is bound to selectedItems,
            // and MembersChange copies each change onto the active filter setting.
            builder.OpenComponent<SfMultiSelect<string[], string>>(63);
            builder.AddComponentParameter(64, "AllowFiltering", false);
            builder.AddComponentParameter(65, "ShowClearButton", false);
            builder.AddComponentParameter(66, "Mode", VisualMode.CheckBox);
            builder.AddComponentParameter(67, "DataSource", memberData);
            builder.AddComponentParameter(68, "Placeholder", "Select Members");
            builder.AddComponentParameter(69, "ShowDropDownIcon", true);
            builder.AddComponentParameter(70, "Value", selectedItems);
            builder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string[]>(this, value => selectedItems = value));
            builder.AddComponentParameter(72, "ValueExpression", (Expression<Func<string[]>>)(() => selectedItems));
            builder.AddAttribute(73, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<MultiSelectEvents<string[], string>>(74);
                events.AddComponentParameter(75, "ValueChange", EventCallback.Factory.Create<MultiSelectChangeEventArgs<string[]>>(this, MembersChange));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "mb-10");
            builder.AddMarkupContent(79, "<label class=\"form-label fs-5 fw-semibold mb-3\">Filter Type:</label>");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "d-flex flex-column flex-wrap fw-semibold");
            // The placeholder "Exclude" matches the initial null selectedType, which the handlers
            // also treat as Exclude.
            builder.OpenComponent<SfDropDownList<string, string>>(82);
            builder.AddComponentParameter(83, "Placeholder", "Exclude");
            builder.AddComponentParameter(84, "DataSource", typeData);
            builder.AddComponentParameter(85, "Value", selectedType);
            builder.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedType = value));
            builder.AddComponentParameter(87, "ValueExpression", (Expression<Func<string>>)(() => selectedType));
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(89);
                events.AddComponentParameter(90, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ChangeOrder));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "d-flex justify-content-end");
            builder.OpenElement(94, "button");
            builder.AddAttribute(95, "type", "button");
            builder.AddAttribute(96, "class", "btn btn-primary");
            // Blazor writes a bool attribute only when it is true and omits it when false, so the
            // disabled field decides whether Apply can be clicked.
            builder.AddAttribute(97, "Disabled", disabled);
            // An EventCallback created with this as its receiver re-renders the page after the
            // handler completes.
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
            builder.AddContent(99, "Apply");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Four actions: Excel, PDF table only, PDF with chart, and PNG chart. Each one goes
        /// through PivotView, so it needs the pivot to have rendered.
        /// </summary>
        private void RenderExportMenu(RenderTreeBuilder builder)
        {
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "dropdown");
            builder.AddMarkupContent(103, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\"><i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>");
            builder.OpenElement(104, "ul");
            builder.AddAttribute(105, "class", "dropdown-menu w-200px");

            builder.OpenElement(106, "li");
            builder.OpenElement(107, "a");
            builder.AddAttribute(108, "role", "button");
            builder.AddAttribute(109, "class", "dropdown-item px-3");
            builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
            builder.AddContent(111, "Export as Excel");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(113, "li");
            builder.OpenElement(114, "a");
            builder.AddAttribute(115, "role", "button");
            builder.AddAttribute(116, "class", "dropdown-item px-3");
            builder.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportPDF(false)));
            builder.AddContent(118, "Export as PDF");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(120, "li");
            builder.OpenElement(121, "a");
            builder.AddAttribute(122, "role", "button");
            builder.AddAttribute(123, "class", "dropdown-item px-3");
            builder.AddAttribute(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportPDF(true)));
            builder.AddContent(125, "Export All as PDF");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(127, "li");
            builder.OpenElement(128, "a");
            builder.AddAttribute(129, "role", "button");
            builder.AddAttribute(130, "class", "dropdown-item px-3");
            builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportChart()));
            builder.AddContent(132, "Export Chart");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Configures the pivot with Month as columns, ProductName (captioned Product) and Size as
        /// rows, and Qty as the value formatted N0. The table is the primary display, and the chart
        /// is shown as well.
        /// </summary>
        private void RenderPivot(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfPivotView<PivotStock1>>(144);
            builder.AddComponentParameter(145, "Width", "100%");
            builder.AddComponentParameter(146, "ShowToolbar", true);
            builder.AddComponentParameter(147, "Toolbar", PivotToolbar);
            builder.AddComponentParameter(148, "AllowPdfExport", true);
            builder.AddComponentParameter(149, "AllowExcelExport", true);
            builder.AddComponentParameter(150, "EnableVirtualization", true);
            builder.AddComponentParameter(151, "ShowFieldList", true);
            builder.AddComponentParameter(152, "AllowGrouping", true);
            builder.AddComponentParameter(153, "Target", "kt_content_container");
            builder.AddComponentParameter(154, "AllowConditionalFormatting", true);
            builder.AddComponentParameter(155, "AllowNumberFormatting", true);
            builder.AddComponentParameter(156, "AllowCalculatedField", true);
            builder.AddAttribute(157, "ChildContent", (RenderFragment)(pivot =>
            {
                pivot.OpenComponent<PivotViewDisplayOption>(158);
                pivot.AddComponentParameter(159, "Primary", Syncfusion.Blazor.PivotView.Primary.Table);
                pivot.AddComponentParameter(160, "View", Syncfusion.Blazor.PivotView.View.Both);
                pivot.CloseComponent();

                pivot.OpenComponent<PivotViewDataSourceSettings<PivotStock1>>(162);
                // Binds the current PivotStocks instance; because GetReport assigns a new list,
                // each render after a rebuild passes the new rows.
                pivot.AddComponentParameter(163, "DataSource", PivotStocks);
                pivot.AddAttribute(167, "ChildContent", (RenderFragment)(settings =>
                {
                    settings.OpenComponent<PivotViewColumns>(168);
                    settings.AddAttribute(169, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<PivotViewColumn>(170);
                        columns.AddComponentParameter(171, "Name", "Month");
                        columns.CloseComponent();
                    }));
                    settings.CloseComponent();

                    settings.OpenComponent<PivotViewRows>(173);
                    settings.AddAttribute(174, "ChildContent", (RenderFragment)(rows =>
                    {
                        rows.OpenComponent<PivotViewRow>(175);
                        rows.AddComponentParameter(176, "Name", "ProductName");
                        rows.AddComponentParameter(177, "Caption", "Product");
                        rows.CloseComponent();
                        rows.OpenComponent<PivotViewRow>(179);
                        rows.AddComponentParameter(180, "Name", "Size");
                        rows.CloseComponent();
                    }));
                    settings.CloseComponent();

                    settings.OpenComponent<PivotViewValues>(182);
                    settings.AddAttribute(183, "ChildContent", (RenderFragment)(values =>
                    {
                        values.OpenComponent<PivotViewValue>(184);
                        values.AddComponentParameter(185, "Name", "Qty");
                        values.AddComponentParameter(186, "Caption", "Qty (Carton)");
                        values.CloseComponent();
                    }));
                    settings.CloseComponent();

                    settings.OpenComponent<PivotViewFormatSettings>(188);
                    settings.AddAttribute(189, "ChildContent", (RenderFragment)(formats =>
                    {
                        formats.OpenComponent<PivotViewFormatSetting>(190);
                        formats.AddComponentParameter(191, "Name", "Qty");
                        formats.AddComponentParameter(192, "Format", "N0");
                        formats.CloseComponent();
                    }));
                    settings.CloseComponent();
                }));
                pivot.CloseComponent();

                pivot.OpenComponent<PivotChartSettings>(194);
                // The title takes DateValue's year at render time, so it follows the picker after
                // the next render.
                pivot.AddComponentParameter(195, "Title", $"Closing Stock Report ({DateValue.Value.Year})");
                pivot.AddAttribute(196, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<PivotChartSeries>(197);
                    // The series type is fixed to Line, with visible white data labels and no
                    // primary Y-axis border.
                    chart.AddComponentParameter(198, "Type", ChartSeriesType.Line);
                    chart.AddAttribute(199, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<PivotChartPrimaryYAxis>(200);
                        series.AddAttribute(201, "ChildContent", (RenderFragment)(axis =>
                        {
                            axis.OpenComponent<PivotChartPrimaryYAxisBorder>(202);
                            axis.AddComponentParameter(203, "Width", 0);
                            axis.CloseComponent();
                        }));
                        series.CloseComponent();

                        series.OpenComponent<PivotChartMarkerSettings>(205);
                        series.AddAttribute(206, "ChildContent", (RenderFragment)(marker =>
                        {
                            marker.OpenComponent<PivotChartMarkerDataLabel>(207);
                            marker.AddComponentParameter(208, "Visible", true);
                            marker.AddComponentParameter(209, "Fill", "white");
                            marker.AddComponentParameter(210, "Position", LabelPosition.Auto);
                            marker.CloseComponent();
                        }));
                        series.CloseComponent();
                    }));
                    chart.CloseComponent();
                }));
                pivot.CloseComponent();
            }));
            // Runs after the pivot is created and stores the reference that the export and filter
            // handlers depend on.
            builder.AddComponentReferenceCapture(211, value => PivotView = (SfPivotView<PivotStock1>)value);
            builder.CloseComponent();
        }
    }
}
