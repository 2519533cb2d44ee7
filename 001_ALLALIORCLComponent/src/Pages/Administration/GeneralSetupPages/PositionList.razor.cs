/*
 * Lists, adds, edits and deletes positions held in a Couchbase Lite collection, on an admin-only
 * settings page. On start-up it opens the database and the "position" collection, starts
 * replication for that collection and registers a live query. Each query result goes to
 * UpdateRecord, which replaces Positions and re-renders the page. AddRecord and EditRecord fill
 * the shared form model and open the modal. OnValidSubmit saves the form as a document, and
 * DeleteRecord removes one after confirmation. The list on screen is refreshed through the live
 * query callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;
using Couchbase.Lite.Query;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages
{


	[Layout(typeof(SettingsLayout))]
	[Authorize]
	[Authorize(Roles = "Admin")]
	[Authorize(Roles = "Admin")]
	public partial class PositionList : PageBase
	{
		private Position Position { get; set; } = new();
		/// <summary>
		/// Form state shared by AddRecord, EditRecord and OnValidSubmit; a null Id means a new
		/// record and a set Id means an update.
		/// </summary>
		private PositionVM model = new PositionVM();
		IList<Position> Positions { get; set; }


		SfGrid<Position> DefaultGrid;


		//Couchbase
		string collectionName = "position";
		Collection PositionCollection { get; set; }




		protected override async Task OnInitializedAsync()
		{
			Database = await Task.Run(() => CouchbaseService.GetDatabase());


            // The collection must exist before replication and the query below can use it.
            PositionCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

			await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { PositionCollection }));

            // Projects id, positionName and type, sorted by id ascending; every change to the
            // result set is delivered to UpdateRecord.
            var query = QueryBuilder
			.Select(
				SelectResult.Property("id"),
				SelectResult.Property("positionName"),
				SelectResult.Property("type")
			)
			.From(DataSource.Collection(PositionCollection))
			.OrderBy(
				Ordering.Property("id").Ascending()
			);

			await CouchbaseService.GetLiveQueryAsync<Position>(query, UpdateRecord);


		}


		public async Task AddRecord(Position record)
		{
			// Id stays null here, so OnValidSubmit will generate a fresh key.
			model = new PositionVM { PositionName = record.PositionName };
			await OpenModal("kt_modal");
		}



		public async Task EditRecord(Position record)
		{
			model = new PositionVM { Id = record.Id.ToString(), PositionName = record.PositionName };
			await OpenModal("kt_modal");
			
		}


		private async Task OnValidSubmit()
		{
			try
			{
                // With no Id, a Guid in "N" format is used, which is 32 hex digits without
                // hyphens. With an existing Id, Save writes to that same document instead of
                // creating another.
                string id = model.Id ?? Guid.NewGuid().ToString("N");


				var record = new Position
				{
					Id = id,
					PositionName = model.PositionName,
				};


				var json = record.ToJson();

				// Save the document in the Collection
				var doc = new MutableDocument(record.Id, json);
                PositionCollection.Save(doc);

				await DefaultGrid.Refresh();
				await CloseModal("kt_modal");
				await ShowToast(ToastLevel.Success, "Success", "Record Updates");
			}
			catch (Exception)
			{
				await ShowToast(ToastLevel.Error, "Error", "An erro as occured");

			}
		}

		private async Task DeleteRecord(Position record)
		{

			try
			{
				if (await ConfirmDeleteDialog(record.PositionName))
				{

					// Get the document from the Collection and delete it
					var documentRecord = PositionCollection.GetDocument(record.Id);
					// If the document is already gone, nothing is deleted, but the success toast
					// is still shown.
					if (documentRecord is not null)
						PositionCollection.Delete(documentRecord);


					record = null;


					await ShowToast(ToastLevel.Success, "Success", "Record Deleted");	
				}
			}
			catch (Exception)
			{
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");

            }
		}



		public void OnInput(ChangeEventArgs args)
		{
			this.DefaultGrid.SearchAsync((string)args.Value);
		}



		public async void UpdateRecord(IList<Position> items)
		{
			// InvokeAsync runs StateHasChanged on the component's renderer context, since the live
			// query calls back outside normal component events.
			Positions = items.ToList();
			await InvokeAsync(StateHasChanged);
		}


		private async void RealmChanged(object? sender, EventArgs eventArgs)
		{
			StateHasChanged();
		}


		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
		}
	}
}
