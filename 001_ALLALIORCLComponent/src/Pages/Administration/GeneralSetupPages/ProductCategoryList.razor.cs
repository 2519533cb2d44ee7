/*
 * Provides an admin page for listing, searching, adding, editing and deleting product categories
 * stored in a Couchbase Lite collection. On initialization it opens the collection, starts
 * replication for it and registers a query whose results arrive through UpdateRecord, which
 * replaces the grid's data and re-renders. The add and edit buttons fill the shared view model and
 * open a modal form; a valid submit writes a document keyed by the category id, and delete removes
 * it after confirmation. All markup is built by hand in BuildRenderTree and its helper fragments,
 * so the modal id used in the markup must match the id passed to OpenModal and CloseModal.
 */
using System.Linq.Expressions;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages
{
    /// <summary>
    /// Only authenticated users in the Admin role can reach the page, and it renders inside
    /// SettingsLayout.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "Admin")]
    [Microsoft.AspNetCore.Components.Layout(typeof(ALLALIO.RCLComponent.Shared.SettingsLayout))]
    public class ProductCategoryList : PageBase
    {
        /// <summary>
        /// Name of the Couchbase collection that every read, save and delete on this page goes
        /// through.
        /// </summary>
        private string collectionName = "productCategory";

        private ALLALIO.RCLComponent.Data.Models.ProductCategory ProductCategory { get; set; } = new ALLALIO.RCLComponent.Data.Models.ProductCategory();
        /// <summary>
        /// Stays null until the query callback first runs, so the grid initially renders with no
        /// data source.
        /// </summary>
        private IList<ALLALIO.RCLComponent.Data.Models.ProductCategory> ProductCategories { get; set; }

        /// <summary>
        /// Holds the state of the add/edit form; AddRecord and EditRecord replace it with a new
        /// object, and OnValidSubmit reads it back.
        /// </summary>
        private ALLALIO.RCLComponent.Data.ViewModel.ProductCategoryVM model = new ALLALIO.RCLComponent.Data.ViewModel.ProductCategoryVM();

        private Collection ProductCategoryCollection { get; set; }
        /// <summary>
        /// Set by the component reference capture after the grid first renders, so it is null
        /// before that; OnInput and OnValidSubmit depend on it.
        /// </summary>
        private SfGrid<ALLALIO.RCLComponent.Data.Models.ProductCategory>? DefaultGrid;

        /// <summary>
        /// The collection must be fetched before replication and the query are set up, because both
        /// take it as input.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            this.Database = await Task.Run(() => this.CouchbaseService.GetDatabase());
            ProductCategoryCollection = await Task.Run(() => this.CouchbaseService.GetCollection(collectionName));

            // Replication is started for this one collection only, wrapped in a list of capacity
            // one.
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>(1) { ProductCategoryCollection }));

            // Selects only id, name and type and orders by id ascending, so the grid's initial row
            // order follows the document ids.
            var query = QueryBuilder.Select(SelectResult.Property("id"), SelectResult.Property("name"), SelectResult.Property("type"))
                .From(DataSource.Collection(ProductCategoryCollection))
                .OrderBy(Ordering.Property("id").Ascending());

            // UpdateRecord is handed to the service as the callback that receives each list of
            // mapped ProductCategory results.
            await this.CouchbaseService.GetLiveQueryAsync<ALLALIO.RCLComponent.Data.Models.ProductCategory>(query, UpdateRecord);


        }

        /// <summary>
        /// The record's Id is not copied, so OnValidSubmit generates a fresh id whenever the view
        /// model leaves Id null; the add button passes a new ProductCategory, so Name starts at its
        /// default.
        /// </summary>
        public async Task AddRecord(ALLALIO.RCLComponent.Data.Models.ProductCategory record)
        {
            this.model = new ALLALIO.RCLComponent.Data.ViewModel.ProductCategoryVM()
            {
                Name = record.Name
            };
            await this.OpenModal("kt_modal_category");
        }

        /// <summary>
        /// Copying the Id makes OnValidSubmit reuse it, so saving writes to the same document
        /// instead of creating a new one.
        /// </summary>
        public async Task EditRecord(ALLALIO.RCLComponent.Data.Models.ProductCategory record)
        {
            this.model = new ALLALIO.RCLComponent.Data.ViewModel.ProductCategoryVM()
            {
                Id = record.Id.ToString(),
                Name = record.Name
            };
            await this.OpenModal("kt_modal_category");
        }



        /// <summary>
        /// Reached only through the EditForm after data-annotation validation passes, so model.Name
        /// has already satisfied the view model's rules.
        /// </summary>
        private async Task OnValidSubmit()
        {
            try
            {
                // This local shadows the field, which is why the view model is read through
                // this.model. With no Id, Guid.NewGuid().ToString("N") yields 32 hex digits with
                // no hyphens.
                var model = new ALLALIO.RCLComponent.Data.Models.ProductCategory()
                {
                    Id = this.model.Id ?? Guid.NewGuid().ToString("N"),
                    Name = this.model.Name,
                };
                var categoryJson = model.ToJson();
                var categoryDocument = new MutableDocument(model.Id, categoryJson);
                // Saving a document whose id already exists replaces the stored document, which is
                // how an edit overwrites the category.
                this.ProductCategoryCollection.Save(categoryDocument);

                // The grid is refreshed before the modal closes. If any step throws, the rest of
                // the try block is skipped, so the modal stays open and the error toast is shown
                // instead.
                await DefaultGrid.Refresh();
                await this.CloseModal("kt_modal_category");
                await ShowToast(Data.Constants.ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception ex)
            {
                await ShowToast(Data.Constants.ToastLevel.Error, "Error", "An erro as occured");
            }
        }


        /// <summary>
        /// The document is fetched by the record's id and deleted only if found; the success toast
        /// appears after confirmation even when no document existed.
        /// </summary>
        private async Task DeleteRecord(ALLALIO.RCLComponent.Data.Models.ProductCategory record)
        {
            try
            {
                if (await ConfirmDeleteDialog(record.Name))
                {
                    var doc = this.ProductCategoryCollection.GetDocument(record.Id);
                    if (doc is not null)
                    {
                        this.ProductCategoryCollection.Delete(doc);
                    }
                    record = null;
                    await ShowToast(Data.Constants.ToastLevel.Success, "Success", "Record Deleted");
                }
            }
            catch (Exception ex)
            {
                await ShowToast(Data.Constants.ToastLevel.Error, "Error", "An erro as occured");
            }
        }

        /// <summary>
        /// Runs on each keystroke in the search box and passes the text to the grid's search; a
        /// non-string value becomes null.
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            DefaultGrid.SearchAsync(args.Value as string);
        }


        /// <summary>
        /// The list is copied and then re-rendered through InvokeAsync, which runs StateHasChanged
        /// on the component's dispatcher whichever thread the callback arrives on.
        /// </summary>
        public async void UpdateRecord(IList<ALLALIO.RCLComponent.Data.Models.ProductCategory> items)
        {
            // Update the displayed data
            this.ProductCategories = items.ToList();
            await this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Re-renders the component; the sender and event arguments are ignored.
        /// </summary>
        private async void RealmChanged(object? sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor's diffing can match frames
        /// between renders; they must stay constant and must not be computed at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
            builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Product Categories</h3></div></div>\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card card-flush border-0");

            // Header with the search box and the add button
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-title");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex align-items-center position-relative my-1");
            builder.AddMarkupContent(11, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i>\n");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control form-control-solid w-250px ps-12");
            builder.AddAttribute(15, "placeholder", "Search Category");
            // Binding oninput instead of onchange makes the grid filter as the user types, not
            // only when the box loses focus.
            builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card-toolbar");
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "class", "btn btn-primary");
            // The add button starts from an empty ProductCategory, so the form opens with no id
            // and the default name.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new ALLALIO.RCLComponent.Data.Models.ProductCategory())));
            builder.AddContent(23, "Add Category");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n");

            // Grid with the categories
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "card-body pt-0");
            builder.OpenComponent<SfGrid<ALLALIO.RCLComponent.Data.Models.ProductCategory>>(27);
            // Rebinding the data source on each render is how new query results reach the grid
            // after UpdateRecord calls StateHasChanged.
            builder.AddAttribute(28, "DataSource", ProductCategories);
            builder.AddAttribute(29, "AllowPaging", true);
            builder.AddAttribute(30, "AllowSorting", true);
            builder.AddAttribute(31, "RowHeight", 60d);
            builder.AddAttribute(32, "ChildContent", (RenderFragment)BuildGridColumns);
            // Captures the grid instance so DefaultGrid can later call SearchAsync and Refresh on
            // it.
            builder.AddComponentReferenceCapture(33, grid => DefaultGrid = (SfGrid<ALLALIO.RCLComponent.Data.Models.ProductCategory>)grid);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n");

            // Modal with the add / edit form
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "modal fade");
            // This id is the one OpenModal and CloseModal use; changing it here without changing
            // those calls would stop the modal from opening or closing.
            builder.AddAttribute(37, "id", "kt_modal_category");
            builder.AddAttribute(38, "tabindex", "-1");
            builder.AddAttribute(39, "aria-hidden", "true");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "modal-dialog modal-dialog-centered mw-650px");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "modal-content");
            builder.OpenComponent<EditForm>(44);
            // The form is bound to the current view model object; because AddRecord and EditRecord
            // assign a new object, the form picks up the new model on the next render.
            builder.AddAttribute(45, "Model", (object)model);
            builder.AddAttribute(46, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddAttribute(47, "class", "form");
            builder.AddAttribute(48, "id", "kt_modal_add_form");
            // The EditContext argument is not used; the form body is the same fragment for both
            // add and edit.
            builder.AddAttribute(49, "ChildContent", (RenderFragment<EditContext>)(context => BuildCategoryForm));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Declares the grid's three columns: a hidden id, the name and a template column with the
        /// row actions.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumns>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(2);
                columns.AddAttribute(3, "Field", "Id");
                columns.AddAttribute(4, "HeaderText", "ID");
                columns.AddAttribute(5, "Visible", false);
                // The hidden Id column is the primary key, so the grid identifies rows by Id, not
                // by position.
                columns.AddAttribute(6, "IsPrimaryKey", true);
                columns.CloseComponent();
                columns.AddMarkupContent(7, "\n");

                columns.OpenComponent<GridColumn>(8);
                columns.AddAttribute(9, "Field", "Name");
                columns.AddAttribute(10, "HeaderText", "CATEGORY");
                columns.AddAttribute(11, "Width", "200");
                columns.CloseComponent();
                columns.AddMarkupContent(12, "\n");

                columns.OpenComponent<GridColumn>(13);
                columns.AddAttribute(14, "HeaderText", "ACTIONS");
                columns.AddAttribute(15, "Width", "70");
                columns.AddAttribute(16, "TextAlign", TextAlign.Center);
                columns.AddAttribute(17, "Template", (RenderFragment<object>)BuildActionButtons);
                columns.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The grid supplies the row as an object; the as-cast yields null if it is not a
        /// ProductCategory. Each button's closure captures that row's record, so edit and delete
        /// act on the clicked row.
        /// </summary>
        private RenderFragment BuildActionButtons(object context) => builder =>
        {
            var record = context as ALLALIO.RCLComponent.Data.Models.ProductCategory;

            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
            builder.AddMarkupContent(3, "<i class=\"ki-duotone ki-pencil\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i>");
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n");

            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
            builder.AddMarkupContent(8, "<i class=\"ki-duotone ki-trash fs-3\"><span class=\"path1\"></span>\n<span class=\"path2\"></span>\n<span class=\"path3\"></span>\n<span class=\"path4\"></span>\n<span class=\"path5\"></span></i>");
            builder.CloseElement();
        };

        /// <summary>
        /// Form body rendered inside the EditForm: validator, header with a Bootstrap dismiss
        /// control, the name field and a footer with reset and submit buttons.
        /// </summary>
        private void BuildCategoryForm(RenderTreeBuilder builder)
        {
            // Enables data-annotation validation of the view model, which decides whether
            // OnValidSubmit is called.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\n");
            builder.AddMarkupContent(2, "<div class=\"modal-header\" id=\"kt_modal_add_header\"><h2 class=\"fw-bold\">Category</h2>\n<div id=\"kt_modal_add_category_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i></div></div>\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "modal-body py-10 px-lg-17");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "scroll-y me-n7 px-7");
            builder.AddAttribute(7, "id", "kt_modal_add_customer_scroll");
            builder.AddAttribute(8, "data-kt-scroll", "true");
            builder.AddAttribute(9, "data-kt-scroll-activate", "{default: false, lg: true}");
            builder.AddAttribute(10, "data-kt-scroll-max-height", "auto");
            builder.AddAttribute(11, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
            builder.AddAttribute(12, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
            builder.AddAttribute(13, "data-kt-scroll-offset", "300px");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "fv-row mb-7");
            builder.AddMarkupContent(16, "<label class=\"required fs-6 fw-semibold mb-2\">Category Name</label>\n");
            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "type", "text");
            builder.AddAttribute(19, "class", "form-control form-control-solid");
            builder.AddAttribute(20, "placeholder", "");
            builder.AddAttribute(21, "value", BindConverter.FormatValue(model.Name));
            // The onchange binder writes model.Name when the input commits its value, not on every
            // keystroke; the current name is passed as the existing value for the binder.
            builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => model.Name = value, model.Name));
            // Tells the renderer that the value attribute is updated by the binder, so a later
            // render does not overwrite what the user typed.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(23, "\n");
            builder.OpenComponent<ValidationMessage<string>>(24);
            // Shows validation messages for model.Name only; the lambda must point at the same
            // field the input binds to.
            builder.AddAttribute(25, "For", (Expression<Func<string>>)(() => model.Name));
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\n");
            builder.AddMarkupContent(27, "<div class=\"text-muted fs-7\">A category name is required and recommended to be unique.</div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n");

            // The submit button submits the surrounding EditForm, which runs validation and then
            // OnValidSubmit; the reset button has no handler here.
            builder.AddMarkupContent(29, "<div class=\"modal-footer flex-center\"><button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button>\n<button type=\"submit\" id=\"kt_modal_add_customer_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span>\n<span class=\"indicator-progress\">\nPlease wait...\n<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
        }
    }
}
