/*
 * Builds a pivot report of sales orders within a chosen date range and exports it as PDF, PNG
 * chart or Excel. On initialization the page opens the order collection, starts replication for
 * it, loads every order once and calls GetReport. GetReport attaches products to the cached
 * orders, then rebuilds PivotData from the orders that fall in StartValue..EndValue. The date
 * picker only stores the range, so Applyfilter or Reload must run before the pivot reflects it.
 * Excel export returns through script, which calls ExcelExportStream on the object reference
 * registered after the first render.
 */
using Couchbase.Lite;
using Couchbase.Lite.Mapping;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using PSC.Blazor.Components.BrowserDetect;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.PivotView;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;
using Syncfusion.PdfExport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Reports.Sales
{
    [Authorize]
    public partial class SalesOrdersByPeriod : PageBase
    {
        private string[] selectedItems;
        private string selectedField;
        private string selectedType;
        private SfPivotView<PivotSalesOrdersByPeriod> PivotView { get; set; }
        private IList<Order> Orders { get; set; }
        public IList<PivotSalesOrdersByPeriod> PivotData { get; set; }
        public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
        public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
        /// <summary>
        /// Handlers treat entry 0 as the general filter and entry 1 as the "Size" filter, so the
        /// list needs at least two entries before ChangeField, MembersChange or ChangeOrder run.
        /// </summary>
        public List<PivotViewFilterSetting> FilterSettings;
        int selectedIndex;
        bool disabled = false;
        private Collection OrderCollection { get; set; }
        List<string> dropDownData;
        List<string> typeData;
        List<string> memberData;
        List<string> sizeData;

        string collectionName = "order";
        public List<PdfHeaderFooterContent> HeaderContent;
        public List<Syncfusion.Blazor.PivotView.ToolbarItems> PivotToolbar;

        protected override async Task OnInitializedAsync()
        {
            // The presets. StartValue and EndValue, read by the date filter in GetReport and the chart title
            // in the markup, start on this year where they are declared.
            InitPredifinedDateRange();

            // the code in the Task.Run method will be run in another thread
            this.Database = await Task.Run(() => CouchbaseService.GetDatabase());

            // The collection is fetched before replication starts because the same instance is
            // passed to StartReplication and then queried.
            this.OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { OrderCollection }));

            // Left outer joins keep an order even when its product, customer, sales rep or market
            // id matches nothing; the joined fields then come back missing rather than dropping
            // the order.
            var orderResults = OrderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id").Execute().AllResults();

            // Orders are loaded only here, so later calls to GetReport re-filter this cached list
            // and do not pick up orders added after initialization.
            Orders = orderResults.Count > 0 ? orderResults.ToCObjects<Order>().ToList() : new List<Order>();

            await GetReport();
            await base.OnInitializedAsync();
        }

        private async Task GetReport()
        {
            // Products are re-queried on every report run. The inner joins drop any product
            // lacking a matching brand, size, category or unit, and orders for such products end
            // up with a null Product.
            var productResults = OrderCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
            var products = productResults.Count > 0 ? productResults.ToCObjects<Product>().ToList() : new List<Product>();
            foreach (var order in Orders)
            {
                // FirstOrDefault takes the first product whose Code matches and leaves null when
                // none does.
                order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode);
            }
            // OrderDate.Date is midnight of the order day and the range ends at midnight of its
            // last day, so with the default range an order late on Dec 31 still passes. If either
            // bound is null, the lifted comparison is false and PivotData is empty. TotalDue and
            // TotalSold must have values for every order in range, since .Value throws on null.
            PivotData = Orders.Where(x => x.OrderDate.Date >= StartValue && x.OrderDate.Date <= EndValue).Select(
            x => new PivotSalesOrdersByPeriod()
            {
                OrderDate = x.OrderDate.Date,
                Qty = x.Qty,
                QtyDelivered = x.QtyDelivered,
                QtySold = x.QtySold,
                Total = x.TotalDue.Value,
                TotalSold = x.TotalSold.Value
            }
            ).ToList();

        }

       

        public async Task ExportPDF(bool withChart)
        {
            var pdfExportProperties = new PdfExportProperties();
            // Two text blocks sit in a 50-unit header: the title at Y=5 in size 13 and the period
            // line at Y=30 in size 10.
            var contents = new List<PdfHeaderFooterContent>(2);
            contents.Add(new PdfHeaderFooterContent
            {
                Type = ContentType.Text,
                Value = "Sales Report",
                Position = new PdfPosition()
                {
                    X = 0,
                    Y = 5
                },
                Style = new PdfContentStyle
                {
                    TextBrushColor = "#000000",
                    FontSize = 13
                }
            });
            contents.Add(new PdfHeaderFooterContent
            {
                Type = ContentType.Text,
                Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                Position = new PdfPosition()
                {
                    X = 0,
                    Y = 30
                },
                Style = new PdfContentStyle
                {
                    TextBrushColor = "#000000",
                    FontSize = 10
                }
            });
          

            var header = new PdfHeader { FromTop = 0, Height = 50, Contents = contents };
            pdfExportProperties.FileName = "Sales Report";
            pdfExportProperties.Header = header;
            pdfExportProperties.IncludeTemplateColumn = true;
            // The third argument and withChart are passed straight to the pivot's PDF export; the
            // returned stream is disposed once SaveFile has written it.
            using (MemoryStream memoryStream = await this.PivotView.ExportToPdfAsync(pdfExportProperties, withChart, true))
            {
                await SaveFile.Save("Sales Report.pdf", memoryStream);
            }
        }
        public async Task ExportChart()
        {
            try
            {

                // The chart comes back as a base64 string, decoded before saving as PNG. Any
                // failure in export, decoding or saving is swallowed, so the user gets no file and
                // no error.
                var chartstringbase = await this.PivotView.ExportToChartAsync(ExportType.PNG, "Chart", null, true);


                using (MemoryStream memoryStream = new(Convert.FromBase64String(chartstringbase)))
                {

                    await SaveFile.Save("Sales Analysis.png", memoryStream);
                }
            }
            catch (Exception)
            {
            }
        }
        public async Task ExportExcel()
        {

            ExcelExportProperties excelExportProperties = new ExcelExportProperties();

            var header = new ExcelHeader();

            // Two header rows hold the title and the period, each cell spanning 11 columns.
            header.HeaderRows = 2;
            header.Rows = new List<ExcelRow>(){
                new ExcelRow(){
                    Index=1,
                    Cells = new List<ExcelCell>()
                    {
                        new ExcelCell(){ Index = 1, RowSpan = 1, ColSpan = 11, Value = "Sales Report", Style = new ExcelStyle(){ FontColor = "#000000", Bold=true,FontSize=20, Italic=true,HAlign=ExcelHorizontalAlign.Left } }
                    }
                },
                new ExcelRow(){
                    Index=2,
                    Cells = new List<ExcelCell>()
                    {
                        new ExcelCell(){ Index = 2, RowSpan = 1, ColSpan = 11, Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}", Style = new ExcelStyle(){ FontColor = "#000000", Bold=true,FontSize=14, Italic=true,HAlign=ExcelHorizontalAlign.Left } }
                    }
                }

            };
            excelExportProperties.FileName = "Sales Report";
            excelExportProperties.Header = header;
            
            // With isBase64 set, the workbook reaches ExcelExportStream as a base64 string rather
            // than being saved here.
            await this.PivotView.ExportToExcelAsync(excelExportProperties, isBlazorHostedApp: false, isBase64: true);
        }
        private async void ExportCompleted(object args)
        {
        }
        private void ChangeField(ChangeEventArgs<string, string> args)
        {
            // Only the value "Size" selects filter entry 1; any other field selects entry 0.
            selectedIndex = args.Value == "Size" ? 1 : 0;
            // memberData switches to sizeData for "Size" and is otherwise left as it was.
            memberData = args.Value == "Size" ? sizeData : memberData;
            selectedItems = FilterSettings[selectedIndex].Items;
            // The include/exclude type is taken from selectedType, so the new field keeps the mode
            // already chosen.
            FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
        }

        private void MembersChange(MultiSelectChangeEventArgs<string[]> args)
        {
            // The selected members replace the current filter entry's items wholesale.
            FilterSettings[selectedIndex].Items = args.Value;
        }

        private void ChangeOrder(ChangeEventArgs<string, string> args)
        {
            FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
        }
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            // The new range is only stored here and takes effect when Applyfilter or Reload
            // rebuilds the report.
            StartValue = args.StartDate;
            EndValue = args.EndDate;
        }

        private async Task Applyfilter()
        {
            await GetReport();
            // The dropdown closes only after GetReport has rebuilt PivotData with the new range.
            await HideDropDown("filterdropdown");
        }

        private async Task ResetFilter()
        {

        }
        private async Task Reload()
        {
            await GetReport();
            // StateHasChanged forces a re-render so the pivot picks up the rebuilt PivotData.
            StateHasChanged();
        }

        [JSInvokable("ExcelExportStream")]
        public async Task ExcelExportStream(string base64str)
        {
            using MemoryStream memoryStream = new(Convert.FromBase64String(base64str));
            // Decodes the base64 workbook sent by script and saves it as an .xlsx file.
            await SaveFile.Save("Sales Report.xlsx", memoryStream);
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                #region Export Excel
                // Registering this reference on the first render lets script call back
                // ExcelExportStream. An Excel export started before this registration has no
                // callback target.
                var dotNetObjRef = DotNetObjectReference.Create(this);
                await this.jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", dotNetObjRef);
                #endregion
            }
        }
        /// <summary>
        /// One flat row per order in range, with its date cut to the day so the pivot groups orders
        /// by day.
        /// </summary>
        public class PivotSalesOrdersByPeriod
        {
            public int Qty { get; set; }

            public int QtyDelivered { get; set; }

            public int QtySold { get; set; }
            public double Total { get; set; }
            public double TotalSold { get; set; }
            public DateTime OrderDate { get; set; }
        }
    }
}
