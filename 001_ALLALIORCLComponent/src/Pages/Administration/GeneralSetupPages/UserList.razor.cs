/*
 * Lists accounts that carry the "User" role in a Syncfusion grid and lets an administrator change
 * their roles, module permissions, linked employee or customer records and active flag, reset a
 * password, or delete an account. OnInitializedAsync fills the employee and customer lists from
 * the local Couchbase Lite collection and the account list from UserService, and Refresh reloads
 * that list after each successful save or delete. EditRecord turns a record's stored permission
 * strings into flags on the shared AppPermissions rows and opens the role dialog. OnValidSubmit
 * turns the flags back into strings and saves them. The markup is built by hand in BuildRenderTree
 * and its helpers, and the search box replaces SearchQuery, which the grid reads on its next
 * render.
 */
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Data;
using Couchbase.Lite;
using System.Linq.Expressions;
using ChangeEventArgs = Microsoft.AspNetCore.Components.ChangeEventArgs;

namespace ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;

/// <summary>
/// Together the two attributes require a signed-in user who is also in the Admin role.
/// </summary>
[Authorize]
[Authorize(Roles = "Admin")]
[Layout(typeof(SettingsLayout))]
public class UserList : PageBase
{
	/// <summary>
	/// Set by the component reference capture in RenderUserGrid once the grid has rendered, so it
	/// is null until then.
	/// </summary>
	private SfGrid<CustomUserData> DefaultGrid;
	/// <summary>
	/// ResetPassword replaces this with a new instance for the chosen account, so fields typed for
	/// an earlier account do not carry over; the password dialog's EditForm binds to whichever
	/// instance is current at render time.
	/// </summary>
	private PasswordResetModel PasswordResetModel { get; set; } = new PasswordResetModel();

	/// <summary>
	/// Grid data source. It starts as an empty list and becomes null only when the service returns
	/// null during loading, which is the one case where RenderUserGrid shows its loading overlay.
	/// </summary>
	public IList<CustomUserData> CustomUsers { get; set; } = [];

	/// <summary>
	/// Filled by the local employee query and used both as the employee dropdown source and as the
	/// lookup in OnValidSubmit. It stays null if loading fails before the query runs.
	/// </summary>
	public IList<Employee> Employees { get; set; }
	public IList<Customer> Customers { get; set; }
	/// <summary>
	/// The account currently open in the role dialog. Its Username appears in the dialog title, and
	/// its stored Roles decide which sections of the dialog render and which branch OnValidSubmit
	/// takes.
	/// </summary>
	public CustomUserData UserData { get; set; } = new CustomUserData();

	[Inject]
	public IUserService UserService { get; set; }

	[Inject]
	public ICouchbaseServerService CouchbaseServerService { get; set; }

	/// <summary>
	/// Only SearchQuery reaches the grid. These two fields are rebuilt by each filter handler
	/// before they are wrapped into SearchQuery.
	/// </summary>
	private WhereFilter ColumnPredicate = new WhereFilter();
	private List<WhereFilter> Predicate = new List<WhereFilter>();
	/// <summary>
	/// Server-side tenant collections in the "_default" scope, opened at the end of
	/// OnInitializedAsync.
	/// </summary>
	private Couchbase.KeyValue.ICouchbaseCollection UserCollection { get; set; }
	private Couchbase.KeyValue.ICouchbaseCollection CustomUserDataCollection { get; set; }
	/// <summary>
	/// Selected employee and customer numbers bound to the two link dropdowns. EditRecord seeds
	/// them from the record, and OnValidSubmit matches them against Employees and Customers.
	/// </summary>
	public string EmpId { get; set; }
	public string CustId { get; set; }
	/// <summary>
	/// Working list for the role multiselect. EditRecord fills it with a new list built from the
	/// record's roles, so picks made in the dialog reach UserData only when the form is submitted.
	/// </summary>
	private List<string> Roles { get; set; }
	/// <summary>
	/// Passed to GetCollection. The SQL++ text below names its own collections (_.employee,
	/// _.position and _.customer) and runs through the collection built from this name.
	/// </summary>
	private string collectionName = "employee";

	/// <summary>
	/// One shared row per module, reused for every account. Each ModuleName must equal the middle
	/// segment of a stored string "Permission.&lt;Module&gt;.&lt;Action&gt;" for EditRecord to find
	/// the row. The same rows feed the checkbox table and the string list built in OnValidSubmit.
	/// </summary>
	public IList<AppPermission> AppPermissions = new List<AppPermission>
	{
		new AppPermission { Id = 1, ModuleName = "Employees" },
		new AppPermission { Id = 2, ModuleName = "Customers" },
		new AppPermission { Id = 3, ModuleName = "Products" },
		new AppPermission { Id = 4, ModuleName = "Inventory" },
		new AppPermission { Id = 5, ModuleName = "InventoryAdjustment" },
		new AppPermission { Id = 6, ModuleName = "Orders" },
		new AppPermission { Id = 7, ModuleName = "Returns" },
		new AppPermission { Id = 8, ModuleName = "Payments" },
		new AppPermission { Id = 9, ModuleName = "PaymentCollection" },
		new AppPermission { Id = 10, ModuleName = "Complaint" },
		new AppPermission { Id = 11, ModuleName = "Packages" },
		new AppPermission { Id = 12, ModuleName = "Shipment" },
		new AppPermission { Id = 13, ModuleName = "GeoTracking" },
		new AppPermission { Id = 14, ModuleName = "StockReport" },
		new AppPermission { Id = 15, ModuleName = "SalesReport" },
		new AppPermission { Id = 16, ModuleName = "PaymentReport" },
		new AppPermission { Id = 17, ModuleName = "CustomerReport" },
		new AppPermission { Id = 18, ModuleName = "EmployeeReport" }
	};


