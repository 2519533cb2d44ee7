/*
 * Drives a package slip editor for orders. In add mode it lists confirmed order numbers and builds
 * one row for each order line that still has quantity to pack. On submit it splits each row's
 * quantity across that product's stock batches. For each batch used it saves a package document
 * and an "Automation" inventory adjustment, and it writes the batch's new count. In edit mode it
 * shows the saved per-batch packages of one slip and finds the shipment that holds them. From
 * there it can delete the slip and return its stock, change its status (which also updates the
 * order's delivered quantity and the shipment), or print the slip or shipment as a PDF. AddPackage
 * or ViewPackage must run first, because they assign the collection properties that every other
 * method queries through; the mode field then decides whether dropdown changes rebuild the rows.
 */
using Append.Blazor.Printing;
using Couchbase.Lite.Query;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Couchbase.Lite.Mapping;

namespace ALLALIO.RCLComponent.Pages.Orders
{
    [Authorize]
	public partial class PackageComponent : PageBase, IDisposable
    {
        /// <summary>
        /// The row bound to the form header. OnValidSubmit copies its PackageSlipNo, PackageDate,
        /// OrderNo, Status and Remarks into every package it saves, while quantity, product and
        /// customer come from each PackagesVms row. After any load it is replaced by the first row,
        /// so it becomes null when there are no rows.
        /// </summary>
        public PackageVM model { get; set; } = new PackageVM();
        /// <summary>
        /// Set by GetPackages from the dropdown value. AddPackage reads it to preselect an order,
        /// and ViewPackage reads it to filter the order query, so the caller has to set it before
        /// ViewPackage.
        /// </summary>
        public string? OrderNo { get; set; }
        [Parameter]
        public EventCallback<bool> OnSubmitSuccessful { get; set; }
        /// <summary>
        /// In add mode this holds one entry per order line with remaining quantity. In edit mode it
        /// holds one entry per saved package document, which means one per batch drawn, so a line
        /// split across two batches shows as two rows.
        /// </summary>
        IList<PackageVM> PackagesVms { get; set; }
        IList<PackageVMGroup> PackageVMGroups { get; set; }
        /// <summary>
        /// Batch snapshot loaded by AddPackage. OnValidSubmit lowers the Qty of these same objects
        /// as it allocates, so a later row for the same product sees the reduced stock. It is only
        /// read again from the database when a submit is refused.
        /// </summary>
        IList<Inventory> Inventories { get; set; }
        /// <summary>
        /// Dropdown options. AddPackage makes them distinct because several order documents share
        /// one order number, one for each line.
        /// </summary>
        IList<string> OrderNos { get; set; } = new List<string>();
        /// <summary>
        /// AddPackage invokes its ValueChange to run the same path as a user picking an order.
        /// </summary>
        public DropDownListEvents<string, string> custObj { get; set; }
        /// <summary>
        /// "Add" or "Edit". OnValueChange ignores dropdown changes in "Edit", so a viewed slip is
        /// not overwritten by freshly built rows.
        /// </summary>
        public string? mode { get; set; }
        /// <summary>
        /// Child component reference that CreateShipment and ViewShipment drive before opening the
        /// shipment modal.
        /// </summary>
        public ShipmentComponent shipmentComponent { get; set; }
        /// <summary>
        /// The shipment holding the loaded slip's first package, found by LoadPackages. AddPackage
        /// clears it. ChangePackageState writes no documents while it is null.
        /// </summary>
        public Shipment? Shipment { get; set; }
        /// <summary>
        /// Passed with the rows or shipment to the PDF generator. It is null when no companyProfile
        /// document exists.
        /// </summary>
        CompanyProfile CompanyProfile { get; set; }

        string collectionName = "package";
        /// <summary>
        /// These collections are assigned only by AddPackage or ViewPackage. Many queries in this
        /// file are created on PackageCollection but name their own source (product, market, order,
        /// shipment) in the query text.
        /// </summary>
        Collection PackageCollection { get; set; }
        Collection InventoryAdjCollection { get; set; }
        Collection ProductCollection { get; set; }
        Collection ShipmentCollection { get; set; }
        Collection OrderCollection { get; set; }
        Collection InventoryCollection { get; set; }
        /// <summary>
        /// Opens the collections and starts replication, then loads confirmed orders, company
        /// profile and all inventory for a new package. Inventory is loaded here and read again
        /// only when a submit is refused for short stock.
        /// </summary>
        public async Task AddPackage()
        {
            // Each synchronous service call is wrapped in Task.Run and awaited, so the call itself
            // runs on the thread pool rather than inside the component's render flow.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());

            PackageCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            InventoryAdjCollection = await Task.Run(() => CouchbaseService.GetCollection("inventoryAdjustment"));
            ProductCollection = await Task.Run(() => CouchbaseService.GetCollection("product"));
            ShipmentCollection = await Task.Run(() => CouchbaseService.GetCollection("shipment"));
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection("order"));
            InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection("inventory"));


