/*
 * Blazor admin page that lists brand ambassador records stored in Couchbase Lite, lets an admin
 * add, edit and delete them through a modal form, and assigns products by selecting rows in a
 * product grid. On initialization it opens the database and collection, starts replication for
 * that collection and registers a join query as a live query whose result lists flow into
 * UpdateRecord. It also loads employees holding the Brand Ambassador position and fully joined
 * products for the form. Saving combines the view model with the product grid's selected rows into
 * one document keyed by the record id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;

using Blazored.LocalStorage;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;

using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Shared;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Data.Constants;
using System.Linq.Expressions;
using Append.Blazor.Printing;
using Syncfusion.Blazor.PivotView;


using Couchbase.Lite;
using Document =Couchbase.Lite.Document;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using Syncfusion.Blazor.DropDowns;
using ALLALIO.RCLComponent.Shared;
using System.Text.Json.Serialization;
using Syncfusion.Blazor.SplitButtons;
namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages 
{
	[Authorize]
 	[Authorize(Roles ="Admin")]
 	[Layout(typeof(Shared.SettingsLayout))]
	public partial class BrandAmbassadorList:PageBase
	{
		#region Models
		IList<BrandAmbassador> BrandAmbassadors { get; set; }
		IList<Employee> Employees { get; set; }
		IList<Product> Products {get; set;}
		Collection BrandAmbassadorCollection { get; set; }
		BrandAmbassador BrandAmbassador { get; set; }=new();	
		BrandAmbassadorVM model = new();		
		/// <summary>
		/// Name reads Position.PositionName directly, so reading it when Position is null throws a
		/// NullReferenceException.
		/// </summary>
		public class BrandAmb
		{
			[JsonPropertyName("id")]
			public string Id {get; set;}	
			[JsonPropertyName("firstName")]
			public string FirstName {get;set;}
			[JsonPropertyName("lastName")]
			public string LastName {get; set;}
			[JsonPropertyName("position")]
			public Position Position {get;set;}
			public string Name
			{
				get {
					return Position.PositionName;
				}
			} 
		}
		#endregion
		#region Variables
		private SfGrid<BrandAmbassador> DefaultGrid { get; set; }
		private SfGrid<Product> ProductGrid {get; set;}
		#endregion
		string collectionName = "brandAmbassador";
		protected override async Task OnInitializedAsync()
		{
			try
			{
				this.Database = await Task.Run((() => CouchbaseService.GetDatabase()));
				this.BrandAmbassadorCollection = await Task.Run((() => CouchbaseService.GetCollection(collectionName)));
				// Replication is started for this one collection only; the employee, position and
				// product joins below read whatever is already in the local database.
				await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>(1)
				{
					this.BrandAmbassadorCollection
				}));
				// The left outer join keeps ambassador rows whose employee id matches no employee,
				// and the matched employee's fields arrive nested under "employee".
				IQuery countQuery = this.BrandAmbassadorCollection.CreateQuery("select a.id,a.ambassador,a.products,a.startDate,a.endDate,b.* as employee from _.brandAmbassador a left outer join _.employee b on a.ambassador=b.id");
				List<Result> source = countQuery.Execute().AllResults();
				((source != null) ? source.ToCObjects<BrandAmbassador>() : null)?.ToList<BrandAmbassador>();
				// Each result list the live query delivers goes to UpdateRecord, which replaces
				// BrandAmbassadors.
				await CouchbaseService.GetLiveQueryAsync<BrandAmbassador>(countQuery, new Action<IList<BrandAmbassador>>(UpdateRecord));
				List<Result> list = BrandAmbassadorCollection.CreateQuery("select a.id,a.firstName,a.lastName,b.positionName from _.employee a left outer join _.position b on a.position=b.id where b.positionName='Brand Ambassador'").Execute().AllResults();
				// An empty result yields an empty list rather than null.
				this.Employees = ((list.Count() <= 0) ? new List<Employee>() : list?.ToCObjects<Employee>().ToList());	
				// The inner joins drop any product without a matching brand, size, category or
				// unit.
				var productsQuery=BrandAmbassadorCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,a.qtyOnSelf,a.status,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id order by a.code");
				var result=productsQuery.Execute().AllResults();
				this.Products=result?.ToCObjects<Product>().ToList();
				await base.OnInitializedAsync();
				
			}
			catch (Exception)
			{
			}
		}
		public async Task AddRecord(BrandAmbassador record)
		{								
			// No Id is set here, so OnValidSubmit generates a new one and the save creates a new
			// document.
			model = new BrandAmbassadorVM {
				AmbassadorId = record.EmployeeId,
				StartDate = record.StartDate,
				EndDate = record.EndDate
			};
			await OpenModal("kt_modal_ambassador");
		}
		public async Task EditRecord(BrandAmbassador record)
		{
			model = new BrandAmbassadorVM
			{
				Id = record.Id.ToString(),
				StartDate = record.StartDate,
				EndDate = record.EndDate,
				AmbassadorId = record?.EmployeeId
			};
			var products=record.Products.Select(x=>x.ProductCode).ToList();
			await OpenModal("kt_modal_ambassador");
			// The selection is applied only after OpenModal has completed.
			await SelectedProducts(products);
			
		}
		/// <summary>
		/// Maps product codes to row positions in the grid's DataSource. For example, with
		/// DataSource codes [P1, P2, P3] and products [P3, P1], the loop collects indexes [0, 2]. A
		/// code that appears twice in DataSource selects both rows.
		/// </summary>
		public async Task SelectedProducts(List<string> products)
		{
			IEnumerable<Product> prod = ProductGrid.DataSource;
			var i=0;
			var items=new List<int>();
			foreach(var item in prod)
			{
				if(products.Contains(item.Code))
				{
					items.Add(i);
				}
				i ++;
			}
			await ProductGrid.SelectRowsAsync(items.ToArray<int>());
		}
		private async Task OnValidSubmit(){
			try
			{
				// A null Id means a new record and gets a 32-hex-digit Guid without hyphens; an
				// existing Id makes the save overwrite that same document.
				var i  = model.Id ?? Guid.NewGuid().ToString("N");
				var employee=new Employee();

				BrandAmbassador record = new()
				{
					Id = i,
					EmployeeId=model.AmbassadorId,
					StartDate = model.StartDate,
					EndDate = model.EndDate,
					Products=new List<AmbassadorProduct>()
				};	
				
				// The product list is rebuilt from the current grid selection, so deselected
				// products are dropped from the saved record.
				foreach(var item in ProductGrid.SelectedRecords)
				{
					record.Products.Add(new AmbassadorProduct {ProductCode=item.Code});
				}												
							
				var a=record.ToJson();               
				// The document id equals the record id, which is what makes an edit replace the
				// stored document instead of adding one.
				var document = new MutableDocument(record.Id, a);
				BrandAmbassadorCollection.Save(document);		
				await DefaultGrid.Refresh(false);
				await CloseModal("kt_modal_ambassador");
				await ShowToast(ToastLevel.Success, "Success", "Record Updates");				
			}
			catch (Exception)
			{
				await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
			}
			
		}
		
		private void ClickHandler(bool newMessage)
		{
			
		}
		private async Task DeleteRecord(BrandAmbassador record)
		{
			try{
				// The dialog is passed the employee name, or null when the record has no joined
				// employee.
				if(await ConfirmDeleteDialog(record.Employee?.EmployeeName))
				{
					var document = BrandAmbassadorCollection.GetDocument(record.Id);
					// If no document exists for the id, nothing is deleted but the success toast
					// is still shown.
					if(document!= null)
					{
						BrandAmbassadorCollection.Delete(document);
					}
					record=null;
					await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
				}
			}
			catch(Exception){
				await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
			}
		}

		public void OnInput(ChangeEventArgs args)
		{
			// The search task is started without awaiting it, once per input event.
			DefaultGrid.SearchAsync((string)args.Value);
		}
		/// <summary>
		/// The signature matches the Action callback the live query takes; InvokeAsync dispatches
		/// the re-render onto the component's renderer context.
		/// </summary>
		public async void UpdateRecord(IList<BrandAmbassador> items)
		{
			BrandAmbassadors = items.ToList(); 
			await InvokeAsync(StateHasChanged);
		}
		private async void RealmChanged(object sender, EventArgs eventArgs)
		{
			StateHasChanged();
		}


		
	}
}
