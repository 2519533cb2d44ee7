/*
 * Loads sales orders from a local Couchbase Lite collection, attaches each order's product, and
 * flattens the results into PivotOrders rows for a Syncfusion pivot view. OnInitializedAsync must
 * first get the database, then the order collection, then start replication on that collection,
 * because both queries run through that collection. The export methods all go through the same
 * PivotView. PDF and chart output is saved straight from the data the export calls return.
 * ExcelExportStream is exposed to JavaScript and saves base64 data as Report.xlsx, and script can
 * call it because OnAfterRenderAsync passes it a reference to this component.
 */
using Couchbase.Lite.Mapping;
using System.IO;
using System.Threading;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using ALLALIO.RCLComponent.Data.Models;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Data.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Xml.Linq;

namespace ALLALIO.RCLComponent.Pages.Reports
{

    [Microsoft.AspNetCore.Authorization.Authorize]
    public partial class SalesOrders : PageBase
    {
        /// <summary>
        /// Set to "order" in the constructor. It is the only collection opened and replicated here,
        /// and both queries are created from it even though their FROM clauses name other
        /// collections.
        /// </summary>
        string collectionName;

        public List<PdfHeaderFooterContent> HeaderContent;
        public List<Syncfusion.Blazor.PivotView.ToolbarItems> PivotToolbar;

        /// <summary>
        /// Builds the PDF header contents and the pivot toolbar item list once per component
        /// instance. ExportPDF attaches HeaderContent to every PDF export.
        /// </summary>
        public SalesOrders()
        {
            HeaderContent = new List<PdfHeaderFooterContent>()
            {
                new PdfHeaderFooterContent()
                {
                    // Y = 5 places the text near the top of the 50-high header band that ExportPDF
                    // defines.
                    Type = Syncfusion.Blazor.Grids.ContentType.Text,  Value="Report",
                    Position = new PdfPosition { X = 0, Y = 5 },
                    Style = new PdfContentStyle() {TextBrushColor= "#000000", FontSize=13f}
                }
            };
            PivotToolbar = new List<Syncfusion.Blazor.PivotView.ToolbarItems>()
            {
                ToolbarItems.New,
                ToolbarItems.Save,
                ToolbarItems.SaveAs,
                ToolbarItems.Rename,
                ToolbarItems.Remove,
                ToolbarItems.Load,
                ToolbarItems.Grid,
                ToolbarItems.Chart,
                ToolbarItems.Export,
                ToolbarItems.SubTotal,
                ToolbarItems.GrandTotal,
                ToolbarItems.FieldList
            };
            collectionName = "order";
        }

        Syncfusion.Blazor.PivotView.SfPivotView<PivotOrders> PivotView { get; set; }
        public IList<Order> Orders { get; set; }

        public IList<PivotOrders> OrderVMs { get; set; }
        /// <summary>
        /// A flat row shape for the pivot: each field is a plain value, so the pivot can group and
        /// sum it without navigating nested objects.
        /// </summary>
        public class PivotOrders
        {
            public string Id { get; set; }
            public string OrderNo { get; set; }
            public DateTimeOffset OrderDate { get; set; }
            public string Product { get; set; }
            public string Size { get; set; }
            public string SalesRep { get; set; }
            public string Market { get; set; }
            public string Region { get; set; }
            public double Price { get; set; }
            public int Qty { get; set; }
            public int QtyDelivered { get; set; }
            public int QtySold { get; set; }
            public double? Discount { get; set; }
            public double Total { get; set; }
            public double TotalSold { get; set; }
            public string Status { get; set; }
        }

