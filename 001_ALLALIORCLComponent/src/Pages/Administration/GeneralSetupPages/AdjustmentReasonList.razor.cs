/*
 * Manages the list of inventory adjustment reasons kept in a Couchbase Lite collection named
 * "adjustmentReason". On initialization the page opens the collection, starts replication for it
 * and registers a live query whose results arrive in UpdateRecord and feed the grid. Add and Edit
 * fill the shared view model and open the "kt_modal_reason" dialog, whose form writes the document
 * back in OnValidSubmit. Delete removes the document after confirmation. The whole page, including
 * grid, search box and modal form, is built by hand in BuildRenderTree.
 */
using System.Linq.Expressions;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Syncfusion.Blazor.Grids;
using ALLALIO.RCLComponent.Shared;
using Action = System.Action;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;

[Layout(typeof(SettingsLayout))]
[Authorize(Roles = "Admin")]
[Authorize]
public class AdjustmentReasonList : PageBase
{
	/// <summary>
	/// Collection name passed to CouchbaseService; the same collection object is replicated,
	/// queried and written, so all three stay on one data set.
	/// </summary>
	private readonly string collectionName = "adjustmentReason";
	private AdjustmentReason AdjustmentReason { get; set; } = new();
	private SfGrid<AdjustmentReason> DefaultGrid;
	private IList<AdjustmentReason> AdjustmentReasons { get; set; } = new List<AdjustmentReason>();
	
	/// <summary>
	/// Form state shared by AddRecord, EditRecord, the EditForm and OnValidSubmit; replacing this
	/// object makes the next render bind the form to fresh values.
	/// </summary>
	private AdjustmentReasonVM model = new();

	private Couchbase.Lite.Collection AdjustmentReasonCollection { get; set; }

	/// <summary>
	/// The synchronous service calls run through Task.Run so they are off the render thread. Order
	/// matters: the collection must exist before replication starts and before the query's data
	/// source is built.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		Database = await Task.Run(() => CouchbaseService.GetDatabase());
		AdjustmentReasonCollection = await Task.Run(()=>CouchbaseService.GetCollection(collectionName));
		await Task.Run(()=>CouchbaseService.StartReplication(new List<Collection>
		{
			AdjustmentReasonCollection
		}));

		// Rows come back sorted by id ascending; the grid can re-sort them since AllowSorting is
		// on.
		var query = QueryBuilder
			.Select(SelectResult.Property("id"), 
				SelectResult.Property("reason"), 
				SelectResult.Property("type"))
			.From(DataSource.Collection(AdjustmentReasonCollection))
			.OrderBy(Ordering.Property("id").Ascending());

