/*
 * Builds a debtors report page from data held in Couchbase Lite. On start it opens the order and
 * payment collections and starts replication on both. It then queries products, orders and
 * payments, and attaches each order's product by code. GetReport groups orders and payments by
 * order number and left-joins them into one Debtor row per order. The grid rows can be searched,
 * exported to PDF or Excel, and coloured by outstanding balance.
 */
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Blazored.LocalStorage;
using System.Collections.Generic;
using System.Collections;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Data;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data;

namespace ALLALIO.RCLComponent.Pages.Reports
{
    [Authorize]
    [Route("/report/debtors")]
    public partial class Debtors : PageBase, IDisposable
    {
        /// <summary>
        /// Grid component used by OnInput for search and by Export for the current view rows and
        /// visible columns; it must be set before either runs.
        /// </summary>
        private SfGrid<Debtor> DefaultGrid;
        public IList<CustomerOrdersVM> CustOrders { get; set; }
        public IList<OrderVM> Orders { get; set; }
        public IList<Payment> Payments { get; set; }
        public IList<Debtor> DebtorList { get; set; }
        public IList<Order> orders { get; set; }
        /// <summary>
        /// Collection name passed to GetCollection when opening the order collection.
        /// </summary>
        string collectionName = "order";

        /// <summary>
        /// Opened in OnInitializedAsync and used for the product and order queries as well as
        /// replication.
        /// </summary>
        private Collection OrderCollection { get; set; }
        
        private Collection PaymentCollection { get; set; }
        /// <summary>
        /// Steps run in this order: database, collections, replication, product query, order query,
        /// payment query, then GetReport. GetReport reads orders and Payments, so both must be
        /// filled before it is called.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Each service call is wrapped in Task.Run so it runs on a thread-pool thread and is
            // awaited.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            PaymentCollection = await Task.Run(() => CouchbaseService.GetCollection("payment"));
            // Replication starts before the queries, so the queries read whatever documents are
            // stored locally at that moment.
            await Task.Run(() => CouchbaseService.StartReplication([OrderCollection, PaymentCollection]));

            // Brand, size, category and unit use inner joins, so a product missing any of them is
            // left out here. Its orders then get a null Product. Inventory is left-joined and its
            // qty is summed per product id.
            var queryProduct = OrderCollection.CreateQuery(
               @"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id"
               ).Execute().AllResults();
            // An empty result gives an empty list rather than a conversion.
            var productLists = queryProduct.Count > 0 ?
                queryProduct?.ToCObjects<Product>().ToList() :
                new List<Product>();

            // Every join is a left outer join, so an order is kept even when its product,
            // customer, sales rep or market document is missing.
            var query = OrderCollection.CreateQuery(
                @"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id"
                ).Execute().AllResults();

            // process each result
            orders = query.Count > 0 ?
                query?.ToCObjects<Order>().ToList() :
                new List<Order>();

            // attach the product to each order
            foreach (var order in orders)
            {
                // Orders with no matching product get a null Product here, which GetReport then
                // shows as an empty product in the detail rows.
                order.Product = productLists.FirstOrDefault(x => x.Code == order.ProductCode);
            }
            var queryPay = PaymentCollection.CreateQuery("select * from _.payment").Execute().AllResults();
            // With no payment documents, Payments becomes an empty list, and every debtor then
            // shows zero paid.
            Payments = queryPay?.Count > 0 ? queryPay?.ToCObjects<Payment>("payment").ToList() : new List<Payment>();
            await GetReport();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Recomputes Orders and DebtorList from the lists already loaded; no query runs again.
        /// </summary>
        public async Task GetReport()
        {

            Orders = orders.Select(x => new OrderVM
            {
                Id = x.Id.ToString(),
                OrderNo = x.OrderNo,
                OrderDate = x.OrderDate,
                Product = x.Product == null ? new ProductVM() : new ProductVM
                {
                    Code = x.Product.Code,
                    Name = x.Product.Name,
                    Price = x.Product.Price,
                    Discounts = x.Product.Discounts,
                    Unit = x.Product.UnitName,
                    Category = x.Product.CategoryName,
                    Brand = x.Product.BrandName,
                    Qty = x.Product.Qty,
                    Size = x.Product.SizeName,
                },
                Price = x.Price,
                Qty = x.Qty,
                Total = x.Total,
                GrandTotal = x.TotalDue.Value
            }).ToList();


            // One entry per order number. The customer comes from the first line in the group, and
            // AmountDue adds the lines' TotalDue values; for example, lines due 100 and 50 give
            // 150.
            var customerData = orders.GroupBy(g => new { g.OrderNo }).Select(x => new
            {
                x.Key.OrderNo,
                CustomerNo = x.FirstOrDefault().Customer?.CustomerNo,
                CustomerName = x.FirstOrDefault().Customer?.CustomerName,
                AmountDue = x.Sum(a => a.TotalDue)
            }).ToList();
            // Payments are summed per order number, so several partial payments on one order
            // become a single AmountPaid.
            var paymentData = Payments.GroupBy(g => new { g.OrderNo }).Select(x => new
            {
                x.Key.OrderNo,
                AmountPaid = x.Sum(a => a.AmountPaid)
            }).ToList();

            // GroupJoin followed by SelectMany with DefaultIfEmpty is a left outer join. Each
            // order number yields exactly one Debtor, because paymentData holds at most one entry
            // per order number. For example, 150 due and 100 paid gives an Outstanding of 50; no
            // payments gives 0 paid and 150 outstanding. Payments whose order number matches no
            // order are dropped.
            DebtorList = customerData.GroupJoin(paymentData,
                cust => cust.OrderNo,    //outer 
                pay => pay.OrderNo,      //inner 
                (cust, gj) => new
                {
                    cust = cust,
                    gj = gj
                })
                .SelectMany(a => a.gj.DefaultIfEmpty(), (cust, sub) => new Debtor()
                {
                    OrderNo = cust.cust.OrderNo,
                    CustomerNo = cust.cust.CustomerNo,
                    CustomerName = cust.cust.CustomerName,
                    TotalAmtDue = cust.cust.AmountDue,
                    TotalAmtPaid = sub?.AmountPaid ?? 0
                }).ToList();
        }

