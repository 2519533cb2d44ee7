/*
 * Backs a Blazor page that shows and edits one order, where the order number groups several order
 * documents (one per line) in a Couchbase Lite database. OnInitializedAsync opens the order,
 * payment, package and shipment collections, starts replication on them, and loads the company
 * profile, app config and the caller's edit rights. Blazor awaits it before OnParametersSetAsync,
 * which loads the order lines into Orders and model and then fills the customer, employee, market,
 * payment and package data that depend on them. Edit handlers write header values from model onto
 * every line document, then reload. Payments form a running-balance chain ordered by payment date.
 */
using Couchbase.Lite;
using System.IO;
using Couchbase.Lite.Logging;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Components;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Linq.Expressions;
using Append.Blazor.Printing;
using Syncfusion.Blazor.Grids;

#pragma warning disable
#pragma warning disable CS1998
namespace ALLALIO.RCLComponent.Pages.Orders
{
    public partial class OrderManage:PageBase,IDisposable
    {
        /// <summary>
        /// Every order, payment, package and shipment query filters on this value, so all the line
        /// documents that share it are handled as one order.
        /// </summary>
        [Parameter] public string OrderNo { get; set; }
        /// <summary>
        /// Set by LoadOrders to the first line of Orders; its status, payment status and sale type
        /// act as the order header and are copied onto every line when saved.
        /// </summary>
        public OrderVM model { get; set; } = new();
        /// <summary>
        /// One view model per order document whose orderNo matches OrderNo, rebuilt from the
        /// database on each LoadOrders call.
        /// </summary>
        private IList<OrderVM> Orders { get; set; } = new List<OrderVM>();
        PaymentVM PaymentVM { get; set; } = new();
        ShippingVM ShippingVM { get; set; } = new();
        private SfGrid<OrderVM>? DefaultGrid;
       private ALLALIO.RCLComponent.Data.Models.Customer? Customer { get; set; }
        private ALLALIO.RCLComponent.Data.Models.Employee? Employee { get; set; }
        private ALLALIO.RCLComponent.Data.Models.Market? Market { get; set; }
        private ALLALIO.RCLComponent.Data.Models.AppConfig? AppConfig { get; set; }
        private ALLALIO.RCLComponent.Data.Models.Shipping? Shipping { get; set; }
        private ALLALIO.RCLComponent.Data.Models.CompanyProfile? CompanyProfile { get; set; }
        /// <summary>
        /// Kept in ascending paymentDate order by LoadPayment, so the last entry is the latest
        /// payment and its Balance is the amount still owed.
        /// </summary>
        private IList<ALLALIO.RCLComponent.Data.Models.Payment> Payments { get; set; }
        private IList<ShippingVM> ShippingVMs { get; set; }
        private IList<ALLALIO.RCLComponent.Data.ViewModel.PackageGroupVM> PackageGroupVMs { get; set; } = new List<PackageGroupVM>();

        /// <summary>
        /// Bound to the paid checkbox; it is true only when the stored payment status is exactly
        /// "Paid", and CheckboxChanged maps it back onto model.
        /// </summary>
        private bool IsPaid { get; set; }
        [Parameter] public PackageComponent packageComponent { get; set; }
        /// <summary>
        /// Starts true so nothing is editable until OnInitializedAsync has checked the user's
        /// roles.
        /// </summary>
        private bool IsReadOnly { get; set; } = true;
        [Parameter] public PDFViewerComponent pdfViewerComponent { get; set; }
        private string[] ShippingStatus = Array.Empty<string>();
        /// <summary>
        /// The four collections are filled in OnInitializedAsync and all later queries and saves go
        /// through them, so they must exist before any other method runs.
        /// </summary>
        private Collection OrderCollection { get; set; }
        private Collection PayCollection { get; set; }
        private Collection PackageCollection { get; set; }
        private Collection ShipmentCollection { get; set; }
        /// <summary>
        /// Name passed to CouchbaseService.GetCollection for the order documents.
        /// </summary>
        string collectionName = "order";
        /// <summary>
        /// Runs whenever the parameters change, after Blazor has awaited OnInitializedAsync, so the
        /// collections are already open here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                // Must run first because model supplies the customer, employee and market ids used
                // below. If no document matches OrderNo, model is null, LoadOrders throws, and the
                // empty catch ends the method, so none of the data after this line loads.
                LoadOrders();
                //Load Customer for orders
                IQuery query = OrderCollection.CreateQuery("select * from _.customer where id=$customerNo");
                query.Parameters.SetString("customerNo", model.CustomerId);
                // A "select *" row nests the document under its collection name, so that key is
                // passed to unwrap it. The first match, or null, is kept.
                Customer = query.Execute().AllResults()?
                   .ToCObjects<Customer>("customer").FirstOrDefault();