		// UpdateRecord receives each result set of the live query, so later saves and deletes
		// reach the grid through this callback rather than through direct list edits.
		await CouchbaseService.GetLiveQueryAsync<AdjustmentReason>(query,UpdateRecord);
	}

	/// <summary>
	/// Leaves Id null in the view model, which tells OnValidSubmit to create a new document id.
	/// </summary>
	public async Task AddRecord(AdjustmentReason record)
    {
        model = new AdjustmentReasonVM() { Reason = record.Reason};

        await OpenModal("kt_modal_reason");
	}

    /// <summary>
    /// Carrying the existing Id makes OnValidSubmit save under the same document id, replacing the
    /// stored reason instead of adding a new one.
    /// </summary>
    public async Task EditRecord(AdjustmentReason record)
    {
	    model = new AdjustmentReasonVM() { Id = record.Id.ToString(), Reason = record.Reason };

        await OpenModal("kt_modal_reason");
	}

    /// <summary>
    /// Runs only after DataAnnotations validation of the model succeeds; any exception while saving
    /// or refreshing is reported as an error toast and the modal stays open.
    /// </summary>
    private async Task OnValidSubmit()
    {
	    try
	    {
		    // A null Id gets Guid.NewGuid().ToString("N"), a 32-character hex string without
		    // hyphens, e.g. "3f2b…9c1a" instead of the hyphenated form.
		    var adjustmentReason = new AdjustmentReason()
		    {
				Id = model.Id ?? Guid.NewGuid().ToString("N"), 
				Reason = model.Reason,
				
		    };
		    var adjustmentJson = adjustmentReason.ToJson();
		    // The document id is the record id, so saving with an id that already exists
		    // overwrites that document.
		    var doc = new MutableDocument(adjustmentReason.Id, adjustmentJson);
		    AdjustmentReasonCollection.Save(doc);

			// Refresh happens before the modal closes and the success toast shows; DefaultGrid
			// must already be captured by the first render for this call to work.
			await DefaultGrid.Refresh();
			await CloseModal("kt_modal_reason");
			await ShowToast(ToastLevel.Success, "Success", "Record Updates");

		}
	    catch (Exception e)
	    {
		    await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
	    }

	}

    private async Task DeleteRecord(AdjustmentReason record)
    {
	    try
	    {
		    // Nothing is touched unless the user confirms the dialog, which shows the record's
		    // reason text.
		    if (await ConfirmDeleteDialog(record.Reason))
		    {

				// The document is looked up by the grid row's id; if it is already gone, no delete
				// is attempted and the success toast still shows.
				var rec = AdjustmentReasonCollection.GetDocument(record.Id);
			    if (rec != null) AdjustmentReasonCollection.Delete(rec);
			    // Clears only the local parameter; the grid's list changes only when the live
			    // query calls UpdateRecord.
			    record = null;

			    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
		    }
		}
	    catch (Exception e)
	    {
		    await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
	    }
		
	}

	/// <summary>
	/// Called on every keystroke; the typed text is cast to string and passed to the grid's own
	/// search, which relies on DefaultGrid having been captured during rendering.
	/// </summary>
	public void OnInput(ChangeEventArgs args)
	{
		DefaultGrid.SearchAsync((string)args.Value);
	}

	/// <summary>
	/// Called from the live query, which may not be on the renderer's thread, so the re-render is
	/// dispatched through InvokeAsync. The incoming list is copied with ToList before the grid is
	/// given it.
	/// </summary>
	public async void UpdateRecord(IList<AdjustmentReason> items)
	{
		AdjustmentReasons = items.ToList();
		await InvokeAsync(StateHasChanged);
	}

	private async void RealmChanged(object sender, EventArgs eventArgs)
	{
		StateHasChanged();
	}

	/// <summary>
	/// Sequence numbers are fixed per source position so Blazor can diff renders; gaps in the
	/// numbering are harmless as long as each position keeps its number.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
		builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Inventory Adjustment Reasons</h3></div></div>");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "card card-flush border-0");

		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "card-title");
		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "d-flex align-items-center position-relative my-1");
		builder.AddMarkupContent(11, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span>\r\n\t\t\t\t\t<span class=\"path2\"></span></i>");
		builder.OpenElement(12, "input");
		builder.AddAttribute(13, "type", "text");
		builder.AddAttribute(14, "class", "form-control form-control-solid w-250px ps-12");
		builder.AddAttribute(15, "placeholder", "Search...");
		builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(18, "div");
		builder.AddAttribute(19, "class", "card-toolbar");
		builder.OpenElement(20, "button");
		builder.AddAttribute(21, "class", "btn btn-primary");
		// A blank AdjustmentReason is passed, so the form opens with an empty reason and no id.
		builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new AdjustmentReason())));
		builder.AddContent(23, "Add Reason");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(25, "div");
		builder.AddAttribute(26, "class", "card-body pt-0");
		// The grid reads AdjustmentReasons on each render, so a new list from UpdateRecord shows
		// once StateHasChanged runs.
		builder.OpenComponent<SfGrid<AdjustmentReason>>(27);
		builder.AddAttribute(28, "DataSource", AdjustmentReasons);
		builder.AddAttribute(29, "AllowPaging", true);
		builder.AddAttribute(30, "AllowSorting", true);
		builder.AddAttribute(31, "RowHeight", 60d);
		builder.AddAttribute(32, "ChildContent", (RenderFragment)(gridBuilder =>
		{
			gridBuilder.OpenComponent<GridColumns>(33);
			gridBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(columnsBuilder =>
			{
				// The hidden Id column is the primary key, which lets the grid identify rows by
				// document id.
				columnsBuilder.OpenComponent<GridColumn>(35);
				columnsBuilder.AddAttribute(36, "Field", "Id");
				columnsBuilder.AddAttribute(37, "HeaderText", "ID");
				columnsBuilder.AddAttribute(38, "Visible", false);
				columnsBuilder.AddAttribute(39, "IsPrimaryKey", true);
				columnsBuilder.CloseComponent();

				columnsBuilder.OpenComponent<GridColumn>(41);
				columnsBuilder.AddAttribute(42, "Field", "Reason");
				columnsBuilder.AddAttribute(43, "HeaderText", "REASON");
				columnsBuilder.AddAttribute(44, "Width", "200");
				columnsBuilder.CloseComponent();

				columnsBuilder.OpenComponent<GridColumn>(46);
				columnsBuilder.AddAttribute(47, "HeaderText", "ACTIONS");
				columnsBuilder.AddAttribute(48, "Width", "70");
				columnsBuilder.AddAttribute(49, "TextAlign", TextAlign.Center);
				// Each row's context is cast to AdjustmentReason, and the edit and delete lambdas
				// capture that row's record, so each button acts on its own row.
				columnsBuilder.AddAttribute(50, "Template", (RenderFragment<object>)(context => templateBuilder =>
				{
					var record = context as AdjustmentReason;
					templateBuilder.OpenElement(51, "button");
					templateBuilder.AddAttribute(52, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
					templateBuilder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
					templateBuilder.AddMarkupContent(54, "<i class=\"ki-duotone ki-pencil\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i>");
					templateBuilder.CloseElement();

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
		// Stores the grid instance used by OnInput and OnValidSubmit; the capture is added after
		// the component's attributes, as the render tree builder requires.
		builder.AddComponentReferenceCapture(60, reference => DefaultGrid = (SfGrid<AdjustmentReason>)reference);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(62, "div");
		builder.AddAttribute(63, "class", "modal fade");
		// This id is the string AddRecord, EditRecord and OnValidSubmit pass to OpenModal and
		// CloseModal; both must match for the dialog to open and close.
		builder.AddAttribute(64, "id", "kt_modal_reason");
		builder.AddAttribute(65, "tabindex", "-1");
		builder.AddAttribute(66, "aria-hidden", "true");
		builder.OpenElement(67, "div");
		builder.AddAttribute(68, "class", "modal-dialog modal-dialog-centered mw-650px");
		builder.OpenElement(69, "div");
		builder.AddAttribute(70, "class", "modal-content");

		builder.OpenComponent<EditForm>(71);
		// The form binds to whatever object model points to at render time, so after AddRecord or
		// EditRecord replace it the form shows the new values.
		builder.AddAttribute(72, "Model", model);
		builder.AddAttribute(73, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
		builder.AddAttribute(74, "class", "form");
		builder.AddAttribute(75, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
		{
			formBuilder.OpenComponent<DataAnnotationsValidator>(76);
			formBuilder.CloseComponent();

			formBuilder.AddMarkupContent(78, "<div class=\"modal-header\" id=\"kt_modal_add_header\"><h2 class=\"fw-bold\">Reason</h2>\r\n\t\t\t\t\t<div id=\"kt_modal_add_category_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t<span class=\"path2\"></span></i></div></div>");

			formBuilder.OpenElement(79, "div");
			formBuilder.AddAttribute(80, "class", "modal-body py-10 px-lg-17");
			formBuilder.OpenElement(81, "div");
			formBuilder.AddAttribute(82, "class", "scroll-y me-n7 px-7");
			formBuilder.AddAttribute(83, "id", "kt_modal_add_customer_scroll");
			formBuilder.AddAttribute(84, "data-kt-scroll", "true");
			formBuilder.AddAttribute(85, "data-kt-scroll-activate", "{default: false, lg: true}");
			formBuilder.AddAttribute(86, "data-kt-scroll-max-height", "auto");
			formBuilder.AddAttribute(87, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
			formBuilder.AddAttribute(88, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
			formBuilder.AddAttribute(89, "data-kt-scroll-offset", "300px");
			formBuilder.OpenElement(90, "div");
			formBuilder.AddAttribute(91, "class", "fv-row mb-7");
			formBuilder.AddMarkupContent(92, "<label class=\"required fs-6 fw-semibold mb-2\">Reason</label>");
			formBuilder.OpenElement(93, "input");
			formBuilder.AddAttribute(94, "type", "text");
			formBuilder.AddAttribute(95, "class", "form-control form-control-solid");
			formBuilder.AddAttribute(96, "placeholder", "");
			formBuilder.AddAttribute(97, "value", BindConverter.FormatValue(model.Reason));
			// The binder writes the text into model.Reason on change, and SetUpdatesAttributeName
			// tells the renderer that the browser updates the value attribute, so the input and
			// model stay in step.
			formBuilder.AddAttribute(98, "onchange", EventCallback.Factory.CreateBinder(this, value => model.Reason = value, model.Reason));
			formBuilder.SetUpdatesAttributeName("value");
			formBuilder.CloseElement();
			// Shows the DataAnnotations errors for model.Reason that block OnValidSubmit when
			// validation fails.
			formBuilder.OpenComponent<ValidationMessage<string>>(100);
			formBuilder.AddAttribute(101, "For", (Expression<Func<string>>)(() => model.Reason));
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(103, "<div class=\"text-muted fs-7\">A reason is required and recommended to be unique.</div>");
			formBuilder.CloseElement();
			formBuilder.CloseElement();
			formBuilder.CloseElement();

			// The submit button in this markup submits the EditForm, which runs validation and
			// then OnValidSubmit.
			formBuilder.AddMarkupContent(105, "<div class=\"modal-footer flex-center\"><button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button>\r\n\t\t\t\t\t<button type=\"submit\" id=\"kt_modal_add_reason\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span>\r\n\t\t\t\t\t\t<span class=\"indicator-progress\">\r\n\t\t\t\t\t\t\tPlease wait...\r\n\t\t\t\t\t\t\t<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
		}));
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}
}
