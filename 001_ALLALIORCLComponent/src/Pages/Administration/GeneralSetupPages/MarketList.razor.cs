/*
 * Shows, creates, edits and deletes market records kept in a Couchbase Lite collection, using a
 * Syncfusion grid and a modal form. OnInitializedAsync opens the database and the collection,
 * starts replication, and registers a live query that joins markets to employees. Its results go
 * to UpdateRecord, which replaces Markets and re-renders. It also loads employees once for the
 * sales-rep dropdown and reads the country and state list from an embedded JSON resource.
 * AddRecord and EditRecord fill the shared model and open the modal, and OnValidSubmit turns that
 * model into a Market document and saves it. BuildRenderTree writes the whole UI by hand, with no
 * Razor markup.
 */
using Couchbase.Lite;
using System.IO;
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
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Text.Json;
using Syncfusion.Blazor.Data;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages
{
	/// <summary>
	/// The role-based attribute limits this page to users in the Admin role, and the page renders
	/// inside SettingsLayout.
	/// </summary>
	[Authorize]
	[Authorize(Roles = "Admin")]
	[Layout(typeof(SettingsLayout))]
	public class MarketList : PageBase
	{
		/// <summary>
		/// Backs the add/edit form. The DataAnnotationsValidator in the EditForm enforces the
		/// Required attributes, so OnValidSubmit runs only when Country, Region and Name are
		/// non-empty. A null Id marks a new record.
		/// </summary>
		public class MarketModel
		{
			public string? Id { get; set; }
			[Required]
			public string Country { get; set; }
			[Required]
			public string Region { get; set; }
			[Required]
			public string Name { get; set; }
			/// <summary>
			/// Holds the EmployeeNo picked in the sales-rep dropdown, because that dropdown uses
			/// EmployeeNo as its value field. It is not required, so a market can be saved with no
			/// rep.
			/// </summary>
			public string? SalesRepId { get; set; }		
		}

		/// <summary>
		/// State shared by the form and the handlers. AddRecord and EditRecord replace this
		/// instance, BuildRenderTree passes it to the EditForm on each render, and OnValidSubmit
		/// reads it.
		/// </summary>
		private MarketModel model = new MarketModel();

		/// <summary>
		/// Filled once at init from the embedded JSON and used as the country dropdown's data
		/// source.
		/// </summary>
		List<CountryStateVM> CountryStates = new List<CountryStateVM>();
		/// <summary>
		/// At init this holds every state of every country, each tagged with its country name. The
		/// state dropdown shows this list, filtered by StateQuery.
		/// </summary>
		List<State> States = new List<State>();

		string collectionName = "market";

		Market Market { get; set; } = new Market();

		/// <summary>
		/// Stays null until the live query delivers its first result. UpdateRecord then replaces it
		/// with a whole new list, and the grid uses it as its DataSource.
		/// </summary>
		private IList<Market> Markets { get; set; }

		private IList<Employee> Employees { get; set; }

		/// <summary>
		/// Set by OnValueChange and passed to the state dropdown, so that only states whose Country
		/// equals the selected country are shown.
		/// </summary>
		public Query StateQuery { get; set; }


		/// <summary>
		/// Set through the component reference capture in BuildRenderTree, so it stays null until
		/// the grid has rendered once. OnInput and OnValidSubmit depend on it.
		/// </summary>
		private SfGrid<Market> DefaultGrid;
		Collection MarketCollection { get; set; }

		/// <summary>
		/// The steps run in this order because the collection comes from the database service and
		/// replication and the queries all use that collection. Each synchronous service call is
		/// wrapped in Task.Run so it runs off the rendering thread.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			Database = await Task.Run(() => CouchbaseService.GetDatabase());

			MarketCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
			

			await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { MarketCollection }));

			#region Fetch Sale Markets
			// The left outer join keeps markets that have no matching employee. The employee
			// columns are aliased as employee, and EditRecord reads them as record.Employee.
			var Statement = MarketCollection
			.CreateQuery("select a.id,a.name,a.region,a.country,a.salesRep,b.* as employee from _.market a left outer join _.employee b on a.salesRep=b.employeeNo");

			// Registers UpdateRecord as the callback that receives the query's results as a list
			// of Market objects.
			await CouchbaseService.GetLiveQueryAsync<Market>(Statement, UpdateRecord);
			#endregion
			#region retrieve employees
			// Runs once, not live, so employees added later do not appear until the page
			// initializes again. The left outer join keeps employees who have no position.
			var employeeQuery = MarketCollection.CreateQuery("select a.id,a.employeeNo,a.firstName,a.lastName,b.positionName from _.employee a left outer join _.position b on a.position=b.id");
			// The null-conditional makes Employees null instead of throwing if AllResults yields
			// null.
			Employees = employeeQuery.Execute().AllResults()?.ToCObjects<Employee>().ToList();

			#endregion

			CountryStates = await GetCountryStates();

			// Flattens countries into states. For example, a country "A" with states "X" and "Y"
			// becomes {Name X, Country A} and {Name Y, Country A}. StateQuery filters on that
			// Country field.
			States = CountryStates.SelectMany(p => p.States.Select(x => new State { Name = x.Name, Country = p.Name })).ToList();
		}





		/// <summary>
		/// Copies no Id, so model.Id stays null and OnValidSubmit creates a new document. The
		/// header button calls this with new Market(), so the form opens with that object's
		/// defaults.
		/// </summary>
		public async Task AddRecord(Market record)
		{
			model = new MarketModel
			{
				Name = record.Name,
				Region = record.Region,
				Country = record.Country
			};
			// This id must match the id attribute of the modal div rendered in BuildRenderTree.
			await OpenModal("kt_modal_add_location");

		}

		/// <summary>
		/// Setting Id makes OnValidSubmit overwrite the same document instead of creating a new
		/// one. SalesRepId becomes an empty string when the join found no employee.
		/// </summary>
		public async Task EditRecord(Market record)
		{
			model = new MarketModel
			{
				Id = record.Id.ToString(),
				Name = record.Name,
				Region = record.Region,
				Country = record.Country,
				SalesRepId = record.Employee != null ? record.Employee.EmployeeNo : ""
			};


			await OpenModal("kt_modal_add_location");

		}

		/// <summary>
		/// The EditForm calls this only after data-annotation validation passes.
		/// </summary>
		async Task OnValidSubmit()
		{
			try
			{
				// An edit keeps its existing id. A new record gets a GUID in "N" format: 32 hex
				// digits with no hyphens.
				var docId = model.Id ?? Guid.NewGuid().ToString("N");

				Market market = new Market
				{
					Id = docId,
					Country = model.Country,
					Region = model.Region,
					Name = model.Name,
					SalesRepId = model.SalesRepId
				};

				// The JSON body and the MutableDocument both use market.Id, so the document id
				// matches the Id field stored inside it.
				var json = market.ToJson();

				var mutableDoc = new MutableDocument(market.Id, json);

				// Writes the document under that id, so an edit replaces the stored market with
				// these fields.
				MarketCollection.Save(mutableDoc);

				// The grid refreshes and the modal closes only after Save returns. If Save throws,
				// control goes to the catch and the modal stays open.
				await DefaultGrid.Refresh();
				await CloseModal("kt_modal_add_location");

				await ShowToast(ToastLevel.Success, "Success", "Record Updates");

			}
			catch (Exception ex)
			{
				// Any exception from the save, refresh or close ends here and shows only a generic
				// error toast.
				await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
			}
		}

		private void ClickHandler(bool newMessage)
		{
		}

		/// <summary>
		/// Nothing is deleted unless the user confirms. The displayed list is not changed here;
		/// Markets changes only through UpdateRecord.
		/// </summary>
		private async Task DeleteRecord(Market record)
		{
			try
			{
				if (await ConfirmDeleteDialog(record.Name))
				{
					var doc = MarketCollection.GetDocument(record.Id);
					// GetDocument can return null when the document is already gone, and the check
					// skips Delete in that case.
					if (doc is not null)
						MarketCollection.Delete(doc);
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
		/// Needs model.Country to match the Name of an entry in CountryStates, because the result
		/// of FirstOrDefault is dereferenced directly.
		/// </summary>
		public async Task SelectedCountryChanged()
		{
			States = await Task.Run(
				() => CountryStates.FirstOrDefault(c => c.Name == model.Country).States);


		}

		/// <summary>
		/// Called by the country dropdown's ValueChange event. The filter is case- and
		/// accent-sensitive, so the Country values in States must match the selected name exactly.
		/// </summary>
		public async Task OnValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CountryStateVM> args)
		{
			var item = args.ItemData;

			StateQuery = new Query().Where(new WhereFilter { Field = "Country", Operator = "equal", value = args.Value, IgnoreCase = false, IgnoreAccent = false });

		}

		/// <summary>
		/// Sends the text box's current text to the grid search on every input event, not only when
		/// the field loses focus.
		/// </summary>
		public void OnInput(ChangeEventArgs args)
		{
			DefaultGrid.SearchAsync(((string)args.Value));
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{

		}

		/// <summary>
		/// Needs a KTAppMarkets.init function to be defined in the page's JavaScript, or the
		/// interop call fails.
		/// </summary>
		public async Task ReloadTable()
		{
			await jsRuntime.InvokeVoidAsync("KTAppMarkets.init");

		}

		/// <summary>
		/// The manifest resource name is the assembly's root namespace plus the folder path, joined
		/// with dots. It returns null if no resource has that name. Case-insensitive matching lets
		/// lower-case JSON keys map onto the view model's properties.
		/// </summary>
		public static async Task<List<CountryStateVM>?> GetCountryStates()
		{
			try
			{
				// 1. Get the executing assembly
				System.Reflection.Assembly? assembly = System.Reflection.Assembly.GetExecutingAssembly();

				// 2. Specify the full name of the embedded resource
				string? resourceName = "ALLALIO.RCLComponent.wwwroot.countries_states.json";

				// 3. Open a stream to the resource
				using (Stream? stream = assembly.GetManifestResourceStream(resourceName))
				{
					if (stream == null)
					{
						return null;
					}

					// 4. Read the stream into a string
					using (StreamReader reader = new StreamReader(stream))
					{
						string jsonString = await reader.ReadToEndAsync();

						// 5. Deserialize the JSON string
						JsonSerializerOptions options = new JsonSerializerOptions
						{
							PropertyNameCaseInsensitive = true
						};
						return JsonSerializer.Deserialize<List<CountryStateVM>>(jsonString, options);
					}
				}
			}
			catch (Exception ex)
			{
				// Rethrows the caught exception unchanged, with its original stack trace, to the
				// caller.
				throw;
			}
		}
		/// <summary>
		/// Serves as the live query callback, which may run outside the renderer's synchronization
		/// context. InvokeAsync moves StateHasChanged back onto that context. ToList gives the grid
		/// its own copy of the list.
		/// </summary>
		public async void UpdateRecord(IList<Market> items)
		{
		    Markets = items.ToList();

		    await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Has the EventHandler signature, so it can be attached to an event that should trigger a
		/// re-render.
		/// </summary>
		private async void RealmChanged(object? sender, EventArgs eventArgs)
		{
			StateHasChanged();
		}

		/// <summary>
		/// Each sequence number is a fixed literal that increases in source order, and Blazor's
		/// diff uses these numbers to match frames between renders. When editing, keep the numbers
		/// literal, unique and ascending instead of computing them.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
			builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Markets</h3></div></div>");

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "card card-flush border-0");

			#region Card header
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
			// Wires the search box to OnInput, so the grid is searched as the user types.
			builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "card-toolbar");
			builder.OpenElement(19, "button");
			builder.AddAttribute(20, "class", "btn btn-primary");
			// Passes a fresh Market so the modal opens in add mode with no Id.
			builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new Market())));
			builder.AddContent(22, "Add Market");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			#endregion

			#region Card body
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "card-body pt-0");

			builder.OpenComponent<SfGrid<Market>>(25);
			// The cast passes Markets through unchanged, so before the first live query result the
			// grid receives null.
			builder.AddAttribute(26, "DataSource", (IEnumerable<Market>)Markets);
			builder.AddAttribute(27, "AllowPaging", true);
			builder.AddAttribute(28, "AllowSorting", true);
			builder.AddAttribute(29, "RowHeight", 60d);
			builder.AddAttribute(30, "ChildContent", (RenderFragment)(gridBuilder =>
			{
				gridBuilder.OpenComponent<GridColumns>(31);
				gridBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(columnsBuilder =>
				{
					columnsBuilder.OpenComponent<GridColumn>(33);
					// Hidden, but marked as the primary key so the grid can tell rows apart by
					// document id.
					columnsBuilder.AddAttribute(34, "Field", "Id");
					columnsBuilder.AddAttribute(35, "HeaderText", "ID");
					columnsBuilder.AddAttribute(36, "Visible", false);
					columnsBuilder.AddAttribute(37, "IsPrimaryKey", true);
					columnsBuilder.CloseComponent();

					columnsBuilder.OpenComponent<GridColumn>(38);
					columnsBuilder.AddAttribute(39, "Field", "Name");
					columnsBuilder.AddAttribute(40, "HeaderText", "MARKET");
					columnsBuilder.AddAttribute(41, "Width", "150");
					columnsBuilder.CloseComponent();

					columnsBuilder.OpenComponent<GridColumn>(42);
					columnsBuilder.AddAttribute(43, "Field", "Region");
					columnsBuilder.AddAttribute(44, "HeaderText", "REGION/STATE");
					columnsBuilder.AddAttribute(45, "Width", "150");
					columnsBuilder.CloseComponent();

					columnsBuilder.OpenComponent<GridColumn>(46);
					columnsBuilder.AddAttribute(47, "Field", "Country");
					columnsBuilder.AddAttribute(48, "HeaderText", "COUNTRY");
					columnsBuilder.AddAttribute(49, "Width", "150");
					columnsBuilder.CloseComponent();

					columnsBuilder.OpenComponent<GridColumn>(50);
					// Binds to SalesRepName on Market; the grid shows whatever that property
					// returns for each row.
					columnsBuilder.AddAttribute(51, "Field", "SalesRepName");
					columnsBuilder.AddAttribute(52, "HeaderText", "SALES REP.");
					columnsBuilder.AddAttribute(53, "Width", "100");
					columnsBuilder.CloseComponent();

					columnsBuilder.OpenComponent<GridColumn>(54);
					columnsBuilder.AddAttribute(55, "HeaderText", "ACTIONS");
					columnsBuilder.AddAttribute(56, "Width", "70");
					columnsBuilder.AddAttribute(57, "TextAlign", TextAlign.Center);
					// The grid passes each row as an object and the template casts it back to
					// Market. Each row's edit and delete buttons capture that row's record.
					columnsBuilder.AddAttribute(58, "Template", (RenderFragment<object>)(context => templateBuilder =>
					{
						var record = context as Market;

						templateBuilder.OpenElement(59, "button");
						templateBuilder.AddAttribute(60, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
						templateBuilder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
						templateBuilder.AddMarkupContent(62, "<i class=\"ki-duotone ki-pencil\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
						templateBuilder.CloseElement();

						templateBuilder.OpenElement(63, "button");
						templateBuilder.AddAttribute(64, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
						templateBuilder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
						templateBuilder.AddMarkupContent(66, "<i class=\"ki-duotone ki-trash fs-3\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span><span class=\"path5\"></span></i>");
						templateBuilder.CloseElement();
					}));
					columnsBuilder.CloseComponent();
				}));
				gridBuilder.CloseComponent();
			}));
			// Runs when the grid component is created and stores it in DefaultGrid for later
			// calls.
			builder.AddComponentReferenceCapture(67, grid => DefaultGrid = (SfGrid<Market>)grid);
			builder.CloseComponent();

			builder.CloseElement();
			#endregion

			builder.CloseElement();
			builder.CloseElement();

			#region Add/Edit modal
			builder.OpenElement(68, "div");
			builder.AddAttribute(69, "class", "modal fade");
			// OpenModal and CloseModal look up the modal by this id.
			builder.AddAttribute(70, "id", "kt_modal_add_location");
			builder.AddAttribute(71, "tabindex", "-1");
			builder.AddAttribute(72, "aria-hidden", "true");
			builder.OpenElement(73, "div");
			builder.AddAttribute(74, "class", "modal-dialog modal-dialog-centered mw-650px");
			builder.OpenElement(75, "div");
			builder.AddAttribute(76, "class", "modal-content");

			// Receives the current model instance, so after AddRecord or EditRecord the form shows
			// the new values on the next render.
			builder.OpenComponent<EditForm>(77);
			builder.AddAttribute(78, "Model", (object)model);
			builder.AddAttribute(79, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
			builder.AddAttribute(80, "class", "form");
			builder.AddAttribute(81, "id", "kt_modal_add_form");
			builder.AddAttribute(82, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
			{
				formBuilder.OpenComponent<DataAnnotationsValidator>(83);
				formBuilder.CloseComponent();

				formBuilder.AddMarkupContent(84, "<div class=\"modal-header\" id=\"kt_modal_add_header\"><h2 class=\"fw-bold\">Market</h2><div id=\"kt_modal_add_category_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div></div>");

				formBuilder.OpenElement(85, "div");
				formBuilder.AddAttribute(86, "class", "modal-body py-10 px-lg-17");
				formBuilder.OpenElement(87, "div");
				formBuilder.AddAttribute(88, "class", "scroll-y me-n7 px-7");
				formBuilder.AddAttribute(89, "id", "kt_modal_add_customer_scroll");
				formBuilder.AddAttribute(90, "data-kt-scroll", "true");
				formBuilder.AddAttribute(91, "data-kt-scroll-activate", "{default: false, lg: true}");
				formBuilder.AddAttribute(92, "data-kt-scroll-max-height", "auto");
				formBuilder.AddAttribute(93, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
				formBuilder.AddAttribute(94, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
				formBuilder.AddAttribute(95, "data-kt-scroll-offset", "300px");

				// Country
				formBuilder.OpenElement(96, "div");
				formBuilder.AddAttribute(97, "class", "fv-row mb-7 e-bigger");
				formBuilder.AddMarkupContent(98, "<label class=\"required fs-6 fw-semibold mb-2\">Country</label>");
				// Value, ValueChanged and ValueExpression together do what @bind-Value does.
				// ValueExpression lets ValidationMessage find model.Country. Both the value and
				// the text fields are Name, so model.Country stores the country name, which
				// StateQuery compares against.
				formBuilder.OpenComponent<SfDropDownList<string, CountryStateVM>>(99);
				formBuilder.AddAttribute(100, "Placeholder", "Select Country");
				formBuilder.AddAttribute(101, "DataSource", (IEnumerable<CountryStateVM>)CountryStates);
				formBuilder.AddAttribute(102, "Value", model.Country);
				formBuilder.AddAttribute(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Country = value));
				formBuilder.AddAttribute(104, "ValueExpression", (Expression<Func<string>>)(() => model.Country));
				formBuilder.AddAttribute(105, "ChildContent", (RenderFragment)(dropDownBuilder =>
				{
					dropDownBuilder.OpenComponent<DropDownListFieldSettings>(106);
					dropDownBuilder.AddAttribute(107, "Value", "Name");
					dropDownBuilder.AddAttribute(108, "Text", "Name");
					dropDownBuilder.CloseComponent();

					// Connects the country selection to OnValueChange, which rebuilds the state
					// filter.
					dropDownBuilder.OpenComponent<DropDownListEvents<string, CountryStateVM>>(109);
					dropDownBuilder.AddAttribute(110, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CountryStateVM>>(this, OnValueChange));
					dropDownBuilder.CloseComponent();
				}));
				formBuilder.CloseComponent();
				formBuilder.OpenComponent<ValidationMessage<string>>(111);
				formBuilder.AddAttribute(112, "For", (Expression<Func<string>>)(() => model.Country));
				formBuilder.CloseComponent();
				formBuilder.CloseElement();

				// Region/State
				formBuilder.OpenElement(113, "div");
				formBuilder.AddAttribute(114, "class", "fv-row mb-7");
				formBuilder.AddMarkupContent(115, "<label class=\"required fs-6 fw-semibold mb-2\">Region/Province/State</label>");
				// Lists the flattened States, narrowed by StateQuery. model.Region stores the
				// state's Name.
				formBuilder.OpenComponent<SfDropDownList<string, State>>(116);
				formBuilder.AddAttribute(117, "Placeholder", "Select State/Region");
				formBuilder.AddAttribute(118, "DataSource", (IEnumerable<State>)States);
				formBuilder.AddAttribute(119, "Query", StateQuery);
				formBuilder.AddAttribute(120, "Value", model.Region);
				formBuilder.AddAttribute(121, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Region = value));
				formBuilder.AddAttribute(122, "ValueExpression", (Expression<Func<string>>)(() => model.Region));
				formBuilder.AddAttribute(123, "ChildContent", (RenderFragment)(dropDownBuilder =>
				{
					dropDownBuilder.OpenComponent<DropDownListFieldSettings>(124);
					dropDownBuilder.AddAttribute(125, "Value", "Name");
					dropDownBuilder.AddAttribute(126, "Text", "Name");
					dropDownBuilder.CloseComponent();
				}));
				formBuilder.CloseComponent();
				formBuilder.OpenComponent<ValidationMessage<string>>(127);
				formBuilder.AddAttribute(128, "For", (Expression<Func<string>>)(() => model.Region));
				formBuilder.CloseComponent();
				formBuilder.CloseElement();

				// Market name
				formBuilder.OpenElement(129, "div");
				formBuilder.AddAttribute(130, "class", "fv-row mb-7");
				formBuilder.AddMarkupContent(131, "<label class=\"required fs-6 fw-semibold mb-2\">Market Name</label>");
				formBuilder.OpenElement(132, "input");
				formBuilder.AddAttribute(133, "type", "text");
				formBuilder.AddAttribute(134, "class", "form-control form-control-solid");
				formBuilder.AddAttribute(135, "placeholder", "");
				// Hand-written equivalent of @bind on a text input. model.Name is updated on the
				// change event, when the field is committed, not on each keystroke.
				// SetUpdatesAttributeName tells the renderer that the element itself updates its
				// value attribute.
				formBuilder.AddAttribute(136, "value", BindConverter.FormatValue(model.Name));
				formBuilder.AddAttribute(137, "onchange", EventCallback.Factory.CreateBinder(this, value => model.Name = value, model.Name));
				formBuilder.SetUpdatesAttributeName("value");
				formBuilder.CloseElement();
				formBuilder.OpenComponent<ValidationMessage<string>>(138);
				formBuilder.AddAttribute(139, "For", (Expression<Func<string>>)(() => model.Name));
				formBuilder.CloseComponent();
				formBuilder.AddMarkupContent(140, "<div class=\"text-muted fs-7\">A market name is required and recommended to be unique.</div>");
				formBuilder.CloseElement();

				// Sales rep
				formBuilder.OpenElement(141, "div");
				formBuilder.AddAttribute(142, "class", "fv-row mb-7");
				formBuilder.AddMarkupContent(143, "<label class=\"required fs-6 fw-semibold mb-2\">Assign Sales Rep</label>");
				// ShowClearButton lets the user clear the selection. The value field is
				// EmployeeNo, so SalesRepId stores the employee number, and the item template
				// shows each employee's name beside their position.
				formBuilder.OpenComponent<SfDropDownList<string, Employee>>(144);
				formBuilder.AddAttribute(145, "Placeholder", "Select Sales Rep.");
				formBuilder.AddAttribute(146, "ShowClearButton", true);
				formBuilder.AddAttribute(147, "DataSource", (IEnumerable<Employee>)Employees);
				formBuilder.AddAttribute(148, "Value", model.SalesRepId);
				formBuilder.AddAttribute(149, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.SalesRepId = value));
				formBuilder.AddAttribute(150, "ValueExpression", (Expression<Func<string>>)(() => model.SalesRepId));
				formBuilder.AddAttribute(151, "ChildContent", (RenderFragment)(dropDownBuilder =>
				{
					dropDownBuilder.OpenComponent<DropDownListTemplates<Employee>>(152);
					dropDownBuilder.AddAttribute(153, "ItemTemplate", (RenderFragment<Employee>)(employee => itemBuilder =>
					{
						itemBuilder.OpenElement(154, "div");
						itemBuilder.AddAttribute(155, "class", "d-flex flex-row");
						itemBuilder.OpenElement(156, "span");
						itemBuilder.AddContent(157, employee.EmployeeName);
						itemBuilder.CloseElement();
						itemBuilder.OpenElement(158, "span");
						itemBuilder.AddAttribute(159, "class", "text-end");
						itemBuilder.AddContent(160, employee.PositionName);
						itemBuilder.CloseElement();
						itemBuilder.CloseElement();
					}));
					dropDownBuilder.CloseComponent();

					dropDownBuilder.OpenComponent<DropDownListFieldSettings>(161);
					dropDownBuilder.AddAttribute(162, "Value", "EmployeeNo");
					dropDownBuilder.AddAttribute(163, "Text", "EmployeeName");
					dropDownBuilder.CloseComponent();
				}));
				formBuilder.CloseComponent();
				formBuilder.OpenComponent<ValidationMessage<string>>(164);
				formBuilder.AddAttribute(165, "For", (Expression<Func<string>>)(() => model.SalesRepId));
				formBuilder.CloseComponent();
				formBuilder.CloseElement();

				formBuilder.CloseElement();
				formBuilder.CloseElement();

				// The submit button triggers the EditForm validation and then OnValidSubmit. The
				// Discard button is type reset.
				formBuilder.AddMarkupContent(166, "<div class=\"modal-footer flex-center\"><button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button><button type=\"submit\" id=\"kt_modal_add_customer_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span><span class=\"indicator-progress\">Please wait...<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
			}));
			builder.CloseComponent();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			#endregion

			builder.OpenElement(167, "ConfirmDialog");
			builder.AddAttribute(168, "ConfirmDelete", "ClickHandler");
			builder.CloseElement();

			// Sets the font size of the grid's header cells to 14px.
			builder.AddMarkupContent(169, "<style>\r\n\t.e-grid .e-headercell {\r\n\t\tfont-size:14px\r\n\t}\r\n</style>");
		}
	}
}
