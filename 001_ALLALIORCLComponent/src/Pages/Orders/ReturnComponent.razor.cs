/*
 * Runs a full-screen modal for creating, viewing, approving, receiving and deleting product
 * returns kept in Couchbase Lite collections. A caller first sets OrderNo and calls either
 * AddReturn or ViewReturn. Both methods load the collections, which later steps need. AddReturn
 * sets mode to "Add" and, through the order dropdown's ValueChange event, reaches OnValueChange
 * and GetItems, which build one unsaved ReturnVM row per delivered order line. ViewReturn goes
 * through LoadReturns, which sets mode to "Edit" and rebuilds the rows from stored Return
 * documents. OnValidSubmit then saves the rows, while ChangeReturnState approves the return or
 * receives it into stock, updating the order, inventory adjustment and inventory documents. The
 * render tree is written by hand: header inputs bind to model, and the grid binds to ReturnVMs.
 */
using System.Linq.Expressions;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;

namespace ALLALIO.RCLComponent.Pages.Orders;

/// <summary>
/// Only authorized users reach this component. State is shared between the load methods, the event
/// handlers and the hand-built render tree through the properties below.
/// </summary>
[Authorize]
public class ReturnComponent : PageBase, IDisposable
{
    /// <summary>
    /// Holds the header fields bound to the EditForm. AddReturn, GetItems and LoadReturns each
    /// replace it with a new object rather than editing it in place.
    /// </summary>
    public ReturnVM model { get; set; } = new ReturnVM();
    /// <summary>
    /// Filled by the reference capture in BuildBody, so it stays null until the grid has rendered
    /// once. RemoveItem calls Refresh on it after changing ReturnVMs.
    /// </summary>
    public SfGrid<ReturnVM> ReturnGrid { get; set; }
	/// <summary>
	/// Set by the caller before AddReturn or ViewReturn, and overwritten by GetItems. ViewReturn
	/// queries orders by this value, not by the RMA number it is given.
	/// </summary>
	public string OrderNo { get; set; }
	/// <summary>
	/// Invoked with true after a save, a delete or a state change, and by ReloadReturns, so the
	/// parent can refresh.
	/// </summary>
	[Parameter] public EventCallback<bool> OnSubmitSuccessful { get; set; }
	/// <summary>
	/// The grid's data source. Each entry is one order line of the return and carries the per-line
	/// batch, quantities and remarks.
	/// </summary>
	private IList<ReturnVM> ReturnVMs { get; set; }
	private IList<Inventory> Inventories { get; set; }
	   /// <summary>
	   /// Data source of the order dropdown. AddReturn fills it with distinct order numbers
	   /// filtered by role; ViewReturn fills it from one order.
	   /// </summary>
	   private IList<string> OrderNos { get; set; } = new List<string>();
		/// <summary>
		/// Captured from the dropdown's DropDownListEvents child. AddReturn invokes its ValueChange
		/// to load rows for a preset OrderNo, so the dropdown must have rendered first.
		/// </summary>
		public DropDownListEvents<string, string> custObj { get; set; }
		/// <summary>
		/// Holds "Add" or "Edit". It decides which inputs are read-only, which grid columns and
		/// buttons show, and whether OnValueChange reloads rows.
		/// </summary>
		public string mode { get; set; }
		private CompanyProfile CompanyProfile { get; set; }
		/// <summary>
		/// The five collections are assigned only by AddReturn or ViewReturn. Every query and save
		/// in GetItems, LoadReturns, OnValidSubmit, DeleteReturn and ChangeReturnState reads them.
		/// </summary>
		private Couchbase.Lite.Collection ReturnCollection { get; set; }
		private Couchbase.Lite.Collection OrderCollection { get; set; }
		private Couchbase.Lite.Collection InventoryAdjustmentCollection { get; set; }
		private Couchbase.Lite.Collection ProductCollection { get; set; }
		private Couchbase.Lite.Collection InventoryCollection { get; set; }
		/// <summary>
		/// Matches the `Return` collection named in the return queries' from clauses.
		/// </summary>
		private string collectionName = "Return";
		/// <summary>
		/// Set to true only while the footer's AuthorizeView fragment renders for a user with the
		/// CanReceive permission claim. The QTY RECEIVED and REMARKS columns read it, and nothing
		/// in this class sets it back to false.
		/// </summary>
		public bool CanReceive { get; set; } = false;

