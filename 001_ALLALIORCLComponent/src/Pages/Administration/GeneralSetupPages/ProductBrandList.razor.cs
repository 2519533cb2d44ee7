/*
 * Admin page that lists product brands stored in a Couchbase Lite collection and lets the user
 * add, edit and delete them through one shared modal form. Initialization gets the database and
 * the brand collection, starts replication for that collection, and registers a live query whose
 * results arrive in UpdateRecord, which is the only place the grid's list is replaced. Add and
 * edit both fill the shared view model and open the same modal. A valid submit saves a document
 * keyed by the model Id, or by a new GUID when that Id is null, so one path both creates and
 * overwrites. BuildRenderTree builds the markup and captures the grid reference that search and
 * refresh use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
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
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Microsoft.JSInterop;
using System;
using Database = Couchbase.Lite.Database;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;

#region Required
// Both authorization attributes apply, so only a signed-in user who holds the Admin role can reach
// the page, and it renders inside SettingsLayout.
[Layout(typeof(SettingsLayout))]
[Authorize]
[Authorize(Roles = "Admin")]
#endregion

public class ProductBrandList : PageBase
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is null until the first render;
    /// OnInput and OnValidSubmit call it directly.
    /// </summary>
    private SfGrid<ProductBrand> DefaultGrid;
    /// <summary>
    /// Null until the first live query callback, so the grid starts with no data source.
    /// </summary>
    private IList<ProductBrand> ProductBrands { get; set; }
    private Collection ProductBrandCollection { get; set; }
    private ProductBrand ProductBrand { get; set; } = new ProductBrand();

    /// <summary>
    /// Backs the modal's EditForm and is replaced as a whole by AddRecord and EditRecord. The form
    /// sees the new instance when the page next renders.
    /// </summary>
    private ALLALIO.RCLComponent.Data.ViewModel.ProductBrandVM model =
        new ALLALIO.RCLComponent.Data.ViewModel.ProductBrandVM();

    /// <summary>
    /// Name used to fetch the brand collection from the Couchbase service.
    /// </summary>
    private string collectionName = "productBrand";
   

    /// <summary>
    /// The steps run in sequence because each later one needs what an earlier one set. Replication
    /// and the query both take ProductBrandCollection, so it must be fetched before either of them.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Task.Run(() => Database = CouchbaseService.GetDatabase());
        await Task.Run(async () => ProductBrandCollection = await CouchbaseService.GetCollection(collectionName));
        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>(1) { ProductBrandCollection }));

        // Selects id, brandName and type, ordered by id ascending. New ids are GUID hex strings,
        // so this order does not follow the order in which records were created.
        IOrderBy query = QueryBuilder.Select(
                SelectResult.Property("id"),
                SelectResult.Property("brandName"),
                SelectResult.Property("type"))
            .From(DataSource.Collection(ProductBrandCollection))
            .OrderBy(Ordering.Property("id").Ascending());
        // Registers UpdateRecord to receive the query results as ProductBrand items whenever the
        // service delivers them.
        await CouchbaseService.GetLiveQueryAsync<ProductBrand>(query, UpdateRecord);
    }
    /// <summary>
    /// Sets only Name on the model, so Id keeps the view model's default; if that default is null,
    /// OnValidSubmit creates a new GUID key. The toolbar passes a fresh ProductBrand, so Name
    /// starts at its default.
    /// </summary>
    public async Task AddRecord(ProductBrand record)
    {
        model = new ProductBrandVM
        {
            Name = record.BrandName
        };
        await OpenModal("kt_modal_brand");
    }
    /// <summary>
    /// Copies the existing Id as a string, so the submit reuses it and saves over the same document
    /// instead of creating a new one.
    /// </summary>
    public async Task EditRecord(ProductBrand record)
    {
        model = new ProductBrandVM
        {
            Id = record.Id.ToString(),
            Name = record.BrandName
        };

        await OpenModal("kt_modal_brand");
    }
    private async Task OnValidSubmit()
    {
        try
        {
            // The "N" format gives 32 hex digits with no hyphens. An Id that is present, including
            // an empty string, is used as it is.
            string code = model.Id ?? Guid.NewGuid().ToString("N");
      
            var dataItem = new ProductBrand
            {
                Id = code,
                BrandName = model.Name
            };

            // The JSON becomes the document body, and the document ID is the same value as the Id
            // field inside it.
            string recordStr = dataItem.ToJson();

            var doc = new MutableDocument(dataItem.Id, recordStr);
            // Save writes the document under that ID; an existing document with the same ID is
            // replaced.
            ProductBrandCollection.Save(doc);

            // The grid refresh, the modal close and the toast run in order. An exception in any of
            // them, for example a null DefaultGrid, jumps to the error toast and the modal stays
            // open.
            await DefaultGrid.Refresh();
            await CloseModal("kt_modal_brand");

            await ShowToast(ToastLevel.Success, "Success", "Record Updates");

        }

        catch (Exception)
        {
            await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
        }
    }
    /// <summary>
    /// Asks for confirmation by brand name before touching storage. If the document is not found,
    /// nothing is deleted but the success toast still shows. The list itself only changes when the
    /// live query reports again.
    /// </summary>
    private async Task DeleteRecord(ProductBrand record)
    {
        try
        {
            bool confirmed = await ConfirmDeleteDialog(record.BrandName);
            if (confirmed)
            {

                Document doc = ProductBrandCollection.GetDocument(record.Id);
                if (doc != null)
                    ProductBrandCollection.Delete(doc);
                record = null;
                await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
            }

        }

        catch (Exception)
        {
            await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
        }
    }
    /// <summary>
    /// Bound to oninput, so the grid is searched on each keystroke with the current box text.
    /// </summary>
    public void OnInput(ChangeEventArgs args)
    {
        DefaultGrid.SearchAsync((string)args.Value);
    }
    /// <summary>
    /// The live query may call this off the renderer's context, so InvokeAsync marshals the
    /// re-render. ToList gives the grid its own copy of the results.
    /// </summary>
    public async void UpdateRecord(IList<ProductBrand> items)
    {
        ProductBrands = items.ToList();
        await InvokeAsync(StateHasChanged);
    }
    private async void RealmChanged(object sender, EventArgs eventArgs)
    {
        StateHasChanged();
    }

    /// <summary>
    /// Each sequence number is a fixed literal, so the renderer can match frames between renders.
    /// The tree is built in this order: a header, a card with the search box and the Add button,
    /// the grid, then the modal with the edit form.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
        builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Product Brands</h3></div></div>\r\n\t\r\n\r\n\t");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card card-flush border-0");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-title");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex align-items-center position-relative my-1");
        builder.AddMarkupContent(11, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span>\r\n\t\t\t\t\t<span class=\"path2\"></span></i>\r\n\t\t\t\t");
        builder.OpenElement(12, "input");
        builder.AddAttribute(13, "type", "text");
        builder.AddAttribute(14, "class", "form-control form-control-solid w-250px ps-12");
        builder.AddAttribute(15, "placeholder", "Search...");
        builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n\t\t\r\n\t\t\r\n\t\t");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "card-toolbar");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "btn btn-primary");
        // Opens the modal with an empty record, which clears any model left over from an earlier
        // edit.
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new ProductBrand())));
        builder.AddContent(23, "Add Brand");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n\t\r\n\t\r\n\t");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "card-body pt-0");
        // The grid reads ProductBrands on each render, with paging, sorting and 60-pixel rows.
        builder.OpenComponent<SfGrid<ProductBrand>>(27);
        builder.AddAttribute(28, "DataSource", ProductBrands);
        builder.AddAttribute(29, "AllowPaging", true);
        builder.AddAttribute(30, "AllowSorting", true);
        builder.AddAttribute(31, "RowHeight", 60d);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(33);
            gridBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(columnsBuilder =>
            {
                // The Id column is hidden but is the grid's primary key, so rows are identified by
                // Id and not by position.
                columnsBuilder.OpenComponent<GridColumn>(35);
                columnsBuilder.AddAttribute(36, "Field", "Id");
                columnsBuilder.AddAttribute(37, "HeaderText", "ID");
                columnsBuilder.AddAttribute(38, "Visible", false);
                columnsBuilder.AddAttribute(39, "IsPrimaryKey", true);
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(40, "\r\n\t\t\t\t");

                columnsBuilder.OpenComponent<GridColumn>(41);
                columnsBuilder.AddAttribute(42, "Field", "BrandName");
                columnsBuilder.AddAttribute(43, "HeaderText", "BRAND NAME");
                columnsBuilder.AddAttribute(44, "Width", "200");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(45, "\r\n\r\n\t\t\t\t");

                columnsBuilder.OpenComponent<GridColumn>(46);
                columnsBuilder.AddAttribute(47, "HeaderText", "ACTIONS");
                columnsBuilder.AddAttribute(48, "Width", "70");
                columnsBuilder.AddAttribute(49, "TextAlign", TextAlign.Center);
                // Per-row template. The row context is cast to ProductBrand, and the edit and
                // delete closures each capture that row's record.
                columnsBuilder.AddAttribute(50, "Template", (RenderFragment<object>)(context => templateBuilder =>
                {
                    ProductBrand record = context as ProductBrand;
                    templateBuilder.OpenElement(51, "button");
                    templateBuilder.AddAttribute(52, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
                    templateBuilder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
                    templateBuilder.AddMarkupContent(54, "<i class=\"ki-duotone ki-pencil\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i>");
                    templateBuilder.CloseElement();
                    templateBuilder.AddMarkupContent(55, "\r\n\t\t\t\t\t\t\t");
                    templateBuilder.OpenElement(56, "button");
                    templateBuilder.AddAttribute(57, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
                    templateBuilder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
                    templateBuilder.AddMarkupContent(59, "<i class=\"ki-duotone ki-trash fs-3\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path3\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path4\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path5\"></span></i>");
                    templateBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        // Stores the grid instance after render, so it can be used for SearchAsync and Refresh.
        builder.AddComponentReferenceCapture(60, grid => DefaultGrid = (SfGrid<ProductBrand>)grid);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(61, "\r\n\r\n\r\n");

        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "modal fade");
        // This id must match the string passed to OpenModal and CloseModal in the handlers.
        builder.AddAttribute(64, "id", "kt_modal_brand");
        builder.AddAttribute(65, "tabindex", "-1");
        builder.AddAttribute(66, "aria-hidden", "true");
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "modal-dialog modal-dialog-centered mw-650px");
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "modal-content");
        // OnValidSubmit runs only after DataAnnotationsValidator finds no errors on the model, so
        // invalid input stays in the open modal.
        builder.OpenComponent<EditForm>(71);
        builder.AddAttribute(72, "Model", model);
        builder.AddAttribute(73, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        builder.AddAttribute(74, "class", "form");
        builder.AddAttribute(75, "id", "kt_modal_add_form");
        builder.AddAttribute(76, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(77);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(78, "\r\n\t\t\t\t");
            formBuilder.AddMarkupContent(79, "<div class=\"modal-header\" id=\"kt_modal_add_header\"><h2 class=\"fw-bold\">Product Brand</h2>\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t<div id=\"kt_modal_add_category_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t<span class=\"path2\"></span></i></div></div>\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
            formBuilder.OpenElement(80, "div");
            formBuilder.AddAttribute(81, "class", "modal-body py-10 px-lg-17");
            formBuilder.OpenElement(82, "div");
            formBuilder.AddAttribute(83, "class", "scroll-y me-n7 px-7");
            formBuilder.AddAttribute(84, "id", "kt_modal_add_customer_scroll");
            formBuilder.AddAttribute(85, "data-kt-scroll", "true");
            formBuilder.AddAttribute(86, "data-kt-scroll-activate", "{default: false, lg: true}");
            formBuilder.AddAttribute(87, "data-kt-scroll-max-height", "auto");
            formBuilder.AddAttribute(88, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
            formBuilder.AddAttribute(89, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
            formBuilder.AddAttribute(90, "data-kt-scroll-offset", "300px");
            formBuilder.OpenElement(91, "div");
            formBuilder.AddAttribute(92, "class", "fv-row mb-7");
            formBuilder.AddMarkupContent(93, "<label class=\"required fs-6 fw-semibold mb-2\">Brand Name</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
            formBuilder.OpenElement(94, "input");
            formBuilder.AddAttribute(95, "type", "text");
            formBuilder.AddAttribute(96, "class", "form-control form-control-solid");
            formBuilder.AddAttribute(97, "placeholder", "");
            // Two-way binding on Name: the value is formatted from the model, and onchange writes
            // the text back when the field loses focus. SetUpdatesAttributeName keeps the
            // renderer's value attribute in step with what the browser has changed.
            formBuilder.AddAttribute(98, "value", BindConverter.FormatValue(model.Name));
            formBuilder.AddAttribute(99, "onchange", EventCallback.Factory.CreateBinder(this, value => model.Name = value, model.Name));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(100, "\r\n\t\t\t\t\t\t\t");
            formBuilder.OpenComponent<ValidationMessage<string>>(101);
            // Shows any data annotation errors for model.Name directly under the input.
            formBuilder.AddAttribute(102, "For", (Expression<Func<string>>)(() => model.Name));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(103, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
            formBuilder.AddMarkupContent(104, "<div class=\"text-muted fs-7\">A brand name is required and recommended to be unique.</div>");
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(105, "\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
            // The submit button submits the EditForm and so triggers validation; the reset button
            // is a plain HTML reset and calls no handler.
            formBuilder.AddMarkupContent(106, "<div class=\"modal-footer flex-center\"><button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button>\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t<button type=\"submit\" id=\"kt_modal_add_customer_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span>\r\n\t\t\t\t\t\t<span class=\"indicator-progress\">\r\n\t\t\t\t\t\t\tPlease wait...\r\n\t\t\t\t\t\t\t<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
