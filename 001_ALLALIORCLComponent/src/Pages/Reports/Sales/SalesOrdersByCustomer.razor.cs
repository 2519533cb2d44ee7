/*
 * Builds a per-customer sales pivot report from orders stored in a local Couchbase Lite database,
 * as a Blazor page with a filter panel, an export menu and a pivot table with a chart. On
 * initialization it opens the order collection, starts its replication, loads every order joined
 * with its product, customer, sales rep and market, and then calls GetReport. GetReport reloads
 * products, attaches them to the orders, keeps orders inside the StartValue to EndValue period and
 * flattens them into PivotOrdersByCustomer rows, which the render tree passes to the pivot as its
 * data source. The filter panel edits FilterSettings one field at a time through selectedIndex,
 * and Applyfilter rebuilds the rows before handing those settings to the pivot captured in
 * PivotView. Every export goes through PivotView, so the pivot must have rendered before an export
 * runs.
 */
#pragma warning disable 1591

namespace ALLALIO.RCLComponent.Pages.Reports.Sales
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;
	using Microsoft.AspNetCore.Components.Web;
	using Couchbase.Lite;
	using Couchbase.Lite.Query;
	using ALLALIO.RCLComponent.Data.Models;
	using ALLALIO.RCLComponent.Shared;
	using ALLALIO.RCLComponent.Services;
	using Syncfusion.Blazor.Grids;
	using Syncfusion.Blazor.PivotView;
	using Microsoft.JSInterop;
	using Syncfusion.Blazor.DropDowns;
	using System.Text.Json;
	using ALLALIO.RCLComponent.Data;
	using Syncfusion.Blazor.Charts;
	using Syncfusion.XlsIO;
	using System.Data;

	[Authorize]
	[Route("/report/sales/salesordersbycustomer")]
	public class SalesOrdersByCustomer : PageBase
	{
		/// <summary>
		/// Member names shown as selected in the Members box. ChangeField reloads this from the
		/// current field's filter setting, and the box writes it back when the user changes it.
		/// </summary>
		private string[] selectedItems;
		private string selectedField;
		/// <summary>
		/// Text from the Filter Type box. Only the exact value "Include" gives an include filter;
		/// anything else, null included, gives an exclude filter.
		/// </summary>
		private string selectedType;
		/// <summary>
		/// Index into FilterSettings: 0 is Customer, 1 is Product and 2 is Size. This matches the
		/// order of both dropDownData and FilterSettings, so reordering either list breaks the
		/// mapping.
		/// </summary>
		private int selectedIndex;
		/// <summary>
		/// Feeds the Apply button's Disabled attribute; MembersChange recomputes it.
		/// </summary>
		private bool disabled = false;
		private List<string> dropDownData = new List<string> { "Customer", "Product", "Size" };
		private List<string> typeData = new List<string> { "Include", "Exclude" };
		/// <summary>
		/// Options offered by the Members box. It points at one of the three name lists below.
		/// </summary>
		private List<string> memberData = new List<string>();
		/// <summary>
		/// These lists hold the distinct customer, product and size names from the current rows,
		/// and every GetReport call rebuilds them.
		/// </summary>
		private List<string> customerData = new List<string>();
		private List<string> productData = new List<string>();
		private List<string> sizeData = new List<string>();
		/// <summary>
		/// One filter per field, in the index order used by selectedIndex. Each starts as Exclude
		/// with an empty item array, which excludes nothing. Applyfilter hands this list to the
		/// pivot.
		/// </summary>
		public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting>
		{
			new PivotViewFilterSetting { Name = "Customer", Type = Syncfusion.Blazor.PivotView.FilterType.Exclude, Items = new string[0] },
			new PivotViewFilterSetting { Name = "Product", Type = Syncfusion.Blazor.PivotView.FilterType.Exclude, Items = new string[0] },
			new PivotViewFilterSetting { Name = "Size", Type = Syncfusion.Blazor.PivotView.FilterType.Exclude, Items = new string[0] }
		};
		/// <summary>
		/// Name of the collection opened and replicated in OnInitializedAsync. Both queries are
		/// created from that collection.
		/// </summary>
		private string collectionName = "order";
		/// <summary>
		/// Set by the component reference capture during rendering, so it is null until the pivot
		/// has rendered once. The export, filter and reset methods all use it.
		/// </summary>
		private SfPivotView<PivotOrdersByCustomer> PivotView { get; set; }
		/// <summary>
		/// Every order with its joined data, loaded once at initialization. GetReport reuses this
		/// list and does not query orders again.
		/// </summary>
		public IList<Order> Orders { get; set; }
		/// <summary>
		/// Rows bound to the pivot; each GetReport call replaces this list.
		/// </summary>
		public IList<PivotOrdersByCustomer> OrderVMs { get; set; }
		public List<PdfHeaderFooterContent> HeaderContent = new List<PdfHeaderFooterContent>();
		public List<ToolbarItems> PivotToolbar = new List<ToolbarItems>()
			{
				ToolbarItems.Grid,
				ToolbarItems.New,
				ToolbarItems.Save,
				ToolbarItems.Remove,
				ToolbarItems.Load,
				ToolbarItems.Rename,
				ToolbarItems.SubTotal,
				ToolbarItems.GrandTotal,
				ToolbarItems.ConditionalFormatting,
				ToolbarItems.NumberFormatting,
				ToolbarItems.Formatting,
				ToolbarItems.FieldList,
				ToolbarItems.Export,
				ToolbarItems.SubTotal,
				ToolbarItems.GrandTotal,
				ToolbarItems.Chart
			};
		/// <summary>
		/// The default period is the whole current year: Jan 1 to Dec 31 at midnight, converted to
		/// DateTimeOffset with the local offset. GetReport compares order dates by their Date part,
		/// so an order at 15:00 on Dec 31 becomes Dec 31 00:00 and still passes the EndValue check.
		/// </summary>
		public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
		public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
		private Collection OrderCollection { get; set; }

		protected override async Task OnInitializedAsync()
		{
			// The presets; the default range that GetReport filters orders by is set where
			// StartValue and EndValue are declared.
			InitPredifinedDateRange();

			// Each service call runs on the thread pool and is awaited before the next. So the
			// collection is fetched after the database, and replication starts only once the
			// collection exists.
			Database = await Task.Run(() => CouchbaseService.GetDatabase());

			OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

			await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>{
				OrderCollection
			}));

			// Left outer joins keep every order even when its product, customer, employee or
			// market is missing. The joined documents come back whole under productData,
			// customerData, salesRepData and marketData, ready for ToCObjects to map onto Order.
			var query = OrderCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id");

			// AllResults reads the whole result set into memory at once.
			var results = query.Execute().AllResults();

			// An empty result gives an empty list rather than null, so GetReport's loop and LINQ
			// calls still work.
			Orders = results.Count > 0 ? results?.ToCObjects<Order>().ToList() : new List<Order>();

			// GetReport needs Orders filled, so it must run after the query above.
			await GetReport();

			await base.OnInitializedAsync();
		}

		/// <summary>
		/// Rebuilds the pivot rows. It loads products, attaches each to its orders, keeps the
		/// orders within the selected period and flattens them. It also rebuilds the member lists,
		/// so the Members box offers only names present in the current period. OnInitializedAsync,
		/// Applyfilter and Reload all call it.
		/// </summary>
		private async Task GetReport()
		{
			// Inner joins drop any product that lacks a matching brand, size, category or unit
			// row. The left join to inventory, grouped by product id, sums that product's
			// inventory quantities into inventoryQty.
			var query = OrderCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");

			var results = query.Execute().AllResults();

			var products = results.Count > 0 ? results?.ToCObjects<Product>().ToList() : new List<Product>();

			// Sets each order's Product from the product query. An order whose code matches no
			// product ends with a null Product, and a duplicated code takes the first match.
			foreach (var order in Orders)
			{
				order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode);
			}

			// If StartValue or EndValue is null, the lifted comparison is false and no order
			// passes. The single & evaluates both sides. A missing customer or product leaves a
			// null name through ?., and such rows still count in the values.
			OrderVMs = Orders
				.Where(x => x.OrderDate.Date >= StartValue & x.OrderDate.Date <= EndValue)
				.Select(x => new PivotOrdersByCustomer
				{
					OrderDate = x.OrderDate.Date,
					Customer = x.Customer?.CustomerName,
					Product = x.Product?.Name,
					Size = x.Product?.SizeName,
					Qty = x.QtySold,
					Total = x.TotalSold.Value,
				}).ToList();

			// Distinct keeps a single null entry when some rows lack a name.
			customerData = OrderVMs.Select(x => x.Customer).Distinct().ToList();
			productData = OrderVMs.Select(x => x.Product).Distinct().ToList();
			sizeData = OrderVMs.Select(x => x.Size).Distinct().ToList();

			// The member list follows the selected field; Customer is the default, selectedIndex 0.
			memberData = (selectedIndex == 1 ? productData : selectedIndex == 2 ? sizeData : customerData);
		}

		/// <summary>
		/// Exports the pivot to a landscape PDF whose header carries a title line and the period,
		/// then saves the file through SaveFile. withChart is passed on to the pivot export: the
		/// menu passes false for Export as PDF and true for Export All as PDF. Any exception from
		/// the export or the save is caught and dropped, so nothing reaches the caller.
		/// </summary>
		public async Task ExportPDF(bool withChart)
		{
			try
			{
				PdfExportProperties pdfExportProperties = new()
				{
					FileName = "Sales Report by Customer",
					Header = new()
					{
						FromTop = 0,
						Height = 50,
						Contents = new List<PdfHeaderFooterContent>{
							new PdfHeaderFooterContent(){
								// The title sits at Y 5 and the period line at Y 30, both within
								// the 50-unit header height. A null bound formats as empty text.
								Type = ContentType.Text,
								Value = "Sales By Customer",
								Position = new PdfPosition(){X = 0, Y = 5},
								Style = new PdfContentStyle(){TextBrushColor = "#000000", FontSize = 13}
							},
							new PdfHeaderFooterContent(){
								Type = ContentType.Text,
								Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
								Position = new PdfPosition(){X = 0, Y = 30},
								Style = new PdfContentStyle(){TextBrushColor = "#000000", FontSize = 10}
							}
						}
					},
					IncludeTemplateColumn = true,
					PageOrientation = PageOrientation.Landscape,
				};
				using MemoryStream? stream = await PivotView.ExportToPdfAsync(pdfExportProperties, withChart, true);
				await SaveFile.Save($"Sales Report by Customer.pdf", stream);
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// The pivot returns the chart as a base64 string, which is decoded here into bytes for
		/// SaveFile. A failure in the export or the decoding is caught and dropped.
		/// </summary>
		public async Task ExportChart()
		{
			try
			{
				string streamValue = await PivotView.ExportToChartAsync(Syncfusion.Blazor.Charts.ExportType.PNG, "Chart", null, true);
				using var stream = new MemoryStream(Convert.FromBase64String(streamValue));
				await SaveFile.Save($"Sales Analysis by Customer.png", stream);
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// The Excel header has two rows, a large title and then the period, with each cell
		/// spanning 11 columns. A null StartValue or EndValue formats as empty text.
		/// </summary>
		public async Task ExportExcel()
		{
			ExcelExportProperties excelProperties = new()
			{
				FileName = $"Sales Report by Customer",
				Header = new()
				{
					HeaderRows = 2,
					Rows = new List<ExcelRow>() {
								new ExcelRow() {
									Index = 1,
									Cells = new List<ExcelCell>() {
										new ExcelCell(){
											Index = 1,
											RowSpan = 1,
											ColSpan = 11,
											Value = "Sales By Customer",
											Style = new ExcelStyle(){ FontColor="#000000", Bold = true, FontSize = 20, Italic=true, HAlign = ExcelHorizontalAlign.Center}}
									 }
								  },
								  new ExcelRow() {
									Index = 2,
									Cells = new List<ExcelCell>() {
										 new ExcelCell() {
											Index = 2,
											RowSpan = 1,
											ColSpan = 11,
											Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
											Style = new ExcelStyle(){ FontColor="#000000", Bold = true, FontSize = 14, Italic=true, HAlign = ExcelHorizontalAlign.Center}}
									 }
								  }
							   }
				}
			};

			await PivotView.ExportToExcelAsync(excelProperties, false, null, true, false);
		}

		private async void ExportCompleted(object args)
		{
		}

		/// <summary>
		/// Switches the filter panel to another field. The field name maps to its index, which is 0
		/// for anything other than Product or Size. The member options and the current selection
		/// are then loaded from that field, and the chosen filter type is written onto that field's
		/// setting. For example, choosing Size sets index 2, shows sizeData and restores
		/// FilterSettings[2].Items.
		/// </summary>
		private void ChangeField(ChangeEventArgs<string, string> args)
		{
			selectedIndex = (args.Value == "Product" ? 1 : args.Value == "Size" ? 2 : 0);

			memberData = (args.Value == "Product" ? productData : args.Value == "Size" ? sizeData : customerData);

			selectedItems = FilterSettings[selectedIndex].Items;

			FilterSettings[selectedIndex].Type = (selectedType == "Include" ? Syncfusion.Blazor.PivotView.FilterType.Include : Syncfusion.Blazor.PivotView.FilterType.Exclude);
		}

		/// <summary>
		/// Saves the chosen members on the current field's filter setting.
		/// </summary>
		private void MembersChange(MultiSelectChangeEventArgs<string[]> args)
		{
			FilterSettings[selectedIndex].Items = args.Value;

			// Apply is disabled only when both the Customer and the Product item arrays are null;
			// the Size array has no effect. All three start as empty arrays, so the button stays
			// enabled until both of those two are set to null.
			disabled = FilterSettings[0].Items != null || FilterSettings[1].Items != null ? false : true;
		}

		/// <summary>
		/// Rewrites the current field's filter type from selectedType, using the same rule as
		/// ChangeField.
		/// </summary>
		private void ChangeOrder(ChangeEventArgs<string, string> args)
		{
			FilterSettings[selectedIndex].Type = (selectedType == "Include" ? Syncfusion.Blazor.PivotView.FilterType.Include : Syncfusion.Blazor.PivotView.FilterType.Exclude);
		}

		/// <summary>
		/// Only stores the new range. The rows change on the next Applyfilter or Reload, both of
		/// which call GetReport.
		/// </summary>
		private void onDateRangeChange(Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?> args)
		{
			StartValue = args.StartDate;
			EndValue = args.EndDate;
		}

		/// <summary>
		/// Rows are rebuilt first so the new date range takes effect. Then the filter list is
		/// handed to the pivot and the dropdown is closed.
		/// </summary>
		private async Task Applyfilter()
		{
			await GetReport();	

			PivotView.DataSourceSettings.FilterSettings = FilterSettings;

			await HideDropDown("filterdropdown");
		}

		/// <summary>
		/// Empties the pivot's filter list and closes the dropdown; the data rows stay as they are.
		/// </summary>
		private async Task ResetFilter()
		{
			PivotView.DataSourceSettings.FilterSettings.Clear();

			await HideDropDown("filterdropdown");
		}

		/// <summary>
		/// Re-runs GetReport for the current period, and StateHasChanged re-renders so the pivot
		/// receives the new OrderVMs. Orders themselves are not reloaded.
		/// </summary>
		private async Task Reload()
		{
			await GetReport();

			StateHasChanged();
		}

		/// <summary>
		/// Script can call this under the name ExcelExportStream through the reference registered
		/// in OnAfterRenderAsync. It decodes the base64 workbook and saves it as an xlsx file.
		/// </summary>
		[JSInvokable("ExcelExportStream")]
		public async Task ExcelExportStream(string base64str)
		{
			var stream = new MemoryStream(Convert.FromBase64String(base64str));
			try
			{
				await SaveFile.Save("Sales Report By Customer.xlsx", stream);
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs on the first render only. It hands script a reference to this page so that script
		/// can call its JSInvokable methods.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender)
			{
				DotNetObjectReference<SalesOrdersByCustomer> objRef = DotNetObjectReference.Create(this);
				await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", objRef);
			}
		}

		/// <summary>
		/// Builds the page: a header with the title and breadcrumb, then a card. The card's toolbar
		/// holds the filter dropdown, the export menu and the refresh button, and its body holds
		/// the pivot. Sequence numbers are fixed literals per position, and helper calls are spaced
		/// so that their ranges never overlap.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "id", "kt_header");
			builder.AddAttribute(2, "class", "header");
			builder.AddAttribute(3, "data-kt-sticky", "true");
			builder.AddAttribute(4, "data-kt-sticky-name", "header");
			builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
			builder.AddAttribute(8, "id", "kt_header_container");
			builder.AddMarkupContent(9,
				"<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">" +
				"<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Sales By Customer</h1>" +
				"<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
				"<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>" +
				"<li class=\"breadcrumb-item text-muted\">Report</li>" +
				"<li class=\"breadcrumb-item text-gray-900\">Sales By Customer</li></ul></div>");
			// The shared TopWrapper component is placed inside the header container, after the
			// title block.
			builder.OpenComponent<TopWrapper>(10);
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(12, "div");
			builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
			builder.AddAttribute(14, "id", "kt_content");
			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "container-xxl");
			builder.AddAttribute(17, "id", "kt_content_container");
			builder.OpenElement(18, "div");
			builder.AddAttribute(19, "class", "card card-flush");

			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
			builder.AddMarkupContent(22, "<div class=\"card-title\"></div>");
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

			builder.OpenElement(25, "div");
			builder.AddMarkupContent(26,
				"<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\">" +
				"<i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
				"<span class=\"d-none d-md-inline\">Filter</span></button>");
			builder.OpenElement(27, "div");
			builder.AddAttribute(28, "class", "dropdown-menu w-300px w-md-325px");
			builder.AddAttribute(29, "aria-labelledby", "filterdropdown");
			builder.AddMarkupContent(30,
				"<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div>" +
				"<div class=\"separator border-gray-200\"></div>");
			builder.OpenElement(31, "div");
			builder.AddAttribute(32, "class", "px-7 py-5");

			builder.OpenElement(33, "div");
			builder.AddAttribute(34, "class", "mb-10");
			builder.AddMarkupContent(35, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
			// The picker shows StartValue and EndValue but does not bind them back;
			// onDateRangeChange stores the new range instead.
			builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDateRangePicker<DateTimeOffset?>>(36);
			builder.AddComponentParameter(37, "Placeholder", "Choose a Range");
			builder.AddComponentParameter(38, "StartDate", StartValue);
			builder.AddComponentParameter(39, "EndDate", EndValue);
			builder.AddAttribute(40, "ChildContent", (RenderFragment)(picker =>
			{
				picker.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerEvents<DateTimeOffset?>>(41);
				picker.AddComponentParameter(42, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
				picker.CloseComponent();
				// There are six presets. Each RenderPreset call uses four sequence numbers, so
				// start points 5 apart (46, 51 up to 71) leave 76 free for the Fields block.
				picker.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPresets>(44);
				picker.AddAttribute(45, "ChildContent", (RenderFragment)(presets =>
				{
					RenderPreset(presets, 46, "Today", Today, Today);
					RenderPreset(presets, 51, "This Week", WeekStart, WeekEnd);
					RenderPreset(presets, 56, "This Month", MonthStart, MonthEnd);
					RenderPreset(presets, 61, "Last Month", LastMonthStart, LastMonthEnd);
					RenderPreset(presets, 66, "This Year", YearStart, YearEnd);
					RenderPreset(presets, 71, "Last Year", LastYearStart, LastYearEnd);
				}));
				picker.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(76, "div");
			builder.AddAttribute(77, "class", "mb-10");
			builder.AddMarkupContent(78, "<label class=\"form-label fs-5 fw-semibold mb-3\">Fields:</label>");
			// Selecting a field updates selectedField through ValueChanged and also runs
			// ChangeField through ValueChange.
			builder.OpenComponent<SfDropDownList<string, string>>(79);
			builder.AddComponentParameter(80, "Placeholder", "Country");
			builder.AddComponentParameter(81, "DataSource", dropDownData);
			builder.AddComponentParameter(82, "Value", selectedField);
			builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedField = value));
			builder.AddComponentParameter(84, "ValueExpression", (Expression<Func<string>>)(() => selectedField));
			builder.AddAttribute(85, "ChildContent", (RenderFragment)(events =>
			{
				events.OpenComponent<DropDownListEvents<string, string>>(86);
				events.AddComponentParameter(87, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ChangeField));
				events.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(89, "div");
			builder.AddAttribute(90, "class", "mb-10");
			builder.AddMarkupContent(91, "<label class=\"form-label fs-5 fw-semibold mb-3\">Members:</label>");
			builder.OpenElement(92, "div");
			builder.AddAttribute(93, "class", "d-flex flex-column flex-wrap fw-semibold");
			// Member choices come from memberData, which ChangeField and GetReport replace.
			// MembersChange stores the chosen names on the current field.
			builder.OpenComponent<SfMultiSelect<string[], string>>(94);
			builder.AddComponentParameter(95, "AllowFiltering", false);
			builder.AddComponentParameter(96, "ShowClearButton", false);
			builder.AddComponentParameter(97, "Mode", VisualMode.CheckBox);
			builder.AddComponentParameter(98, "DataSource", memberData);
			builder.AddComponentParameter(99, "Placeholder", "Select Members");
			builder.AddComponentParameter(100, "ShowDropDownIcon", true);
			builder.AddComponentParameter(101, "Value", selectedItems);
			builder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string[]>(this, value => selectedItems = value));
			builder.AddComponentParameter(103, "ValueExpression", (Expression<Func<string[]>>)(() => selectedItems));
			builder.AddAttribute(104, "ChildContent", (RenderFragment)(events =>
			{
				events.OpenComponent<MultiSelectEvents<string[], string>>(105);
				events.AddComponentParameter(106, "ValueChange", EventCallback.Factory.Create<MultiSelectChangeEventArgs<string[]>>(this, MembersChange));
				events.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(108, "div");
			builder.AddAttribute(109, "class", "mb-10");
			builder.AddMarkupContent(110, "<label class=\"form-label fs-5 fw-semibold mb-3\">Filter Type:</label>");
			builder.OpenElement(111, "div");
			builder.AddAttribute(112, "class", "d-flex flex-column flex-wrap fw-semibold");
			// Filter type choice; ChangeOrder writes it onto the current field's setting.
			builder.OpenComponent<SfDropDownList<string, string>>(113);
			builder.AddComponentParameter(114, "Placeholder", "Exclude");
			builder.AddComponentParameter(115, "DataSource", typeData);
			builder.AddComponentParameter(116, "Value", selectedType);
			builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedType = value));
			builder.AddComponentParameter(118, "ValueExpression", (Expression<Func<string>>)(() => selectedType));
			builder.AddAttribute(119, "ChildContent", (RenderFragment)(events =>
			{
				events.OpenComponent<DropDownListEvents<string, string>>(120);
				events.AddComponentParameter(121, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ChangeOrder));
				events.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(123, "div");
			builder.AddAttribute(124, "class", "d-flex justify-content-end");
			builder.OpenElement(125, "button");
			builder.AddAttribute(126, "type", "button");
			builder.AddAttribute(127, "class", "btn btn-primary");
			// Reflects the value last computed in MembersChange.
			builder.AddAttribute(128, "Disabled", disabled);
			builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
			builder.AddContent(130, "Apply");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(132, "div");
			builder.AddAttribute(133, "class", "dropdown");
			builder.AddMarkupContent(134,
				"<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\">" +
				"<i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
				"<span class=\"d-none d-md-inline\">Export Report</span></button>");
			builder.OpenElement(135, "ul");
			builder.AddAttribute(136, "class", "dropdown-menu w-200px");
			// Each RenderMenuItem call takes six sequence numbers, so the calls start 7 apart
			// (137, 144, 151, 158) and the Refresh button continues at 165.
			RenderMenuItem(builder, 137, "Export as Excel", ExportExcel);
			RenderMenuItem(builder, 144, "Export as PDF", () => ExportPDF(false));
			RenderMenuItem(builder, 151, "Export All as PDF", () => ExportPDF(true));
			RenderMenuItem(builder, 158, "Export Chart", () => ExportChart());
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(165, "button");
			builder.AddAttribute(166, "type", "button");
			builder.AddAttribute(167, "class", "btn btn-light-primary");
			builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
			builder.AddAttribute(169, "title", "Refresh");
			builder.AddMarkupContent(170, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
			builder.AddMarkupContent(171, "<span class=\"d-none d-md-inline\">Refresh</span>");
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(173, "div");
			builder.AddAttribute(174, "class", "card-body pt-5");
			// The pivot shows customers as rows, product and then size as nested columns, and Qty
			// and Total as values. These field names are strings that match the
			// PivotOrdersByCustomer properties, so renaming a property means changing them here as
			// well.
			builder.OpenComponent<SfPivotView<PivotOrdersByCustomer>>(175);
			builder.AddComponentParameter(176, "Width", "100%");
			builder.AddComponentParameter(177, "Height", "100%");
			builder.AddComponentParameter(178, "MinHeight", "500px");
			builder.AddComponentParameter(179, "ShowToolbar", true);
			builder.AddComponentParameter(180, "Toolbar", PivotToolbar);
			builder.AddComponentParameter(181, "AllowPdfExport", true);
			builder.AddComponentParameter(182, "AllowExcelExport", true);
			builder.AddComponentParameter(183, "EnableVirtualization", true);
			builder.AddComponentParameter(184, "ShowGroupingBar", false);
			builder.AddComponentParameter(185, "AllowGrouping", true);
			builder.AddComponentParameter(186, "ShowFieldList", true);
			builder.AddComponentParameter(187, "AllowConditionalFormatting", true);
			builder.AddComponentParameter(188, "AllowNumberFormatting", true);
			builder.AddComponentParameter(189, "AllowCalculatedField", true);
			builder.AddComponentParameter(190, "Target", "kt_content_container");
			builder.AddAttribute(191, "ChildContent", (RenderFragment)(pivot =>
			{
				pivot.OpenComponent<PivotViewDisplayOption>(192);
				// The table is shown first, and View set to Both keeps the chart available as
				// well.
				pivot.AddComponentParameter(193, "Primary", Syncfusion.Blazor.PivotView.Primary.Table);
				pivot.AddComponentParameter(194, "View", Syncfusion.Blazor.PivotView.View.Both);
				pivot.CloseComponent();

				pivot.OpenComponent<PivotViewDataSourceSettings<PivotOrdersByCustomer>>(196);
				// OrderVMs is read on every render, so a new list from GetReport reaches the pivot
				// once the page re-renders.
				pivot.AddComponentParameter(197, "DataSource", OrderVMs);
				pivot.AddComponentParameter(198, "ExpandAll", false);
				pivot.AddComponentParameter(199, "EnableSorting", true);
				pivot.AddAttribute(200, "ChildContent", (RenderFragment)(settings =>
				{
					settings.OpenComponent<PivotViewColumns>(201);
					settings.AddAttribute(202, "ChildContent", (RenderFragment)(columns =>
					{
						columns.OpenComponent<PivotViewColumn>(203);
						columns.AddComponentParameter(204, "Name", "Product");
						columns.CloseComponent();
						columns.OpenComponent<PivotViewColumn>(206);
						columns.AddComponentParameter(207, "Name", "Size");
						columns.CloseComponent();
					}));
					settings.CloseComponent();

					settings.OpenComponent<PivotViewRows>(209);
					settings.AddAttribute(210, "ChildContent", (RenderFragment)(rows =>
					{
						rows.OpenComponent<PivotViewRow>(211);
						rows.AddComponentParameter(212, "Name", "Customer");
						rows.CloseComponent();
					}));
					settings.CloseComponent();

					settings.OpenComponent<PivotViewValues>(214);
					settings.AddAttribute(215, "ChildContent", (RenderFragment)(values =>
					{
						values.OpenComponent<PivotViewValue>(216);
						values.AddComponentParameter(217, "Name", "Qty");
						values.AddComponentParameter(218, "Caption", "Qty Sold");
						values.CloseComponent();
						values.OpenComponent<PivotViewValue>(220);
						values.AddComponentParameter(221, "Name", "Total");
						values.AddComponentParameter(222, "Caption", "Sold Amount");
						values.CloseComponent();
					}));
					settings.CloseComponent();

					settings.OpenComponent<PivotViewFormatSettings>(224);
					settings.AddAttribute(225, "ChildContent", (RenderFragment)(formats =>
					{
						// Formats by field name: OrderDate as dd/MM/yyyy, Qty as whole numbers
						// through N0, and Total as currency with grouping separators.
						formats.OpenComponent<PivotViewFormatSetting>(226);
						formats.AddComponentParameter(227, "Name", "OrderDate");
						formats.AddComponentParameter(228, "Type", Syncfusion.Blazor.PivotView.FormatType.Date);
						formats.AddComponentParameter(229, "Format", "dd/MM/yyyy");
						formats.CloseComponent();
						formats.OpenComponent<PivotViewFormatSetting>(231);
						formats.AddComponentParameter(232, "Name", "Qty");
						formats.AddComponentParameter(233, "Format", "N0");
						formats.CloseComponent();
						formats.OpenComponent<PivotViewFormatSetting>(235);
						formats.AddComponentParameter(236, "Name", "Total");
						formats.AddComponentParameter(237, "Format", "C");
						formats.AddComponentParameter(238, "UseGrouping", true);
						formats.CloseComponent();
					}));
					settings.CloseComponent();
				}));
				pivot.CloseComponent();

				pivot.OpenComponent<PivotViewGridSettings>(240);
				pivot.CloseComponent();

				pivot.OpenComponent<PivotChartSettings>(242);
				// The chart title shows the current period; a null bound becomes empty text
				// through ?..
				pivot.AddComponentParameter(243, "Title", $"Sales Analysis By Customer ({StartValue?.ToString("dd/MM/yyyy")} - {EndValue?.ToString("dd/MM/yyyy")})");
				pivot.AddAttribute(244, "ChildContent", (RenderFragment)(chart =>
				{
					chart.OpenComponent<PivotChartSeries>(245);
					// Values are drawn as a line series with visible data labels and no border on
					// the primary Y axis.
					chart.AddComponentParameter(246, "Type", Syncfusion.Blazor.PivotView.ChartSeriesType.Line);
					chart.AddAttribute(247, "ChildContent", (RenderFragment)(series =>
					{
						series.OpenComponent<PivotChartPrimaryYAxis>(248);
						series.AddAttribute(249, "ChildContent", (RenderFragment)(axis =>
						{
							axis.OpenComponent<PivotChartPrimaryYAxisBorder>(250);
							axis.AddComponentParameter(251, "Width", 0);
							axis.CloseComponent();
						}));
						series.CloseComponent();

						series.OpenComponent<PivotChartMarkerSettings>(253);
						series.AddAttribute(254, "ChildContent", (RenderFragment)(marker =>
						{
							marker.OpenComponent<PivotChartMarkerDataLabel>(255);
							marker.AddComponentParameter(256, "Visible", true);
							marker.AddComponentParameter(257, "Fill", "white");
							marker.AddComponentParameter(258, "Position", Syncfusion.Blazor.PivotView.LabelPosition.Auto);
							marker.CloseComponent();
						}));
						series.CloseComponent();
					}));
					chart.CloseComponent();
				}));
				pivot.CloseComponent();

				pivot.OpenComponent<PivotViewEvents<PivotOrdersByCustomer>>(260);
				pivot.AddComponentParameter(261, "ExportCompleted", new Action<object>(ExportCompleted));
				pivot.CloseComponent();
			}));
			// Captures the rendered pivot into PivotView; this is the only place that sets it.
			builder.AddComponentReferenceCapture(262, value => PivotView = (SfPivotView<PivotOrdersByCustomer>)value);
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Emits one date preset using numbers sequence through sequence+3, so callers must space
		/// their calls at least four apart.
		/// </summary>
		private void RenderPreset(RenderTreeBuilder builder, int sequence, string label, DateTime start, DateTime end)
		{
			builder.OpenComponent<Syncfusion.Blazor.Calendars.DateRangePickerPreset>(sequence);
			builder.AddComponentParameter(sequence + 1, "Label", label);
			builder.AddComponentParameter(sequence + 2, "Start", start);
			builder.AddComponentParameter(sequence + 3, "End", end);
			builder.CloseComponent();
		}

		/// <summary>
		/// Emits one menu item with a clickable link using numbers sequence through sequence+5.
		/// onClick runs as an event callback on this page, which re-renders after the callback
		/// finishes.
		/// </summary>
		private void RenderMenuItem(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick)
		{
			builder.OpenElement(sequence, "li");
			builder.OpenElement(sequence + 1, "a");
			builder.AddAttribute(sequence + 2, "role", "button");
			builder.AddAttribute(sequence + 3, "class", "dropdown-item px-3");
			builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
			builder.AddContent(sequence + 5, text);
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// One flat pivot row per order inside the period. Its property names are the field names
		/// that the pivot, the filters and the member lists refer to.
		/// </summary>
		public class PivotOrdersByCustomer
		{
			public DateTime OrderDate { get; set; }
			public string Customer { get; set; }
			public string Product { get; set; }
			public string Size { get; set; }
			/// <summary>
			/// Qty comes from the order's QtySold and Total from TotalSold.
			/// </summary>
			public int Qty { get; set; }
			public double Total { get; set; }
		}
	}
}
#pragma warning restore 1591