	/// <summary>
	/// Null until the search box is first used. Each handler assigns a new Query, so the grid
	/// receives a new parameter value on the next render.
	/// </summary>
	public Query? SearchQuery { get; set; }


	/// <summary>
	/// Local Couchbase Lite collection used to create both queries in OnInitializedAsync.
	/// </summary>
	private Collection EmployeeCollection { get; set; }

	/// <summary>
	/// Runs in a fixed order: database, employee collection, replication for that collection, the
	/// employee and customer queries, the account list, then the server collections. Each Couchbase
	/// Lite call is wrapped in Task.Run so its synchronous work runs on a thread-pool thread. If
	/// any step throws, every later step is skipped, including base.OnInitializedAsync, and the
	/// lists not yet loaded keep their defaults.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		try{

			Database = await Task.Run(() =>
			{
				return CouchbaseService.GetDatabase();
			});

			EmployeeCollection = await Task.Run(() =>
			{
				return CouchbaseService.GetCollection(collectionName);
			});

			await Task.Run(() =>
			{
				// Replication is started for the employee collection only, passed as a one-element
				// collection expression.
				return CouchbaseService.StartReplication([
									  EmployeeCollection
								  ]);
			});

			// The left outer join keeps employees whose position has no match in _.position. For
			// those rows positionName is missing.
			var query = EmployeeCollection.CreateQuery(
					"select a.id,a.employeeNo,a.firstName,a.lastName,a.dateOfBirth,a.email,a.phone,a.addressLine1,a.addressLine2,a.codeName,a.city,a.region,a.country,a.status,a.position,b.positionName from _.employee a left outer join _.position b on a.position=b.id");
			var results = query.Execute().AllResults();
			// The null-conditional leaves Employees null when no result list comes back.
			Employees = results?.ToCObjects<Employee>().ToList();

			var query2 =
			EmployeeCollection.CreateQuery("select * from _.customer");
			var results2 = query2.Execute().AllResults();
			Customers = results2?.ToCObjects<Customer>("customer").ToList();

			var users = await UserService.GetCustomUsersData();
		
			// Only accounts whose Roles include "User" are kept, and accounts with null Roles are
			// dropped. Every grid row therefore has a non-null Roles list, which the Roles column
			// template, RenderActionButtons and EditRecord depend on. For example,
			// ["User","Employee"] is listed and ["Admin"] is not.
			CustomUsers = users?.Where(x =>x.Roles != null && x.Roles.Contains("User")).ToList();

			UserCollection = await CouchbaseServerService.TenantCollection("_default", "users");
			CustomUserDataCollection = await CouchbaseServerService.TenantCollection("_default", "customUserData");
	