	/// <summary>
	/// Prepares the modal for a new return. It connects the collections, fills the order dropdown,
	/// loads inventory and the company profile, and then either clears the form or loads the rows
	/// for a preset order number.
	/// </summary>
	public async Task AddReturn()
	{
		// Each lookup is awaited in turn. ReturnCollection and OrderCollection must be set before
		// GetItems can run through the dropdown event.
		Database= await Task.Run(() => CouchbaseService.GetDatabase());
		ReturnCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection(collectionName));
		OrderCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("order"));
		InventoryAdjustmentCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("inventoryAdjustment"));
		ProductCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("product"));
		InventoryCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("inventory"));
		// All five collections are replicated here. ViewReturn starts replication for only three
		// of them.
		await Task.Run(() =>
		CouchbaseService.StartReplication(new List<Couchbase.Lite.Collection>() { OrderCollection, ReturnCollection, InventoryAdjustmentCollection, ProductCollection, InventoryCollection }));
		// Only order lines with something delivered are offered. The left outer joins keep a line
		// even when its product, customer, sales rep or market document is missing, and leave the
		// joined data empty.
		var os = OrderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.qtyDelivered > 0").Execute().AllResults();
		// An empty result becomes an empty list, so the role filters below still run and leave the
		// dropdown empty.
		var ords = os.Count > 0 ? os?.ToCObjects<Order>().ToList() : new List<Order>();
		
		var iv = InventoryCollection.CreateQuery("select * from _.inventory").Execute().AllResults();
		Inventories = iv?.Count>0 ? iv?.ToCObjects<Inventory>("inventory").ToList() : new List<Inventory>();
		IList<string> ordNos = new List<string>();
		// Roles are checked in order, so a user with both Manager and Employee sees every order.
		// Distinct turns several lines of one order into one entry; three lines of one order
		// number give a single dropdown item.
		if (CurrentUserProfile.Roles.Contains("Manager"))
        {
			ordNos = ords.Select(x =>x.OrderNo).Distinct().ToList();
        }
		else if(CurrentUserProfile.Roles.Contains("Employee"))
        {
			// An employee sees only orders whose sales rep's EmployeeNo equals their own. A line
			// with no joined employee yields null there and is kept only when the user's
			// EmployeeNo is null too.
			ordNos = ords.Where(x =>x.Employee?.EmployeeNo==CurrentUserProfile.EmployeeNo).Select(x =>x.OrderNo).Distinct().ToList();
        }
		else
        {
			ordNos = ords.Select(x =>x.OrderNo).Distinct().ToList();
        }
		OrderNos = ordNos;
		// The query object is created on ReturnCollection, but its from clause reads
		// companyProfile. FirstOrDefault leaves CompanyProfile null when no profile exists.
		var query2 = ReturnCollection.CreateQuery("select * from _.companyProfile");
		var c2 = query2.Execute().AllResults();
		CompanyProfile = c2?.ToCObjects<CompanyProfile>("companyProfile").FirstOrDefault();		
		mode = "Add";
		// Without a preset order the form starts blank, dated now, with an empty grid. With one,
		// the dropdown's ValueChange is raised with that number, so rows load along the same path
		// as a user selection.
		if (OrderNo == null)
		{
			model = new ReturnVM() { ReturnDate = DateTimeOffset.Now};
			ReturnVMs = new List<ReturnVM>();
			   
			// Re-renders so the modal shows the cleared header and the empty grid.
			StateHasChanged();
		}
		else
		{
			var chData = new ChangeEventArgs<string, string>()
			{
				Value = OrderNo,
				Cancel = false
			};		
			custObj.ValueChange.InvokeAsync(chData);
		}
	}

	/// <summary>
	/// Opens an existing return read-only. Orders are filtered by the OrderNo property without the
	/// qtyDelivered condition, and the rows themselves come from LoadReturns by rmaNo.
	/// </summary>
	public async Task ViewReturn(string rmaNo)
	{
		Database = await Task.Run(() => CouchbaseService.GetDatabase());
		ReturnCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection(collectionName));
		OrderCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("order"));
		InventoryAdjustmentCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("inventoryAdjustment"));
		ProductCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("product"));
		InventoryCollection = await Task.Run(async () =>
		await CouchbaseService.GetCollection("inventory"));
		// Only the order, return and inventory collections are replicated here, although all five
		// are fetched.
		await Task.Run(() =>
		CouchbaseService.StartReplication(new List<Couchbase.Lite.Collection>() { OrderCollection, ReturnCollection, InventoryCollection }));
		var query = OrderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
        query.Parameters.SetValue("orderNo",OrderNo);
		var c = query.Execute().AllResults();
		var ords = c.Count > 0 ? c?.ToCObjects<Order>().ToList() : new List<Order>();
		var iv = InventoryCollection.CreateQuery("select * from _.inventory").Execute().AllResults();
		Inventories = iv?.Count > 0 ? iv?.ToCObjects<Inventory>("inventory").ToList() : new List<Inventory>();
		// Each order line adds its number here without de-duplication. The dropdown is read-only
		// in Edit mode anyway.
		OrderNos = ords.Select(x => x.OrderNo).ToList();
		var query2 = ReturnCollection.CreateQuery("select * from _.companyProfile");
		var c2 = query2.Execute().AllResults();
		CompanyProfile = c2?.ToCObjects<CompanyProfile>("companyProfile").FirstOrDefault();
		// Sets mode to "Edit" and fills model and ReturnVMs from the stored documents.
		await LoadReturns(rmaNo);
	}

	/// <summary>
	/// Rebuilds the rows from every Return document with the given RMA number, one document per
	/// order line as written by OnValidSubmit. Any exception is swallowed, so on failure the
	/// previous rows and model stay on screen.
	/// </summary>
	private async Task LoadReturns(string rmaNo)
	{
		try
		{
			// Set before the queries, so a later exception still leaves the form in Edit mode.
			mode = "Edit";
			// Inventory quantity is summed across all inventory documents for the product, and the
			// results are grouped per product. The inner joins drop any product that lacks a
			// brand, size, category or unit. For such a product the lookup below falls back to a
			// product holding only its code, and the missing names stay empty.
			var sq = ReturnCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
			var prods = sq?.ToCObjects<Product>().ToList();
			var query = ReturnCollection.CreateQuery("select a.id,a.rmaNo,a.returnDate,a.`order`,a.orderNo,a.batchNo,o as orderData,a.reason,a.qtyReturn,a.qtyRecieved,a.remarks,a.status,a.receiveStatus,a.employee,e as employeeData,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.`Return` a left outer join _.`order` o on a.`order`=o.id left outer join _.employee e on a.employee=e.id where a.rmaNo=$rmaNo");
			query.Parameters.SetValue("rmaNo", rmaNo);
			// Execute runs twice: once for the count and once for the rows that are mapped. No
			// match gives an empty list, and model then becomes null below.
			var rets = query.Execute().AllResults().Count>0 ? query.Execute().AllResults()?.ToCObjects<Return>().ToList() : new List<Return>();
			foreach (var ret in rets)
            {
				ret.Order.Product = prods.FirstOrDefault(p =>p.Code==ret.Order.ProductCode) ?? new Product { Code = ret.Order.ProductCode };
            }
			ReturnVMs = new List<ReturnVM>();
			// Id keeps the Return document id, and Order.Id keeps the order document id;
			// ChangeReturnState uses both to fetch documents. Product names are flattened into
			// strings for the grid.
			ReturnVMs = rets.Select(s => new ReturnVM() {
				Id = s.Id.ToString(),
				ReturnDate = s.ReturnDate,
				RMANo = s.RMANo,
				OrderNo = s.OrderNo,
				QtyReturn = s.QtyReturn,
				BatchNo = s.BatchNo,
				Order = new OrderVM() {
					Id = s.Order.Id.ToString(),
					OrderNo = s.Order.OrderNo,
					OrderDate = s.Order.OrderDate,
					QtyDelivered = s.Order.QtyDelivered,
					Product = new ProductVM()
					{
						Code=s.Order.Product.Code,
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
				ReceiveStatus = s.ReceiveStatus,
				EmployeeNo = s.Employee.EmployeeNo,
				Reason = s.Reason,
				QtyReceived = s.QtyReceived,
				Remarks = s.Remarks,
			}).ToList();
			// The header shows the first document's date, RMA number, reason and statuses.
			// OnValidSubmit copies these from model into every line, so all documents of one RMA
			// share them.
			model = ReturnVMs.FirstOrDefault();
			StateHasChanged();
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Reloads the rows for an RMA number and then tells the parent that data changed.
	/// </summary>
	private async Task ReloadReturns(string rmsNo)
	{
		await LoadReturns(rmsNo);
		await OnSubmitSuccessful.InvokeAsync(true);
    }

	/// <summary>
	/// Builds unsaved return rows for one order, one per delivered line. It runs from
	/// OnValueChange, so the collections must already be set by AddReturn. Exceptions are swallowed
	/// and leave the previous rows in place.
	/// </summary>
	private async Task GetItems(string orderNo)
	{
		try
		{			
			// Stored first, so the OrderNo of the new rows below uses the selected order.
			this.OrderNo = orderNo;
			// Same product query as in LoadReturns. It supplies the brand, size, category and unit
			// names that the order join alone lacks.
			var sq = ReturnCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
			var prods = sq?.ToCObjects<Product>().ToList();
			
			// Filtering on both the order number and qtyDelivered > 0 leaves out lines with
			// nothing to return, which matches the Max of QtyDelivered in the QTY RETURN cell.
			var query = OrderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo and o.qtyDelivered > 0");
			query.Parameters.SetValue("orderNo", orderNo);
			var os = query.Execute().AllResults();
			var ords = os.Count > 0 ? os?.ToCObjects<Order>().ToList() : new List<Order>();
			var query2 = ReturnCollection.CreateQuery("select a.id,a.rmaNo,a.returnDate,a.`order`,a.orderNo,a.batchNo,o as orderData,a.reason,a.qtyReturn,a.qtyRecieved,a.remarks,a.status,a.receiveStatus,a.employee,e as employeeData,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.`Return` a left outer join _.`order` o on a.`order`=o.id left outer join _.employee e on a.employee=e.id where a.orderNo=$orderNo");
			query2.Parameters.SetValue("orderNo", orderNo);
			var rts = query2.Execute().AllResults().Count>0 ? query2.Execute().AllResults()?.ToCObjects<Return>().ToList() : new List<Return>();
			
			// Lines whose product was dropped by the product query keep the product joined to the
			// order, without its brand, size, category or unit names.
			foreach (var ord in ords)
			{
				ord.Product = prods.FirstOrDefault(p => p.Code == ord.ProductCode) ?? ord.Product;
			}

			// SalesRepNo and MarketNo fall back to an empty string when null. The product is
			// flattened into a ProductVM in the same way as in LoadReturns.
			var rt = ords.Select(x => new OrderVM()
			{
				Id = x.Id.ToString(),
				OrderNo = x.OrderNo,
				OrderDate = x.OrderDate,
				Product = new ProductVM()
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
				CustomerId = x.Customer.CustomerNo,
				EmployeeId = x.SalesRepNo ?? "",
				MarketId = x.MarketNo ?? "",
				SaleType = x.SaleType,
				Status = x.Status,
				Remarks = x.Remarks,
				ItemStatus = x.ItemStatus,
				PaymentStatus = x.PaymentStatus,
				ApprovalStatus = x.ApprovalStatus
            }).ToList();

			// Every row starts with QtyReturn 0, "Pending Approval" and "Not Received". Each row
			// gets its own GenerateRMANo call, but OnValidSubmit saves model.RMANo on every line,
			// so only the first row's number reaches storage.
			ReturnVMs = new List<ReturnVM>();
			ReturnVMs = rt.Select(s => new ReturnVM() { 
				ReturnDate = DateTime.Now,
				RMANo = GenerateRMANo(),
				OrderNo = OrderNo,
				QtyReturn = 0,
				Order = s,
				Status = "Pending Approval",
				ReceiveStatus = "Not Received"
			}).ToList();
			// model holds the header fields (date, RMA number, reason, status) for the whole
			// return. The per-row values (batch, quantities, remarks) stay in ReturnVMs. If the
			// order has no delivered lines, model becomes null.
			model = ReturnVMs.FirstOrDefault();
			// Re-renders so the grid and header show the new rows.
			StateHasChanged();
		}
		catch (Exception)
		{

		}
    }

	/// <summary>
	/// Called once per row in GetItems. Two calls within the same millisecond give the same number.
	/// </summary>
	private string GenerateRMANo()
	{
		try
		{
			// The number is "RET" followed by two-digit year, month, day, hour, minute and
			// second and then the milliseconds, so it is always 18 characters long. For
			// example, a call at 14:05:09.042 gives "RET" plus six date digits plus
			// "140509042".
			return $"RET{DateTime.Now:yyMMddHHmmssfff}";
		}
		catch(Exception)
        {
            // A formatting failure leaves the row without an RMA number instead of stopping
            // GetItems.
            return null;
        }
	}

	/// <summary>
	/// Runs only after the DataAnnotationsValidator accepts model. Grid rows are not part of the
	/// EditForm model, so their values are not validated here.
	/// </summary>
	private async Task OnValidSubmit()
	{
		try
		{
			// Nothing is saved, and the modal stays open, when the user declines.
			var confirm = await ConfirmAction("Are you sure?");
			if (confirm)
			{
				// The id matches the submit button rendered in BuildFooter, so that button shows
				// its progress state while saving.
				await OnIndicator("kt_return_submit");
				foreach (var item in ReturnVMs)
				{					
					// Per-line values (order id, batch and quantity returned) come from item.
					// Everything else comes from model, so all lines of one return share the same
					// date, RMA number, reason and status. A new Guid is used as the document id on
					// every save.
					var ret = new Return()
					{
						Id= Guid.NewGuid().ToString("N"),
						ReturnDate = model.ReturnDate,
						RMANo = model.RMANo,
						OrderNo = model.OrderNo,
						OrderId = item.Order.Id,
						BatchNo = item.BatchNo,
						QtyReturn = item.QtyReturn,
						Status = model.Status,
						CreatedBy = CurrentUserProfile.id,
						CreatedDate = DateTimeOffset.Now,
						Reason = model.Reason,
						ReceiveStatus = model.ReceiveStatus,
						EmployeeNo = CurrentUserProfile.EmployeeNo,
						QtyReceived = model.QtyReceived,
						Remarks = model.Remarks,
					};
					// The Return object is serialized to JSON and stored under its own Id. Each
					// line is saved separately, so an exception partway through leaves the earlier
					// lines stored.
					var js = ret.ToJson();
					var doc = new MutableDocument(ret.Id, js);
					ReturnCollection.Save(doc);
				}
				// On success, in order: the indicator is switched off, a toast is shown, the
				// parent is notified and the modal is closed.
				await OffIndicator("kt_return_submit");
				await ShowToast(ToastLevel.Success, "Success", "Record Updates");
				await OnSubmitSuccessful.InvokeAsync(true);
				await CloseModal("kt_modal_return");
			}
		}
		catch (Exception)
		{
			// The indicator is also cleared on failure, so the button does not stay in its waiting
			// state.
			await OffIndicator("kt_return_submit");
			await ShowToast(ToastLevel.Error, "Error", "An error as occured");
		}
	}

	/// <summary>
	/// Wired to the dropdown's ValueChange event. In Edit mode it returns at once, so a loaded
	/// return is never replaced by fresh unsaved rows.
	/// </summary>
	public async Task OnValueChange(ChangeEventArgs<string, string> args)
	{
		if (mode == "Edit")
        {
			return;
        }
		await GetItems(args.Value);
	}

	/// <summary>
	/// Deletes every Return document with the given RMA number. The status check is
	/// case-insensitive through ToLower; a null model.Status throws there, and the catch shows the
	/// error toast.
	/// </summary>
	private async Task DeleteReturn(string rmaNo)
	{
		try
		{
			if(model.Status.ToLower()=="approved")
            {
				await Alert(ToastLevel.Error, "Sorry! Cannot delete an Approved Return", "btn btn-danger");
				return;
            }
			// A null RMA number is shown to the dialog as an empty string.
			var confirm = await ConfirmDeleteDialog(rmaNo??"");
			// The documents are looked up before the answer is checked, but they are deleted only
			// when the user confirms.
			var query = ReturnCollection.CreateQuery("select a.id,a.rmaNo,a.returnDate,a.`order`,a.orderNo,a.batchNo,o as orderData,a.reason,a.qtyReturn,a.qtyRecieved,a.remarks,a.status,a.receiveStatus,a.employee,e as employeeData,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.`Return` a left outer join _.`order` o on a.`order`=o.id left outer join _.employee e on a.employee=e.id where a.rmaNo=$rmaNo");
			query.Parameters.SetValue("rmaNo", rmaNo);
			var rs = query.Execute().AllResults().Count>0 ? query.Execute().AllResults()?.ToCObjects<Return>().ToList() : new List<Return>();
			if (confirm)
			{
				foreach (var r in rs)
				{
					// A document that no longer exists when fetched is skipped rather than
					// deleted.
					var couchaRet = ReturnCollection.GetDocument(r.Id);
					if (couchaRet !=null)
						ReturnCollection.Delete(couchaRet);
				}
				await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
				await OnSubmitSuccessful.InvokeAsync(true);
				await CloseModal("kt_modal_return");
			}
		}
		catch (Exception)
		{
			await ShowToast(ToastLevel.Error, "Error", "An error as occured");
		}
	}

	/// <summary>
	/// Removes the row from the same list the grid uses, then refreshes the grid so the row
	/// disappears. A removed row is not saved by OnValidSubmit. The button for this shows only
	/// outside Edit mode.
	/// </summary>
	private async Task RemoveItem(ReturnVM record)
	{	   
		ReturnVMs.Remove(record);
		await ReturnGrid.Refresh(false);
	}

	/// <summary>
	/// Applies "Approved" or "Received", as passed by the header and footer buttons, to every row
	/// of the loaded return. It relies on Id and Order.Id from LoadReturns, which is why the
	/// buttons appear only outside Add mode.
	/// </summary>
	private async Task ChangeReturnState(string status)
	{
        try
        {
			_ = Task.Run(() => CouchbaseService.GetCollection("inventoryAdjustment"));

			// Receiving needs a quantity on every row. For example, rows received as 5 and 0 block
			// the whole receipt with an alert.
			if (status.Equals("received", StringComparison.CurrentCultureIgnoreCase))
			{
				var myOrds = ReturnVMs.Where(x => x.QtyReceived == 0).ToList();
				if (myOrds.Count>0)
				{
					await Alert(ToastLevel.Error, "Qty received cannot be zero", "btn btn-danger");
					return;
				}
			}
			var confirm = await ConfirmAction($"Are you sure you want to mark as {status}?");
			if (confirm)
			{
				foreach (var item in ReturnVMs)
				{					
					// The inventory document is matched by product code and batch, and the first
					// match is used. With none, the quantity on hand counts as 0.
					var queryInv = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");
					queryInv.Parameters = new Parameters().SetString("productCode", item.Order.Product.Code).SetString("batchNo", item.BatchNo);
					var invResult = queryInv.Execute().AllResults().FirstOrDefault();
					var inv = invResult != null ? invResult?.ToCObject<Inventory>() : null;
					var qtyInInv = inv?.Qty;
					// Built for every row but saved only when receiving. For example, 10 in stock
					// and 3 received give QtyAvailable 10, QtyAdjusted 3 and NewQty 13; with no
					// inventory document they give 0, 3 and 3.
					var newInvAdj = new InventoryAdjustment()
					{
						Id = Guid.NewGuid().ToString("N"),
						AdjustmentDate = DateTimeOffset.Now,
						RefNo = $"R{DateTime.Now:yyMMddHHmmssfff}",
						ProductCode = item.Order.Product.Code,
						BatchNo = item.BatchNo,
						Reason = "Return Order",
						Description = string.Empty,
						QtyAvailable = qtyInInv ?? 0,
						QtyAdjusted = item.QtyReceived,
						NewQty = (qtyInInv ?? 0) + item.QtyReceived,
						CreatedBy = CurrentUserProfile.id,
						CreatedDate = DateTimeOffset.Now,
						ReferenceNumber = model.RMANo,
						Status = "Adjusted",
						Price = item.Order.Price,
						EmployeeNo = CurrentUserProfile.EmployeeNo,
						AdjustmentType = "Automation"
					};
					// item.Id is the Return document id kept by LoadReturns.
					var curRet =  ReturnCollection.GetDocument(item.Id).ToMutable();					
					if (status.Equals("approved", StringComparison.CurrentCultureIgnoreCase))
					{						
						// Approval changes only the status field. Orders, inventory and
						// adjustments are not touched.
						curRet.SetString("status",status);						
						ReturnCollection.Save(curRet);
					}
					else if (status.Equals("received", StringComparison.CurrentCultureIgnoreCase))
					{
						// The field name "qtyRecieved" matches the name the return queries read,
						// so it must stay spelled the same in both places.
						curRet.SetString("receiveStatus", status);
						curRet.SetInt("qtyRecieved", item.QtyReceived);
						curRet.SetString("remarks", item.Remarks);
						ReturnCollection.Save(curRet);
						var order = OrderCollection.GetDocument(item.Order.Id).ToMutable();
						// This line's return quantity is added to the order's qtyReturned, so
						// earlier returns of the same line stay counted.
						order.SetInt("qtyReturned", order.GetInt("qtyReturned") + item.QtyReturn);
						OrderCollection.Save(order);
						// The adjustment is saved for each received row, with the RMA number as
						// its ReferenceNumber.
						var jsInvAdj = newInvAdj.ToJson();
						var doc = new MutableDocument(newInvAdj.Id, jsInvAdj);
						InventoryAdjustmentCollection.Save(doc);
						// If a matching batch exists, its qty is overwritten with NewQty.
						// Otherwise a new inventory document is created that holds only the
						// received quantity.
						if (inv != null)
                        {
							// If the document has vanished since the query ran, neither an update
							// nor a new inventory document is written for this row.
							var couchaInv = InventoryCollection.GetDocument(inv.Id);
							if (couchaInv!=null)
                            {
								var inventory = couchaInv.ToMutable();
								inventory.SetInt("qty", newInvAdj.NewQty);
								inventory.SetString("updatedBy", CurrentUserProfile.EmployeeNo);
								inventory.SetDate("updatedDate", DateTimeOffset.Now);
								InventoryCollection.Save(inventory);
							}
                        }
						else
                        {
							var newInv = new Inventory()
							{
								Id = Guid.NewGuid().ToString("N"),
								ProductCode = newInvAdj.ProductCode,
								BatchNo = newInvAdj.BatchNo,
								Qty = newInvAdj.NewQty,
								UpdatedBy= CurrentUserProfile.EmployeeNo,
								UpdatedDate=DateTimeOffset.Now
							};
							var js = newInv.ToJson();
							var invDoc = new MutableDocument(newInv.Id, js);
							InventoryCollection.Save(invDoc);
						}
					}
				}
				// Reloads so the form shows the new status before the toast, the parent
				// notification and the closing of the modal.
				await LoadReturns(model.RMANo);
				await ShowToast(ToastLevel.Success, "Success", "Record Updated");
				await OnSubmitSuccessful.InvokeAsync(true);
				await CloseModal("kt_modal_return");
			}
		}
        catch (Exception)
        {
			// Documents saved before a failure stay saved; the user sees only this generic error.
			await ShowToast(ToastLevel.Error, "Error", "Error updating record");
		}
	}

	/// <summary>
	/// Disposal only drops the reference to model.
	/// </summary>
	public void Dispose()
	{
		model = null;
	}

	/// <summary>
	/// Matches the EventHandler signature and only asks for a re-render.
	/// </summary>
	private async void RealmChanged(object sender, EventArgs eventArgs)
	{
		this.StateHasChanged();
	}

	/// <summary>
	/// Builds the modal by hand. The sequence numbers passed to the builder must stay fixed at each
	/// call site, because Blazor diffs renders by them. The id kt_modal_return is the one that
	/// CloseModal targets.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "modal bg-body fade");
		builder.AddAttribute(2, "tabindex", "-1");
		builder.AddAttribute(3, "id", "kt_modal_return");
		builder.AddAttribute(4, "data-bs-focus", "false");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "modal-dialog modal-fullscreen modal-dialog-scrollable");
		builder.OpenComponent<EditForm>(7);
		builder.AddComponentParameter(8, "Model", model);
		builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
		builder.AddComponentParameter(10, "class", "h-100");
		// The EditContext argument is ignored; the form content reads model and ReturnVMs
		// directly.
		builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildFormContent(RenderTreeBuilder builder)
	{
		// Validates model against its data annotation attributes before OnValidSubmit is called.
		builder.OpenComponent<DataAnnotationsValidator>(12);
		builder.CloseComponent();
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "modal-content shadow-none");
		BuildHeader(builder);
		BuildBody(builder);
		BuildFooter(builder);
		builder.CloseElement();
	}

	/// <summary>
	/// The title is mode followed by " Return", for example "Edit Return". Approve and Delete
	/// actions appear only in Edit mode.
	/// </summary>
	private void BuildHeader(RenderTreeBuilder builder)
	{
		builder.OpenElement(16, "div");
		builder.AddAttribute(17, "class", "modal-header");
		builder.OpenElement(18, "h4");
		builder.AddAttribute(19, "class", "modal-title");
		builder.AddContent(20, mode);
		builder.AddContent(21, " Return");
		builder.CloseElement();
		builder.OpenElement(23, "div");
		builder.AddAttribute(24, "class");
		if (mode != null && mode.ToLower() == "edit")
		{
			// Approve needs all three: the Manager role, a status of "pending approval" in any
			// case, and the Permission.Returns.Approve claim.
			builder.OpenComponent<AuthorizeView>(25);
			builder.AddComponentParameter(26, "Roles", "Manager");
			builder.AddAttribute(27, "Authorized", (RenderFragment<AuthenticationState>)(authContext => approve =>
			{
				if (model.Status != null && model.Status.ToLower() == "pending approval" && authContext.User.HasClaim("Permission", "Permission.Returns.Approve"))
				{
					approve.OpenElement(28, "a");
					approve.AddAttribute(29, "role", "button");
					approve.AddAttribute(30, "class", "btn btn-sm btn-success me-2");
					approve.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeReturnState("Approved")));
					approve.AddContent(32, "Approve");
					approve.CloseElement();
				}
			}));
			builder.CloseComponent();
			builder.AddMarkupContent(34, "<a class=\"btn btn-primary btn-sm dropdown-toggle\" id=\"moredropdown\" role=\"button\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\">Action</a>");
			builder.OpenElement(35, "ul");
			builder.AddAttribute(36, "class", "dropdown-menu");
			builder.AddAttribute(37, "aria-labelledby", "moredropdown");
			// Delete is hidden once the return is approved; DeleteReturn checks this again before
			// deleting.
			if (model.Status != null && model.Status.ToLower() != "approved")
			{
				builder.OpenElement(38, "li");
				builder.OpenElement(39, "a");
				builder.AddAttribute(40, "role", "button");
				builder.AddAttribute(41, "class", "dropdown-item text-danger");
				builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteReturn(model.RMANo)));
				builder.AddContent(43, "Delete");
				builder.CloseElement();
				builder.CloseElement();
			}
			builder.CloseElement();
		}
		builder.AddMarkupContent(44, "<div class=\"btn btn-icon btn-sm btn-active-light-primary ms-2\" data-bs-dismiss=\"modal\" aria-label=\"Close\"><i class=\"ki-duotone ki-cross fs-2x\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div>");
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// The left column binds header fields to model; below it the grid binds to ReturnVMs.
	/// </summary>
	private void BuildBody(RenderTreeBuilder builder)
	{
		builder.OpenElement(46, "div");
		builder.AddAttribute(47, "class", "modal-body");
		builder.OpenElement(48, "div");
		builder.AddAttribute(49, "class", "row row-cols-1 row-cols-md-2 mb-6 mb-xl-9 e-bigger");
		builder.OpenElement(50, "div");
		builder.AddAttribute(51, "class", "col order-1 order-md-0");

		builder.OpenElement(52, "div");
		builder.AddAttribute(53, "class", "row fv-row mb-7 fv-plugins-icon-container");
		builder.AddMarkupContent(54, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Order No</span></label></div>");
		builder.OpenElement(55, "div");
		builder.AddAttribute(56, "class", "col-md-9");
		// Value and ValueChanged keep model.OrderNo in sync. The DropDownListEvents child sends
		// selections to OnValueChange, which loads rows in Add mode.
		builder.OpenComponent<SfDropDownList<string, string>>(57);
		builder.AddComponentParameter(58, "Placeholder", "Select Order");
		builder.AddComponentParameter(59, "DataSource", OrderNos);
		builder.AddComponentParameter(60, "Readonly", mode == "Edit");
		builder.AddComponentParameter(61, "AllowFiltering", true);
		builder.AddComponentParameter(62, "Value", model.OrderNo);
		builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.OrderNo = value; }));
		builder.AddComponentParameter(64, "ValueExpression", (Expression<Func<string>>)(() => model.OrderNo));
		builder.AddAttribute(65, "ChildContent", (RenderFragment)(dropDown =>
		{
			dropDown.OpenComponent<DropDownListEvents<string, string>>(66);
			dropDown.AddComponentParameter(67, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, OnValueChange));
			// This capture supplies custObj, which AddReturn uses to raise ValueChange for a
			// preset order.
			dropDown.AddComponentReferenceCapture(68, reference => { custObj = (DropDownListEvents<string, string>)reference; });
			dropDown.CloseComponent();
			dropDown.OpenComponent<DropDownListFieldSettings>(70);
			dropDown.AddComponentParameter(71, "Value", "OrderNo");
			dropDown.AddComponentParameter(72, "Text", "OrderNo");
			dropDown.CloseComponent();
		}));
		builder.CloseComponent();
		builder.OpenComponent<ValidationMessage<string>>(74);
		builder.AddComponentParameter(75, "For", (Expression<Func<string>>)(() => model.OrderNo));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(77, "div");
		builder.AddAttribute(78, "class", "row fv-row mb-7 fv-plugins-icon-container");
		builder.AddMarkupContent(79, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">RMA #</span></label></div>");
		builder.OpenElement(80, "div");
		builder.AddAttribute(81, "class", "col-md-9");
		// Value plus an onchange binder plus SetUpdatesAttributeName form a one-way bind updated
		// on change, the same as @bind on an input.
		builder.OpenElement(82, "input");
		builder.AddAttribute(83, "type", "text");
		builder.AddAttribute(84, "class", "form-control form-control-solid");
		builder.AddAttribute(85, "readonly", mode == "Edit");
		builder.AddAttribute(86, "value", BindConverter.FormatValue(model.RMANo));
		builder.AddAttribute(87, "onchange", EventCallback.Factory.CreateBinder(this, value => { model.RMANo = value; }, model.RMANo));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.OpenComponent<ValidationMessage<string>>(89);
		builder.AddComponentParameter(90, "For", (Expression<Func<string>>)(() => model.RMANo));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(92, "div");
		builder.AddAttribute(93, "class", "row fv-row mb-7 fv-plugins-icon-container");
		builder.AddMarkupContent(94, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Return Date</span></label></div>");
		builder.OpenElement(95, "div");
		builder.AddAttribute(96, "class", "col-md-9");
		// StrictMode keeps the picker's value to valid dates.
		builder.OpenComponent<SfDatePicker<DateTimeOffset>>(97);
		builder.AddComponentParameter(98, "StrictMode", true);
		builder.AddComponentParameter(99, "Value", model.ReturnDate);
		builder.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset>(this, value => { model.ReturnDate = value; }));
		builder.AddComponentParameter(101, "ValueExpression", (Expression<Func<DateTimeOffset>>)(() => model.ReturnDate));
		builder.CloseComponent();
		builder.OpenComponent<ValidationMessage<DateTimeOffset>>(103);
		builder.AddComponentParameter(104, "For", (Expression<Func<DateTimeOffset>>)(() => model.ReturnDate));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(106, "div");
		builder.AddAttribute(107, "class", "row fv-row mb-7 fv-plugins-icon-container");
		builder.AddMarkupContent(108, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Reason</span></label></div>");
		builder.OpenElement(109, "div");
		builder.AddAttribute(110, "class", "col-md-9");
		builder.OpenElement(111, "input");
		builder.AddAttribute(112, "type", "text");
		builder.AddAttribute(113, "class", "form-control form-control-solid");
		builder.AddAttribute(114, "readonly", mode == "Edit");
		builder.AddAttribute(115, "value", BindConverter.FormatValue(model.Reason));
		builder.AddAttribute(116, "onchange", EventCallback.Factory.CreateBinder(this, value => { model.Reason = value; }, model.Reason));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.OpenComponent<ValidationMessage<string>>(118);
		builder.AddComponentParameter(119, "For", (Expression<Func<string>>)(() => model.Reason));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(121, "div");
		builder.AddAttribute(122, "class", "row row-cols-1 mb-5");
		builder.OpenElement(123, "div");
		builder.AddAttribute(124, "class", "col");
		// The grid reads ReturnVMs at each render. RemoveItem changes that list in place, which is
		// why it refreshes the grid afterwards.
		builder.OpenComponent<SfGrid<ReturnVM>>(125);
		builder.AddComponentParameter(126, "DataSource", ReturnVMs);
		builder.AddComponentParameter(127, "RowHeight", 60d);
		builder.AddAttribute(128, "ChildContent", (RenderFragment)BuildGridColumns);
		builder.AddComponentReferenceCapture(238, reference => { ReturnGrid = (SfGrid<ReturnVM>)reference; });
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Column Field values are strings resolved against ReturnVM property names, so they must match
	/// those names.
	/// </summary>
	private void BuildGridColumns(RenderTreeBuilder builder)
	{
		builder.OpenComponent<GridColumns>(129);
		builder.AddAttribute(130, "ChildContent", (RenderFragment)(columns =>
		{
			columns.OpenComponent<GridColumn>(131);
			// Id is the hidden primary key. Rows from GetItems have no Id until they are saved.
			columns.AddComponentParameter(132, "Field", "Id");
			columns.AddComponentParameter(133, "HeaderText", "ID");
			columns.AddComponentParameter(134, "Visible", false);
			columns.AddComponentParameter(135, "IsPrimaryKey", true);
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(137);
			columns.AddComponentParameter(138, "Field", "ProductName");
			columns.AddComponentParameter(139, "HeaderText", "PRODUCT DESCRIPTION");
			columns.AddComponentParameter(140, "Width", "200");
			// Shows the product image as a background and the product name with its brand beneath.
			columns.AddAttribute(141, "Template", (RenderFragment<object>)(context => cell =>
			{
				var item = context as ReturnVM;
				cell.OpenElement(142, "div");
				cell.AddAttribute(143, "class", "d-flex align-items-center");
				cell.OpenElement(144, "a");
				cell.AddAttribute(145, "class", "symbol symbol-50px");
				cell.OpenElement(146, "span");
				cell.AddAttribute(147, "class", "symbol-label");
				cell.AddAttribute(148, "style", "background-image:url(" + item.ImageUrl + ");");
				cell.CloseElement();
				cell.CloseElement();
				cell.OpenElement(150, "div");
				cell.AddAttribute(151, "class", "d-flex flex-column ms-5 gap-5");
				cell.OpenElement(152, "span");
				cell.AddAttribute(153, "class", "fw-bold text-gray-600 text-hover-primary");
				cell.AddContent(154, item.ProductName);
				cell.CloseElement();
				cell.OpenElement(156, "div");
				cell.AddAttribute(157, "class", "fs-7 text-muted");
				cell.AddContent(158, item.Brand);
				cell.CloseElement();
				cell.CloseElement();
				cell.CloseElement();
			}));
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(160);
			columns.AddComponentParameter(161, "Field", "Size");
			columns.AddComponentParameter(162, "HeaderText", "SIZE");
			columns.AddComponentParameter(163, "Width", "100");
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(165);
			columns.AddComponentParameter(166, "Field", "Unit");
			columns.AddComponentParameter(167, "HeaderText", "UNIT");
			columns.AddComponentParameter(168, "Width", "100");
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(170);
			columns.AddComponentParameter(171, "Field", "QtyDelivered");
			columns.AddComponentParameter(172, "HeaderText", "QTY DELIVERED");
			columns.AddComponentParameter(173, "Width", "150");
			// Delivered quantity is shown only while creating, to guide the quantity to return.
			columns.AddComponentParameter(174, "Visible", mode != "Edit");
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(176);
			columns.AddComponentParameter(177, "Field", "BatchNo");
			columns.AddComponentParameter(178, "HeaderText", "BATCH NO.");
			columns.AddComponentParameter(179, "Width", "100");
			// The batch stays editable until the return is received. ChangeReturnState uses it to
			// find the inventory document.
			columns.AddAttribute(180, "Template", (RenderFragment<object>)(context => cell =>
			{
				var item = context as ReturnVM;
				cell.OpenComponent<SfTextBox>(181);
				cell.AddComponentParameter(182, "Readonly", model.ReceiveStatus == "Received");
				cell.AddComponentParameter(183, "Value", item.BatchNo);
				cell.AddComponentParameter(184, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { item.BatchNo = value; }));
				cell.AddComponentParameter(185, "ValueExpression", (Expression<Func<string>>)(() => item.BatchNo));
				cell.CloseComponent();
			}));
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(187);
			columns.AddComponentParameter(188, "Field", "QtyReturn");
			columns.AddComponentParameter(189, "HeaderText", "QTY RETURN");
			columns.AddComponentParameter(190, "Width", "120");
			columns.AddAttribute(191, "Template", (RenderFragment<object>)(context => cell =>
			{
				var item = context as ReturnVM;
				// The quantity returned must be between 1 and the delivered quantity; for example,
				// 5 delivered accepts 1 to 5. It is editable only in Add mode. Rows from GetItems
				// start at 0, below Min.
				cell.OpenComponent<SfNumericTextBox<int>>(192);
				cell.AddComponentParameter(193, "Min", 1);
				cell.AddComponentParameter(194, "Max", item.QtyDelivered.Value);
				cell.AddComponentParameter(195, "ShowSpinButton", false);
				cell.AddComponentParameter(196, "StrictMode", true);
				cell.AddComponentParameter(197, "Readonly", mode.ToLower() != "add");
				cell.AddComponentParameter(198, "Value", item.QtyReturn);
				cell.AddComponentParameter(199, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { item.QtyReturn = value; }));
				cell.AddComponentParameter(200, "ValueExpression", (Expression<Func<int>>)(() => item.QtyReturn));
				cell.CloseComponent();
			}));
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(202);
			columns.AddComponentParameter(203, "Field", "QtyReceived");
			columns.AddComponentParameter(204, "HeaderText", "QTY RECEIVED");
			columns.AddComponentParameter(205, "Width", "120");
			// Shown only when CanReceive is true. It accepts 0 here, but ChangeReturnState rejects
			// a receipt while any row is 0.
			columns.AddComponentParameter(206, "Visible", CanReceive);
			columns.AddAttribute(207, "Template", (RenderFragment<object>)(context => cell =>
			{
				var item = context as ReturnVM;
				cell.OpenComponent<SfNumericTextBox<int>>(208);
				cell.AddComponentParameter(209, "Min", 0);
				cell.AddComponentParameter(210, "ShowSpinButton", false);
				cell.AddComponentParameter(211, "StrictMode", true);
				cell.AddComponentParameter(212, "Readonly", model.ReceiveStatus == "Received");
				cell.AddComponentParameter(213, "Value", item.QtyReceived);
				cell.AddComponentParameter(214, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { item.QtyReceived = value; }));
				cell.AddComponentParameter(215, "ValueExpression", (Expression<Func<int>>)(() => item.QtyReceived));
				cell.CloseComponent();
			}));
			columns.CloseComponent();

			columns.OpenComponent<GridColumn>(217);
			columns.AddComponentParameter(218, "Field", "Remarks");
			columns.AddComponentParameter(219, "HeaderText", "REMARKS");
			columns.AddComponentParameter(220, "Width", "200");
			columns.AddComponentParameter(221, "Visible", CanReceive);
			columns.AddAttribute(222, "Template", (RenderFragment<object>)(context => cell =>
			{
				var item = context as ReturnVM;
				cell.OpenComponent<SfTextBox>(223);
				cell.AddComponentParameter(224, "Readonly", model.ReceiveStatus == "Received");
				cell.AddComponentParameter(225, "Value", item.Remarks);
				cell.AddComponentParameter(226, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { item.Remarks = value; }));
				cell.AddComponentParameter(227, "ValueExpression", (Expression<Func<string>>)(() => item.Remarks));
				cell.CloseComponent();
			}));
			columns.CloseComponent();

			// The remove button column, hidden in Edit mode, calls RemoveItem for its row.
			columns.OpenComponent<GridColumn>(229);
			columns.AddComponentParameter(230, "HeaderText", "ACTION");
			columns.AddComponentParameter(231, "Width", "120");
			columns.AddComponentParameter(232, "Visible", mode != "Edit");
			columns.AddAttribute(233, "Template", (RenderFragment<object>)(context => cell =>
			{
				var record = context as ReturnVM;
				cell.OpenElement(234, "button");
				cell.AddAttribute(235, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
				cell.AddAttribute(236, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveItem(record)));
				cell.AddMarkupContent(237, "<i class=\"ki-duotone ki-cross fs-2x\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
				cell.CloseElement();
			}));
			columns.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// In Add mode the footer shows the submit button whose id OnValidSubmit uses for its
	/// indicator. Otherwise it shows Receive for a permitted user when the return is approved but
	/// not yet received.
	/// </summary>
	private void BuildFooter(RenderTreeBuilder builder)
	{
		builder.OpenElement(240, "div");
		builder.AddAttribute(241, "class", "modal-footer");
		builder.AddMarkupContent(242, "<button type=\"button\" class=\"btn btn-light\" data-bs-dismiss=\"modal\">Close</button>");
		if (mode != null && mode.ToLower() == "add")
		{
			builder.AddMarkupContent(243, "<button type=\"submit\" id=\"kt_return_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Save Changes</span>\r\n<span class=\"indicator-progress\">\r\nPlease wait...\r\n<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button>");
		}
		else
		{
			builder.OpenComponent<AuthorizeView>(244);
			builder.AddAttribute(245, "Authorized", (RenderFragment<AuthenticationState>)(authContext => receive =>
			{
				if (authContext.User.HasClaim("Permission", "Permission.Returns.CanReceive"))
				{
					// Setting this during rendering is what makes the QTY RECEIVED and REMARKS
					// columns visible.
					CanReceive = true;
					if (model.Status != null && model.Status.ToLower() == "approved" && model.ReceiveStatus.ToLower() != "received")
					{
						receive.OpenElement(246, "a");
						receive.AddAttribute(247, "role", "button");
						receive.AddAttribute(248, "class", "btn btn-sm btn-info me-2");
						receive.AddAttribute(249, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeReturnState("Received")));
						receive.AddContent(250, "Receive");
						receive.CloseElement();
					}
				}
			}));
			builder.CloseComponent();
		}
		builder.CloseElement();
	}
}
