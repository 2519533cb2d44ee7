/*
 * Drives a modal form that creates or shows a shipment for a sales order, reading and writing
 * local Couchbase Lite collections that CouchbaseService replicates. A caller first runs
 * AddShipment (New mode) or ViewShipment (Edit mode). Each opens the shipment and package
 * collections, starts replication, fills the order list and sets mode. In New mode, choosing an
 * order runs OnValueChange and then GetPackages, which lists that order's unshipped package slips
 * and builds a fresh model with a generated shipment number. OnValidSubmit writes the model's
 * status onto each chosen package and saves one shipment document keyed by the shipment number,
 * while the hand-built render tree reads model, OrderNos, PackageSlipNos and mode.
 */
using Couchbase.Lite.Query;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Options;
using Syncfusion.Blazor.DropDowns;
using System.Linq;
using System.Linq.Expressions;
using ALLALIO.RCLComponent.Interfaces;
using System.Threading.Channels;
using static Csv.CsvReader;

namespace ALLALIO.RCLComponent.Pages.Orders
{
	[Authorize]
    public class ShipmentComponent : PageBase, IDisposable
	{
		private IList<ShipmentVM> ShipmentVM { get; set; }

		/// <summary>
		/// The form's bound view model. AddShipment, LoadShipment and GetPackages each replace it
		/// with a new instance rather than editing it, and EditForm is handed the new instance on
		/// the next render.
		/// </summary>
		public ShipmentVM model { get; set; } = new ShipmentVM();
		/// <summary>
		/// Set by the caller before AddShipment or ViewShipment. AddShipment passes it as the first
		/// dropdown change, and ViewShipment uses it to filter the order query.
		/// </summary>
		public string OrderNo { get; set; }

		/// <summary>
		/// Raised with true only after a shipment document has been saved and the modal closed. It
		/// is not raised when the user declines the confirmation or when saving throws.
		/// </summary>
		[Parameter]
		public EventCallback<bool> OnSubmitSuccessful { get; set; }
		/// <summary>
		/// Data source of the package multi-select. In New mode it holds the unshipped slips of the
		/// chosen order; in Edit mode it holds the slips already recorded on the shipment.
		/// </summary>
		private IList<string> PackageSlipNos { get; set; } = new List<string>();
		private IList<string> OrderNos { get; set; } = new List<string>();
		/// <summary>
		/// Holds "New" or "Edit" once an entry method has run, and is empty before that. It sets
		/// the read-only fields and the action menu, and in Edit mode it stops dropdown changes
		/// from reloading packages.
		/// </summary>
		public string mode { get; set; } = "";

		/// <summary>
		/// Assigned by the component reference capture in BuildFormContent on each render, so
		/// AddShipment needs the form to have rendered once before it calls ValueChange on it.
		/// </summary>
		public DropDownListEvents<string, string> custObj { get; set; }


        private bool IsVisible { get; set; }
		private string collectionName = "shipment";

        /// <summary>
        /// Opened by AddShipment or ViewShipment. Its queries name their own source in FROM, so it
        /// also serves as the entry point for the order and package queries.
        /// </summary>
        private Collection ShipmentCollection { get; set; }
        /// <summary>
        /// Read by GetPackages, and used on submit to load and save each selected package document.
        /// </summary>
        private Collection PackageCollection { get; set; }


        /// <summary>
        /// Each CouchbaseService call runs on the thread pool and is awaited in turn, so both
        /// collections exist before replication starts and before any query runs.
        /// </summary>
        public async Task AddShipment()
        {
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            ShipmentCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            PackageCollection = await Task.Run(() => CouchbaseService.GetCollection("package"));
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { ShipmentCollection, PackageCollection }));
            // Reads orders with left outer joins to product, customer, employee and market, so an
            // order whose referenced document is missing still returns, with that data field null.
            var query = ShipmentCollection
			.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.status=$status");
            query.Parameters.SetString("status", "Confirmed");