        /// <summary>
        /// Passes the typed text to the grid's search without awaiting it.
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            this.DefaultGrid.SearchAsync((string)args.Value);
        }
        /// <summary>
        /// Only "pdf" and "excel" produce a file; any other type does nothing.
        /// </summary>
        public async Task Export(string type)
        {
            try
            {    
                var fileName = "Debtors Report";
                var title = "Debtors Report";
                var period = $"Date : {DateTime.Now:dd MMM yyy}";
                // Get the current view data.
                var viewData = DefaultGrid.CurrentViewData.Cast<Debtor>();
                // Convert the data to a list.
                var gridData = viewData.Select(x => new
                    {
                        x.OrderNo, x.CustomerNo, x.CustomerName,
                        TotalAmtDue = x.TotalAmtDue.Value.ToString("C2"),
                        TotalAmtPaid = x.TotalAmtPaid.Value.ToString("C2"),
                        Outstanding = x.Outstanding.Value.ToString("C2")
                    }).ToList<Object>();

                // Retrieve the first 6 visible columns from the Grid using its GetVisibleColumnsAsync method.
                var columns = (await this.DefaultGrid.GetVisibleColumnsAsync()).Take(6).Select(x => x.HeaderText).ToList<string>();

                // gridData holds six fields formatted as currency text in the current culture.
                // columns holds the first six visible headers, so headers and fields line up only
                // by position.
                if (type == "pdf")
                {
                    var svc = new GeneratePDFService();
                    // The using declaration disposes the stream after Save has finished with it.
                    using var pdfStream = svc.CreateGridPdf(data: gridData, headers: columns, title: title, period: period);
                    await SaveFile.Save(fileName + ".pdf", pdfStream);
                }
                else if (type == "excel")
                {
                    var pdfSrv = new GenerateExcelService();
                    using var pdfStream = pdfSrv.CreateGridExcel(gridData: gridData, title: title, period: period, gridColumns: columns);
                    await SaveFile.Save(fileName + ".xlsx", pdfStream);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Only the Outstanding column is styled. A balance above zero gets bg-danger. Zero, a
        /// negative overpaid balance and null all get bg-light, because a null comparison with &gt;
        /// is false.
        /// </summary>
        public void CustomizeCell(QueryCellInfoEventArgs<Debtor> args)
        {
            if (args.Column.Field == "Outstanding")
            {
                if (args.Data.Outstanding > 0)
                {
                    args.Cell.AddClass(["bg-danger "]);
                    return;
                }
                else
                {
                    args.Cell.AddClass(["bg-light"]);
                    return;
                }
            }
        }

        /// <summary>
        /// One report row per order number, built by GetReport and shown in the grid.
        /// </summary>
        public class Debtor
        {
            public string OrderNo { get; set; }
            public string CustomerNo { get; set; }
            public string CustomerName { get; set; }
            public double? TotalAmtDue { get; set; }
            public double? TotalAmtPaid { get; set; }
            /// <summary>
            /// Computed as due minus paid, or null if either value is null; for example, 80 due and
            /// 100 paid gives -20.
            /// </summary>
            public double? Outstanding
            {
                get
                {
                    if (TotalAmtDue is not null && TotalAmtPaid is not null)
                        return TotalAmtDue - TotalAmtPaid;
                    else
                        return null;
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Rebuilds the report from the lists already in memory without reloading from the
        /// database.
        /// </summary>
        private async Task Reload()
        {
            await GetReport();
        }
    }
}
