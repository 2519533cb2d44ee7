/*
 * Code-behind for a settings page where users in the Admin role list, add, edit and delete product
 * sizes stored in the Couchbase Lite collection "productSize". On initialization it gets the
 * database and collection, starts replication for that collection, and registers a live query
 * whose rows reach the page through UpdateRecord. AddRecord and EditRecord fill the shared view
 * model and open the size modal. OnValidSubmit then saves the model as a document, and
 * DeleteRecord removes a document after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;
[Authorize]
[Authorize(Roles = "Admin")]
[Layout(typeof(SettingsLayout))]
public partial class ProductSizeList : PageBase
{
    private IList<ProductSize> ProductSizes { get; set; }
    private ProductSize ProductSize { get; set; } = new();
    private ProductSizeVM  model = new();
    private SfGrid<ProductSize>? DefaultGrid;
    private string collectionName = "productSize";

    
    private Collection SizeCollection { get; set; }
    protected override async Task OnInitializedAsync()
    {
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        SizeCollection = await Task.Run(() => CouchbaseService.GetCollection(this.collectionName));
        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>(1)
        {
            SizeCollection
        }));
        
        // Rows are ordered by id ascending and projected to id, size and type, which are mapped
        // into ProductSize items.
        var query = QueryBuilder.Select(
            SelectResult.Property("id"),
            SelectResult.Property("size"),
            SelectResult.Property("type")
        ).From(DataSource.Collection(SizeCollection))
        .OrderBy(Ordering.Property("id").Ascending());
        // UpdateRecord is passed as the callback that receives the mapped query results.
        await CouchbaseService.GetLiveQueryAsync<ProductSize>(query, UpdateRecord);
    }

    public async Task AddRecord(ProductSize record)
    {
        // Id stays null here, so OnValidSubmit will generate a new document id.
        model = new ProductSizeVM() { Name = record.Size };
        await OpenModal("kt_modal_size");
    }

    public async Task EditRecord(ProductSize record)
    {
        model = new ProductSizeVM()
        {
            Id = record.Id.ToString(), Name = record.Size
        };
        await OpenModal("kt_modal_size");
    }
    private async Task OnValidSubmit()
    {
        try
        {
            // A null Id marks a new record and gets a 32-character hex GUID without hyphens; an
            // existing Id is reused.
            var id =  model.Id ?? Guid.NewGuid().ToString("N");

            var pSize = new ProductSize()
            {
                Id = id, 
                Size = model.Name
            };
            var json = pSize.ToJson();
            // The document id equals the record Id, so saving an edited record overwrites its
            // existing document instead of adding another.
            MutableDocument mutableDocument = new MutableDocument(pSize.Id, json);
            SizeCollection.Save(mutableDocument);
            await DefaultGrid.Refresh(false); 
            await CloseModal("kt_modal_size");
            await ShowToast(ToastLevel.Success,"Success", "Record Updates");
        }
        catch (Exception e)
        {
            await ShowToast(ToastLevel.Error,"Error", "An erro as occured");
        }
    }
    private async Task DeleteRecord(ProductSize record)
    {
        try
        {
            var isConfirmedDeletion = await ConfirmDeleteDialog(record.Size);
            if (!isConfirmedDeletion) return;

            // Couchbase Lite returns null for an id with no document, so Delete runs only when the
            // document exists.
            var product = SizeCollection.GetDocument(record.Id);
            if (product != null)
            {
                SizeCollection.Delete(product);
            }
            record = null;
            await ShowToast(ToastLevel.Success,"Success", "Record Deleted");
        }
        catch (Exception e)
        {
            await ShowToast(ToastLevel.Error,"Error", "An erro as occured");
        }
    }

    public void OnInput(ChangeEventArgs args)
    {
        DefaultGrid.SearchAsync( (string)args.Value );
    }

    public async void UpdateRecord(IList<ProductSize> items)
    {
        ProductSizes = items.ToList();
        // InvokeAsync runs the re-render on the component's dispatcher, because the callback can
        // arrive from another thread.
        await InvokeAsync(StateHasChanged);
    }
    private async void RealmChanged(object sender, EventArgs eventArgs)
    {
        this.StateHasChanged();
    }
}