                // The left outer join keeps an employee who has no matching position; positionName
                // is then absent. Because the columns are listed, rows are flat and no unwrap key
                // is needed.
                IQuery empQuery = OrderCollection.CreateQuery(@"select a.id,a.employeeNo,a.firstName,a.lastName,a.dateOfBirth,a.email,a.phone,a.addressLine1,a.addressLine2,a.codeName,a.city,a.region,a.country,a.status,a.position,b.positionName from _.employee a left outer join _.position b on a.position=b.id where a.id=$empNo");
                empQuery.Parameters.SetString("empNo", model.EmployeeId);
                Employee = empQuery.Execute().AllResults()?
                   .ToCObjects<Employee>().FirstOrDefault();

                // LoadOrders turns a missing market number into "", so the lookup is skipped and
                // Market keeps whatever value it already had.
                if (!string.IsNullOrEmpty(model.MarketId))
                {
                    var marketQuery = OrderCollection.CreateQuery("select * from _.market where id=$marketNo");
                    marketQuery.Parameters.SetString("marketNo", model.MarketId);
                    Market = marketQuery.Execute().AllResults()?
                    .ToCObjects<Market>("market").FirstOrDefault();
                }

                // Payments and packages are keyed by OrderNo, not by model, so they load after the
                // header lookups only for ordering and do not depend on them.
                await LoadPayment();
                LoadPackages();
                await CheckDeviceType();
                StateHasChanged();
                await base.OnParametersSetAsync();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Each blocking Couchbase call runs through Task.Run so the render thread is not held
        /// while the database and collections open.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Database = await Task.Run(() =>
            {
                return CouchbaseService.GetDatabase();
            });
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            PayCollection = await Task.Run(() => CouchbaseService.GetCollection("payment"));
            PackageCollection = await Task.Run(() => CouchbaseService.GetCollection("package"));
            ShipmentCollection = await Task.Run(() => CouchbaseService.GetCollection("shipment"));
            // Replication starts once for all four collections; their documents can then change
            // from outside this page while it is open.
            await Task.Run(() => CouchbaseService.StartReplication([OrderCollection, PayCollection, PackageCollection, ShipmentCollection]));
            // Only the first companyProfile and appConfig documents are used. The profile feeds
            // the invoice and receipt PDFs, and AppUrl is used when building receipt links.
            IQuery query = OrderCollection.CreateQuery(@"select * from _.companyProfile");
            CompanyProfile = query.Execute().AllResults()?
               .ToCObjects<CompanyProfile>("companyProfile").FirstOrDefault();

            IQuery configQuery = OrderCollection.CreateQuery(@"select * from _.appConfig");
            AppConfig = configQuery.Execute().AllResults()?
               .ToCObjects<AppConfig>("appConfig").FirstOrDefault();

            var currentUser = CurrentUserProfile;
            // Only users holding the "Manager" role get an editable page; everyone else keeps
            // IsReadOnly true.
            IsReadOnly = !currentUser.Roles.Contains("Manager");

