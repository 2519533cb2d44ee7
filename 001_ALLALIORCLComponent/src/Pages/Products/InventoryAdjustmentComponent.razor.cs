/*
 * Blazor page for creating, viewing, deleting, printing and downloading inventory adjustments kept
 * in Couchbase Lite collections. AddAdjustment and ViewAdjustment fetch the collections and load
 * the products, adjustment reasons and inventory rows, then set mode to "New" or "Edit".
 * ViewAdjustment also rebuilds the header model and item rows for one refNo. OnValidSubmit writes
 * one adjustment document per grid item under a shared generated RefNo and sets each matching
 * inventory row's qty. DeleteAdjustment removes the rows of the current RefNo and subtracts their
 * adjusted quantities, so one of the load methods must run first to set the collection fields that
 * submit and delete read.
 */
using Couchbase.Lite.Query;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Newtonsoft.Json;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;


namespace ALLALIO.RCLComponent.Pages.Products
{
	[Authorize]
	public partial class InventoryAdjustmentComponent : PageBase, IDisposable
	{
		/// <summary>
		/// Items grid. It is used to find a row index, add blank records and allow re-rendering
		/// after a row's values are changed in code.
		/// </summary>
		private SfGrid<ItemVM> grid;
		/// <summary>
		/// Header shared by every item row. AddAdjustment and ViewAdjustment replace it, and submit
		/// copies its date, reason, description and reference number into each saved document.
		/// </summary>
		public InventoryAdjustmentVM model { get; set; } = new InventoryAdjustmentVM();
		public string RefNo { get; set; }
		/// <summary>
		/// Invoked with true after a successful submit or delete, just before the modal is closed.
		/// </summary>
		[Parameter]
		public EventCallback<bool> OnSubmitSuccessful { get; set; }
		private IList<Product> Products { get; set; }
		private IList<Inventory> Inventories { get; set; }
		private IList<AdjustmentReason> AdjustmentReasons { get; set; }
		private IList<InventoryAdjustmentVM> InventoryAdjustmentVMs { get; set; }
		public List<Order> Orders { get; set; } = new List<Order>();
		private List<ItemVM> Items { get; set; }
		/// <summary>
		/// Batch number of every inventory row in load order, so a batch used by several products
		/// appears more than once.
		/// </summary>
		private List<string> BatchNumbers { get; set; } = new List<string>();
		private SfGrid<Order> Grid;
		/// <summary>
		/// Product dropdown whose current value CellSavedHandler writes into the ProductCode cell.
		/// </summary>
		private SfDropDownList<string, Product> Dropdown;
		/// <summary>
		/// Set to "New" by AddAdjustment and "Edit" by ViewAdjustment.
		/// </summary>
		public string mode { get; set; }
		public int IndexValue { get; set; }
		public InventoryAdjustmentVM CurrentRow { get; set; }
		/// <summary>
		/// Name passed to GetCollection for InventoryAdjCollection.
		/// </summary>
		private string collectionName = "inventoryAdjustment";
		private CompanyProfile CompanyProfile { get; set; }
		/// <summary>
		/// These collections are assigned only by AddAdjustment and ViewAdjustment, and later
		/// queries, saves and deletes use them.
		/// </summary>
		private Collection InventoryAdjCollection { get; set; }
		private Collection ProductCollection { get; set; }
		private Collection InventoryCollection { get; set; }
		