            // Replication covers all six collections opened above, so the package, adjustment and
            // inventory writes made on submit or delete are included.
            await Task.Run(() => CouchbaseService.StartReplication(
                new List<Collection> { PackageCollection, InventoryAdjCollection, ProductCollection, ShipmentCollection, OrderCollection, InventoryCollection }));

            // Left outer joins keep an order even when its product, customer, employee or market
            // document is missing; the joined data then simply comes back empty. Only orders with
            // status "Confirmed" can be packed.
            var query = OrderCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.status=$status");
            query.Parameters.SetString("status", "Confirmed");
            // Any null step in the chain falls back to an empty list, so OrderNos below becomes
            // empty rather than throwing.
            var orders = query.Execute().AllResults()?.ToCObjects<Order>()?.ToList() ?? new List<Order>();


            var query2 = PackageCollection.CreateQuery("select * from _.companyProfile");
            // Only the first companyProfile document is kept. With none, the property stays null.
            CompanyProfile = query2.Execute().AllResults()?.ToCObjects<CompanyProfile>("companyProfile")?.FirstOrDefault();

            OrderNos = orders.Select(x => x.OrderNo).Distinct().ToList();

            var inventoryResults = InventoryCollection.CreateQuery(@"select * from _.inventory").Execute().AllResults();
            // An empty result gives an empty list, so OnValidSubmit finds no stock and refuses any
            // row with a positive quantity.
            Inventories = inventoryResults?.Count > 0
               ? inventoryResults?.ToCObjects<Inventory>("inventory")?.ToList() : new List<Inventory>();


