/*
 * Provides an admin page for listing, adding, editing and deleting product prices stored as
 * documents in a Couchbase Lite collection. On initialization it opens the database and the price
 * collection, starts replication, and registers a live query that hands result rows to
 * UpdateRecord, which replaces ProductPrices and triggers a re-render. BuildRenderTree builds the
 * markup by hand: a search box, a grid bound to ProductPrices with edit and delete buttons on each
 * row, and a modal EditForm bound to the shared model field. AddRecord and EditRecord fill model
 * and open the modal, OnValidSubmit turns model into a document and saves it, and DeleteRecord
 * removes a document after confirmation. PriceCollection is assigned in OnInitializedAsync, so
 * saving and deleting depend on initialization having finished first.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AuthorizeAttribute = Microsoft.AspNetCore.Authorization.AuthorizeAttribute;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages
{
    /// <summary>
    /// Users must be authenticated, and the second attribute also requires the Admin role; ASP.NET
    /// Core applies both attributes together.
    /// </summary>
    [Authorize]
[Authorize(Roles= "Admin")]
	[Layout(typeof(SettingsLayout))]
	public class PriceList : PageBase
	{
		private ProductPrice ProductPrice { get; set; } = new ProductPrice();
		/// <summary>
		/// Assigned by the component reference capture in BuildRenderTree, so it stays null until
		/// the grid has rendered once; OnInput and OnValidSubmit call it without a null check.
		/// </summary>
		private SfGrid<ProductPrice>? DefaultGrid;
		/// <summary>
		/// Holds both the form's bound values and the source for a save. AddRecord and EditRecord
		/// replace the whole instance, and a null Id marks a new record.
		/// </summary>
		ProductPriceVM model = new ProductPriceVM();
		
		/// <summary>
		/// The collection name passed to GetCollection; documents saved and deleted here all live
		/// in this collection.
		/// </summary>
		string collectionName = "productPrice";

        /// <summary>
        /// The grid's DataSource. It is null until the live query first reports, and after that it
        /// is replaced by a fresh list on each update.
        /// </summary>
        private IList<ProductPrice> ProductPrices { get; set; }

        public Syncfusion.Blazor.Data.Query StateQuery { get; set; }

        /// <summary>
        /// The order matters here: the collection must be fetched before replication and the live
        /// query are set up, because both take PriceCollection. The synchronous service calls are
        /// wrapped in Task.Run so they run off the calling thread.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
			Database =  await Task.Run(() => CouchbaseService.GetDatabase());
     
            PriceCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>() { PriceCollection }));

            // Selects four properties from the price collection, sorted by id in ascending order,
            // so grid rows come in key order unless the user sorts them.
            var d = QueryBuilder
                    .Select(
                        SelectResult.Property("id"),
                        SelectResult.Property("price"),
                        SelectResult.Property("description"),
					    SelectResult.Property("type")

                       )
                    .From(DataSource.Collection(PriceCollection))
					.OrderBy(
							 Ordering.Property("id").Ascending()
							);

            // UpdateRecord is passed as the callback, and its parameter is an IList<ProductPrice>,
            // which matches the generic argument here.
            await CouchbaseService.GetLiveQueryAsync<ProductPrice>(d, UpdateRecord);

            await base.OnInitializedAsync();
        }

        private Collection PriceCollection { get; set; }

        /// <summary>
        /// Copies only the price and description, so Id stays null and OnValidSubmit will create a
        /// new key. The Add New button passes an empty ProductPrice, so the form opens with default
        /// values.
        /// </summary>
        public async Task AddRecord(ProductPrice record)
        {
            model = new ProductPriceVM
            {
                Price = record.Price,
                Description = record.Description
            };

            await OpenModal("kt_modal_add_price");
            
        }

        /// <summary>
        /// Keeps the record's Id so that the save in OnValidSubmit reuses the same document id
        /// instead of creating a new entry.
        /// </summary>
        public async Task EditRecord(ProductPrice record)
        {
            model = new ProductPriceVM
            {
                Id= record.Id.ToString(),
                Price = record.Price,
                Description = record.Description
            };
            await OpenModal("kt_modal_add_price");
        }

        /// <summary>
        /// EditForm invokes this only after DataAnnotationsValidator finds no errors on model.
        /// </summary>
        private async Task OnValidSubmit()
        {
            try
            {

                // A new record gets a GUID in "N" format, which is 32 hex digits with no hyphens.
                // An edited record keeps its existing id.
                string id = model.Id ?? Guid.NewGuid().ToString("N");


                ProductPrice newRecord = new ProductPrice
                {
                    Id = id,
                    Price = model.Price,
                    Description = model.Description,
                };
                var d = newRecord.ToJson();
                // The document id equals the record Id. Under Couchbase Lite's default
                // last-write-wins handling, saving an edit therefore replaces the stored document
                // rather than adding a second one.
                var price = new MutableDocument(newRecord.Id, d);

                PriceCollection.Save(price);
 
                // The grid is redrawn after the save. The closing and success toast that follow
                // run only if the save and refresh did not throw.
                await DefaultGrid.Refresh(false);

                // The modal closes only on the success path. Any exception skips this step, leaves
                // the modal open, and shows the error toast instead.
                await CloseModal("kt_modal_add_price");
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }


        /// <summary>
        /// A deletion needs the user's confirmation, and the dialog shows the record's price as
        /// text. Declining does nothing and shows no toast.
        /// </summary>
        private async Task DeleteRecord(ProductPrice record)
        {
            try
            {
				bool confirmDelete = await ConfirmDeleteDialog(record.Price.ToString());

				if (confirmDelete)
				{
					// GetDocument returns null when no document has this id, for example if it was
					// already removed. That case skips the delete but still reports success.
					Document document = PriceCollection.GetDocument(record.Id);
					if(document is not null)
					{

						PriceCollection.Delete(document);

					}
					record = null;
					await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
				}
			}
            catch (Exception ex)
            {

                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");

            }



        }


		/// <summary>
		/// Each input event sends the current text straight to the grid's search. The returned task
		/// is not awaited, so this handler finishes before the search does.
		/// </summary>
		public void OnInput(ChangeEventArgs args)
        {
            DefaultGrid.SearchAsync((string)args.Value);
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
        }

        /// <summary>
        /// This is async void because it serves as a plain callback. ToList gives the grid a new
        /// list reference, and InvokeAsync moves StateHasChanged onto the renderer's context, since
        /// the callback may arrive on another thread.
        /// </summary>
        public async void UpdateRecord(IList<ProductPrice> items)
        {
            ProductPrices = items.ToList();
            await InvokeAsync(StateHasChanged);
        }

        private async void RealmChanged(object sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }

        /// <summary>
        /// This is hand-written render logic. The sequence numbers are fixed constants that the
        /// diffing algorithm uses to match nodes between renders, so each must stay unique and in
        /// source order. A new node needs its own number rather than a reused one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
            builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Price List</h3></div></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card card-flush border-0");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-title");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex align-items-center position-relative my-1");
            builder.AddMarkupContent(11, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control form-control-solid w-250px ps-12");
            builder.AddAttribute(15, "placeholder", "Search...");
            // Binds input, not change, so the search reruns on every keystroke instead of when the
            // box loses focus.
            builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-toolbar");
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn btn-primary");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new ProductPrice())));
            builder.AddContent(22, "Add New");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card-body pt-0");
            // The grid pages and sorts the in-memory ProductPrices list. Search text from OnInput
            // filters that same list.
            builder.OpenComponent<SfGrid<ProductPrice>>(25);
            builder.AddComponentParameter(26, "DataSource", ProductPrices);
            builder.AddComponentParameter(27, "AllowPaging", true);
            builder.AddComponentParameter(28, "AllowSorting", true);
            builder.AddComponentParameter(29, "RowHeight", 60d);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(31);
                gridBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(33);
                    // The hidden Id column is the grid's primary key, which identifies rows for
                    // the grid even though it is never shown.
                    columnsBuilder.AddComponentParameter(34, "Field", "Id");
                    columnsBuilder.AddComponentParameter(35, "HeaderText", "ID");
                    columnsBuilder.AddComponentParameter(36, "Visible", false);
                    columnsBuilder.AddComponentParameter(37, "IsPrimaryKey", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(38);
                    columnsBuilder.AddComponentParameter(39, "Field", "Price");
                    columnsBuilder.AddComponentParameter(40, "HeaderText", "PRICE");
                    // C2 formats the value as currency with two decimals in the current culture,
                    // so 12.5 appears as $12.50 under en-US.
                    columnsBuilder.AddComponentParameter(41, "Format", "C2");
                    columnsBuilder.AddComponentParameter(42, "Width", "150");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(43);
                    columnsBuilder.AddComponentParameter(44, "Field", "Description");
                    columnsBuilder.AddComponentParameter(45, "HeaderText", "DESCRIPTION");
                    columnsBuilder.AddComponentParameter(46, "Width", "200");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(47);
                    columnsBuilder.AddComponentParameter(48, "HeaderText", "ACTIONS");
                    columnsBuilder.AddComponentParameter(49, "Width", "70");
                    columnsBuilder.AddComponentParameter(50, "TextAlign", TextAlign.Center);
                    // The grid passes each row as an object, and the as-cast turns it back into a
                    // ProductPrice. Each button lambda captures its own row's record.
                    columnsBuilder.AddAttribute(51, "Template", (RenderFragment<object>)(context => templateBuilder =>
                    {
                        var record = context as ProductPrice;

                        templateBuilder.OpenElement(52, "button");
                        templateBuilder.AddAttribute(53, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
                        templateBuilder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
                        templateBuilder.AddMarkupContent(55, "<i class=\"ki-duotone ki-pencil\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
                        templateBuilder.CloseElement();

                        templateBuilder.OpenElement(56, "button");
                        templateBuilder.AddAttribute(57, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
                        templateBuilder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
                        templateBuilder.AddMarkupContent(59, "<i class=\"ki-duotone ki-trash fs-3\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span><span class=\"path5\"></span></i>");
                        templateBuilder.CloseElement();
                    }));
                    columnsBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // The capture is added inside the grid component before it closes, so DefaultGrid
            // points at this grid instance after render.
            builder.AddComponentReferenceCapture(60, grid => DefaultGrid = (SfGrid<ProductPrice>)grid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // This element id is the one passed to OpenModal and CloseModal, so changing it
            // requires changing both calls.
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "modal fade");
            builder.AddAttribute(63, "id", "kt_modal_add_price");
            builder.AddAttribute(64, "tabindex", "-1");
            builder.AddAttribute(65, "aria-hidden", "true");
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "modal-dialog modal-dialog-centered mw-650px");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "modal-content");

            builder.OpenComponent<EditForm>(70);
            // Because AddRecord and EditRecord assign a new model object, the next render hands
            // EditForm a different Model, which gives it a fresh EditContext and clears old
            // validation messages.
            builder.AddComponentParameter(71, "Model", model);
            builder.AddComponentParameter(72, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddComponentParameter(73, "class", "form");
            builder.AddComponentParameter(74, "id", "kt_modal_add_form");
            builder.AddAttribute(75, "ChildContent", (RenderFragment<EditContext>)(editContext => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(76);
                formBuilder.CloseComponent();

                formBuilder.AddMarkupContent(77, "<div class=\"modal-header\" id=\"kt_modal_add_header\"><h2 class=\"fw-bold\">Product Price</h2>"
                    + "<div id=\"kt_modal_add_category_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\">"
                    + "<i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div></div>");

                formBuilder.OpenElement(78, "div");
                formBuilder.AddAttribute(79, "class", "modal-body py-10 px-lg-17");
                formBuilder.OpenElement(80, "div");
                formBuilder.AddAttribute(81, "class", "scroll-y me-n7 px-7");
                formBuilder.AddAttribute(82, "id", "kt_modal_add_customer_scroll");
                formBuilder.AddAttribute(83, "data-kt-scroll", "true");
                formBuilder.AddAttribute(84, "data-kt-scroll-activate", "{default: false, lg: true}");
                formBuilder.AddAttribute(85, "data-kt-scroll-max-height", "auto");
                formBuilder.AddAttribute(86, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
                formBuilder.AddAttribute(87, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
                formBuilder.AddAttribute(88, "data-kt-scroll-offset", "300px");

                formBuilder.OpenElement(89, "div");
                formBuilder.AddAttribute(90, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(91, "<label class=\"required fs-6 fw-semibold mb-2\">Price</label>");
                formBuilder.OpenComponent<SfNumericTextBox<double>>(92);
                formBuilder.AddComponentParameter(93, "class", "form-control form-control-solid");
                formBuilder.AddComponentParameter(94, "Placeholder", "");
                formBuilder.AddComponentParameter(95, "Format", "C2");
                formBuilder.AddComponentParameter(96, "ShowSpinButton", false);
                // Value, ValueChanged and ValueExpression together make up a two-way binding.
                // ValueExpression lets the validator and ValidationMessage find the Price field on
                // model.
                formBuilder.AddComponentParameter(97, "Value", model.Price);
                formBuilder.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<double>(this, value => model.Price = value));
                formBuilder.AddComponentParameter(99, "ValueExpression", (Expression<Func<double>>)(() => model.Price));
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationMessage<double>>(100);
                formBuilder.AddComponentParameter(101, "For", (Expression<Func<double>>)(() => model.Price));
                formBuilder.CloseComponent();
                // This hint text is static markup. Nothing in this page checks that prices are
                // unique.
                formBuilder.AddMarkupContent(102, "<div class=\"text-muted fs-7\">A field is required and recommended to be unique.</div>");
                formBuilder.CloseElement();

                formBuilder.OpenElement(103, "div");
                formBuilder.AddAttribute(104, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(105, "<label class=\"fs-6 fw-semibold mb-2\">Description</label>");
                formBuilder.OpenElement(106, "input");
                formBuilder.AddAttribute(107, "type", "text");
                formBuilder.AddAttribute(108, "class", "form-control form-control-solid");
                // This is a manual equivalent of binding on change: model.Description updates when
                // the input loses focus, not on each keystroke. SetUpdatesAttributeName tells the
                // renderer that the event changes the value attribute.
                formBuilder.AddAttribute(109, "value", BindConverter.FormatValue(model.Description));
                formBuilder.AddAttribute(110, "onchange", EventCallback.Factory.CreateBinder(this, value => model.Description = value, model.Description));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();
                formBuilder.OpenComponent<ValidationMessage<string>>(111);
                formBuilder.AddComponentParameter(112, "For", (Expression<Func<string>>)(() => model.Description));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.CloseElement();
                formBuilder.CloseElement();

                // The submit button triggers EditForm validation and then OnValidSubmit. Discard
                // is a plain HTML reset button, so it never touches model.
                formBuilder.AddMarkupContent(113, "<div class=\"modal-footer flex-center\">"
                    + "<button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button>"
                    + "<button type=\"submit\" id=\"kt_modal_add_customer_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span>"
                    + "<span class=\"indicator-progress\">Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // A page-level style that sets the font size of every Syncfusion grid header cell.
            builder.AddMarkupContent(114, "<style>\r\n\t.e-grid .e-headercell {\r\n\t\tfont-size:14px\r\n\t}\r\n</style>");
        }

    }
}
