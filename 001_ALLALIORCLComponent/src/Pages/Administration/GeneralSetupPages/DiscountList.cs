/*
 * Admin settings page that lists discount records from a Couchbase Lite collection in a Syncfusion
 * grid and edits them in a modal form. On init it gets the database and the "discount" collection,
 * starts replication for that collection, and registers a live query with UpdateRecord as its
 * callback, which replaces Discounts and re-renders. The Add and Edit buttons copy a Discount into
 * the shared model field and open the modal. On a valid submit, OnValidSubmit saves a document
 * keyed by the model's Id, or by a new GUID, then refreshes the grid and closes the modal. Delete
 * asks for confirmation and removes the document by id.
 */
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using Couchbase.Lite;
using Syncfusion.Blazor.Grids;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Couchbase.Lite.Query;
using System.Collections.Generic;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages
{
	/// <summary>
	/// Rendered inside the settings layout and limited to authenticated users in the Admin role.
	/// </summary>
	[Layout(typeof(Shared.SettingsLayout))]
	[Authorize]
	[Authorize(Roles = "Admin")]
	public class DiscountList: PageBase
	{
		Discount Discount { get; set; } = new Discount();
		/// <summary>
		/// Grid data source, replaced wholesale by UpdateRecord on every live query result; null
		/// until the first callback arrives.
		/// </summary>
		private IList<Discount> Discounts { get; set; }
		/// <summary>
		/// Assigned in OnInitializedAsync; later handlers dereference it with ! and assume
		/// initialization has finished.
		/// </summary>
		private Collection? DiscountCollection { get; set; }
		/// <summary>
		/// Shared by AddRecord, EditRecord and the EditForm; each open assigns a fresh instance, so
		/// the form binds to a new object on the next render.
		/// </summary>
		private DiscountModel model = new();
		string collectionName = "discount";
		/// <summary>
		/// Order matters: the collection must be fetched before replication and the query, since
		/// both take it as an argument.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			// Task.Run moves the synchronous service calls onto the thread pool; the result goes
			// to the inherited Database member.
			Database = await Task.Run(() => CouchbaseService.GetDatabase());
			// The ! only silences the nullability warning; a null collection is not checked here.
			DiscountCollection = await Task.Run(()=> CouchbaseService.GetCollection(collectionName)!);
			await Task.Run(()=> CouchbaseService.StartReplication(new List<Collection> {DiscountCollection}));
			// Selects six document properties sorted by id ascending; the property names must
			// match the keys in the stored documents for the Discount mapping to fill them.
			var query = QueryBuilder
					.Select(
						SelectResult.Property("id"),
						SelectResult.Property("qty"),
						SelectResult.Property("percentage"),
						SelectResult.Property("discountValue"),
						SelectResult.Property("default"),
						SelectResult.Property("type"))
					.From(DataSource.Collection(DiscountCollection))
					.OrderBy(Ordering.Property("id").Ascending());
			await CouchbaseService.GetLiveQueryAsync<Discount>(query, UpdateRecord);
		}
		/// <summary>
		/// Form model for the modal. Required on the int and double properties never fails, because
		/// value types are never null, so 0 is accepted; only Default can fail, when it is null or
		/// empty.
		/// </summary>
		public class DiscountModel
		{

			/// <summary>
			/// Null for a new record; OnValidSubmit then generates the document id.
			/// </summary>
			public string? Id { get; set; }
			[Required]
			public int Qty { get; set; }
			[Required]
			public double Percentage { get; set; }
			[Required]
			public double DiscountValue { get; set; }
			[Required]
			public string Default { get; set; }

		}
		/// <summary>
		/// Copies the field values but not Id, so model.Id stays null and the submit creates a new
		/// document. The Add button passes a new Discount, so the form starts from that type's
		/// defaults.
		/// </summary>
		public async Task AddRecord(Discount record)
		{
			model = new DiscountModel
			{
				Qty = record.Qty,
				Percentage = record.Percentage,
				DiscountValue = record.DiscountValue,
				Default = record.Default,
			};
			await OpenModal("kt_modal_add_discount");
		}

		/// <summary>
		/// Keeps the record's Id, so the save replaces the same document instead of creating a new
		/// one.
		/// </summary>
		public async Task EditRecord(Discount record)
		{
			model = new DiscountModel
			{
				Id = record.Id.ToString(),
				Qty = record.Qty,
				Percentage = record.Percentage,
				DiscountValue = record.DiscountValue,
				Default = record.Default
			};
			await OpenModal("kt_modal_add_discount");
		}
		/// <summary>
		/// Filled by the component reference capture in BuildRenderTree; null until the grid has
		/// rendered once.
		/// </summary>
		SfGrid<Discount>? DefaultGrid;
		/// <summary>
		/// Runs only after DataAnnotations validation succeeds. Any exception shows the error toast
		/// and skips CloseModal, so the modal stays open with the user's input.
		/// </summary>
		private async Task OnValidSubmit()
		{
			try
			{
				// A null Id becomes a GUID in "N" format, which is 32 hex digits with no hyphens;
				// an existing Id is reused.
				var rec = new Discount
				{
					Id = model?.Id ?? Guid.NewGuid().ToString("N"),
					Qty = model!.Qty,
					Percentage = model.Percentage,
					DiscountValue = model.DiscountValue,
					Default = model.Default
				};
				var doc = rec.ToJson();
				// Saving a MutableDocument with an existing id replaces that document; with a new
				// id it inserts one.
				var mutableDoc = new MutableDocument(rec.Id, doc);
				DiscountCollection!.Save(mutableDoc);

				// Redraws the grid at once; the Discounts list itself is updated through the live
				// query callback.
				await DefaultGrid!.Refresh(false);
				await CloseModal("kt_modal_add_discount");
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

		/// <summary>
		/// Needs confirmation first. The "P" format multiplies by 100, so a Percentage of 0.15
		/// shows as 15.00 % in en-US.
		/// </summary>
		private async Task DeleteRecord(Discount record)
		{
			try
			{
				if (await ConfirmDeleteDialog($"{record.Percentage:P}") == true)
				{
					// GetDocument returns null when no document has that id, for example one
					// already removed through replication; nothing is deleted then, but the
					// success toast still shows.
					var doc = DiscountCollection!.GetDocument(record.Id);
					if (doc is not null)
						DiscountCollection!.Delete(doc);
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
		/// Sends the typed text to the grid search on every keystroke.
		/// </summary>
		public void OnInput(ChangeEventArgs args)
		{
			DefaultGrid.SearchAsync((string)args.Value);
		}
		private async void RealmChanged(object? sender, EventArgs eventArgs)
		{
			StateHasChanged();
		}
		/// <summary>
		/// Live query callback, which can run off the renderer's thread. ToList copies the items so
		/// the grid holds its own list, and InvokeAsync marshals StateHasChanged onto the
		/// component's dispatcher.
		/// </summary>
		public async void UpdateRecord(IList<Discount> items)
		{
			Discounts = items.ToList();
			await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Hand-built render tree. Each sequence number is a fixed literal per call site that
		/// Blazor's diffing relies on, so when editing keep every number constant and unique within
		/// its builder.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
			builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Discount</h3></div></div>");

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
			builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(17, " ");
			builder.OpenElement(18, "div");
			builder.AddAttribute(19, "class", "card-toolbar");
			builder.OpenElement(20, "button");
			builder.AddAttribute(21, "class", "btn btn-primary");
			// Opens the modal with an empty Discount, which takes the new-record path because no
			// Id is copied.
			builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new Discount())));
			builder.AddContent(23, "Add Discount");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.AddMarkupContent(24, " ");
			builder.OpenElement(25, "div");
			builder.AddAttribute(26, "class", "card-body pt-0");
			builder.OpenComponent<SfGrid<Discount>>(27);
			// Null until the first live query result arrives; the grid then renders with no rows.
			builder.AddAttribute(28, "DataSource", Discounts);
			builder.AddAttribute(29, "AllowPaging", true);
			builder.AddAttribute(30, "AllowSorting", true);
			builder.AddAttribute(31, "RowHeight", 60d);
			builder.AddAttribute(32, "ChildContent", (RenderFragment)(grid =>
			{
				grid.OpenComponent<GridColumns>(33);
				grid.AddAttribute(34, "ChildContent", (RenderFragment)(columns =>
				{
					columns.OpenComponent<GridColumn>(35);
					columns.AddAttribute(36, "Field", "Id");
					columns.AddAttribute(37, "HeaderText", "ID");
					// Hidden but marked as primary key, so the grid identifies rows by Id.
					columns.AddAttribute(38, "Visible", false);
					columns.AddAttribute(39, "IsPrimaryKey", true);
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(41);
					columns.AddAttribute(42, "Field", "Qty");
					columns.AddAttribute(43, "HeaderText", "QTY");
					columns.AddAttribute(44, "Width", "150");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(46);
					columns.AddAttribute(47, "Field", "Percentage");
					columns.AddAttribute(48, "HeaderText", "PERCENTAGE");
					columns.AddAttribute(49, "Width", "150");
					// The % is quoted as a literal, so the value is not multiplied by 100 as the
					// percent specifier would; 12.5 shows as "12.5%".
					columns.AddAttribute(50, "Format", "###.##'%'");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(52);
					columns.AddAttribute(53, "Field", "DiscountValue");
					columns.AddAttribute(54, "HeaderText", "VALUE");
					columns.AddAttribute(55, "Width", "150");
					// Currency with two decimals in the current culture, for example 5 shows as
					// $5.00 in en-US.
					columns.AddAttribute(56, "Format", "c2");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(58);
					columns.AddAttribute(59, "Field", "Default");
					columns.AddAttribute(60, "HeaderText", "DEFAULT");
					columns.AddAttribute(61, "Width", "100");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(63);
					columns.AddAttribute(64, "HeaderText", "ACTIONS");
					columns.AddAttribute(65, "Width", "70");
					columns.AddAttribute(66, "TextAlign", TextAlign.Center);
					// The grid passes each row as object; the cast result is captured by the edit
					// and delete closures for that row.
					columns.AddAttribute(67, "Template", (RenderFragment<object>)(context => cell =>
					{
						var record = context as Discount;
						cell.OpenElement(68, "button");
						cell.AddAttribute(69, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
						cell.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
						cell.AddMarkupContent(71, "<i class=\"ki-duotone ki-pencil\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
						cell.CloseElement();
						cell.OpenElement(73, "button");
						cell.AddAttribute(74, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
						cell.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
						cell.AddMarkupContent(76, "<i class=\"ki-duotone ki-trash fs-3\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span><span class=\"path5\"></span></i>");
						cell.CloseElement();
					}));
					columns.CloseComponent();
				}));
				grid.CloseComponent();
			}));
			// Keeps the grid instance so OnInput and OnValidSubmit can call SearchAsync and
			// Refresh on it.
			builder.AddComponentReferenceCapture(77, reference => DefaultGrid = (SfGrid<Discount>)reference);
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(79, "div");
			builder.AddAttribute(80, "class", "modal fade");
			builder.AddAttribute(81, "id", "kt_modal_add_discount");
			builder.AddAttribute(82, "tabindex", "-1");
			builder.AddAttribute(83, "aria-hidden", "true");
			builder.OpenElement(84, "div");
			builder.AddAttribute(85, "class", "modal-dialog modal-dialog-centered mw-650px");
			builder.OpenElement(86, "div");
			builder.AddAttribute(87, "class", "modal-content");
			builder.OpenComponent<EditForm>(88);
			// Receives whichever model instance AddRecord or EditRecord last assigned.
			builder.AddAttribute(89, "Model", model);
			builder.AddAttribute(90, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
			builder.AddAttribute(91, "class", "form");
			builder.AddAttribute(92, "id", "kt_modal_add_form");
			builder.AddAttribute(93, "ChildContent", (RenderFragment<EditContext>)(context => form =>
			{
				// Enables the Required attributes on DiscountModel; without it OnValidSubmit would
				// fire without those checks.
				form.OpenComponent<DataAnnotationsValidator>(94);
				form.CloseComponent();
				form.AddMarkupContent(96, "<div class=\"modal-header\" id=\"kt_modal_add_header\"><h2 class=\"fw-bold\">Discount</h2><div id=\"kt_modal_add_category_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div></div>");

				form.OpenElement(97, "div");
				form.AddAttribute(98, "class", "modal-body py-10 px-lg-17");
				form.OpenElement(99, "div");
				form.AddAttribute(100, "class", "scroll-y me-n7 px-7");
				form.AddAttribute(101, "id", "kt_modal_add_discount_scroll");
				form.AddAttribute(102, "data-kt-scroll", "true");
				form.AddAttribute(103, "data-kt-scroll-activate", "{default: false, lg: true}");
				form.AddAttribute(104, "data-kt-scroll-max-height", "auto");
				form.AddAttribute(105, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
				form.AddAttribute(106, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
				form.AddAttribute(107, "data-kt-scroll-offset", "300px");

				form.OpenElement(108, "div");
				form.AddAttribute(109, "class", "fv-row mb-7 e-bigger");
				form.AddMarkupContent(110, "<label class=\"required fs-6 fw-semibold mb-2\">Qty</label>");
				form.OpenComponent<SfNumericTextBox<int>>(111);
				form.AddAttribute(112, "Placeholder", "Enter Qty");
				form.AddAttribute(113, "ShowSpinButton", true);
				// Value, ValueChanged and ValueExpression together do by hand what @bind-Value
				// does. ValueExpression lets the validation message find its field.
				form.AddAttribute(114, "Value", model.Qty);
				form.AddAttribute(115, "ValueChanged", EventCallback.Factory.Create<int>(this, value => model.Qty = value));
				form.AddAttribute(116, "ValueExpression", (Expression<Func<int>>)(() => model.Qty));
				form.CloseComponent();
				form.OpenComponent<ValidationMessage<int>>(118);
				form.AddAttribute(119, "For", (Expression<Func<int>>)(() => model.Qty));
				form.CloseComponent();
				form.CloseElement();

				form.OpenElement(121, "div");
				form.AddAttribute(122, "class", "fv-row mb-7");
				form.AddMarkupContent(123, "<label class=\"required fs-6 fw-semibold mb-2\">Percentage</label>");
				form.OpenComponent<SfNumericTextBox<double>>(124);
				form.AddAttribute(125, "Placeholder", "Enter Percentage value");
				form.AddAttribute(126, "ShowSpinButton", false);
				form.AddAttribute(127, "Format", "##.##'%'");
				form.AddAttribute(128, "Value", model.Percentage);
				form.AddAttribute(129, "ValueChanged", EventCallback.Factory.Create<double>(this, value => model.Percentage = value));
				form.AddAttribute(130, "ValueExpression", (Expression<Func<double>>)(() => model.Percentage));
				form.CloseComponent();
				form.OpenComponent<ValidationMessage<double>>(132);
				form.AddAttribute(133, "For", (Expression<Func<double>>)(() => model.Percentage));
				form.CloseComponent();
				form.CloseElement();

				form.OpenElement(135, "div");
				form.AddAttribute(136, "class", "fv-row mb-7");
				form.AddMarkupContent(137, "<label class=\"required fs-6 fw-semibold mb-2\">Value</label>");
				form.OpenComponent<SfNumericTextBox<double>>(138);
				form.AddAttribute(139, "Placeholder", "Enter discount value");
				form.AddAttribute(140, "ShowSpinButton", false);
				form.AddAttribute(141, "Format", "c2");
				form.AddAttribute(142, "Value", model.DiscountValue);
				form.AddAttribute(143, "ValueChanged", EventCallback.Factory.Create<double>(this, value => model.DiscountValue = value));
				form.AddAttribute(144, "ValueExpression", (Expression<Func<double>>)(() => model.DiscountValue));
				form.CloseComponent();
				form.OpenComponent<ValidationMessage<double>>(146);
				form.AddAttribute(147, "For", (Expression<Func<double>>)(() => model.DiscountValue));
				form.CloseComponent();
				form.CloseElement();

				form.OpenElement(149, "div");
				form.AddAttribute(150, "class", "fv-row mb-7");
				form.AddMarkupContent(151, "<label class=\"required fs-6 fw-semibold mb-2\">Default Discount</label>");
				// Offers two fixed options, Percentage and Value. The clear button sets Default to
				// null, which then fails Required.
				form.OpenComponent<SfDropDownList<string, string>>(152);
				form.AddAttribute(153, "Placeholder", "Select Default");
				form.AddAttribute(154, "ShowClearButton", true);
				form.AddAttribute(155, "DataSource", new[] { "Percentage", "Value" });
				form.AddAttribute(156, "Value", model.Default);
				form.AddAttribute(157, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Default = value));
				form.AddAttribute(158, "ValueExpression", (Expression<Func<string>>)(() => model.Default));
				form.CloseComponent();
				form.OpenComponent<ValidationMessage<string>>(160);
				form.AddAttribute(161, "For", (Expression<Func<string>>)(() => model.Default));
				form.CloseComponent();
				// Help text under the dropdown, shown whether or not a value is selected.
				form.AddMarkupContent(163, "<div class=\"text-muted fs-7\">Select the default discount type to apply this qty</div>");
				form.CloseElement();

				form.CloseElement();
				form.CloseElement();

				// The submit button triggers the EditForm submit, which runs validation before
				// OnValidSubmit; the reset button is a plain HTML reset.
				form.AddMarkupContent(165, "<div class=\"modal-footer flex-center\"><button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button><button type=\"submit\" id=\"kt_modal_add_customer_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span><span class=\"indicator-progress\">Please wait...<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
			}));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
	}
}