            // Mode is set to "Add" before ValueChange is invoked below. OnValueChange returns
            // early in "Edit", so this order of steps is what lets the preselected order load.
            mode = "Add";
            Shipment = null;
            // Without a preselected order the form starts blank, dated now, with no rows until the
            // user picks an order. With one, the dropdown's change event is raised so GetPackages
            // builds the rows through OnValueChange.
            if (OrderNo == null)
            {
                model = new PackageVM() { PackageDate = DateTimeOffset.Now };
                PackagesVms = new List<PackageVM>();
                StateHasChanged();
            }
            else
            {
                ChangeEventArgs<string, string> args = new ChangeEventArgs<string, string>() { Value = OrderNo, Cancel = false };
                custObj.ValueChange.InvokeAsync(args);
            }
        }

        /// <summary>
        /// Opens the collections a view needs and starts their replication. It loads the order
        /// lines of the current OrderNo (not the slip) and the company profile, then hands over to
        /// LoadPackages, which switches to edit mode.
        /// </summary>
        public async Task ViewPackage(string slipNo)
        {
            Database = await Task.Run(() => CouchbaseService.GetDatabase());

            PackageCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            ShipmentCollection = await Task.Run(() => CouchbaseService.GetCollection("shipment"));
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection("order"));
            InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection("inventory"));
            InventoryAdjCollection = await Task.Run(() => CouchbaseService.GetCollection("inventoryAdjustment"));


            await Task.Run(() => CouchbaseService.StartReplication(
                new List<Collection> { PackageCollection, ShipmentCollection, OrderCollection, InventoryCollection, InventoryAdjCollection }));

            var query = PackageCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
            query.Parameters.SetString("orderNo", OrderNo);
            var orders = query.Execute().AllResults()?.ToCObjects<Order>()?.ToList() ?? new List<Order>();

            // Not made distinct, unlike in AddPackage, so the list holds one entry per order line
            // of this order.
            OrderNos = orders.Select(x => x.OrderNo).ToList();

            var query2 = PackageCollection.CreateQuery("select * from _.companyProfile");
            CompanyProfile = query2.Execute().AllResults()?.ToCObjects<CompanyProfile>("companyProfile")?.FirstOrDefault();

            await LoadPackages(slipNo);

        }

        /// <summary>
        /// Rebuilds the edit view of one slip. It loads all products with summed stock, all
        /// markets, the slip's package documents and all shipments. It then attaches each
        /// shipment's packages from this slip, picks Shipment, joins product and market onto each
        /// package in memory, and maps one row per package document.
        /// </summary>
        async Task LoadPackages(string slipNo)
        {

			try
			{
				mode = "Edit";
				// The inner joins drop any product missing a brand, size, category or unit. The
				// left join to inventory keeps products with no batches, and group by a.id sums
				// their batch quantities into inventoryQty.
				var query = PackageCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
				var productList = query.Execute().AllResults()?.ToCObjects<Product>()?.ToList();

				var query5 = PackageCollection.CreateQuery(@"select * from _.market");
				var result2 = query5.Execute().AllResults()?.ToCObjects<Market>("market");

				var marketList = result2?.ToList();


				var query2 = PackageCollection.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.packageSlipNo=$slipNo");
				query2.Parameters.SetString("slipNo", slipNo);
				List<Package> packages = query2.Execute().AllResults()?.ToCObjects<Package>()?.ToList() ?? new List<Package>();

				var query3 = PackageCollection.CreateQuery("select a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.shipment a left outer join _.customer c on a.customer=c.id");
				var shipmentResults = query3.Execute().AllResults();
				var shipmentList = shipmentResults?.Count > 0
					? shipmentResults?.ToCObjects<Shipment>()?.ToList() : new List<Shipment>();

				// Each shipment's Packages gets only the packages of this slip whose Id appears in
				// its PackageIds. Shipments that hold none of them get an empty list.
				foreach (Shipment item in shipmentList)
				{
					item.Packages = packages.Where(x => item.PackageIds.Contains(x.Id)).ToList();
				}

				// With no packages for the slip, nothing matches and Shipment becomes null, which
				// hides the shipment actions that depend on it.
				Shipment = shipmentList.Where(x => x.Packages.Contains(packages.FirstOrDefault())).FirstOrDefault();

				foreach (Package item in packages)
				{
					// Product and market are joined in memory by code and id. A product the product
					// query leaves out (no brand, size, category or unit) keeps only its code.
					item.Order.Product = productList.FirstOrDefault(x => x.Code == item.Order.ProductCode) ?? new Product { Code = item.Order.ProductCode };
					// A market id with no match leaves Market null, so the row's Market and
					// Country below become empty strings.
					item.Order.Market = marketList.FirstOrDefault(x => x.Id == item.Order.MarketNo);
				}

				PackagesVms = new List<PackageVM>();

				// Qty and QtyPacked are both the saved package quantity. The market text joins the
				// package's own Market name with the joined market's region, for example
				// "North(East)".
				PackagesVms = [.. packages.Select(s => new PackageVM()
				{
					Id = s.Id.ToString(),
					PackageDate = s.PackageDate,
					PackageSlipNo = s.PackageSlipNo,
					OrderNo = s.OrderNo,
					BatchNo = s.BatchNo,
					Qty = s.Qty,
					QtyPacked = s.Qty,
					Order = new OrderVM
					{
						Id = s.Order.Id.ToString(),
						OrderNo = s.Order.OrderNo,
						OrderDate = s.Order.OrderDate,
						Product = new ProductVM
						{
							Code = s.Order.Product.Code,
							Name = s.Order.Product.Name,
							ImageUrl = s.Order.Product.ImageUrl,
							Price = s.Order.Product.Price,
							Discounts = s.Order.Product.Discounts,
							Unit = s.Order.Product.UnitName,
							Category = s.Order.Product.CategoryName,
							Brand = s.Order.Product.BrandName,
							Qty = s.Order.Product.Qty,
							Size = s.Order.Product.SizeName
						}
					},
					Status = s.Status,
					CustomerNo = s.Customer.CustomerNo,
					CustomerName = s.CustomerName,
					Market = s.Order.Market != null ? s.Market + "(" + s.Order.Market.Region + ")" : "",
					Country = s.Order.Market != null ? s.Order.Market.Country : "",
					Remarks = s.Remarks
				})];
				// The header follows the first package row; it is null when the slip has no
				// packages.
				model = PackagesVms.FirstOrDefault();
				StateHasChanged();
			}
			catch (Exception)
			{

				throw;
			}

        }

		/// <summary>
		/// Reloads the slip, then tells the parent a change was saved, in that order, so the parent
		/// is notified only after the reload has finished.
		/// </summary>
		private async Task ReloadPackages(string slipNo)
        {
            await LoadPackages(slipNo);
            await OnSubmitSuccessful.InvokeAsync(true);



        }
        /// <summary>
        /// Builds the add-mode rows for one order number. It enriches each order line with its full
        /// product and maps it to an OrderVM. It then keeps lines with positive QtyRemaining, which
        /// OrderVM computes, and gives each a slip number, the quantity already packed for that
        /// line and an empty Qty to fill in.
        /// </summary>
        async Task GetPackages(string orderNo)
        {
            try
            {
                // Stored first so that the rows below and a later ViewPackage use the same order
                // number.
                OrderNo = orderNo;


                var query = PackageCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
                var productList = query.Execute().AllResults()?.ToCObjects<Product>()?.ToList();

                var query3 = PackageCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
                query3.Parameters.SetString("orderNo", orderNo);
                var orderResults = query3.Execute().AllResults();
                // Both this list and the package list below fall back to empty lists when the
                // queries return nothing. An order number with no lines therefore yields no rows.
                var orders = orderResults?.Count > 0 ? orderResults?.ToCObjects<Order>()?.ToList() : new List<Order>();


                var query2 = PackageCollection.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.orderNo=$orderNo");
                query2.Parameters.SetString("orderNo", orderNo);
                var packageResults = query2.Execute().AllResults();
                var packages = packageResults?.Count > 0 ? packageResults?.ToCObjects<Package>()?.ToList() : new List<Package>();
                if (packages?.Count > 0)
                {
                    packages.Sum(x => x.Qty);
                }

                foreach (Order item in orders)
                {
                    // Uses the enriched product from the product query when its code matches.
                    // Otherwise it keeps the productData joined in the order query, which lacks
                    // the brand, size, category and unit names.
                    item.Product = productList.FirstOrDefault(x => x.Code == item.ProductCode) ?? item.Product;
                }

                var orderList = orders.Select(x => new OrderVM
                {
                    Id = x.Id.ToString(),
                    OrderNo = x.OrderNo,
                    OrderDate = x.OrderDate,
                    Product = new ProductVM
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
                    Price = x.Price,
                    Qty = x.Qty,

                    Total = x.Total,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    QtyDelivered = x.QtyDelivered,
                    CustomerId = x.CustomerNo,
                    EmployeeId = x.SalesRepNo ?? "",
                    MarketId = x.MarketNo ?? "",
                    SaleType = x.SaleType,
                    Status = x.Status,
                    Remarks = x.Remarks,
                    ItemStatus = x.ItemStatus,
                    PaymentStatus = x.PaymentStatus,
                    ApprovalStatus = x.ApprovalStatus
                }).ToList();

                PackagesVms = new List<PackageVM>();

                // Nothing is saved between the GenerateSlipNo calls in this Select, so each call
                // reads the same last slip and every row gets the same number. The customer and
                // market come from the first order line; orders.FirstOrDefault() only runs inside
                // the Select, which has items only when there are order lines.
                PackagesVms = orderList.Where(x => x.QtyRemaining > 0).Select(s => new PackageVM()
                {
                    PackageDate = DateTime.Now,
                    PackageSlipNo = GenerateSlipNo(),
                    OrderNo = OrderNo,
                    QtyPacked = packages.Where(x => x.Order.Id.ToString() == s.Id).Sum(x => x.Qty),
                    Qty = 0,
                    Order = s,
                    Status = "Not Shipped",
                    CustomerNo = orders.FirstOrDefault().Customer.CustomerNo,
                    CustomerName = orders.FirstOrDefault().Customer.CustomerName,
                    Market = orders.FirstOrDefault().Market != null ? orders.FirstOrDefault().Market.Name + " (" + orders.FirstOrDefault().Market.Region + ")" : "",
                    Country = orders.FirstOrDefault().Market != null ? orders.FirstOrDefault().Market.Country : ""
                }).ToList();

                model = PackagesVms.FirstOrDefault();
                StateHasChanged();
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Builds the next slip number as "PKG" plus the two-digit year and month from the local
        /// clock plus a counter. The counter restarts at 001 in a new month. It reads every package
        /// document to find the highest existing slip.
        /// </summary>
        string GenerateSlipNo()
        {
            try
            {
                var prefix = "PKG";
                var prefixDate = $"{prefix}{DateTime.Now.ToString("yyMM")}";
                string slipNo = "";


                var query = PackageCollection.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id");
                List<Package> packages = query.Execute().AllResults()?.ToCObjects<Package>()?.ToList() ?? new List<Package>();

                // The highest slip number stands in for the newest slip, whatever order the
                // database returns the rows in.
                var packageLast = packages.OrderBy(x => x.PackageSlipNo, StringComparer.Ordinal).LastOrDefault();

                if (packageLast != null)
                {
                    // The first seven characters are "PKG" and yyMM. A last slip shorter than
                    // seven characters, or with a non-numeric tail, throws, and the catch then
                    // returns null.
                    var prefixLast = packageLast.PackageSlipNo.Substring(0, 7);

                    if (prefixLast == prefixDate)
                    {
                        // Adds one to the trailing counter and left-pads it to three digits with
                        // zeros. For example, a last slip of PKG2405007 gives 8, "000".Remove(2)
                        // gives "00", and the result is "008". Counts above 999 are used unpadded,
                        // so the slip simply grows longer.
                        var numsLast = Convert.ToInt32(packageLast.PackageSlipNo.Remove(0, 7)) + 1;
                        var nums = numsLast.ToString().Length > 3 ? numsLast.ToString() : $"{"000".Remove(3 - numsLast.ToString().Length)}{numsLast}";
                        slipNo = prefixLast + nums;
                    }
                    else
                    {
                        // The highest slip belongs to another month, so the counter starts over.
                        slipNo = prefixDate + "001";
                    }
                }
                else
                {
                    // No package exists at all, so this is the first slip of the month.
                    slipNo = prefixDate + "001";
                }
                return slipNo;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Runs after the user confirms. It refuses a slip number that already exists and refuses
        /// any row whose product lacks enough stock. Otherwise it allocates each row's quantity
        /// across batches in memory, saves every resulting package with its adjustment and
        /// inventory update, and then reloads the slip in edit mode. Documents are saved one at a
        /// time, so an exception partway leaves those already saved in place and shows the error
        /// toast.
        /// </summary>
        async Task OnValidSubmit()
        {
            try
            {
                if (await ConfirmAction("Are you sure?"))
                {
                    await OnIndicator("kt_package_submit");

                    var query = PackageCollection.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.packageSlipNo=$slipNo");
                    query.Parameters.SetString("slipNo", model.PackageSlipNo);
                    var packageResults = query.Execute().AllResults();
                    var findPackage = packageResults?.Count > 0
                       ? packageResults?.ToCObjects<Package>()?.FirstOrDefault() : null;

                    // The slip number was generated when the rows were built, so another submit
                    // may have used it since. The user then gets a warning and nothing is written.
                    if (findPackage != null)
                    {
                        await Alert(ToastLevel.Warning, "Package Slip No. already exist!", "btn btn-warning");
                        await OffIndicator("kt_package_submit");
                        return;
                    }

                    List<Package> packages = new List<Package>();
                    var empNo = CurrentUserProfile.EmployeeNo ?? "";
                    foreach (PackageVM item in PackagesVms)
                    {
                        var orderId = item.Order.Id;
                        var customerNo = item.CustomerNo;
                        var product = item.Order.Product.Code;
                        var qty = item.Qty;
                        // Batches with positive stock for this product, oldest UpdatedDate first,
                        // so the least recently updated batch is used up first. A row with Qty 0
                        // passes the stock check and then breaks out at once, producing no
                        // package.
                        var inventory = Inventories.Where(i => i.ProductCode == product && i.Qty > 0)
                           .OrderBy(i => i.UpdatedDate).ToList();

                        var availableQty = inventory.Sum(i => i.Qty);

                        // The whole submit stops on the first product that is short of stock.
                        // Packages already built in memory for earlier rows are not saved, because
                        // saving only starts after this loop, so the batches are read back to drop
                        // the quantities already taken from them.
                        if (availableQty < qty)
                        {
                            Inventories = InventoryCollection.CreateQuery(@"select * from _.inventory").Execute().AllResults()?.ToCObjects<Inventory>("inventory")?.ToList() ?? new List<Inventory>();
                            await Alert(ToastLevel.Warning, $"Insufficient stock for product {product}. Available quantity: {availableQty}, requested quantity: {qty}.", "btn btn-warning");
                            await OffIndicator("kt_package_submit");
                            return;
                        }

                        foreach (Inventory? invit in inventory)
                        {
                            // The batch count before this deduction becomes BatchQtyAvailable,
                            // which the adjustment records as QtyAvailable.
                            int qtyAvailable = invit.Qty.Value;
                            int? qty2 = 0;
                            if (qty <= 0)
                            {
                                break;
                            }

                            // For example, a request of 7 against batches of 5 and 10 first takes
                            // all 5 (that batch goes to 0, 2 left to take). It then takes 2 from
                            // the second batch, which drops to 8. The next pass breaks, leaving
                            // two packages of 5 and 2.
                            if (invit.Qty >= qty)
                            {
                                // Inventory is a class, so this change lands on the shared object
                                // in Inventories and later rows for the same product see the lower
                                // count.
                                invit.Qty -= qty.Value;
                                qty2 = qty;
                                qty = 0;
                            }
                            else
                            {
                                qty2 = invit.Qty;
                                qty -= invit.Qty;
                                invit.Qty = 0;
                            }
                            // One package per batch drawn. Slip, date, order number, status and
                            // remarks come from the header model; product, order line, customer
                            // and price come from the row.
                            var packageItem = new Package()
                            {
                                Id = Guid.NewGuid().ToString("N"),
                                PackageDate = model.PackageDate,
                                PackageSlipNo = model.PackageSlipNo,
                                PackageProductCode = product,
                                OrderNo = model.OrderNo,
                                OrderId = orderId,
                                BatchNo = invit.BatchNo,
                                Qty = qty2,
                                Status = model.Status,
                                CreatedBy = CurrentUserProfile.id,
                                CreatedDate = DateTimeOffset.Now,
                                Remarks = model.Remarks,
                                CustomerNo = customerNo,
                                BatchQtyAvailable = qtyAvailable,
                                Price = item.Order.Product.Price.Value
                            };
                            packages.Add(packageItem);
                        }
                    }

                    // Saving starts only after every row has passed its stock check, so a refused
                    // submit writes nothing.
                    foreach (Package? package in packages)
                    {
                        var packageAdjustment = new InventoryAdjustment()
                        {
                            Id = Guid.NewGuid().ToString("N"),
                            AdjustmentDate = model.PackageDate,
                            RefNo = $"R{DateTime.Now.ToString("yyMMddHHmmssfff")}",
                            ProductCode = package.PackageProductCode,
                            BatchNo = package.BatchNo,
                            Reason = "Package Created",
                            Description = string.Empty,
                            QtyAvailable = package.BatchQtyAvailable,
                            QtyAdjusted = package.Qty.Value,
                            NewQty = package.BatchQtyAvailable - package.Qty.Value,
                            CreatedBy = CurrentUserProfile.id,
                            CreatedDate = DateTimeOffset.Now,
                            ReferenceNumber = model.PackageSlipNo,
                            Status = "Adjusted",
                            Price = package.Price,
                            EmployeeNo = empNo,
                            AdjustmentType = "Automation"
                        };

                        var renamedPackageJSON = package.ToJson();
                        var packageDoc = new MutableDocument(package.Id, renamedPackageJSON);

                        var pkgAdjJSON = packageAdjustment.ToJson();
                        var pkgAdjDoc = new MutableDocument(packageAdjustment.Id, pkgAdjJSON);

                        // The first inventory document matching product code and batch number is
                        // the one updated.
                        var query2 = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");
                        var parameters = new Parameters();
                        parameters.SetString("productCode", package.PackageProductCode);
                        parameters.SetString("batchNo", package.BatchNo);
                        query2.Parameters = parameters;
                        var inventory = query2.Execute().AllResults()?.FirstOrDefault()?.ToCObject<Inventory>();


                        PackageCollection.Save(packageDoc);
                        InventoryAdjCollection.Save(pkgAdjDoc);
                        // With a matching document its qty is overwritten with NewQty. With none,
                        // a new inventory document is created holding NewQty for that product and
                        // batch.
                        if (inventory != null)
                        {
                            var inventoryDoc = InventoryCollection.GetDocument(inventory.Id);
                            if (inventoryDoc != null)
                            {
                                var mutableInventoryDoc = inventoryDoc.ToMutable();
                                mutableInventoryDoc.SetInt("qty", packageAdjustment.NewQty);
                                mutableInventoryDoc.SetString("updatedBy", CurrentUserProfile.EmployeeNo);
                                mutableInventoryDoc.SetDate("updatedDate", DateTimeOffset.Now);
                                InventoryCollection.Save(mutableInventoryDoc);
                            }
                        }
                        else
                        {
                            var inventoryMade = new Inventory()
                            {
                                Id = Guid.NewGuid().ToString("N"),
                                ProductCode = packageAdjustment.ProductCode,
                                BatchNo = packageAdjustment.BatchNo,
                                Qty = packageAdjustment.NewQty,
                                UpdatedBy = CurrentUserProfile.EmployeeNo,
                                UpdatedDate = DateTimeOffset.Now
                            };

                            var madedInvJSON = inventoryMade.ToJson();
                            var madeInvDoc = new MutableDocument(inventoryMade.Id, madedInvJSON);
                            InventoryCollection.Save(madeInvDoc);
                        }
                    }

                    await OffIndicator("kt_package_submit");
                    await ShowToast(ToastLevel.Success, "Success", "Record Updates");

                    // Reloading with the slip number switches to edit mode, so the view shows the
                    // saved per-batch rows, then the parent is notified.
                    await LoadPackages(model.PackageSlipNo);
                    await OnSubmitSuccessful.InvokeAsync(true);
                }
            }
            catch (Exception)
            {
                await OffIndicator("kt_package_submit");
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }

        }

        /// <summary>
        /// The dropdown handler. It rebuilds rows for the picked order only in add mode.
        /// </summary>
        public async Task OnValueChange(ChangeEventArgs<string, string> args)
        {

            if (mode == "Edit")
            {
                return;
            }
            await GetPackages(args.Value);
        }

        /// <summary>
        /// After confirmation it removes each package document of the slip and gives its quantity
        /// back to the matching batch. For each one it logs a "Package Deleted" adjustment, then
        /// shows success, notifies the parent and closes the package modal.
        /// </summary>
        async Task DeletePackage(string slipNo)
        {
            try
            {
                // The confirmation dialog is shown before the query runs. The success toast,
                // callback and modal close run only when the user confirms.
                var confirm = await ConfirmDeleteDialog(slipNo ?? "");

                var query = PackageCollection.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.packageSlipNo=$slipNo");
                query.Parameters.SetString("slipNo", slipNo);
                List<Package> packages = query.Execute().AllResults()?.ToCObjects<Package>()?.ToList() ?? new List<Package>();

                if (confirm)
                {
                    foreach (Package item in packages)
                    {
                        var packageDoc = PackageCollection.GetDocument(item.Id);

						var query2 = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");
						var parameters = new Parameters();
						// The product code comes from the joined order document, not from the
						// package's own product code field.
						parameters.SetString("productCode", item.Order.ProductCode);
						parameters.SetString("batchNo", item.BatchNo);
						query2.Parameters = parameters;
						var inventory = query2.Execute().AllResults()?.FirstOrDefault()?.ToCObject<Inventory>();

						var packageAdjustment = new InventoryAdjustment()
						{
							Id = Guid.NewGuid().ToString("N"),
							AdjustmentDate = DateTime.Now,
							RefNo = $"R{DateTime.Now.ToString("yyMMddHHmmssfff")}",
							ProductCode = item.Order.ProductCode,
							BatchNo = item.BatchNo,
							Reason = "Package Deleted",
							Description = string.Empty,
							QtyAvailable = inventory?.Qty ?? 0,
							QtyAdjusted = item.Qty.Value,
							NewQty = (inventory?.Qty ?? 0) + item.Qty.Value,
							CreatedBy = CurrentUserProfile.id,
							CreatedDate = DateTimeOffset.Now,
							ReferenceNumber = model.PackageSlipNo,
							Status = "Adjusted",
							Price = item.Order.Price,
							EmployeeNo = CurrentUserProfile.EmployeeNo,
							AdjustmentType = "Automation"
						};

                        var pkgAdjJSON = packageAdjustment.ToJson();
                        var pkgAdjDoc = new MutableDocument(packageAdjustment.Id, pkgAdjJSON);

                        if (packageDoc != null)
                        {
                            // The adjustment and stock return below still run when the package
                            // document is already gone.
                            PackageCollection.Delete(packageDoc);
                        }

                        InventoryAdjCollection.Save(pkgAdjDoc);

                        if (inventory != null)
                        {
                            var inventoryDoc = InventoryCollection.GetDocument(inventory.Id);
                            if (inventoryDoc != null)
                            {
                                var doc = inventoryDoc.ToMutable();
                                doc.SetInt("qty", packageAdjustment.NewQty);
                                doc.SetString("updatedBy", CurrentUserProfile.EmployeeNo);
                                doc.SetDate("updatedDate", DateTimeOffset.Now);
                                InventoryCollection.Save(doc);
                            }
                        }
                        else
                        {
                            var inventoryMade = new Inventory()
                            {
                                Id = Guid.NewGuid().ToString("N"),
                                ProductCode = packageAdjustment.ProductCode,
                                BatchNo = packageAdjustment.BatchNo,
                                Qty = packageAdjustment.NewQty,
                                UpdatedBy = CurrentUserProfile.EmployeeNo,
                                UpdatedDate = DateTimeOffset.Now
                            };

                            var madedInvJSON = inventoryMade.ToJson();
                            var madeInvDoc = new MutableDocument(inventoryMade.Id, madedInvJSON);
                            InventoryCollection.Save(madeInvDoc);
                        }
                    }
                    packages = null;
                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
                    await OnSubmitSuccessful.InvokeAsync(true);
                    await CloseModal("kt_modal_package");
                }
            }
            catch (Exception)
            {
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }

        /// <summary>
        /// After confirmation, and only when a shipment was found for the slip, it sets the new
        /// status on each package of the slip and on the shipment. It then adjusts the order line's
        /// qtyDelivered and itemStatus. It reloads the slip and notifies the parent whether or not
        /// a shipment existed.
        /// </summary>
        async Task ChangePackageState(string? status)
        {
            try
            {
                if (await ConfirmAction("Are you sure you want to mark as " + status + "?"))
                {
                    if (Shipment != null)
                    {
                        var query2 = PackageCollection.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.packageSlipNo=$slipNo");
                        query2.Parameters.SetString("slipNo", model.PackageSlipNo);
                        List<Package> packages = query2.Execute().AllResults()?.ToCObjects<Package>()?.ToList() ?? new List<Package>();

                        foreach (Package item in packages)
                        {
                            var packageDoc = PackageCollection.GetDocument(item.Id).ToMutable();
                            packageDoc.SetString("status", status);
                            PackageCollection.Save(packageDoc);


                            // The shipment document is fetched by ShipmentNo, so that value serves
                            // as the document id.
                            var shipmentDoc = ShipmentCollection.GetDocument(Shipment.ShipmentNo).ToMutable();
                            shipmentDoc.SetString("status", status);
                            ShipmentCollection.Save(shipmentDoc);

                            var orderDoc = OrderCollection.GetDocument(item.Order.Id).ToMutable();
                            var qtyDelivered = orderDoc.GetInt("qtyDelivered");

                            // Comparison ignores case. "Delivered" adds the package quantity and
                            // "Shipped" takes it back off; any other status leaves qtyDelivered
                            // unchanged. For example, a line of 10 with 6 delivered and a package
                            // of 4 marked delivered becomes 10 and "Completed", and marking it
                            // shipped again returns it to 6 and "Incomplete".
                            if (status.Equals("delivered", StringComparison.CurrentCultureIgnoreCase))
                            {
                                orderDoc.SetInt("qtyDelivered", qtyDelivered + item.Qty.Value);
                            }
                            else if (status.Equals("shipped", StringComparison.CurrentCultureIgnoreCase))
                            {
                                orderDoc.SetInt("qtyDelivered", qtyDelivered - item.Qty.Value);
                            }
                            var qty = orderDoc.GetInt("qty");

                            // The line counts as complete only when the delivered quantity exactly
                            // equals the ordered quantity.
                            orderDoc.SetString("itemStatus", qty == orderDoc.GetInt("qtyDelivered") ? "Completed" : "Incomplete");

                            OrderCollection.Save(orderDoc);
                        }
                    }

                    await LoadPackages(model.PackageSlipNo);
                    await ShowToast(ToastLevel.Success, "Success", "Record Updated");
                    await OnSubmitSuccessful.InvokeAsync(true);
                }
            }
            catch (Exception)
            {
                await ShowToast(ToastLevel.Error, "Error", "Error updating record");
            }

        }

        /// <summary>
        /// Gives the child the order number, awaits its AddShipment, then opens the shipment modal,
        /// in that order.
        /// </summary>
        private async Task CreateShipment(string orderNo)
        {
            shipmentComponent.OrderNo = orderNo;
            await shipmentComponent.AddShipment();

            await OpenModal("kt_modal_shipment");
        }

        private async Task ViewShipment(string orderNo)
        {
            shipmentComponent.OrderNo = orderNo;
            // With no shipment found for the slip, the child is asked to view a null shipment
            // number.
            string? shipmentNo = Shipment != null ? Shipment.ShipmentNo : null;

            await shipmentComponent.ViewShipment(shipmentNo);

            await OpenModal("kt_modal_shipment");
        }

        /// <summary>
        /// Renders the rows and company profile to a PDF, embeds it as a base64 data URL and hands
        /// it to the printing service with its modal shown.
        /// </summary>
        async Task PrintPackage()
        {
            GeneratePDFService generatePDFService = new GeneratePDFService();

            using MemoryStream? pdfStream = generatePDFService.CreatePackagePdf(PackagesVms, CompanyProfile);
            string based64String = Convert.ToBase64String(pdfStream.ToArray());
            var printOptions = new PrintOptions
            {
                Base64 = true,
                Printable = "data:application/pdf;base64," + based64String,
                ShowModal = true
            };

            await PrintingService.Print(printOptions);
        }

        async Task DownloadPackage()
        {
            GeneratePDFService generatePDFService = new GeneratePDFService();

            using (MemoryStream? pdfStream = generatePDFService.CreatePackagePdf(PackagesVms, CompanyProfile))
            {
                // The file name carries the header's slip number, for example "Package_" plus the
                // slip plus ".pdf".
                await SaveFile.Save("Package_" + model.PackageSlipNo + ".pdf", pdfStream, CancellationToken.None);

            }
        }

        /// <summary>
        /// Same print path as PrintPackage, but the PDF is built from the current Shipment.
        /// </summary>
        async Task PrintShipmentOrder()
        {
            GeneratePDFService generatePDFService = new GeneratePDFService();

            using MemoryStream? pdfStream = generatePDFService.CreateShipmentPdf(Shipment, CompanyProfile);
            string based64String = Convert.ToBase64String(pdfStream.ToArray());
            var printOptions = new PrintOptions
            {
                Base64 = true,
                Printable = "data:application/pdf;base64," + based64String,
                ShowModal = true
            };

            await PrintingService.Print(printOptions);
        }

        async Task DownloadShipmentOrder()
        {
            GeneratePDFService generatePDFService = new GeneratePDFService();

            using (MemoryStream? pdfStream = generatePDFService.CreateShipmentPdf(Shipment, CompanyProfile))
            {
                // Names the file after the shipment number, so it reads Shipment.ShipmentNo
                // directly.
                await SaveFile.Save("Shipment_" + Shipment.ShipmentNo + ".pdf", pdfStream, CancellationToken.None);

            }
        }

        /// <summary>
        /// After confirmation it deletes the shipment document, whose id is its ShipmentNo, and
        /// sets each listed package back to "Not Shipped". It then reloads the current slip and
        /// notifies the parent.
        /// </summary>
        private async Task DeleteShipment(Shipment shipment)
        {
            try
            {
                // Uses the package ids stored on the shipment, so the packages of every slip it
                // holds go back to "Not Shipped".
                var confirm = await ConfirmDeleteDialog((shipment).ShipmentNo ?? "");

                var packages = shipment.PackageIds;

                if (confirm)
                {
                    var shipmentDoc = ShipmentCollection.GetDocument(shipment.ShipmentNo);
                    ShipmentCollection.Delete(shipmentDoc);
                    foreach (string id in packages)
                    {
                        var packageDoc = PackageCollection.GetDocument(id).ToMutable();
                        packageDoc.SetString("status", "Not Shipped");
                        PackageCollection.Save(packageDoc);
                    }
                    shipment = null;
                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
                    await LoadPackages(model.PackageSlipNo);
                    await OnSubmitSuccessful.InvokeAsync(true);
                }
            }
            catch (Exception )
            {

            }
        }


		void onCreate()
		{

		}

		private async void RealmChanged(object? sender, EventArgs eventArgs)
        {
            StateHasChanged();

        }
        /// <summary>
        /// Drops the reference to the form model when the component is disposed.
        /// </summary>
        public void Dispose()
        {
            model = null;

        }
    }
}