			await base.OnInitializedAsync();
		}catch(Exception)
		{
		}
	}

	/// <summary>
	/// Loads one grid row into the dialog state: the role working list, the permission flags, the
	/// two link selections, and then the open dialog.
	/// </summary>
	public async Task EditRecord(CustomUserData record)
	{
		UserData = record;
		Roles = record.Roles.ToList();
		// Read, Create, Delete and Update are cleared on every shared row before the record's
		// strings are applied, so these four flags from the previously opened account do not show.
		foreach (var item in AppPermissions)
		{
			item.Read = false;
			item.Create = false;
			item.Delete = false;
			item.Update = false;
		}

		if (record.AppPermissions != null)
		{
			foreach (var item in record.AppPermissions)
			{
				// For example, "Permission.Returns.Approve" splits into
				// ["Permission","Returns","Approve"]: index 1 selects the row and index 2 the
				// action. A string with fewer than two dots throws IndexOutOfRangeException, and
				// nothing in this method catches it.
				var permissions = item.Split(".");
				var validate = AppPermissions.FirstOrDefault(a => a.ModuleName == permissions[1].ToString());
				// Module names that have no row are skipped. An example is
				// "Permission.Customer.Read", which OnValidSubmit adds for customer accounts.
				// Action names outside the six compared below are also skipped.
				if (validate != null)
				{
					if (permissions[2].ToString() == "Create")
					{
						validate.Create = true;
					}
					else if (permissions[2].ToString() == "Update")
					{
						validate.Update = true;
					}
					else if (permissions[2].ToString() == "Delete")
					{
						validate.Delete = true;
					}
					else if (permissions[2].ToString() == "Read")
					{
						validate.Read = true;
					}
					else if (permissions[2].ToString() == "Approve")
					{
						validate.Approve = true;
					}			
					else if (permissions[2].ToString() == "CanReceive")
					{
						validate.CanReceive = true;
					}
				}
			}
		}

		// Either value may be null when the account has no link. The dropdown then shows its
		// placeholder.
		EmpId = UserData.EmployeeNo ?? null;
		CustId = UserData.CustomerNo ?? null;

		// The id matches the outer div that RenderRoleModal emits. StateHasChanged then re-renders
		// the dialog content with the new UserData, Roles and flags.
		await OpenModal("kt_modal_update_role");
		StateHasChanged();
	}

	/// <summary>
	/// Takes the id and username from the row. The Reset Password button is rendered only for
	/// accounts with the Employee role.
	/// </summary>
	public async Task ResetPassword(CustomUserData record)
	{
		PasswordResetModel = new PasswordResetModel
		{
			Id = record.id,
			Email = record.Username
		};

		// The id matches the outer div that RenderPasswordModal emits.
		await OpenModal("kt_modal_update_password");
	}

	/// <summary>
	/// Applies the same "User" role filter as loading does. Assigning a new list gives the grid a
	/// new DataSource on the re-render that StateHasChanged requests.
	/// </summary>
	public async Task Refresh()
	{
		var users = await UserService.GetCustomUsersData();
		CustomUsers = users.Where(x => x.Roles != null && x.Roles.Contains("User")).ToList();
		StateHasChanged();
	}

	/// <summary>
	/// The branch is chosen from the roles stored on UserData, not from the roles just picked in
	/// the dialog. An account with neither the Employee nor the Customer role takes the picked
	/// roles alone.
	/// </summary>
	private async Task OnValidSubmit()
	{
		try{

		// Captures the roles picked in the multiselect. They replace the stored roles in every
		// branch below.
		var roles = Roles;

		var permissions = AppPermissions.ToList();
		List<string> appPerms = [];
		// Each checked flag becomes "Permission.<ModuleName>.<Action>", in the order Create, Read,
		// Update, Delete, Approve, CanReceive. For example, Orders with Read and Create checked
		// gives "Permission.Orders.Create" and then "Permission.Orders.Read".
		foreach (var item in permissions)
		{
			if (item.Create)
			{
				var _item = "Permission." + item.ModuleName + ".Create";
				appPerms.Add(_item);
			}

			if (item.Read)
			{
				var _item = "Permission." + item.ModuleName + ".Read";
				appPerms.Add(_item);
			}
			if (item.Update)
			{
				var _item = "Permission." + item.ModuleName + ".Update";
				appPerms.Add(_item);
			}
			if (item.Delete)
			{
				var _item = "Permission." + item.ModuleName + ".Delete";
				appPerms.Add(_item);
			}
			if (item.Approve)
			{
				var _item = "Permission." + item.ModuleName + ".Approve";
				appPerms.Add(_item);
			}
			if (item.CanReceive)
			{
				var _item = "Permission." + item.ModuleName + ".CanReceive";
				appPerms.Add(_item);
			}
		}

		// Grid rows always have non-null Roles because of the filter in OnInitializedAsync and
		// Refresh. A null here would throw into the catch below and show the error toast.
		if (UserData.Roles.Contains("Employee"))
		{
			// When EmpId matches no employee, for example after the dropdown is cleared, a new
			// Employee supplies the EmployeeNo that gets stored.
			var validate = Employees.Where(x => x.EmployeeNo == EmpId).FirstOrDefault() ?? new Employee();
			
			UserData.Roles = roles;
			UserData.AppPermissions = appPerms;
			UserData.EmployeeNo = validate.EmployeeNo;
		}
		else if (UserData.Roles.Contains("Customer"))
		{
			// Customer accounts always receive these six read permissions on top of whatever flags
			// are checked. "Permission.Customer.Read" has no AppPermissions row, so it reaches the
			// saved list only through this step.
			appPerms.AddRange([
				"Permission.Orders.Read",
				"Permission.Customer.Read",
				"Permission.Payments.Read",
				"Permission.Packages.Read",
				"Permission.Shipment.Read",
				"Permission.Complaint.Read"
			]);

			// Same fallback as the employee branch: an unmatched CustId stores a new Customer's
			// default CustomerNo.
			var validate2 = Customers.Where(x => x.CustomerNo == CustId).FirstOrDefault() ?? new Customer();

			UserData.Roles = roles;
			UserData.AppPermissions = appPerms;
			UserData.CustomerNo = validate2.CustomerNo;
		}
		else
		{
			// Accounts that are neither Employee nor Customer keep their stored permissions and
			// links. Only the roles are replaced.
			UserData.Roles = roles;
		}

		// On success the dialog closes and Refresh reloads the list so the grid shows the saved
		// values. On a false result the dialog stays open with the user's edits intact.
		if (await UserService.UpdateCustomUsersData(UserData))
		{
			await CloseModal("kt_modal_update_role");
			await ShowToast(ToastLevel.Success, "Success", "Record Updates");
			await Refresh();
		}
		else
		{
			await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
		}

		}catch(Exception){
			await ShowToast(ToastLevel.Error, "Error", "An error as occured");
		}

	}

	/// <summary>
	/// Asks for confirmation first. Cancelling returns with nothing changed. The list is reloaded
	/// only when the service reports success.
	/// </summary>
	private async Task DeleteRecord(CustomUserData record)
	{
		try{

		if (!await ConfirmDeleteDialog("Are you sure?"))
		{
			return;
		}

		if (await UserService.DeleteCustomUserData("_default", record))
		{
			await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
			await Refresh();
		}
	}catch(Exception)
	{
		await ShowToast(ToastLevel.Error, "Error", "Record not deleted");
	}
	}

	/// <summary>
	/// Switches on the progress indicator of the dialog's submit button, whose id
	/// "btn-password-reset" is set in RenderPasswordForm. Only Id, Email, Password and
	/// ForcePasswordChange are passed to UpdateUser. ConfirmPassword stays in the form model.
	/// </summary>
	private async Task OnPasswordReset()
	{
		try
		{
			await OnIndicator("btn-password-reset");
			var cbUser = new CBUser
			{
				Id = PasswordResetModel.Id,
				UserName = PasswordResetModel.Email,
				Password = PasswordResetModel.Password,
				ResetPassword = PasswordResetModel.ForcePasswordChange
			};

			// On failure the indicator is switched off and the dialog stays open so the entry can
			// be retried.
			if (!await UserService.UpdateUser("_default", cbUser))
			{
				await ShowToast(ToastLevel.Error, "Error", "Password Reset Failed");
				await OffIndicator("btn-password-reset");
				return;
			}

			await ShowToast(ToastLevel.Success, "Success", "Password Reset Successful");
			await CloseModal("kt_modal_update_password");

		}catch(Exception ex)
		{
			_=ex;
			await ShowToast(ToastLevel.Error, "Error", "An error as occured");
			await OffIndicator("btn-password-reset");
		}
	}

	/// <summary>
	/// Runs on every keystroke. It matches rows where Name or Username contains the text, ignoring
	/// case. For example, "ann" matches a Name of "Joanna" or a Username containing "ANN". The
	/// result replaces SearchQuery, so any earlier Roles filter is dropped.
	/// </summary>
	public void OnInput(ChangeEventArgs args)
	{
		Predicate = new List<WhereFilter> {
			new WhereFilter { Field = "Name", value = args.Value, Operator = "contains", IgnoreCase = true },
			new WhereFilter { Field = "Username", value = args.Value, Operator = "contains", IgnoreCase = true },
		};
		ColumnPredicate = WhereFilter.Or(Predicate);
		SearchQuery = new Query().Where(ColumnPredicate);
	}

	/// <summary>
	/// A null value, as sent when the dropdown is cleared, resets the grid to an unfiltered Query.
	/// Any other value filters the Roles field with a case-insensitive equals. The new query
	/// replaces any text search that was applied before.
	/// </summary>
	public void OnStatusChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
	{
		if(args.Value == null){
			SearchQuery = new Query();
			return;
		}

		Predicate = new List<WhereFilter> {
			new WhereFilter { Field = "Roles", value = args.Value, Operator = "equals", IgnoreCase = true }
		};
		ColumnPredicate = WhereFilter.And(Predicate);
		SearchQuery = new Query().Where(ColumnPredicate);
	}

	/// <summary>
	/// Renders the page title and a card that holds the header and the grid, followed by the two
	/// dialogs outside the card. Each helper runs inside its own region, which gives it a separate
	/// range of sequence numbers. That is why every helper starts numbering again at 0.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
		builder.AddMarkupContent(2, "<div class=\"row mb-7\"><div class=\"col-md-12\"><h3>Users</h3></div></div>");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "card card-flush border-0");

		builder.OpenRegion(5);
		RenderCardHeader(builder);
		builder.CloseRegion();

		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "card-body pt-0");
		builder.OpenRegion(8);
		RenderUserGrid(builder);
		builder.CloseRegion();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();

		builder.OpenRegion(9);
		RenderRoleModal(builder);
		builder.CloseRegion();

		builder.OpenRegion(10);
		RenderPasswordModal(builder);
		builder.CloseRegion();
	}

	/// <summary>
	/// Builds the search input and the Refresh button. The input uses oninput so the grid filters
	/// on each keystroke rather than when the input loses focus.
	/// </summary>
	private void RenderCardHeader(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "card-header align-items-center py-5 gap-2 gap-md-5");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "card-title");
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "d-flex align-items-center position-relative my-1");
		builder.AddMarkupContent(6, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
		builder.OpenElement(7, "input");
		builder.AddAttribute(8, "type", "text");
		builder.AddAttribute(9, "class", "form-control form-control-solid w-250px ps-12");
		builder.AddAttribute(10, "placeholder", "Search...");
		builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(12, "div");
		builder.AddAttribute(13, "class", "card-toolbar");
		builder.OpenElement(14, "button");
		builder.AddAttribute(15, "class", "btn btn-primary");
		builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
		builder.AddContent(17, "Refresh");
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}

	/// <summary>
	/// Passes CustomUsers and SearchQuery to the grid on every render, so replacing either of them
	/// updates the grid.
	/// </summary>
	private void RenderUserGrid(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SfGrid<CustomUserData>>(0);
		builder.AddAttribute(1, "DataSource", CustomUsers);
		builder.AddAttribute(2, "AllowPaging", true);
		builder.AddAttribute(3, "AllowSorting", true);
		builder.AddAttribute(4, "RowHeight", 60d);
		builder.AddAttribute(5, "Query", SearchQuery);
		builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<GridColumns>(7);
			content.AddAttribute(8, "ChildContent", (RenderFragment)RenderGridColumns);
			content.CloseComponent();

			// CustomUsers starts as an empty list, so this overlay appears only after loading sets
			// it to null.
			if (CustomUsers == null)
			{
				content.AddMarkupContent(9, "<div class=\"overlay overlay-block card-rounded\"><div class=\"overlay-wrapper p-5\"></div><div class=\"overlay-layer card-rounded bg-dark bg-opacity-5\"><div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div></div>");
			}
		}));
		builder.AddComponentReferenceCapture(10, grid => DefaultGrid = (SfGrid<CustomUserData>)grid);
		builder.CloseComponent();
	}

	/// <summary>
	/// Each Field string must match a CustomUserData property name for the column to bind. Name and
	/// Username are also the fields that OnInput filters on. The hidden id column serves as the
	/// grid's primary key.
	/// </summary>
	private void RenderGridColumns(RenderTreeBuilder columns)
	{
		columns.OpenComponent<GridColumn>(0);
		columns.AddAttribute(1, "Field", "id");
		columns.AddAttribute(2, "HeaderText", "ID");
		columns.AddAttribute(3, "Visible", false);
		columns.AddAttribute(4, "IsPrimaryKey", true);
		columns.CloseComponent();

		columns.OpenComponent<GridColumn>(5);
		columns.AddAttribute(6, "Field", "Name");
		columns.AddAttribute(7, "HeaderText", "NAME");
		columns.AddAttribute(8, "Width", "120");
		columns.CloseComponent();

		columns.OpenComponent<GridColumn>(9);
		columns.AddAttribute(10, "Field", "Username");
		columns.AddAttribute(11, "HeaderText", "USERNAME");
		columns.AddAttribute(12, "Width", "150");
		columns.CloseComponent();

		columns.OpenComponent<GridColumn>(13);
		columns.AddAttribute(14, "Field", "EmployeeNo");
		columns.AddAttribute(15, "HeaderText", "EMPLOYEE #");
		columns.AddAttribute(16, "Width", "100");
		columns.CloseComponent();

		columns.OpenComponent<GridColumn>(17);
		columns.AddAttribute(18, "Field", "CustomerNo");
		columns.AddAttribute(19, "HeaderText", "CUSTOMER #");
		columns.AddAttribute(20, "Width", "100");
		columns.CloseComponent();

		columns.OpenComponent<GridColumn>(21);
		columns.AddAttribute(22, "Field", "Roles");
		columns.AddAttribute(23, "HeaderText", "ROLES");
		columns.AddAttribute(24, "Width", "120");
		// Shows the role list as one string, for example ["User","Employee"] as "User, Employee".
		// Roles is never null here because of the load filter.
		columns.AddAttribute(25, "Template", (RenderFragment<object>)(context => cell =>
		{
			var user = context as CustomUserData;
			cell.AddContent(0, string.Join(", ", user.Roles));
		}));
		columns.CloseComponent();

		columns.OpenComponent<GridColumn>(26);
		columns.AddAttribute(27, "HeaderText", "ACTIONS");
		columns.AddAttribute(28, "Width", "100");
		columns.AddAttribute(29, "TextAlign", TextAlign.Center);
		columns.AddAttribute(30, "Template", (RenderFragment<object>)(context => cell =>
		{
			RenderActionButtons(cell, context as CustomUserData);
		}));
		columns.CloseComponent();
	}

	/// <summary>
	/// Renders the Permissions and Delete buttons for every row. The Reset Password button appears
	/// only when the row's roles include Employee. Each lambda captures its own row's record.
	/// </summary>
	private void RenderActionButtons(RenderTreeBuilder builder, CustomUserData record)
	{
		builder.OpenElement(0, "button");
		builder.AddAttribute(1, "class", "btn btn-icon btn-active-light-primary w-30px h-30px me-3");
		builder.AddAttribute(2, "title", "Permissions");
		builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
		builder.AddMarkupContent(4, "<i class=\"ki-duotone ki-setting-3 fs-3\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span><span class=\"path5\"></span></i>");
		builder.CloseElement();

		if (record.Roles.Contains("Employee"))
		{
			builder.OpenElement(5, "button");
			builder.AddAttribute(6, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
			builder.AddAttribute(7, "title", "Reset Password");
			builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResetPassword(record)));
			builder.AddMarkupContent(9, "<i class=\"ki-duotone ki-password-check fs-3\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span><span class=\"path5\"></span></i>");
			builder.CloseElement();
		}

		builder.OpenElement(10, "button");
		builder.AddAttribute(11, "class", "btn btn-icon btn-active-light-primary w-30px h-30px");
		builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
		builder.AddMarkupContent(13, "<i class=\"ki-duotone ki-trash fs-3\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span><span class=\"path5\"></span></i>");
		builder.CloseElement();
	}

	/// <summary>
	/// The EditForm calls OnValidSubmit only after DataAnnotationsValidator passes on UserData. The
	/// form body ignores the EditContext and is rendered by RenderRoleForm.
	/// </summary>
	private void RenderRoleModal(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "modal fade");
		builder.AddAttribute(2, "id", "kt_modal_update_role");
		builder.AddAttribute(3, "tabindex", "-1");
		builder.AddAttribute(4, "aria-hidden", "true");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "modal-dialog modal-dialog-centered mw-800px");
		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "modal-content");

		builder.OpenComponent<EditForm>(9);
		builder.AddAttribute(10, "Model", UserData);
		builder.AddAttribute(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
		builder.AddAttribute(12, "id", "kt_modal_update_role_form");
		builder.AddAttribute(13, "class", "form");
		builder.AddAttribute(14, "ChildContent", (RenderFragment<EditContext>)(_ => RenderRoleForm));
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Renders the dialog body. Which sections appear depends on UserData.Roles, the stored roles,
	/// and not on the working Roles list.
	/// </summary>
	private void RenderRoleForm(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataAnnotationsValidator>(0);
		builder.CloseComponent();
		builder.OpenComponent<ValidationSummary>(1);
		builder.CloseComponent();

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "modal-header");
		builder.OpenElement(4, "h2");
		builder.AddAttribute(5, "class", "fw-bold");
		builder.AddContent(6, "Update Roles & Permissions (");
		builder.AddContent(7, UserData.Username);
		builder.AddContent(8, ")");
		builder.CloseElement();
		builder.AddMarkupContent(9, "<div class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-kt-roles-modal-action=\"close\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div>");
		builder.CloseElement();

		builder.OpenElement(10, "div");
		builder.AddAttribute(11, "class", "modal-body scroll-y mx-5 my-7");
		builder.OpenElement(12, "div");
		builder.AddAttribute(13, "class", "d-flex flex-column scroll-y me-n7 pe-7");
		builder.AddAttribute(14, "id", "kt_modal_update_role_scroll");
		builder.AddAttribute(15, "data-kt-scroll", "true");
		builder.AddAttribute(16, "data-kt-scroll-activate", "{default: false, lg: true}");
		builder.AddAttribute(17, "data-kt-scroll-max-height", "auto");
		builder.AddAttribute(18, "data-kt-scroll-dependencies", "#kt_modal_update_role_header");
		builder.AddAttribute(19, "data-kt-scroll-wrappers", "#kt_modal_update_role_scroll");
		builder.AddAttribute(20, "data-kt-scroll-offset", "300px");

		builder.OpenElement(21, "div");
		builder.AddAttribute(22, "class", "fv-row mb-10");
		builder.AddMarkupContent(23, "<label class=\"fs-5 fw-bold form-label mb-2\"><span class=\"required\">Role name</span></label>");
		builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfMultiSelect<List<string>, string>>(24);
		// The choices are the member names of the Roles enum in Data.Constants. The multiselect
		// writes to the working Roles list, while the validation message below reports on
		// UserData.Roles.
		builder.AddAttribute(25, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(ALLALIO.RCLComponent.Data.Constants.Roles)));
		builder.AddAttribute(26, "Value", Roles);
		builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, (List<string> value) => Roles = value));
		builder.AddAttribute(28, "ValueExpression", (Expression<Func<List<string>>>)(() => Roles));
		builder.CloseComponent();
		builder.OpenComponent<ValidationMessage<IList<string>>>(29);
		builder.AddAttribute(30, "For", (Expression<Func<IList<string>>>)(() => UserData.Roles));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement(31, "div");
		builder.AddAttribute(32, "class", "fv-row");
		builder.AddMarkupContent(33, "<label class=\"fs-5 fw-bold form-label mb-2\">Role Permissions</label>");
		builder.OpenElement(34, "div");
		builder.AddAttribute(35, "class", "table-responsive");
		builder.OpenElement(36, "table");
		builder.AddAttribute(37, "class", "table align-middle table-row-dashed fs-6 gy-5");
		builder.OpenElement(38, "tbody");
		builder.AddAttribute(39, "class", "text-gray-600 fw-semibold");
		// The permission table appears only for accounts whose stored roles include Employee.
		// Adding Employee in the multiselect does not show the table until the change has been
		// saved and the account reopened.
		if (UserData.Roles != null && UserData.Roles.Contains("Employee"))
		{
			foreach (var item in AppPermissions)
			{
				// Every row uses the same region sequence, and each region keeps its row's
				// sequence numbers separate from the others.
				builder.OpenRegion(40);
				RenderPermissionRow(builder, item);
				builder.CloseRegion();
			}
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// An account with both roles shows both link dropdowns.
		if (UserData.Roles != null)
		{
			if (UserData.Roles.Contains("Employee"))
			{
				builder.OpenElement(41, "div");
				builder.AddAttribute(42, "class", "fv-row mb-10");
				builder.AddMarkupContent(43, "<label class=\"fs-5 fw-bold form-label mb-2\"><span class=\"required\">Link Employee Account</span></label>");
				builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, Employee>>(44);
				builder.AddAttribute(45, "Placeholder", "Select Sales Rep.");
				builder.AddAttribute(46, "DataSource", Employees);
				builder.AddAttribute(47, "ShowClearButton", true);
				builder.AddAttribute(48, "Value", EmpId);
				builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => EmpId = value));
				builder.AddAttribute(50, "ValueExpression", (Expression<Func<string>>)(() => EmpId));
				builder.AddAttribute(51, "ChildContent", (RenderFragment)(dropDown =>
				{
					dropDown.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListTemplates<Employee>>(0);
					dropDown.AddAttribute(1, "ItemTemplate", (RenderFragment<Employee>)(employee => template =>
					{
						template.OpenElement(0, "div");
						template.AddAttribute(1, "class", "d-flex flex-row");
						template.OpenElement(2, "span");
						template.AddContent(3, employee.EmployeeName);
						template.CloseElement();
						template.CloseElement();
					}));
					dropDown.CloseComponent();
					dropDown.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(2);
					// The selected employee's EmployeeNo becomes EmpId, and EmployeeName is the
					// text shown for it.
					dropDown.AddAttribute(3, "Value", "EmployeeNo");
					dropDown.AddAttribute(4, "Text", "EmployeeName");
					dropDown.CloseComponent();
				}));
				builder.CloseComponent();
				builder.CloseElement();
			}

			if (UserData.Roles.Contains("Customer"))
			{
				builder.OpenElement(52, "div");
				builder.AddAttribute(53, "class", "fv-row mb-10");
				builder.AddMarkupContent(54, "<label class=\"fs-5 fw-bold form-label mb-2\"><span class=\"required\">Link Customer Account</span></label>");
				builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, Customer>>(55);
				builder.AddAttribute(56, "Placeholder", "Select Sales Rep.");
				builder.AddAttribute(57, "DataSource", Customers);
				builder.AddAttribute(58, "ShowClearButton", true);
				builder.AddAttribute(59, "Value", CustId);
				builder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => CustId = value));
				builder.AddAttribute(61, "ValueExpression", (Expression<Func<string>>)(() => CustId));
				builder.AddAttribute(62, "ChildContent", (RenderFragment)(dropDown =>
				{
					dropDown.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(0);
					// The selected customer's CustomerNo becomes CustId, and CustomerName is the
					// text shown for it.
					dropDown.AddAttribute(1, "Value", "CustomerNo");
					dropDown.AddAttribute(2, "Text", "CustomerName");
					dropDown.CloseComponent();
				}));
				builder.CloseComponent();
				builder.CloseElement();
			}
		}

		builder.OpenElement(63, "div");
		builder.AddAttribute(64, "class", "fv-row d-flex gap-12 mb-10");
		builder.AddMarkupContent(65, "<label class=\"fs-5 fw-bold form-label mb-2\"><span class=\"required\">Account Status</span></label>");
		builder.OpenRegion(66);
		// Unlike the roles, the active flag is written straight onto UserData as soon as the box
		// changes, before any submit.
		RenderCheckbox(builder, "form-check form-check-sm form-check-custom form-check-solid me-5 me-lg-20 fs-6 text-gray-600 fw-semibold", "Active", UserData.IsActivated, value => UserData.IsActivated = value);
		builder.CloseRegion();
		builder.CloseElement();

		builder.CloseElement();

		// The Discard button is a reset button that also closes the dialog through
		// data-bs-dismiss. The submit button triggers the EditForm's validation and then
		// OnValidSubmit.
		builder.AddMarkupContent(67, "<div class=\"text-center pt-15\"><button type=\"reset\" class=\"btn btn-light me-3\" data-kt-roles-modal-action=\"cancel\" data-bs-dismiss=\"modal\">Discard</button><button type=\"submit\" class=\"btn btn-primary\" data-kt-roles-modal-action=\"submit\"><span class=\"indicator-label\">Submit</span><span class=\"indicator-progress\">Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
		builder.CloseElement();
	}

	/// <summary>
	/// Every module gets a Read box. Create, Update and Delete are left out for the six modules
	/// listed below, and Approve and Can Receive appear only for Returns. For example, a
	/// StockReport row shows only Read, while a Returns row shows all six boxes.
	/// </summary>
	private void RenderPermissionRow(RenderTreeBuilder builder, AppPermission item)
	{
		builder.OpenElement(0, "tr");
		builder.OpenElement(1, "td");
		builder.AddAttribute(2, "class", "text-gray-800");
		builder.AddContent(3, item.ModuleName);
		builder.CloseElement();

		builder.OpenElement(4, "td");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "d-flex");

		builder.OpenRegion(7);
		RenderCheckbox(builder, "form-check form-check-sm form-check-custom form-check-solid me-5 me-lg-20", "Read", item.Read, value => item.Read = value);
		builder.CloseRegion();

		var isReportModule = item.ModuleName.Equals("GeoTracking")
			|| item.ModuleName.Equals("StockReport")
			|| item.ModuleName.Equals("SalesReport")
			|| item.ModuleName.Equals("PaymentReport")
			|| item.ModuleName.Equals("CustomerReport")
			|| item.ModuleName.Equals("EmployeeReport");

		if (!isReportModule)
		{
			builder.OpenRegion(8);
			RenderCheckbox(builder, "form-check form-check-custom form-check-solid me-5 me-lg-20", "Create", item.Create, value => item.Create = value);
			builder.CloseRegion();

			builder.OpenRegion(9);
			RenderCheckbox(builder, "form-check form-check-custom form-check-solid me-5 me-lg-20", "Update", item.Update, value => item.Update = value);
			builder.CloseRegion();

			builder.OpenRegion(10);
			RenderCheckbox(builder, "form-check form-check-custom form-check-solid me-lg-20", "Delete", item.Delete, value => item.Delete = value);
			builder.CloseRegion();
		}

		if (item.ModuleName.Equals("Returns"))
		{
			builder.OpenRegion(11);
			RenderCheckbox(builder, "form-check form-check-custom form-check-solid me-lg-20", "Approve", item.Approve, value => item.Approve = value);
			builder.CloseRegion();

			builder.OpenRegion(12);
			RenderCheckbox(builder, "form-check form-check-custom form-check-solid", "Can Receive", item.CanReceive, value => item.CanReceive = value);
			builder.CloseRegion();
		}

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Manual two-way binding. The checked value is formatted by BindConverter, and the onchange
	/// binder converts the event value to bool and passes it to setValue.
	/// SetUpdatesAttributeName("checked") tells the renderer that the event updates checked, so the
	/// box stays in sync when the same value is rendered again.
	/// </summary>
	private void RenderCheckbox(RenderTreeBuilder builder, string labelClass, string text, bool value, Action<bool> setValue)
	{
		builder.OpenElement(0, "label");
		builder.AddAttribute(1, "class", labelClass);
		builder.OpenElement(2, "input");
		builder.AddAttribute(3, "class", "form-check-input");
		builder.AddAttribute(4, "type", "checkbox");
		builder.AddAttribute(5, "checked", BindConverter.FormatValue(value));
		builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
		builder.SetUpdatesAttributeName("checked");
		builder.CloseElement();
		builder.OpenElement(7, "span");
		builder.AddAttribute(8, "class", "form-check-label");
		builder.AddContent(9, text);
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// The EditForm binds to the current PasswordResetModel and calls OnPasswordReset only after
	/// validation passes. The form body ignores the EditContext and is rendered by
	/// RenderPasswordForm.
	/// </summary>
	private void RenderPasswordModal(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "modal fade");
		builder.AddAttribute(2, "id", "kt_modal_update_password");
		builder.AddAttribute(3, "tabindex", "-1");
		builder.AddAttribute(4, "aria-hidden", "true");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "modal-dialog modal-dialog-centered mw-650px");
		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "modal-content");
		builder.AddMarkupContent(9, "<div class=\"modal-header\"><h2 class=\"fw-bold\">Update Password</h2><div class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-kt-users-modal-action=\"close\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div></div>");

		builder.OpenElement(10, "div");
		builder.AddAttribute(11, "class", "modal-body scroll-y mx-5 mx-xl-15 my-7");
		builder.OpenComponent<EditForm>(12);
		builder.AddAttribute(13, "Model", PasswordResetModel);
		builder.AddAttribute(14, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnPasswordReset));
		builder.AddAttribute(15, "id", "kt_modal_update_password_form");
		builder.AddAttribute(16, "class", "form");
		builder.AddAttribute(17, "action", "post");
		builder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(_ => RenderPasswordForm));
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Each text input binds on change, using BindConverter and a binder with
	/// SetUpdatesAttributeName("value"), so the model is updated when an input loses focus rather
	/// than on every keystroke. The strength meter and visibility toggle are static markup with
	/// data attributes, and no C# handler is attached to them.
	/// </summary>
	private void RenderPasswordForm(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataAnnotationsValidator>(0);
		builder.CloseComponent();
		builder.OpenComponent<ValidationSummary>(1);
		builder.CloseComponent();

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "fv-row mb-10");
		builder.AddMarkupContent(4, "<label class=\"required form-label fs-6 mb-2\">User Name</label>");
		builder.OpenElement(5, "input");
		builder.AddAttribute(6, "class", "form-control form-control-lg form-control-solid");
		builder.AddAttribute(7, "type", "email");
		builder.AddAttribute(8, "placeholder", "");
		builder.AddAttribute(9, "name", "username");
		builder.AddAttribute(10, "autocomplete", "off");
		builder.AddAttribute(11, "value", BindConverter.FormatValue(PasswordResetModel.Email));
		builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => PasswordResetModel.Email = value, PasswordResetModel.Email));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(13, "div");
		builder.AddAttribute(14, "class", "mb-10 fv-row");
		builder.AddAttribute(15, "data-kt-password-meter", "true");
		builder.OpenElement(16, "div");
		builder.AddAttribute(17, "class", "mb-1");
		builder.AddMarkupContent(18, "<label class=\"form-label fw-semibold fs-6 mb-2\">New Password</label>");
		builder.OpenElement(19, "div");
		builder.AddAttribute(20, "class", "position-relative mb-3");
		builder.OpenElement(21, "input");
		builder.AddAttribute(22, "class", "form-control form-control-lg form-control-solid");
		builder.AddAttribute(23, "type", "password");
		builder.AddAttribute(24, "placeholder", "");
		builder.AddAttribute(25, "name", "new_password");
		builder.AddAttribute(26, "autocomplete", "off");
		builder.AddAttribute(27, "value", BindConverter.FormatValue(PasswordResetModel.Password));
		builder.AddAttribute(28, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => PasswordResetModel.Password = value, PasswordResetModel.Password));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.AddMarkupContent(29, "<span class=\"btn btn-sm btn-icon position-absolute translate-middle top-50 end-0 me-n2\" data-kt-password-meter-control=\"visibility\"><i class=\"ki-duotone ki-eye-slash fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span><span class=\"path4\"></span></i><i class=\"ki-duotone ki-eye d-none fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span><span class=\"path3\"></span></i></span>");
		builder.CloseElement();
		builder.AddMarkupContent(30, "<div class=\"d-flex align-items-center mb-3\" data-kt-password-meter-control=\"highlight\"><div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px me-2\"></div><div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px me-2\"></div><div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px me-2\"></div><div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px\"></div></div>");
		builder.OpenComponent<ValidationMessage<string>>(31);
		builder.AddAttribute(32, "For", (Expression<Func<string>>)(() => PasswordResetModel.Password));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(33, "<div class=\"text-muted\">Use 8 or more characters with a mix of letters, numbers &amp; symbols.</div>");
		builder.CloseElement();

		builder.OpenElement(34, "div");
		builder.AddAttribute(35, "class", "fv-row mb-10");
		builder.AddMarkupContent(36, "<label class=\"form-label fw-semibold fs-6 mb-2\">Confirm New Password</label>");
		builder.OpenElement(37, "input");
		builder.AddAttribute(38, "class", "form-control form-control-lg form-control-solid");
		builder.AddAttribute(39, "type", "password");
		builder.AddAttribute(40, "placeholder", "");
		builder.AddAttribute(41, "name", "confirm_password");
		builder.AddAttribute(42, "autocomplete", "off");
		builder.AddAttribute(43, "value", BindConverter.FormatValue(PasswordResetModel.ConfirmPassword));
		builder.AddAttribute(44, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => PasswordResetModel.ConfirmPassword = value, PasswordResetModel.ConfirmPassword));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.OpenComponent<ValidationMessage<string>>(45);
		builder.AddAttribute(46, "For", (Expression<Func<string>>)(() => PasswordResetModel.ConfirmPassword));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement(47, "div");
		builder.AddAttribute(48, "class", "fv-row mb-10");
		builder.OpenElement(49, "label");
		builder.AddAttribute(50, "class", "form-check form-check-custom form-check-solid form-check-inline");
		// Unlike the hand-bound inputs, this box is bound through Value, ValueChanged and
		// ValueExpression, which lets the EditForm track the field for its ValidationMessage.
		builder.OpenComponent<InputCheckbox>(51);
		builder.AddAttribute(52, "class", "form-check-input");
		builder.AddAttribute(53, "type", "checkbox");
		builder.AddAttribute(54, "name", "toc");
		builder.AddAttribute(55, "Value", PasswordResetModel.ForcePasswordChange);
		builder.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => PasswordResetModel.ForcePasswordChange = value));
		builder.AddAttribute(57, "ValueExpression", (Expression<Func<bool>>)(() => PasswordResetModel.ForcePasswordChange));
		builder.CloseComponent();
		builder.AddMarkupContent(58, "<span class=\"form-check-label fw-semibold text-gray-700 fs-6\">Force User Password Change</span>");
		builder.CloseElement();
		builder.OpenComponent<ValidationMessage<bool>>(59);
		builder.AddAttribute(60, "For", (Expression<Func<bool>>)(() => PasswordResetModel.ForcePasswordChange));
		builder.CloseComponent();
		builder.CloseElement();

		// The submit button's id is the one that OnPasswordReset passes to OnIndicator and
		// OffIndicator.
		builder.AddMarkupContent(61, "<div class=\"text-center pt-15\"><button type=\"reset\" class=\"btn btn-light me-3\" data-kt-users-modal-action=\"cancel\">Discard</button><button type=\"submit\" class=\"btn btn-primary\" data-kt-users-modal-action=\"submit\" id=\"btn-password-reset\"><span class=\"indicator-label\">Submit</span><span class=\"indicator-progress\">Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
	}
}