            var queryResult = query.Execute().AllResults();
            // A null result falls back to an empty list, which gives an empty dropdown.
            var orders = queryResult?.ToList()?.ToCObjects<Data.Models.Order>().ToList() ?? new List<Data.Models.Order>();
            // Distinct collapses order documents that share an order number into one dropdown
            // entry.
            OrderNos = orders.Select(x => x.OrderNo).Distinct().ToList();

            // mode must be "New" before the ValueChange call below, because OnValueChange returns
            // at once in Edit mode.
            mode = "New";
            // This model is temporary, because GetPackages replaces it once the simulated order
            // change runs.
            model = new ShipmentVM
            {
                ShipmentDate = DateTime.Now,
                SendNotification = true
            };

            // Feeds the preset OrderNo through the dropdown's ValueChange as if the user had
            // picked it. The result is discarded, so AddShipment returns while GetPackages may
            // still be running, and GetPackages re-renders by itself.
            var newArgs = new ChangeEventArgs<string, string> { Value = OrderNo, Cancel = false };
            _ = custObj.ValueChange.InvokeAsync(newArgs);
        }
        /// <summary>
        /// Opens an existing shipment. shipmentNo is matched against the shipment document id in
        /// LoadShipment, and the order list is limited to the component's OrderNo.
        /// </summary>
        public async Task ViewShipment(string shipmentNo)
        {
            // OnValueChange skips package loading in Edit mode; the package collection is still
            // opened, because saving marks the selected packages in it.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            ShipmentCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            PackageCollection = await Task.Run(() => CouchbaseService.GetCollection("package"));
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { ShipmentCollection, PackageCollection }));

            var query = ShipmentCollection
			.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
            query.Parameters.SetString("orderNo", OrderNo);

            var queryResult = query.Execute().AllResults();
            var orders = queryResult?.ToList()?.ToCObjects<Data.Models.Order>().ToList() ?? new List<Data.Models.Order>();

            OrderNos = orders.Select(x => x.OrderNo).ToList();

            // Set before LoadShipment renders, so the dropdown and shipment number appear
            // read-only.
            mode = "Edit";

            await LoadShipment(shipmentNo);
        }

        /// <summary>
        /// Loads the shipment whose document id equals shipmentNo, then loads every package and
        /// keeps those whose ids appear in the shipment's PackageIds. It turns them into slip
        /// numbers, because the multi-select and submit both work with slip numbers, not ids.
        /// </summary>
        private async Task LoadShipment(string shipmentNo)
        {
            var query = ShipmentCollection
            .CreateQuery("select a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.shipment a left outer join _.customer c on a.customer=c.id where a.id=$shipmentNo");
            query.Parameters.SetString("shipmentNo", shipmentNo);
            var queryResult = query.Execute().AllResults();
            // Only the first matching row is used.
            var shipment = queryResult?.ToList()?.ToCObjects<Data.Models.Shipment>().FirstOrDefault();

            // Reads all packages of every order and filters them in memory against PackageIds.
            var pQuery = ShipmentCollection
                .CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id");
            var pQueryResult = pQuery.Execute().AllResults();
            var packages = pQueryResult?.ToList()?.ToCObjects<Data.Models.Package>().ToList() ?? new List<Data.Models.Package>();
            shipment.Packages = packages.Where(x => shipment.PackageIds.Contains(x.Id)).ToList();

            PackageSlipNos = shipment.Packages.Select(s => s.PackageSlipNo).ToList();


            // Created fields are copied from the stored document, while UpdatedBy and UpdatedDate
            // become the current user and the load time. A later save records the viewer as the
            // updater.
            model = new ShipmentVM
            {
                ShipmentNo = shipment.ShipmentNo,
                ShipmentDate = shipment.ShipmentDate,
                
                OrderNo = shipment.OrderNo,
                CustomerNo = shipment.Customer.CustomerNo,
                Status = shipment.Status,
                Packages = PackageSlipNos.ToArray(),
                Carrier = shipment.Carrier,
                Remarks = shipment.Remarks,
                SendNotification= shipment.SendNotification,
                CreatedDate = shipment.CreatedDate,
                CreatedBy= shipment.CreatedBy,
                UpdatedBy = CurrentUserProfile.id,
                UpdatedDate = DateTimeOffset.Now,
            };
            StateHasChanged();
        }

		/// <summary>
		/// Handler wired to the order dropdown's ValueChange. In Edit mode the order is fixed, so
		/// the loaded packages and model must stay as they are.
		/// </summary>
		public async Task OnValueChange(ChangeEventArgs<string, string> args)
		{
			if (mode == "Edit")
			{ return; }


			await GetPackages(args.Value);
		}

		/// <summary>
		/// Lists the package documents of orderNo whose status is exactly "Not Shipped" and
		/// rebuilds the model from scratch. Any packages, carrier or remarks entered earlier are
		/// dropped. Status is set to "Shipped", which OnValidSubmit writes onto each chosen
		/// package, so those packages drop out of this query afterwards.
		/// </summary>
		private async Task GetPackages(string orderNo)
		{
			var pQuery = PackageCollection
            .CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id where a.orderNo=$orderNo and a.status=$status");
			pQuery.Parameters.SetString("orderNo", orderNo);
			pQuery.Parameters.SetString("status", "Not Shipped");
			var pQueryResult = pQuery.Execute().AllResults();
			var packages = pQueryResult?.ToList()?.ToCObjects<Package>().ToList() ?? new List<Package>();
			// Distinct collapses packages that share a slip number into one selectable entry.
			PackageSlipNos = packages.Select(x => x.PackageSlipNo).Distinct().ToList();
			model = new ShipmentVM
			{
				OrderNo = orderNo,
				ShipmentNo = GenerateShipmentNo(),
				ShipmentDate = DateTimeOffset.Now,
				Status = "Shipped",
				CustomerNo = packages.FirstOrDefault()?.Customer?.CustomerNo,
				CreatedBy = CurrentUserProfile.id,
				CreatedDate = DateTimeOffset.Now,
			};
			StateHasChanged();


		}
		/// <summary>
		/// Builds numbers shaped as "SHP", then yyMM, then a three-digit counter. It takes the
		/// shipment whose id sorts highest, and since ids are these numbers and the parts have
		/// fixed width, that is the latest number. For example, if the last id is "SHP"+yyMM+"041"
		/// and the current yyMM matches, the result is "SHP"+yyMM+"042".
		/// </summary>
		private string GenerateShipmentNo()
		{
			try
			{

				var prefix = "SHP";
				// "SHP" plus four date digits makes seven characters, which is the length compared
				// and stripped below.
				var tpd = $"{prefix}{DateTime.Now:yyMM}";
				string num = "";

                var shipmentQ = ShipmentCollection
                   .CreateQuery("select a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.shipment a left outer join _.customer c on a.customer=c.id order by a.id desc limit 1");
                var shipmentQResult = shipmentQ.Execute().AllResults();
                // An empty collection gives a count of zero and a null shipment, which leads to
                // the first number of the month.
                var shipment = shipmentQResult.Count > 0 ? shipmentQResult?.ToList()?.ToCObjects<Shipment>().FirstOrDefault() : null;

                if (shipment != null)
				{


					// An id shorter than seven characters throws here and lands in the catch.
					string substr = shipment.ShipmentNo.Substring(0, 7);

					if (substr == tpd)
					{
						// Strips the seven-character prefix and parses the rest, so a non-numeric
						// remainder also throws into the catch.
						var oldnum = Convert.ToInt32(shipment.ShipmentNo.Remove(0, 7)) + 1;
						// This pads the counter to three digits by dropping as many zeros as the
						// number has digits: 7 -> "00" + "7", 42 -> "0" + "42", 999 -> "" + "999".
						// At 1000, Remove gets a negative index and throws, so the
						// method returns null.
						var zeros = "000".Remove(3 - oldnum.ToString().Length);
						num = $"{zeros}{oldnum}";
						num = substr + num;


					}
					else
					{
						// The stored number belongs to an earlier month or year, so the counter
						// starts again at 001.
						num = tpd + "001";

					}
				}
				else
				{
					num = tpd + "001";
				}
				return num;
			}
			catch (Exception ex)
			{
				// Every failure above ends here, and GetPackages stores null as ShipmentNo, which
				// leaves the editable field blank in New mode.
				return null;
			}

		}
		/// <summary>
		/// EditForm calls this only after DataAnnotationsValidator passes. Nothing is written
		/// unless the user confirms.
		/// </summary>
		private async Task OnValidSubmit()
		{
			try
			{
				var action = await ConfirmAction("Are you sure?");
		

				if (action)
				{

					await OnIndicator("kt_shipment_submit");
					// Loads every package, then picks the chosen ones by slip number below.
					var queryResult = ShipmentCollection
					.CreateQuery("select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id")
					.Execute().AllResults();
                    // Matching is by slip number, so every package document whose slip number is
                    // selected is included, even when several share one.
                    var packages = queryResult?.ToList()?.ToCObjects<Package>().ToList() ?? new List<Package>(); var pac = packages.Where(x => model.Packages.Contains(x.PackageSlipNo)).ToList();

                    // PackageIds is rebuilt from the current selection rather than merged with the
                    // stored list, so in Edit mode the saved list becomes exactly what is
                    // selected.
                    var _m = new Shipment
                    {
                        ShipmentNo = model.ShipmentNo,
                        ShipmentDate = model.ShipmentDate,
                        CustomerNo = model.CustomerNo,

                        OrderNo = model.OrderNo,
                        Carrier = model.Carrier,

                        CreatedBy = model.CreatedBy,
                        CreatedDate = model.CreatedDate,
                        Status = model.Status,
                        SendNotification = model.SendNotification,
                        Remarks = model.Remarks,

                        UpdatedBy = model.UpdatedBy,
                        UpdatedDate = model.UpdatedDate,
                        PackageIds = new List<string>(),
                    };

                    // Each package is saved before the shipment document. If a save throws
                    // partway, the packages saved earlier keep their new status and no shipment is
                    // stored.
                    foreach (var item in pac)
                    {
                        var packageDocMutable = PackageCollection.GetDocument(item.Id).ToMutable();
                        // In New mode this is "Shipped". In Edit mode it is the shipment's stored
                        // status.
                        packageDocMutable.SetString("status", model.Status);
                        PackageCollection.Save(packageDocMutable);
                        _m.PackageIds.Add(item.Id);
                    }
                    string json = _m.ToJson();
                    // The document id is the shipment number, which LoadShipment queries as a.id
                    // and GenerateShipmentNo sorts by. Saving under an existing number replaces
                    // that shipment's content.
                    var newDoc = new MutableDocument(_m.ShipmentNo, json); ;

					ShipmentCollection.Save(newDoc);

					// On success the indicator is cleared first, then the toast shows, then the
					// modal closes, and only then is the parent notified.
					await OffIndicator("kt_shipment_submit");
					await ShowToast(ToastLevel.Success, "Success", $"Record Updates");

                    await CloseModal("kt_modal_shipment");
                    await OnSubmitSuccessful.InvokeAsync(true);

                }


            }
			catch (Exception ex)
			{
				// Failure clears the indicator and leaves the modal open without raising
				// OnSubmitSuccessful.
				await OffIndicator("kt_shipment_submit");
				await ShowToast(ToastLevel.Error, "Error", "An error as occured");
			}

        }
        private async void RealmChanged(object sender, EventArgs eventArgs)
		{
			StateHasChanged();
		}

		public void OpenDialog()
		{
			IsVisible = true;
		}

		// Method to close the dialog box
		private void CloseDialog()
		{
			IsVisible = false;
		}
		public void Dispose()
		{
			model = null;
		}

		/// <summary>
		/// Builds the outer modal with id kt_modal_shipment, which CloseModal targets, and wraps it
		/// around an EditForm whose content comes from BuildFormContent. The sequence numbers are
		/// fixed literals that Blazor's diffing relies on, so new elements need unused numbers.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "modal fade");
			builder.AddAttribute(2, "tabindex", "-1");
			builder.AddAttribute(3, "id", "kt_modal_shipment");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "modal-dialog modal-dialog-centered mw-600px modal-dialog-scrollable");
			builder.OpenComponent<EditForm>(6);
			// Because model is replaced rather than edited, EditForm receives a different Model
			// and builds a new EditContext, which clears earlier validation messages.
			builder.AddAttribute(7, "Model", model);
			builder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
			// The EditContext argument is ignored, and the lambda returns BuildFormContent as the
			// form's fragment.
			builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			// Gives the faded modal a semi-transparent dark background and makes Bootstrap's own
			// backdrop fully transparent.
			builder.AddMarkupContent(10, "<style>\r\n\t.modal.fade {\r\n\t\tbackground: rgba(0, 0, 0, 0.5);\r\n\t}\r\n\r\n\t.modal-backdrop.fade {\r\n\t\topacity: 0;\r\n\t}\r\n</style>");
		}

		/// <summary>
		/// Renders the validator, then a header with the title and actions, a two-column body with
		/// order, packages, shipment number, date and carrier, then remarks and a footer.
		/// </summary>
		private void BuildFormContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<DataAnnotationsValidator>(0);
			builder.CloseComponent();

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "modal-content");

			// Header with title, actions and close button
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "modal-header");
			builder.OpenElement(5, "h4");
			builder.AddAttribute(6, "class", "modal-title");
			// The title reads "New Shipment" or "Edit Shipment", or just " Shipment" while mode is
			// still empty.
			builder.AddContent(7, mode);
			builder.AddContent(8, " Shipment");
			builder.CloseElement();
			builder.OpenElement(9, "div");
			builder.AddAttribute(10, "class");
			// This comparison ignores case, unlike the exact "Edit" checks elsewhere.
			if (mode != null && mode.ToLower() == "edit")
			{
				builder.AddMarkupContent(11, "<a class=\"btn btn-primary btn-sm dropdown-toggle\" id=\"moredropdown\" role=\"button\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\">Action</a>");
				builder.OpenElement(12, "ul");
				builder.AddAttribute(13, "class", "dropdown-menu");
				builder.AddAttribute(14, "aria-labelledby", "moredropdown");
				builder.AddMarkupContent(15, "<li><a role=\"button\" class=\"dropdown-item\">Print Shipment Order</a></li>");
				// The separator is added unless the status is "delivered" in any case. A null
				// status counts as empty, so the separator still shows.
				if (!new[] { "delivered" }.Contains(model.Status?.ToLower() ?? ""))
				{
					builder.AddMarkupContent(16, "<li class=\"separator my-3\"></li><li></li>");
				}
				builder.CloseElement();
			}
			builder.AddMarkupContent(17, "<div class=\"btn btn-icon btn-sm btn-active-light-primary ms-2\" data-bs-dismiss=\"modal\" aria-label=\"Close\"><i class=\"ki-duotone ki-cross fs-2x\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div>");
			builder.CloseElement();
			builder.CloseElement();

			// Body
			builder.OpenElement(18, "div");
			builder.AddAttribute(19, "class", "modal-body mh-500px");
			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "row row-cols-1 mb-1 e-bigger");

			builder.OpenElement(22, "div");
			builder.AddAttribute(23, "class", "col");

			// Sales order
			builder.OpenElement(24, "div");
			builder.AddAttribute(25, "class", "row fv-row mb-7 fv-plugins-icon-container");
			builder.AddMarkupContent(26, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Sales Order #</span></label></div>");
			builder.OpenElement(27, "div");
			builder.AddAttribute(28, "class", "col-md-9");
			builder.OpenComponent<SfDropDownList<string, string>>(29);
			builder.AddAttribute(30, "Placeholder", "Select Order");
			builder.AddAttribute(31, "DataSource", (IEnumerable<string>)OrderNos);
			// In Edit mode the order cannot change, which matches OnValueChange ignoring changes
			// then.
			builder.AddAttribute(32, "Readonly", mode == "Edit");
			builder.AddAttribute(33, "Value", model.OrderNo);
			// This binding stores the picked value, while the nested DropDownListEvents separately
			// calls OnValueChange. That call replaces model with one carrying the same OrderNo.
			builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => model.OrderNo = value));
			builder.AddAttribute(35, "ValueExpression", (Expression<Func<string>>)(() => model.OrderNo));
			builder.AddAttribute(36, "ChildContent", (RenderFragment)(childBuilder =>
			{
				childBuilder.OpenComponent<DropDownListEvents<string, string>>(0);
				childBuilder.AddAttribute(1, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, OnValueChange));
				// Keeps custObj pointing at the live events component, which AddShipment uses to
				// simulate a selection.
				childBuilder.AddComponentReferenceCapture(2, value => custObj = (DropDownListEvents<string, string>)value);
				childBuilder.CloseComponent();
				childBuilder.OpenComponent<DropDownListFieldSettings>(3);
				childBuilder.AddAttribute(4, "Value", "OrderNo");
				childBuilder.AddAttribute(5, "Text", "OrderNo");
				childBuilder.CloseComponent();
			}));
			builder.CloseComponent();
			builder.OpenComponent<ValidationMessage<string>>(37);
			builder.AddAttribute(38, "For", (Expression<Func<string>>)(() => model.OrderNo));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// Packages
			builder.OpenElement(39, "div");
			builder.AddAttribute(40, "class", "row fv-row mb-7 fv-plugins-icon-container");
			builder.AddMarkupContent(41, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Package #</span></label></div>");
			builder.OpenElement(42, "div");
			builder.AddAttribute(43, "class", "col-md-9");
			builder.OpenComponent<SfMultiSelect<string[], string>>(44);
			builder.AddAttribute(45, "Placeholder", "Select Packages");
			builder.AddAttribute(46, "DataSource", (IEnumerable<string>)PackageSlipNos);
			// Bound to slip numbers, which OnValidSubmit maps back to package documents.
			builder.AddAttribute(47, "Value", model.Packages);
			builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string[]>(this, (string[] value) => model.Packages = value));
			builder.AddAttribute(49, "ValueExpression", (Expression<Func<string[]>>)(() => model.Packages));
			builder.AddAttribute(50, "ChildContent", (RenderFragment)(childBuilder =>
			{
				childBuilder.OpenComponent<MultiSelectFieldSettings>(0);
				childBuilder.AddAttribute(1, "Text", "PackageSlipNos");
				childBuilder.AddAttribute(2, "Value", "PackageSlipNos");
				childBuilder.CloseComponent();
			}));
			builder.CloseComponent();
			builder.OpenComponent<ValidationMessage<string[]>>(51);
			builder.AddAttribute(52, "For", (Expression<Func<string[]>>)(() => model.Packages));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// Shipment number
			builder.OpenElement(53, "div");
			builder.AddAttribute(54, "class", "row fv-row mb-7 fv-plugins-icon-container");
			builder.AddMarkupContent(55, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Shipment Order #</span></label></div>");
			builder.OpenElement(56, "div");
			builder.AddAttribute(57, "class", "col-md-9");
			builder.OpenElement(58, "input");
			builder.AddAttribute(59, "type", "text");
			builder.AddAttribute(60, "class", "form-control form-control-solid");
			// Read-only in Edit mode because the shipment number is the document id, and changing
			// it would save a separate document.
			builder.AddAttribute(61, "readonly", mode == "Edit");
			builder.AddAttribute(62, "value", BindConverter.FormatValue(model.ShipmentNo));
			builder.AddAttribute(63, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => model.ShipmentNo = value, model.ShipmentNo));
			// Tells the renderer that onchange updates value, so the element and the model stay in
			// step for this manual binding.
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.OpenComponent<ValidationMessage<string>>(64);
			builder.AddAttribute(65, "For", (Expression<Func<string>>)(() => model.ShipmentNo));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();

			builder.OpenElement(66, "div");
			builder.AddAttribute(67, "class", "col");

			// Ship date
			builder.OpenElement(68, "div");
			builder.AddAttribute(69, "class", "row fv-row mb-7 fv-plugins-icon-container");
			builder.AddMarkupContent(70, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class=\"required\">Ship Date</span></label></div>");
			builder.OpenElement(71, "div");
			builder.AddAttribute(72, "class", "col-md-9");
			builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDateTimePicker<DateTimeOffset>>(73);
			builder.AddAttribute(74, "ShowClearButton", true);
			builder.AddAttribute(75, "Format", "dd MMM yyy hh:mm");
			// Bound to the model's DateTimeOffset, and both entry methods set it to the current
			// time.
			builder.AddAttribute(76, "Value", model.ShipmentDate);
			builder.AddAttribute(77, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset>(this, (DateTimeOffset value) => model.ShipmentDate = value));
			builder.AddAttribute(78, "ValueExpression", (Expression<Func<DateTimeOffset>>)(() => model.ShipmentDate));
			builder.CloseComponent();
			builder.OpenComponent<ValidationMessage<DateTimeOffset>>(79);
			builder.AddAttribute(80, "For", (Expression<Func<DateTimeOffset>>)(() => model.ShipmentDate));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// Carrier
			builder.OpenElement(81, "div");
			builder.AddAttribute(82, "class", "row fv-row mb-7 fv-plugins-icon-container");
			// The label has no required marker, and Carrier is saved as entered, including null.
			builder.AddMarkupContent(83, "<div class=\"col-md-3\"><label class=\"fs-6 fw-semibold form-label mt-3\"><span class>Carrier</span></label></div>");
			builder.OpenElement(84, "div");
			builder.AddAttribute(85, "class", "col-md-9");
			builder.OpenElement(86, "input");
			builder.AddAttribute(87, "type", "text");
			builder.AddAttribute(88, "class", "form-control form-control-solid");
			builder.AddAttribute(89, "value", BindConverter.FormatValue(model.Carrier));
			builder.AddAttribute(90, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => model.Carrier = value, model.Carrier));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.OpenComponent<ValidationMessage<string>>(91);
			builder.AddAttribute(92, "For", (Expression<Func<string>>)(() => model.Carrier));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();

			// Remarks
			builder.OpenElement(93, "div");
			builder.AddAttribute(94, "class", "fv-row mb-7 fv-plugins-icon-container");
			builder.AddMarkupContent(95, "<label class=\"fs-6 fw-semibold form-label mt-3\">Remarks</label>");
			builder.OpenComponent<InputTextArea>(96);
			builder.AddAttribute(97, "type", "text");
			builder.AddAttribute(98, "class", "form-control form-control-solid w-100");
			// Remarks are bound through InputTextArea, so the field takes part in the EditContext
			// like the other inputs.
			builder.AddAttribute(99, "Value", model.Remarks);
			builder.AddAttribute(100, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => model.Remarks = value));
			builder.AddAttribute(101, "ValueExpression", (Expression<Func<string>>)(() => model.Remarks));
			builder.CloseComponent();
			builder.CloseElement();

			// Closes the modal body. The footer markup after it holds the submit button whose id
			// kt_shipment_submit is the target of OnIndicator and OffIndicator in OnValidSubmit.
			builder.CloseElement();

			// Footer
			builder.AddMarkupContent(102, "<div class=\"modal-footer\"><button type=\"button\" class=\"btn btn-light\" data-bs-dismiss=\"modal\">Close</button><button type=\"submit\" id=\"kt_shipment_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Save Changes</span><span class=\"indicator-progress\">Please wait...<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");

			builder.CloseElement();
		}
	}
}