        Couchbase.Lite.Collection OrderCollection { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The blocking service calls run on the thread pool, and each is awaited before the
            // next starts.
            Database = await Task.Run(() =>
            {
                return CouchbaseService.GetDatabase();
            });
            // The collection must exist before replication can start on it and before the queries
            // below can be created from it.
            OrderCollection = await Task.Run(async () =>
            {
                return await CouchbaseService.GetCollection(collectionName);
            });
            await Task.Run(() =>
            {
                return CouchbaseService.StartReplication(new List<Collection> { OrderCollection });
            });

            // The inner joins drop any product that lacks a matching brand, size, category or
            // unit. The left join keeps products that have no inventory rows, and group by a.id
            // sums each product's inventory quantities into inventoryQty.
            var pquery = "select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id";
            var pqueryResults = OrderCollection.CreateQuery(pquery).Execute().AllResults();
            // An empty result gives an empty list, so the lookup below simply finds no product and
            // never touches a null list.
            var products = pqueryResults.Count() > 0 ? pqueryResults?.ToCObjects<Product>().ToList() : new List<Product>();

            // Left outer joins keep every order, even when its product, customer, employee or
            // market has no match. In that case the joined data is missing from the row.
            var query = $"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id";
            var queryResults = OrderCollection.CreateQuery(query).Execute().AllResults();

            // As with products, an empty result becomes an empty list, so the projection below
            // yields zero pivot rows.
            Orders = queryResults.Count() > 0
                ? queryResults?.ToCObjects<Order>().ToList()
                : new List<Order>();
            foreach (var order in Orders)
            {
                // Matches on Code against ProductCode and replaces whatever Product already held.
                // With duplicate codes the first product wins, and with no match Product becomes
                // null, so Product and Size stay null in the pivot row.
                order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode);
            };
            // Market falls back to an empty string when there is no match, so unmatched orders
            // still group under one blank Region and Market row. Missing totals fall back to 0
            // and a missing Employee gives a null SalesRep.
            OrderVMs = Orders.Select(x => new PivotOrders()
            {
                Id=x.Id.ToString(),
                Discount = x.Discount,
                Market = x.Market != null ? x.Market.Name : "",
                Price = x.Price,
                Product = x.Product?.Name,
                Size = x.Product?.SizeName,
                Qty = x.Qty,
                QtyDelivered = x.QtyDelivered,
                QtySold = x.QtySold,
                Region = x.Market != null ? x.Market.Region : "",
                Total = x.TotalDue ?? 0,
                TotalSold = x.TotalSold ?? 0,
                SalesRep = x.Employee?.EmployeeName,
                OrderDate = x.OrderDate,
                OrderNo = x.OrderNo,
                Status = x.Status
            }).ToList();
            // Runs only after Orders and OrderVMs are filled, so the data is ready before the base
            // class continues.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// withChart goes straight to the pivot's PDF export, which decides whether the chart is
        /// added to the grid output.
        /// </summary>
        public async Task ExportPDF(bool withChart)
        {
            try
            {
                PdfExportProperties Prop = new PdfExportProperties();
                Prop.FileName = "Report";
                Prop.Header = new PdfHeader() { FromTop = 0, Height = 50, Contents = HeaderContent };
                Prop.IncludeTemplateColumn = true;
                Prop.IncludeHeaderRow = true;
                Prop.PageOrientation = Syncfusion.Blazor.Grids.PageOrientation.Portrait;
                // The using declaration disposes the returned stream when the method exits, which
                // happens after Save has finished with it.
                using var t = await PivotView.ExportToPdfAsync(Prop, withChart, true);
                await SaveFile.Save("Report.pdf", t, new CancellationToken());
            }
            catch (Exception e)
            {
                
            }
        }
        
        public async Task ExportChart()
        {
            try
            {
                // The export returns the chart image as a base64 string. It is decoded into a
                // memory stream so it can be saved as Chart.png.
                var base64 = await PivotView.ExportToChartAsync(Syncfusion.Blazor.Charts.ExportType.PNG, "Sales Orders Chart", null, true);
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64)))
                {
                    await SaveFile.Save("Chart.png", stream, new CancellationToken());
                }
            }
            catch (Exception e)
            {
                
            }
        }

        public async Task ExportExcel()
        {
            ExcelExportProperties Prop = new ExcelExportProperties();
              
            ExcelHeader Header = new ExcelHeader();
            ExcelFooter Footer=new ExcelFooter();
            // Two header rows are reserved, but only the row at Index 1 is filled in below.
            Header.HeaderRows = 2;
            var rows = new List<ExcelRow> {
     new ExcelRow {
         Index = 1,
         Cells = new List<ExcelCell>{
             new ExcelCell{
                // ColSpan 11 stretches the title across eleven columns of the first header row.
                Index=1,
                 RowSpan=1,
                 ColSpan=11,
                 Value="Report",
                 Style=new ExcelStyle{
                     FontColor="#000000",
                     Bold=true,
                     FontSize=20,
                     Italic=true,
                     HAlign=ExcelHorizontalAlign.Center,
                 }
          }
             }
         }
     };
            Header.Rows = rows;
            Prop.FileName = "Report";
            Prop.Header = Header;
            await PivotView.ExportToExcelAsync(Prop, false,null,true,false);
        }

        /// <summary>
        /// JavaScript calls this method by the name "ExcelExportStream", through the reference set
        /// in OnAfterRenderAsync. It decodes the base64 text and saves the bytes as Report.xlsx.
        /// </summary>
        [Microsoft.JSInterop.JSInvokable("ExcelExportStream")]
        public async Task ExcelExportStream(string base64str)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64str)))
            {
                await SaveFile.Save("Report.xlsx", stream, new CancellationToken());
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Created only on the first render, so script receives one reference to this
                // component instead of a new one on every render.
                DotNetObjectReference<SalesOrders> dotnetReference = DotNetObjectReference.Create(this);
                await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", dotnetReference);
            }
        }
    }
}