		/// <summary>
		/// Prepares an empty form. Lookup lists are loaded first, then the model is reset to the
		/// current time with no items. Any exception is caught with no message shown.
		/// </summary>
		public async Task AddAdjustment()
		{
			try
			{
				Database = await Task.Run(() => CouchbaseService.GetDatabase());
				InventoryAdjCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
				ProductCollection = await Task.Run(() => CouchbaseService.GetCollection("product"));
				InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection("inventory"));

				// One row per product id, with brand, category, size and unit joined in as nested
				// objects. The inner joins leave out products without a matching brand, size,
				// category or unit. The left join keeps products that have no inventory rows, and
				// inventoryQty sums qty over every inventory row of that product.
				var queryP = ProductCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,
																sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,
																a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom 
																from _.product a inner join _.productBrand b on a.brand=b.id 
																inner join productSize s on a.size=s.id 
																inner join productCategory c on a.category=c.id 
																inner join uom u on a.unit=u.id 
																left join _.inventory i on a.id=i.productCode 
																group by a.id order by a.id");

				var resultQP = queryP.Execute().AllResults();
				Products = resultQP?.ToCObjects<Product>().ToList();

				var queryAr = InventoryAdjCollection.CreateQuery("select * from _.adjustmentReason");
				var resultAr = queryAr.Execute().AllResults();
				AdjustmentReasons = resultAr?.ToCObjects<AdjustmentReason>("adjustmentReason").ToList();

				var queryI = InventoryCollection.CreateQuery("select * from _.inventory");
				var iResultR = queryI.Execute().AllResults();
				// Read Data
				Inventories = iResultR?.Count > 0 ? iResultR?.ToCObjects<Inventory>("inventory").ToList() : new List<Inventory>();

				BatchNumbers = Inventories.Select(i => i.BatchNo).ToList();

				mode = "New";
				InventoryAdjustmentVMs = new List<InventoryAdjustmentVM>();
				// A new model dated now and an empty Items list give a blank grid for the new
				// adjustment.
				model = new InventoryAdjustmentVM { AdjustmentDate = DateTime.Now };
				Items = new List<ItemVM>();
				StateHasChanged();
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Loads the same lookup lists as AddAdjustment, then every stored row with the given
		/// refNo. The first row supplies the header and each row becomes one grid item. There is no
		/// try/catch here, so exceptions reach the caller.
		/// </summary>
		public async Task ViewAdjustment(string refNo)
		{
			Database = await Task.Run(() => CouchbaseService.GetDatabase());
			InventoryAdjCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
			ProductCollection = await Task.Run(() => CouchbaseService.GetCollection("product"));
			InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection("inventory"));

			var queryP = InventoryAdjCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,
																sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,
																a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom 
																from _.product a inner join _.productBrand b on a.brand=b.id 
																inner join productSize s on a.size=s.id 
																inner join productCategory c on a.category=c.id 
																inner join uom u on a.unit=u.id 
																left join _.inventory i on a.id=i.productCode 
																group by a.id order by a.id");
			var resultQP = queryP.Execute().AllResults();
			Products = resultQP?.ToCObjects<Product>().ToList();

			var queryAr = InventoryAdjCollection.CreateQuery("select * from _.adjustmentReason");
			var resultAr = queryAr.Execute().AllResults();
			AdjustmentReasons = resultAr?.ToCObjects<AdjustmentReason>("adjustmentReason").ToList();

			var queryI = InventoryCollection.CreateQuery("select * from _.inventory");
			var iResultR = queryI.Execute().AllResults();
			// Read Data
			Inventories = iResultR?.Count > 0 ? queryI.Execute().AllResults()?.ToCObjects<Inventory>().ToList() : new List<Inventory>();

			BatchNumbers = Inventories.Select(i => i.BatchNo).ToList();

			mode = "Edit";

			// The first company profile is kept for the PDF built by PrintAdjustment and
			// DownloadAdjustment.
			var queryC = InventoryAdjCollection.CreateQuery("select * from _.companyProfile");
			var resultC = queryC.Execute().AllResults();
			CompanyProfile = resultC?.ToCObjects<CompanyProfile>("companyProfile").FirstOrDefault();

			// The left outer joins to product and employee keep adjustment rows even when no
			// product or employee matches. The refNo filter returns all item rows of one
			// adjustment.
			var query = InventoryAdjCollection.CreateQuery(@"select a.id,a.refNo,a.adjDate,a.reason,a.description,a.product,p as productData,a.qtyAvailable,a.qtyAdjusted,a.newQty,
			a.referenceNumber,a.status,a.price,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,e as employeeData,a.adjustmentType,a.batchNo 
			from _.inventoryAdjustment a left outer join _.product p on a.product=p.id
			left outer join _.employee e on a.employee=e.id
			where a.refNo=$refNo");
			query.Parameters = new Parameters().SetString("refNo", refNo);
			var resultR = query.Execute().AllResults();
			// Read Data
			var data = resultR?.Count > 0 ? resultR?.ToCObjects<InventoryAdjustment>().ToList() : new List<InventoryAdjustment>();

			// Each row's Product is taken from Products by code. The Items mapping below reads
			// Product fields, so every row needs a match in that list.
			data.ForEach(i => i.Product = Products.FirstOrDefault(p => p.Code == i.ProductCode));

			// The header comes from the first row, since OnValidSubmit writes the same header
			// values into every row of one RefNo. With no rows, model becomes null.
			model = data.ToList().Select(x => new InventoryAdjustmentVM
			{
				Id = x.Id.ToString(),
				RefNo = x.RefNo,
				ReferenceNumber = x.ReferenceNumber,
				AdjustmentDate = x.AdjustmentDate,
				AdjustmentType = x.AdjustmentType,
				Status = x.Status,
				Reason = x.Reason,
				EmployeeName = x.EmployeeName
			}).FirstOrDefault();

			// One grid item per stored row, with product display fields taken from the attached
			// Product.
			Items = data.ToList().Select(x => new ItemVM
			{
				Id = x.Id.ToString(),
				ProductCode = x.Product.Code,
				BatchNo = x.BatchNo,
				ProductName = x.Product.Name,
				Brand = x.Product.BrandName,
				Size = x.Product.SizeName,
				Unit = x.Product.UnitName,
				Price = x.Price,
				ImageUrl = x.Product.ImageUrl,
				QtyAvailable = x.QtyAvailable,
				QtyAdjusted = x.QtyAdjusted,
				NewQty = x.NewQty,
			}).ToList();

			StateHasChanged();
		}

		/// <summary>
		/// Order of steps: reject an empty grid, ask for confirmation, show the busy indicator,
		/// reject a duplicate reference number, then save every item and update inventory. The
		/// indicator is turned off on each exit after it was turned on.
		/// </summary>
		private async Task OnValidSubmit()
		{
			try
			{
				// Validation
				if (Items.Count == 0)
				{
					await Alert(ToastLevel.Warning, $"There are no items to be adjusted", "btn btn-warning");
					return;
				}

				if (await ConfirmAction("Are you sure?") is false)
				{
					return;
				}

				// CTA Indicator
				await OnIndicator("kt_inventoryadjustment_submit");

				// Check If Reference Number - Already Exist
				var query = InventoryAdjCollection.CreateQuery("select * from _.inventoryAdjustment where referenceNumber=$refNo");
				// The check uses the user-entered ReferenceNumber, not the generated RefNo. Any
				// existing adjustment document with that value stops the save before anything is
				// written.
				query.Parameters = new Parameters().SetString("refNo", model.ReferenceNumber);
				var resultQ = query.Execute().AllResults();
				var dataq = resultQ?.Count > 0 ? resultQ?.ToCObjects<InventoryAdjustment>("inventoryAdjustment").FirstOrDefault() : null;

				if (dataq is not null)
				{
					await Alert(ToastLevel.Warning, $"Refrence Number. already exist!", "btn btn-warning");
					await OffIndicator("kt_inventoryadjustment_submit");
					return;
				}

				// Insert Data
				model.RefNo = $"R{DateTime.Now:yyMMddHHmmssfff}";

				// The RefNo set just above is "R" followed by two-digit year, month, day, hour,
				// minute, second and milliseconds, so 16 characters in all. All items in this loop
				// share it, which is how ViewAdjustment and DeleteAdjustment find them together.
				foreach (var item in Items)
				{
					// Save Data
					InventoryAdjustment inventoryAdjustment = new ()
					{
						Id = Guid.NewGuid().ToString("N"),
						AdjustmentDate = model.AdjustmentDate,
						RefNo = model.RefNo,
						ProductCode = item.ProductCode,
						BatchNo = item.BatchNo,
						Reason = model.Reason,
						Description = model.Description,
						QtyAvailable = item.QtyAvailable,
						QtyAdjusted = item.QtyAdjusted,
						NewQty = item.NewQty,
						CreatedBy = CurrentUserProfile.id,
						CreatedDate = DateTimeOffset.Now,
						ReferenceNumber = model.ReferenceNumber,
						Status = "Adjusted",
						Price = item.Price,
					};
					// Manual type lets DeleteAdjustment pass its check that rejects "automation"
					// adjustments.
					inventoryAdjustment.EmployeeNo = CurrentUserProfile?.EmployeeNo;
					inventoryAdjustment.AdjustmentType = "Manual";

					// Document
					var json = inventoryAdjustment.ToJson();
					// The document id is a new GUID in "N" format, 32 hex digits with no dashes.
					var document = new MutableDocument(inventoryAdjustment.Id, json);

					// Check Inventory Existing
					var queryI = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");
					// Inventory is keyed by the product code and batch number pair. Only the first
					// matching row is used.
					queryI.Parameters = new Parameters().SetString("productCode", item.ProductCode).SetString("batchNo", item.BatchNo);
					var resultI = queryI.Execute().AllResults().FirstOrDefault();
					var dataI = resultI != null ? resultI?.ToCObject<Inventory>() : null;

					// The adjustment document is saved before inventory is touched. If a later
					// step throws, it stays saved.
					InventoryAdjCollection.Save(document);

					if (dataI != null)
					{
						// Update Inventory
						var inventoryDoc = InventoryCollection.GetDocument(dataI.Id);

						if (inventoryDoc is not null)
						{
							var mutableDoc = inventoryDoc.ToMutable();

							// Qty is overwritten with NewQty rather than incremented. For example,
							// QtyAvailable 10 and QtyAdjusted -3 give NewQty 7, and 7 is written.
							mutableDoc.SetInt($"qty", item.NewQty);
							mutableDoc.SetString($"updatedBy", CurrentUserProfile.EmployeeNo);
							mutableDoc.SetDate($"updatedDate", DateTimeOffset.Now);
							InventoryCollection.Save(mutableDoc);
						}
					}
					else
					{
						// Create Inventory
						var inventory = new Inventory
						{
							Id = Guid.NewGuid().ToString("N"),
							ProductCode = item.ProductCode,
							BatchNo = item.BatchNo,
							Qty = item.NewQty,
							UpdatedBy = CurrentUserProfile.EmployeeNo,
							UpdatedDate = DateTimeOffset.Now,
						};

						// With no inventory row for this product and batch, a new row is created
						// with NewQty as its qty.
						var jsonI = inventory.ToJson();
						var documentI = new MutableDocument(inventory.Id, jsonI);
						InventoryCollection.Save(documentI);
					}
				}

				await OffIndicator("kt_inventoryadjustment_submit");
				await ShowToast(ToastLevel.Success, "Success", $"Record Updates");
				await OnSubmitSuccessful.InvokeAsync(true);
				await CloseModal("kt_modal_inventoryadjustment");
			}
			catch (Exception ex)
			{
				// Documents saved for earlier items before the exception remain in the
				// collections.
				await OffIndicator("kt_inventoryadjustment_submit");
				await ShowToast(ToastLevel.Error, "Error", $"An error as occured");
			}
		}

		/// <summary>
		/// Reads every adjustment sorted by refNo and compares the last one with the current model.
		/// With no documents, dataI is null and the resulting exception makes the method return
		/// false.
		/// </summary>
		private async Task<bool> CheckIfLast()
		{
			try
			{
				var queryI = InventoryAdjCollection.CreateQuery("select * from _.inventoryAdjustment order by refNo");
				var resultI = queryI.Execute().AllResults();
				var dataI = resultI?.ToCObjects<InventoryAdjustment>("inventoryAdjustment").LastOrDefault();

				// Ordering is by the refNo string. Generated numbers are "R" plus yyMMddHHmmssfff,
				// so string order follows creation time within one century; the last row decides
				// whether this adjustment may be deleted.
				return dataI.RefNo == model.RefNo ? true : false;
			}
			catch (Exception ex)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Checks run in this order: confirmation dialog, rejection of "automation" type, then the
		/// latest-refNo check. Only then are the rows deleted and inventory is reverted.
		/// </summary>
		private async Task DeleteAdjustment()
		{
			try
			{
				// Confirmation
				var result = await ConfirmDeleteDialog("");
				if (result == false)
				{
					return;
				}

				// The comparison is case-insensitive, so "Automation" or "AUTOMATION" is also
				// rejected.
				if (model.AdjustmentType.ToLower() == "automation")
				{
					await Alert(ToastLevel.Error, $"Sorry! Cannot delete automation adjustment", "btn btn-danger");
					return;
				}

				// check last
				if (await CheckIfLast() == false)
				{
					await Alert(ToastLevel.Error, $"Sorry! Past adjustment record exist for this product", "btn btn-danger");
					return;
				}

				var query = InventoryAdjCollection.CreateQuery("select * from _.inventoryAdjustment where refNo=$refNo");
				query.Parameters = new Parameters().SetString("refNo", model.RefNo);
				var resultR = query.Execute().AllResults();
				var dataL = resultR?.ToCObjects<InventoryAdjustment>("inventoryAdjustment").ToList();

				// Inventory Update
				foreach (var item in dataL)
				{
					// QtyAdjusted is read from the query result, so it is still available after
					// the document is deleted below.
					var qtyAdjusted = item.QtyAdjusted;
					// InventoryAdjustment
					var doc = InventoryAdjCollection.GetDocument(item.Id);

					if (doc is not null)
					{
						InventoryAdjCollection.Delete(doc);
					}

					// Inventory
					var queryI = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");
					queryI.Parameters = new Parameters().SetString("productCode", item.ProductCode).SetString("batchNo", item.BatchNo);
					var resultI = queryI.Execute().AllResults();
					var dataI = resultI?.FirstOrDefault();
					var data = dataI != null ? dataI?.ToCObject<Inventory>() : null;

					if (data is not null)
					{
						// document
						var inventoryDoc = InventoryCollection.GetDocument(data.Id);

						if (inventoryDoc is not null)
						{
							var mutableDoc = inventoryDoc.ToMutable();

							// remove adjusted
							var qty = mutableDoc.GetInt($"qty");
							// Subtracting undoes the adjustment. If submit wrote 7 from 10 + (-3),
							// then 7 - (-3) restores 10, provided qty has not changed since.
							mutableDoc.SetInt($"qty", qty - qtyAdjusted);
							mutableDoc.SetString($"updatedBy", CurrentUserProfile.EmployeeNo);
							mutableDoc.SetDate($"updatedDate", DateTimeOffset.Now);
							InventoryCollection.Save(mutableDoc);
						}
					}
				}

				// The same success path as submit: toast, notify the parent with true, close the
				// modal.
				await ShowToast(ToastLevel.Success, "Success", $"Record Updates");
				await OnSubmitSuccessful.InvokeAsync(true);
				await CloseModal("kt_modal_inventoryadjustment");
			}
			catch (Exception ex)
			{
				await ShowToast(ToastLevel.Error, "Error", $"An error as occured");
			}
		}

		/// <summary>
		/// Builds the adjustment PDF from the header, company profile and items. It passes the PDF
		/// to the print service as a base64 data URI shown in a modal. CompanyProfile is set only
		/// by ViewAdjustment.
		/// </summary>
		private async Task PrintAdjustment()
		{
			GeneratePDFService service = new GeneratePDFService();
			using var pdfStream = service.CreateAdjustmnetPdf(model, CompanyProfile, Items);

			string base64 = Convert.ToBase64String(pdfStream.ToArray());

			Append.Blazor.Printing.PrintOptions options = new()
			{
				Base64 = true,
				Printable = $"data:application/pdf;base64,{base64}",
				ShowModal = true,
			};

			await PrintingService.Print(options);
		}

		/// <summary>
		/// Same PDF as PrintAdjustment, saved as InventoryAdjustment_ followed by RefNo and ".pdf".
		/// </summary>
		private async Task DownloadAdjustment()
		{
			GeneratePDFService service = new GeneratePDFService();
			using var pdfStream = service.CreateAdjustmnetPdf(model, CompanyProfile, Items);
			await SaveFile.Save($"InventoryAdjustment_{model.RefNo}.pdf", pdfStream);
		}

		public void RowEditedHandler(RowEditedEventArgs<InventoryAdjustmentVM> args)
		{
		}

		/// <summary>
		/// ProductCode is used as the grid primary key to find the edited row's index.
		/// </summary>
		public async Task CellEditHandler(CellEditArgs<ItemVM> args)
		{
			IndexValue = await grid.GetRowIndexByPrimaryKeyAsync(args.RowData.ProductCode);
		}

		/// <summary>
		/// Replaces the saved ProductCode cell value with the dropdown's current selection.
		/// </summary>
		public void CellSavedHandler(CellSaveArgs<ItemVM> args)
		{
			if (args.ColumnName == "ProductCode")
			{
				args.Value = Dropdown.Value;
			}
		}

		/// <summary>
		/// Copies the chosen product's display fields into the row. Price.Value requires the
		/// product to have a price.
		/// </summary>
		public async Task ProductValueChange(ChangeEventArgs<string, Product> args, ItemVM item)
		{
			var product = args.ItemData;
			if (item is null)
			{
				return;
			}

			item.ProductCode = product.Code;
			item.ImageUrl = product.ImageUrl;
			item.ProductName = product.Name;
			item.Brand = product.BrandName;
			item.Unit = product.UnitName;
			item.Price = product.Price.Value;
			item.Size = product.SizeName;

			// Lets the grid re-render so the changed row fields show.
			grid.PreventRender(false);
		}

		/// <summary>
		/// A cleared batch sets QtyAvailable to 0. Otherwise the inventory row matching both batch
		/// and the row's product supplies QtyAvailable. With no match, the value is left unchanged
		/// and no re-render is requested.
		/// </summary>
		public async Task BatchNoValueChange(ChangeEventArgs<string, string> args, ItemVM item)
		{
			var batchNo = args.ItemData;
			if (item is null)
			{
				return;
			}

			if (batchNo is null)
			{
				item.QtyAvailable = 0;
				grid.PreventRender(false);
				return;
			}

			var inventory = Inventories.FirstOrDefault(i => i.BatchNo == batchNo && i.ProductCode == item.ProductCode);

			if (inventory is not null)
			{
				item.QtyAvailable = inventory.Qty.Value;
				grid.PreventRender(false);
			}
		}

		/// <summary>
		/// Adds a blank row to the items grid for editing.
		/// </summary>
		private async Task AddNewItem()
		{
			await this.grid.AddRecordAsync();
		}

		/// <summary>
		/// The adjustment is added to the available quantity. For example, 10 available and -3
		/// entered gives NewQty 7.
		/// </summary>
		private void QtyAdjustedChangeHandler(Syncfusion.Blazor.Inputs.ChangeEventArgs<int> args, ItemVM item)
		{
			var value = args.Value;
			item.NewQty = item.QtyAvailable + value;
		}

		/// <summary>
		/// The entered on-hand count minus the available quantity gives the adjustment. For
		/// example, 12 entered with 10 available gives QtyAdjusted 2.
		/// </summary>
		private void QtyOnHandChangeHandler(Syncfusion.Blazor.Inputs.ChangeEventArgs<int> args, ItemVM item)
		{
			var value = args.Value;
			item.QtyAdjusted = value - item.QtyAvailable;
		}

		private async void RealmChanged(object sender, EventArgs eventArgs)
		{
		}
		public void Dispose()
		{
			
		}

	}
}