            await base.OnInitializedAsync();
        }


        /// <summary>
        /// Reloads every payment for OrderNo in ascending date order, replacing Payments. An empty
        /// result gives an empty list rather than null, so the LastOrDefault and Count calls
        /// elsewhere still work.
        /// </summary>
        private async Task LoadPayment()
        {
            IQuery query = OrderCollection.CreateQuery(@"select * from _.payment where orderNo=$orderNo order by paymentDate asc");
            query.Parameters.SetString("orderNo", OrderNo);
            var result = query.Execute().AllResults();
            Payments =result.Count>0 ? result?.ToCObjects<ALLALIO.RCLComponent.Data.Models.Payment>("payment").ToList() : new List<Payment>();
            await Task.Run(() => Payments);
        }
        /// <summary>
        /// Builds Orders and model from every order document with this OrderNo, joining product,
        /// customer, sales rep and market data, and then sets the payment fields shown on the page.
        /// </summary>
        void LoadOrders()
        {
            IQuery query = OrderCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
            query.Parameters.SetString("orderNo", OrderNo);
            var result = query.Execute().AllResults();
            List<Order> orderResult = result.Count > 0 ? result.ToCObjects<Order>().ToList() : new List<Order>();

            // Sums inventory quantity per product by grouping on a.id. Because the brand, size,
            // category and unit joins are inner joins, a product missing any of them is left out
            // of the result.
            IQuery productQuery = OrderCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id order by a.id");
            var productResult = productQuery.Execute().AllResults()?.ToCObjects<Product>().ToList();

            foreach (var item in orderResult)
            {
                // Lines whose product code is not found in productResult keep a null Product, and
                // the mapping below then gives them an empty ProductVM.
                item.Product = productResult.FirstOrDefault(x => x.Code == item.ProductCode);
            }
            // Missing sales rep and market numbers become "", so later checks can test for an
            // empty string instead of null.
            Orders = orderResult
                .Select(x => new OrderVM
                {
                    Id = x.Id.ToString(),
                    OrderNo = x.OrderNo,
                    OrderDate = x.OrderDate,
                    Product = x.Product == null ? new ProductVM() : new ProductVM
                    {
                        Code = x.Product.Code,
                        Name = x.Product.Name,
                        ImageUrl = x.Product.ImageUrl,
                        Price = x.Product.Price,
                        Discounts = x.Product.Discounts,
                        Unit = x.Product.UnitName,
                        Category = x.Product.CategoryName,
                        Brand = x.Product.BrandName,
                        Qty = x.Product.Qty,
                        Size = x.Product.SizeName
                    },
                    Discount = x.Discount,
                    DiscountApplied = x.DiscountApplied,
                    Price = x.Price,
                    Qty = x.Qty,
                    Total = x.Total,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    QtyDelivered = x.QtyDelivered,
                    QtyReturned = x.QtyReturned,
                    CustomerId = x.CustomerNo,
                    EmployeeId = x.SalesRepNo ?? "",
                    MarketId = x.MarketNo ?? "",
                    SaleType = x.SaleType,
                    Status = x.Status,
                    Remarks = x.Remarks,
                    ItemStatus = x.ItemStatus,
                    PaymentStatus = x.PaymentStatus,
                    ApprovalStatus = x.ApprovalStatus,
                    ShipmentStatus=x.ShipmentStatus
                }).ToList();

            // The first line stands in for the whole order when the header fields are read or
            // written.
            model = Orders.FirstOrDefault();
            // A blank payment status is shown as "Unpaid". It only reaches the database when the
            // form is saved.
            model.PaymentStatus = string.IsNullOrEmpty(model.PaymentStatus) ? "Unpaid" : model.PaymentStatus;
            IsPaid = model.PaymentStatus == "Paid" ? true : false;
        }
        /// <summary>
        /// Saves the form. Each line gets its own delivered quantity and item status, while status,
        /// payment status and sale type come from model, so every line ends up with the same header
        /// values. Quantities and the update time are stored as strings.
        /// </summary>
        async Task OnValidSubmit()
        {
            try
            {
                List<Order> orders = new();
                List<Product> products = new();
                foreach (var item in Orders)
                {
                    // Loads each stored document by id and makes it mutable, so fields this form
                    // does not set keep their stored values.
                    var record = OrderCollection.GetDocument(item.Id).ToMutable();
                    record.SetString("qtyDelivered", item.QtyDelivered.ToString());
                    record.SetString("itemStatus", item.ItemStatus);
                    record.SetString("status", model.Status);
                    record.SetString("updatedBy", CurrentUserProfile.id);
                    record.SetString("updatedDate", DateTimeOffset.Now.ToString());
                    record.SetString("paymentStatus", model.PaymentStatus);
                    record.SetString("saleType", model.SaleType);
                    OrderCollection.Save(record);
                }
                StateHasChanged();
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }
        /// <summary>
        /// Opens the payment dialog for a new payment. The brought-forward balance is the latest
        /// payment's Balance or, when there are no payments yet, the discounted order total.
        /// </summary>
        async Task AddPayment()
        {
            double? balanceBF = 0;
            var lastPayment = Payments.LastOrDefault();
            if (lastPayment != null)
            {
                balanceBF = lastPayment.Balance;
            }
            else
            {
                // For example, line totals 100 and 50 with a discount of 10 on the first line give
                // 150 - 15 = 135. Only the first line's discount is read, treated as a percentage
                // of the whole sum, and null counts as 0.
                double total = Orders.Sum(x => x.Total);
                double discount = Orders.FirstOrDefault().Discount ?? 0;
                total = total - (total * (discount / 100));
                balanceBF = total;
            }
            // Id is left null, so PaymentSubmit creates a new document instead of overwriting one.
            PaymentVM = new()
            {
                OrderNo = OrderNo,
                PaymentDate = DateTimeOffset.Now,
                BalanceBF = balanceBF,
                CreatedBy = CurrentUserProfile.id,
                CreatedDate = DateTimeOffset.Now
            };
            await OpenModal("kt_modal_payment");
        }

        /// <summary>
        /// Copies the stored payment, including its Id, so PaymentSubmit replaces that document.
        /// Updated-by and updated-date are stamped with the current user and time.
        /// </summary>
        async Task EditPayment(Payment record)
        {
            PaymentVM = new()
            {
                Id = record.Id.ToString(),
                OrderNo = record.OrderNo,
                PaymentDate = record.PaymentDate,
                PaymentMode = record.PaymentMode,
                Remarks = record.Remarks,
                BalanceBF = record.BalanceBF,
                AmountPaid = record.AmountPaid,
                Balance = record.Balance,
                CreatedBy = record.CreatedBy,
                CreatedDate = record.CreatedDate,
                UpdatedBy = CurrentUserProfile.id,
                UpdatedDate = DateTimeOffset.Now
            };

            await OpenModal("kt_modal_payment");
        }
        async Task PaymentSubmit()
        {
            try
            {
                // A null Id gets a new GUID in "N" form (32 hex digits, no hyphens). CustomerNo
                // comes from the Customer loaded in OnParametersSetAsync.
                Payment payment = new()
                {
                    Id = PaymentVM.Id ?? Guid.NewGuid().ToString("N"),
                    OrderNo = PaymentVM.OrderNo,
                    PaymentDate = PaymentVM.PaymentDate,
                    PaymentMode = PaymentVM.PaymentMode,
                    Remarks = PaymentVM.Remarks,
                    BalanceBF = PaymentVM.BalanceBF,
                    AmountPaid = PaymentVM.AmountPaid,
                    Balance = PaymentVM.Balance,
                    CreatedBy = PaymentVM.CreatedBy,
                    CreatedDate = PaymentVM.CreatedDate,
                    UpdatedBy = PaymentVM.UpdatedBy,
                    UpdatedDate = PaymentVM.UpdatedDate,
                    CustomerNo = Customer.CustomerNo
                };
                string json = payment.ToJson();
                // Building the document from the payment's JSON under a fixed id creates it or
                // replaces every field of an existing one.
                MutableDocument mutableDoc = new(payment.Id, json);
                PayCollection.Save(mutableDoc);
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
                await CloseModal("kt_modal_payment");
                // The list is reloaded from the database so the chain below walks the saved values
                // in date order.
                await LoadPayment();
                // Each later payment brings forward the balance of the one before it.
                for (int i = 1; i < Payments.Count; i++)
                {
                    var prev = Payments[i - 1];
                    var next = Payments[i];
                    // Objects are updated in place, so a change flows forward. Say A has
                    // brought-forward 500 and pays 250, leaving 250, and B has brought-forward
                    // 300, pays 100 and owes 200. B becomes brought-forward 250 and owes 150, and
                    // any payment after B is then compared with 150.
                    if (next.BalanceBF != prev.Balance)
                    {
                        next.BalanceBF = prev.Balance;
                        next.Balance = next.BalanceBF - next.AmountPaid;
                        PayCollection.Save(new MutableDocument(next.Id, next.ToJson()));
                    }
                }
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }
        /// <summary>
        /// Deletes a payment only after confirmation and only when it is the latest one, so no
        /// later payment is left carrying forward a balance that no longer exists.
        /// </summary>
        async Task DeletePayment(Payment record)
        {
            try
            {
                bool confirm = await ConfirmDeleteDialog("Payment");
                if (confirm)
                {
                    // The payments are queried again here instead of using Payments, so the
                    // latest-payment check uses what is stored now.
                    IQuery query = PayCollection.CreateQuery(@"select * from _.payment where orderNo=$orderNo order by paymentDate asc");
                    query.Parameters.SetString("orderNo", OrderNo);
                    var result = query.Execute().AllResults();
                    var lastItem = result?.ToCObjects<ALLALIO.RCLComponent.Data.Models.Payment>("payment").LastOrDefault();
                    if(record.Id != lastItem.Id)
                    {
                        await Alert(ToastLevel.Warning, "Can not delete payment", "btn btn-warning");
                        return;
                    }
                    // The document is deleted only if it still exists. The list is then reloaded,
                    // which leaves the remaining chain untouched.
                    var paymentRecord = PayCollection.GetDocument(record.Id);
                    if (paymentRecord != null)
                    {
                        PayCollection.Delete(paymentRecord);
                    }
                    await ShowToast(ToastLevel.Success, "Success", "Record Updates");
                    await CloseModal("kt_modal_payment");
                    await LoadPayment();
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }
        /// <summary>
        /// Recomputes the balance as the user types; a cleared field counts as 0. For example, a
        /// brought-forward of 135 with 35 paid shows 100.
        /// </summary>
        private void AmountPaidChange(Syncfusion.Blazor.Inputs.ChangeEventArgs<double?> args)
        {
            PaymentVM.AmountPaid = args.Value ?? 0;
            PaymentVM.Balance = PaymentVM.BalanceBF - PaymentVM.AmountPaid;
        }

        /// <summary>
        /// Encodes the whole PDF as a base64 data URI and hands it to the print service, which
        /// shows it in a modal.
        /// </summary>
        async Task ViewPDFDocument(MemoryStream stream)
        {
            var base64String = Convert.ToBase64String(stream.ToArray());
            PrintOptions options = new PrintOptions()
            {
                Base64 = true,
                Printable = "data:application/pdf;base64," + base64String,
                ShowModal= true
            };
            await PrintingService.Print(options);
        }
        /// <summary>
        /// Builds the invoice from every order line and saves it under a file name taken from the
        /// first line's order number. The using declaration disposes the stream after the save
        /// completes.
        /// </summary>
        public async Task GenerateInvoice()
        {
            var fileGenerator = new GeneratePDFService();
            using MemoryStream pdfStream = fileGenerator.CreateInvoicePdf(Orders, CompanyProfile, Customer);
            await SaveFile.Save("Invoice_" + Orders.FirstOrDefault().OrderNo + ".pdf", pdfStream);
        }
        /// <summary>
        /// Uses the same invoice bytes as GenerateInvoice but sends them to the print dialog
        /// instead of a file.
        /// </summary>
        public async Task PrintInvoice()
        {
            var fileGenerator = new GeneratePDFService();
            using MemoryStream pdfStream = fileGenerator.CreateInvoicePdf(Orders, CompanyProfile, Customer);
            await ViewPDFDocument(pdfStream);
        }
        public async Task GenerateReceipt(Payment payment)
        {
            var fileGenerator = new GeneratePDFService();
            using MemoryStream pdfStream = fileGenerator.CreateReceiptPdf(payment, CompanyProfile, Customer, navigationManager.Uri.Replace("https://0.0.0.0", AppConfig.AppUrl));
            await SaveFile.Save("Receipt_" + payment.OrderNo + ".pdf", pdfStream);

        }
        public async Task GeneratePackageSlip(PackageGroupVM record)
        {
        }
        /// <summary>
        /// Only changes model in memory; the new status is stored when OnValidSubmit runs or is
        /// overwritten by the next LoadOrders.
        /// </summary>
        void CheckboxChanged()
        {
            model.PaymentStatus = IsPaid ? "Paid" : "Unpaid";
        }
        async Task AddShipping()
        {
            // Compares the ordered quantity with the quantity already packed. For example, lines
            // of 5 and 3 with packages totalling 8 stop here. Only exact equality stops the flow.
            var totalQty = Orders.Sum(s => s.Qty);
            var packageQty = PackageGroupVMs.Sum(x => x.PackageCount);
            if (totalQty == packageQty)
            {
                await Alert(ToastLevel.Warning, "No items to be Package", "btn btn-warning");
                return;
            }
            // The child component needs the order number before AddPackage so the new package is
            // tied to this order.
            packageComponent.OrderNo = OrderNo;
            await packageComponent.AddPackage();
            await OpenModal("kt_modal_package");
        }
        /// <summary>
        /// Rebuilds PackageGroupVMs from the packages and shipments stored for OrderNo. Any
        /// exception is absorbed and the previous groups stay on screen.
        /// </summary>
        void LoadPackages()
        {
            try
            {
                IQuery productQuery = OrderCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
                var productResult = productQuery.Execute().AllResults()?.ToCObjects<Product>().ToList();
                List<Product> products = productResult;

                IQuery packageQuery = OrderCollection.CreateQuery(@"select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.orderNo=$orderNo");
                packageQuery.Parameters.SetString("orderNo", OrderNo);
                var packageResult = packageQuery.Execute().AllResults();
                List<Package> packages = packageResult.Count > 0 ? packageResult.ToCObjects<Package>().ToList() : new List<Package>();

                IQuery shipmentQuery = OrderCollection.CreateQuery(@"select a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.shipment a left outer join _.customer c on a.customer=c.id where a.orderNo=$orderNo");
                shipmentQuery.Parameters.SetString("orderNo", OrderNo);
                var shipmentResult = shipmentQuery.Execute().AllResults();
                List<Shipment> shipment = shipmentResult.Count > 0 ? shipmentResult.ToCObjects<Shipment>().ToList() : new List<Shipment>();

                foreach (var item in packages)
                {
                    // Attaches product data to each package's order line so the grouped view can
                    // show a unit name.
                    item.Order.Product = products.FirstOrDefault(x => x.Code == item.Order.ProductCode);
                }
                foreach (var item in shipment)
                {
                    // Resolves each shipment's stored package ids into the package objects loaded
                    // above, so shipments can be matched to slips.
                    item.Packages=packages.Where(x => item.PackageIds.Contains(x.Id)).ToList() ;
                 }
                // A slip may cover several package documents. Their quantities and totals are
                // summed, the other fields come from the first package, and ShipmentVM is the
                // first shipment that contains the slip, or null if none does.
                PackageGroupVMs = packages.GroupBy(g => new { g.PackageSlipNo })
                .Select(s => new PackageGroupVM
                {
                    PackageSlip = s.Key.PackageSlipNo,
                    PackageDate = s.FirstOrDefault().PackageDate,
                    OrderNo = s.FirstOrDefault().OrderNo,
                    Status = s.FirstOrDefault().Status,
                    PackageCount = s.Sum(c => c.Qty),
                    Total = s.Sum(x => x.Total),
                    CustomerName = s.FirstOrDefault().CustomerName,
                    Unit=s.FirstOrDefault().Order.Product.UnitName,
                    ShipmentVM = shipment.Where(x => x.Packages.Select(a => a.PackageSlipNo).Contains(s.Key.PackageSlipNo)).Select(x => new ShipmentVM { ShipmentDate =x.ShipmentDate,ShipmentNo=x.ShipmentNo,Carrier=x.Carrier }).FirstOrDefault()
                }).ToList();

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Reloads packages before orders and then re-renders, so counts such as the ones
        /// AddShipping compares reflect the latest saves.
        /// </summary>
        void Reload()
        {
            LoadPackages();
            LoadOrders();
            StateHasChanged();
        }
        /// <summary>
        /// Points the package component at this order before asking it to show the slip, then opens
        /// its dialog.
        /// </summary>
        async Task ViewPackage(string slipNo)
        {
            packageComponent.OrderNo = OrderNo;
            await packageComponent.ViewPackage(slipNo);
            await OpenModal("kt_modal_package");
        }

        void LoadShipping()
        {
        }
        async Task ShippingSubmit()
        {
        }
        async Task ApproveShipping(string status)
        {
        }
        /// <summary>
        /// Writes the chosen status straight onto every line document after confirmation. The
        /// reload that follows replaces Orders and model, so unsaved edits on the form are
        /// discarded.
        /// </summary>
        async Task ChangeOrderState(string status)
        {
            try
            {
                bool confirm = await ConfirmAction("Are you sure you want to change this order to " + status + "?");
                if (confirm)
                {
                    foreach (var item in Orders)
                    {
                        var record = OrderCollection.GetDocument(item.Id).ToMutable();
                        record.SetString("status", status);
                        OrderCollection.Save(record);
                    }
                    LoadOrders();
                    StateHasChanged();
                    await ShowToast(ToastLevel.Success, "Success", "Record Updated");
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "Error updating record");
            }
        }
        async Task ApproveOrder(string status)
        {
            try
            {
                bool confirm = await ConfirmAction("Are you sure you want to " + status + " this order?");
                if (confirm)
                {
                    foreach (var item in Orders)
                    {
                        var record = OrderCollection.GetDocument(item.Id).ToMutable();
                        // "approve" in any letter case is stored as "Confirmed"; any other value,
                        // such as "Reject", is stored exactly as passed in.
                        record.SetString("status", status.ToLower() == "approve"? "Confirmed" : status);
                        OrderCollection.Save(record);
                    }
                    LoadOrders();
                    StateHasChanged();
                    await ShowToast(ToastLevel.Success, "Success", "Record Updated");
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "Error updating record");
            }
        }
        /// <summary>
        /// Writes paymentStatus directly on every line, skipping the form. The reload then
        /// recomputes IsPaid from the stored value.
        /// </summary>
        async Task ChangePayment(string status)
        {
            try
            {
                bool confirm = await ConfirmAction("Are you sure?");
                if (confirm)
                {
                    foreach (var item in Orders)
                    {
                        var record = OrderCollection.GetDocument(item.Id).ToMutable();
                        record.SetString("paymentStatus", status);
                        OrderCollection.Save(record);
                    }
                    LoadOrders();
                    StateHasChanged();
                    await ShowToast(ToastLevel.Success, "Success", "Record Updated");
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "Error updating record");
            }
        }
        /// <summary>
        /// Same flow as ChangePayment, but it writes the shipmentStatus field.
        /// </summary>
        async Task ChangeShipment(string status)
        {
            try
            {
                bool confirm = await ConfirmAction("Are you sure?");
                if (confirm)
                {
                    foreach (var item in Orders)
                    {
                        var record = OrderCollection.GetDocument(item.Id).ToMutable();
                        record.SetString("shipmentStatus", status);
                        OrderCollection.Save(record);
                    }
                    LoadOrders();
                    StateHasChanged();
                    await ShowToast(ToastLevel.Success, "Success", "Record Updated");
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "Error updating record");
            }
        }

        /// <summary>
        /// Uses the orderNo argument rather than OrderNo to find the line documents. Only order
        /// documents are deleted; payments, packages and shipments with that number are left in
        /// place.
        /// </summary>
        async Task DeleteOrder(string orderNo)
        {
            try
            {
                bool confirm = await ConfirmDeleteDialog(orderNo);
                if (confirm)
                {
                    IQuery query = OrderCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
                    query.Parameters.SetString("orderNo", orderNo);
                    var result = query.Execute().AllResults();
                    List<Order> orderResult = result.Count > 0 ? result.ToCObjects<Order>().ToList() : new List<Order>();

                    foreach (var r in orderResult)
                    {
                        // A line that has already gone from the collection is skipped instead of
                        // failing the whole delete.
                        var orderRecord = OrderCollection.GetDocument(r.Id.ToString());
                        if (orderRecord != null)
                        {
                            OrderCollection.Delete(orderRecord);
                        }
                    }
                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
                    // Leaves the page after the delete, since OrderNo no longer matches any
                    // document; the two false arguments mean no forced reload and no history
                    // replacement.
                    navigationManager.NavigateTo("orders/orderlist", false, false);
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "Error deleting order");
            }
        }
        /// <summary>
        /// An event handler that only asks Blazor to re-render; it reloads no data, so the page
        /// keeps the values it already holds.
        /// </summary>
        async void RealmChanged(object? sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }
       
        public void Dispose()
        {
        }

    }
}
#pragma warning restore
#pragma warning restore CS1998
