/*
 * Admin page that lists geo-tracking records from a Couchbase Lite collection and lets a user add,
 * edit and delete them. OnInitializedAsync opens the database and collection, starts replication,
 * and registers a live query whose results reach UpdateRecord, which replaces GeoTrackings and
 * re-renders. AddRecord or EditRecord copies a record into the shared model and opens the modal.
 * OnValidSubmit turns that model back into a document and saves it. DeleteRecord removes a
 * document after confirmation.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages
{
    [Authorize]
    [Authorize(Roles = "Admin")]
    [Layout(typeof(SettingsLayout))]
    public partial class GeoTrackingList : PageBase
    {
        /// <summary>
        /// Grid that OnValidSubmit refreshes after a save and that OnInput searches.
        /// </summary>
        private SfGrid<GeoTracking> DefaultGrid;
        private GeoTracking GeoTracking { get; set; } = new GeoTracking();
        private IList<GeoTracking> GeoTrackings { get; set; }
        private IList<Employee> Employees { get; set; }
        public IList<CustomUserData> CustomUsers { get; set; }

        [Inject]
        public IUserService UserService { get; set; }
        /// <summary>
        /// Form state shared between AddRecord or EditRecord, which fill it, and OnValidSubmit,
        /// which reads it. Its Id decides whether a save creates a document or overwrites one.
        /// </summary>
        private GeoTrackingModel model = new();

        private Collection UserCollection { get; set; }

        private Collection GeoTrackingCollection { get; set; }

        private string collectionName = "geoTracking";

        public class GeoTrackingModel
        {
            public string Id { get; set; }
            public double Latitude { get; set; } = -1;
            public double Longitude { get; set; } = -1;
            public string SalesRepId { get; set; }
            public DateTimeOffset UpdatedDate { get; set; }
            public string UserId { get; set; }
        }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The database and collection calls run through Task.Run so that the rendering
                // thread does not wait on them.
                this.Database = await Task.Run(() =>
                {
                    return CouchbaseService.GetDatabase();
                });
                this.GeoTrackingCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
                // Replication is started for the geoTracking collection only, not for the employee
                // collection joined below.
                await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { GeoTrackingCollection }));

                // A left outer join keeps tracking rows whose salesRep matches no employee. Their
                // employee fields come back empty instead of the row being dropped.
                IQuery geoTrackingQuery = GeoTrackingCollection.CreateQuery("select a.id,a.salesRep,a.latitude,a.longitude,a.updatedDate,a.owner_id,b.* as employee from _.geoTracking a left outer join _.employee b on a.salesRep=b.id");
                await CouchbaseService.GetLiveQueryAsync<GeoTracking>(geoTrackingQuery, UpdateRecord);

                IQuery employeeQuery = GeoTrackingCollection.CreateQuery("select a.id,a.firstName,a.lastName,b.positionName from _.employee a left outer join _.position b on a.position=b.id");
                // Employees are read once here and are not refreshed when the data changes later.
                Employees = employeeQuery.Execute().AllResults()?.ToCObjects<Employee>().ToList();
                var customUsers = await UserService.GetCustomUsersData();
                // Only users with an EmployeeNo are kept.
                CustomUsers = customUsers.Where(e => e.EmployeeNo != null).ToList();
            }
            catch (Exception)
            {
            }
        }
        public async Task AddRecord(GeoTracking record)
        {
            // No Id is copied, so submitting this model always creates a new document, even when
            // the fields were filled from an existing record. When there is no SalesRep,
            // SalesRepId becomes "".
            model = new GeoTrackingModel
            {
                SalesRepId = record.SalesRep != null ? record.SalesRep.EmployeeNo : "",
                Latitude = record.Latitude,
                Longitude = record.Longitude,
                UserId = record.UserId
            };

            await OpenModal("kt_modal_add_geolocation");
        }
        public async Task EditRecord(GeoTracking record)
        {
            model = new GeoTrackingModel
            {
                Id = record.Id.ToString(),
                Latitude = record.Latitude,
                Longitude = record.Longitude,
                SalesRepId = record.SalesRep != null ? record.SalesRep.EmployeeNo : "",
                UserId = record.UserId

            };

            await OpenModal("kt_modal_add_geolocation");
        }
        private async Task OnValidSubmit()
        {
            try
            {
                // A new record gets a fresh GUID in "N" format: 32 hex digits without hyphens. An
                // edited record keeps its Id, so the save below replaces the stored document.
                string id = model.Id ?? Guid.NewGuid().ToString("N");

                var geoTracking = new GeoTracking
                {
                    Id = id,
                    SalesRepId = model.SalesRepId,
                    Latitude = model.Latitude,
                    Longitude = model.Longitude,
                    UserId = model.UserId
                };

                string json = geoTracking.ToJson();
                // The document is built from the full JSON of the record. Saving under an existing
                // id therefore replaces every field, not only the changed ones.
                var doc = new MutableDocument(geoTracking.Id, json);
                this.GeoTrackingCollection.Save(doc);
                await DefaultGrid.Refresh();
                await CloseModal("kt_modal_add_geolocation");
                await ShowToast(Data.Constants.ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception)
            {
                await ShowToast(Data.Constants.ToastLevel.Error, "Error", "An erro as occured");
            }
        }
        void ClickHandler(bool newMessage)
        {
        }

        private async Task DeleteRecord(GeoTracking record)
        {
            try
            {
                // If the record has no SalesRep, the confirm dialog is shown with an empty name.
                if (await ConfirmDeleteDialog(record.SalesRep?.EmployeeName ?? string.Empty))
                {
                    // GetDocument can return null if the document is already gone. The delete is
                    // then skipped, but the success toast still shows.
                    var doc = this.GeoTrackingCollection.GetDocument(record.Id);
                    if (doc != null)
                    {
                        this.GeoTrackingCollection.Delete(doc);
                    }
                    record = null;
                    await ShowToast(Data.Constants.ToastLevel.Success, "Success", "Record Deleted");
                }
            }
            catch (Exception)
            {
                await ShowToast(Data.Constants.ToastLevel.Error, "Error", "An erro as occured");
            }
        }
        public void OnInput(ChangeEventArgs args)
        {
            // The typed text is passed to the grid search on every input event.
            DefaultGrid.SearchAsync(args.Value?.ToString());
        }
        private void UpdateRecord(IList<GeoTracking> records)
        {
            GeoTrackings = records;
            // InvokeAsync runs StateHasChanged on the renderer's context, because the live-query
            // callback may arrive on another thread.
            InvokeAsync(StateHasChanged);
        }
        async void RealmChanged(object sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }
    }
}
