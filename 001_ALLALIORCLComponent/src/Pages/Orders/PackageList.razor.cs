/*
 * Shows an authorized page listing packages grouped by package slip, with search, date and status
 * filters, PDF or Excel export, and a modal for adding or viewing packages. On initialization it
 * opens the Couchbase Lite database and the package and shipment collections, starts replication
 * for both, and only then calls LoadPackages. LoadPackages runs queries for products, packages and
 * shipments, joins them in memory and builds the PackageGroupVMs list that the grid shows. The
 * filter handlers each replace SearchQuery, and the grid receives it through its Query attribute
 * on the next render. The render tree captures the grid and the package modal into fields, so
 * Export, RealmChanged, AddPackage and ViewPackage work only after the first render.
 */
using Syncfusion.Blazor.Data;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Shared;
using Couchbase.Lite;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.SplitButtons;
using Microsoft.AspNetCore.Authorization;
using Syncfusion.Blazor.Calendars;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace ALLALIO.RCLComponent.Pages.Orders
{
    [Authorize]
    [Route("/orders/packagelist")]
    public class PackageList : PageBase
    {
        /// <summary>
        /// Not read or assigned anywhere in this class. The package list lives only as a local
        /// inside LoadPackages.
        /// </summary>
        private IList<Package> Packages { get; set; }
        /// <summary>
        /// One row per package slip, rebuilt by each LoadPackages call and bound as the grid's
        /// DataSource.
        /// </summary>
        private IList<PackageGroupVM> PackageGroupVMs { get; set; }
        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree, so it stays null until
        /// the grid has rendered once.
        /// </summary>
        SfGrid<PackageGroupVM> DefaultGrid;
        /// <summary>
        /// Last combined filter built by a filter handler. Each handler overwrites it before
        /// wrapping it in a new SearchQuery.
        /// </summary>
        private WhereFilter ColumnPredicate = new();
        /// <summary>
        /// Individual conditions that feed ColumnPredicate. Each handler replaces the whole list
        /// rather than appending to the previous one.
        /// </summary>
        private List<WhereFilter> Predicate = new();
        /// <summary>
        /// Passed to the grid's Query attribute. Assigning a new Query replaces whatever search,
        /// status or date filter was active before.
        /// </summary>
        public Query SearchQuery { get; set; }
        [Parameter]
        public PackageComponent packageComponent { get; set; }
        /// <summary>
        /// The default period is the current calendar year in local time, from 1 January to 31
        /// December. Export prints this period unless the user picks a different range.
        /// </summary>
        public DateTimeOffset? StartValue { get; set; } = new DateTimeOffset(new DateTime(DateTime.Now.Year, 1, 1));
        public DateTimeOffset? EndValue { get; set; } = new DateTimeOffset(new DateTime(DateTime.Now.Year, 12, 31));
        /// <summary>
        /// Two-way bound to the status dropdown in the filter panel. It is read only when Apply is
        /// clicked, so choosing a status alone does not filter the grid.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Fields the grid's search settings apply their key to.
        /// </summary>
        public string[] InitSearch = { "PackageDate" };
        private string collectionName = "package";
        private Collection PackageCollection { get; set; }
        private Collection ShipmentCollection { get; set; }
        /// <summary>
        /// The steps run in order because each depends on the one before it. Replication takes both
        /// collections, and LoadPackages queries PackageCollection and ShipmentCollection directly.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
			InitPredifinedDateRange();

			// Open the database
			Database = await Task.Run(() =>
			{
				return CouchbaseService.GetDatabase();
			});

			//Get collection
			PackageCollection = await Task.Run(() =>
			{
				return CouchbaseService.GetCollection(collectionName);
			});

			//Get collection
			ShipmentCollection = await Task.Run(() =>
			{
				return CouchbaseService.GetCollection("shipment");
			});

			// Replication is started for both collections together, before the first load.
			await Task.Run(() =>
			{
				return CouchbaseService.StartReplication([PackageCollection, ShipmentCollection]);
			});

			LoadPackages();
        }
        /// <summary>
        /// Builds PackageGroupVMs in three phases: products by code, then packages with their order
        /// and customer, then shipments with their packages. It finishes by grouping packages by
        /// slip number and re-rendering.
        /// </summary>
        private void LoadPackages()
        {
           #region  PACKAGE RETRIEVAL
            // Collect all available products
            List<Result> initialResult = PackageCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
            // The query text names its own sources through the _ scope, so it is issued through
            // PackageCollection even though it reads products, brands, sizes, categories, units
            // and inventory. inventoryQty is the summed inventory qty per product.
            var Products = initialResult?.ToCObjects<Product>()?.ToList();

            // Collect all packages with their orders and customers
            List <Result> initialResultList = PackageCollection.CreateQuery(@"select a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedDate from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id").Execute().AllResults();
            // When the query returns no rows, the code skips the conversion and uses an empty
            // list, so the loops and grouping below work on nothing rather than on null.
            var root = initialResultList.Count > 0 ? initialResultList?.ToCObjects<Package>().ToList() : new List<Package>();

            // Populate Package Order with Product
            foreach (var item in root)
            {
                // Matches by product code against the product query above. If no code matches,
                // Product stays null. Packages that did not join to an order are skipped.
                if (item.Order != null)
                    item.Order.Product = Products.FirstOrDefault(x => x.Code == item.Order.ProductCode);
            }
            #endregion

			#region SHIPMENT RETRIEVAL
			// Collect all shipments with their customers
			List<Result> initialShipmentResult = ShipmentCollection.CreateQuery(@"select a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.shipment a left outer join _.customer c on a.customer=c.id").Execute().AllResults();
			// Same empty-result handling as the package list, giving zero shipments when the query
			// finds none.
			var shipment = initialShipmentResult.Count > 0 ? initialShipmentResult?.ToCObjects<Shipment>().ToList() : new List<Shipment>();

            // Populate Shipment with Packages
            foreach (var item in shipment)
            {
                // Links each shipment to the loaded packages whose Id appears in its PackageIds.
                // Ids with no matching loaded package are dropped, and a shipment whose ids match
                // nothing gets an empty list.
                item.Packages = root.Where(x => item.PackageIds.Contains(x.Id)).ToList();
            }
			#endregion


			// Collect all available package groups
			PackageGroupVMs = root.GroupBy(g => new
            {
                g.PackageSlipNo
            }).Select(s => new PackageGroupVM
            {
                PackageSlip = s.Key.PackageSlipNo,
                PackageDate = s.FirstOrDefault().PackageDate,
                OrderNo = s.FirstOrDefault().OrderNo,
                Status = s.FirstOrDefault().Status,
                PackageCount = s.Sum(c => c.Qty),
                Total = s.Sum(x => x.Total),
                CustomerName = s.FirstOrDefault().CustomerName,
                Unit  =s.FirstOrDefault().Order?.Product?.UnitName,
                ShipmentVM = shipment.Where(x => x.Packages.Select(a => a.PackageSlipNo).Contains(s.Key.PackageSlipNo)).Select(x => new ShipmentVM
                {
                    ShipmentDate = x.ShipmentDate,
                    ShipmentNo = x.ShipmentNo,
                    Carrier = x.Carrier
                }).FirstOrDefault()
            }).ToList();
			// Re-renders so the grid receives the rebuilt list. The Refresh button and the modal's
			// OnSubmitSuccessful callback both reach this through LoadPackages.
			StateHasChanged();
        }

		#region  Filtering/Searching
		/// <summary>
		/// Runs on every keystroke in the search box. It matches the typed text case-insensitively
		/// against order number, slip number or customer name, and a row passes if any one of them
		/// contains the text.
		/// </summary>
		public void OnInput(ChangeEventArgs args)
        {
            Predicate = new List<WhereFilter>()
             { new WhereFilter { Field = "OrderNo", value = args.Value, Operator = "contains", IgnoreCase = true },
               new WhereFilter { Field = "PackageSlip", value = args.Value, Operator = "contains", IgnoreCase = true },
                new WhereFilter { Field = "CustomerName", value = args.Value, Operator = "contains", IgnoreCase = true }};
            // The OR join means text matching in any of the three columns keeps the row.
            ColumnPredicate = WhereFilter.Or(Predicate);
            // A new Query discards any date or status filter applied earlier. Searching and the
            // Apply filter do not combine.
            this.SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// Filters the grid to one status, matched case-insensitively. A null value, as sent when a
        /// dropdown is cleared, removes every filter instead.
        /// </summary>
        public void OnStatusChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
        {
            if (args.Value == null)
            {
                this.SearchQuery = new Query();
                return;
            }
            Predicate = new()
            { new WhereFilter() { Field = "Status", value = args.Value, Operator = "equal", IgnoreCase = true } };
            ColumnPredicate = WhereFilter.And(Predicate);
            this.SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// Only stores the chosen range. The grid is not filtered until Applyfilter runs.
        /// </summary>
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            StartValue = args.StartDate;
            EndValue = args.EndDate;
        }
        /// <summary>
        /// The range runs from the start value through the whole day of the end value, so packages
        /// on both boundary days are included. Status is added only when one is selected, and all conditions must hold
        /// together.
        /// </summary>
        private async Task Applyfilter()
        {
            // The upper bound is the day after EndValue with lessThan. With a start of 1 Jan and
            // an end of 31 Dec 00:00, this keeps dates from 1 Jan 00:00 up to, but not including,
            // 1 Jan of the next year. A null EndValue gives a null bound.
            Predicate = new()
            {
                new WhereFilter() { Field = "PackageDate", value = StartValue, Operator = "greaterThanOrEqual", IgnoreCase = true },
                new WhereFilter() { Field = "PackageDate", value = EndValue?.AddDays(1), Operator = "lessThan", IgnoreCase = true },
            };
            // An empty or null Status adds no condition, so all statuses pass.
            if (!string.IsNullOrEmpty(Status))
            {
                Predicate.Add(new WhereFilter() { Field = "Status", value = Status, Operator = "equal", IgnoreCase = true });
            }
            ColumnPredicate = WhereFilter.And(Predicate);
            this.SearchQuery = new Query().Where(ColumnPredicate);
            // Closes the filter panel, whose toggle button has the id filterdropdown in the
            // markup.
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// Unlike Applyfilter, both bounds here are strict and EndValue is not extended. A package
        /// dated exactly at StartValue is excluded, as is anything on the end day from the EndValue
        /// time onward.
        /// </summary>
        private void Initfilter()
        {
            Predicate = new()
            {
                new WhereFilter() { Field = "PackageDate", value = StartValue, Operator = "greaterThan", IgnoreCase = true },
                new WhereFilter() { Field = "PackageDate", value = EndValue, Operator = "lessThan", IgnoreCase = true },
            };
            ColumnPredicate = WhereFilter.And(Predicate);
            this.SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// Clears the grid filter but leaves StartValue, EndValue and Status as selected. Those
        /// values therefore reappear in the panel and apply again on the next Apply.
        /// </summary>
        private async Task ResetFilter()
        {
            this.SearchQuery = new Query();
            await HideDropDown("filterdropdown");
        }
        #endregion

        /// <summary>
        /// Exports the rows the grid currently shows, in the grid's column order, with a title and
        /// a period line. Type is "pdf" or "excel", as sent by AddExportItem. Any other value
        /// builds the data and headers but saves nothing.
        /// </summary>
        public async Task Export(string type)
        {

			try
			{
                var fileName = "Package List";
                var title = "Package List Report";
                // The yyy specifier prints the year with at least three digits, so a 2024 date
                // still shows as 2024. Value throws if either end of the range is null, which
                // lands in the catch below.
                var period = $"Period : {StartValue.Value:dd MMM yyy} - {EndValue.Value:dd MMM yyy}";

                // CurrentViewData reflects the grid's current search, filter and sort, so the
                // export matches the view rather than the whole PackageGroupVMs list.
                var nav = DefaultGrid.CurrentViewData.Cast<PackageGroupVM>();
                // The property order here must match the header order built below, because each
                // anonymous object becomes one row under those headers.
                var gridData = nav.Select(x => new
                {
                    PACKAGE_DATE = x.PackageDate.ToString("dd/MM/yyyy"),
                    Package_Number = x.PackageSlip,
                    Carrier = x.Carrier,
                    Order_No = x.OrderNo,
                    Status  = x.Status,
                    Shipment_Date = x.ShipmentDate,
                    Customer_Name = x.CustomerName,
                    Qty = x.PackageCount,
                    Unit = x.Unit,
                }).ToList<object>();

				// The visible grid columns are, in order, package date, package number, carrier,
				// sales order, status, shipment date, customer name, qty and actions. Inserting
				// Unit at index 8 puts it before actions, and Take(9) then drops actions, giving
				// nine headers for the nine exported fields. Hiding a grid column would shift this
				// alignment.
				var headerStrings = await DefaultGrid.GetVisibleColumnsAsync();
				var uomColumn = new GridColumn()
				{
					HeaderText = "Unit",
				};
				headerStrings.Insert(8,uomColumn);
				var headers = headerStrings.Take(9).Select(x => x.HeaderText).ToList();

				// Generate PDF Export
				if (type == "pdf")
                {
                    var exportPDF = new GeneratePDFService();
					// The using declarations dispose each stream when its if-block ends, after
					// Save has completed.
					using var pdfStream = exportPDF.CreateGridPdf(gridData, headers,title,period);
                    await SaveFile.Save($"{fileName}.pdf", pdfStream);
				}


				// Generate Excel Export
				if (type == "excel")
                {
                    var excel = new GenerateExcelService();
                    using var excelStream = excel.CreateGridExcel(gridData, title, period, headers);
                    await SaveFile.Save($"{fileName}.xlsx", excelStream);
                }
			}
			catch (Exception)
			{
			}

		}

        #region  Maintenance
        /// <summary>
        /// LoadPackages already calls StateHasChanged, so the second call only requests another
        /// render.
        /// </summary>
        private async Task Reload()
        {
            LoadPackages();
            StateHasChanged();
        }
        /// <summary>
        /// Clears OrderNo before AddPackage, so the modal starts without an order carried over from
        /// a previous view. packageComponent is set by the reference capture in BuildRenderTree.
        /// </summary>
        private async Task AddPackage()
        {
            packageComponent.OrderNo = null;
            await packageComponent.AddPackage();
            await OpenModal("kt_modal_package");
        }
        /// <summary>
        /// Passes the row's order number first and then asks the modal to load the slip, so the
        /// modal has both before it opens.
        /// </summary>
        private async Task ViewPackage(PackageGroupVM record)
        {
            packageComponent.OrderNo = record.OrderNo;
            await packageComponent.ViewPackage(record.PackageSlip);
            await OpenModal("kt_modal_package");
        }

		/// <summary>
		/// Refreshes the grid against its current DataSource without re-running the queries. It
		/// needs the grid reference that the first render captures.
		/// </summary>
		private async void RealmChanged(object sender, EventArgs eventArgs)
		{
			await DefaultGrid.Refresh();
		}
		public void Dispose()
		{
		}
        #endregion

        #region  Layout
        /// <summary>
        /// Sequence numbers are fixed literals for each position in the tree, because Blazor's
        /// diffing matches frames by them. New frames need numbers that no existing position uses.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page header with title, breadcrumb and top wrapper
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
                "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Packages</h1>" +
                "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
                "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>" +
                "<li class=\"breadcrumb-item text-muted\">Order</li>" +
                "<li class=\"breadcrumb-item text-gray-900\">Package Listing</li></ul></div>");
            builder.OpenComponent<TopWrapper>(10);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Page content
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
            builder.AddAttribute(14, "id", "kt_content");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "container-xxl");
            builder.AddAttribute(17, "id", "kt_content_container");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card card-flush");

            // Card header: search box and toolbar
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card-title");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-flex align-items-center position-relative my-1");
            builder.AddMarkupContent(26, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.OpenElement(27, "input");
            builder.AddAttribute(28, "type", "text");
            builder.AddAttribute(29, "class", "form-control form-control-solid w-250px ps-12");
            builder.AddAttribute(30, "placeholder", "Search Shipping");
            // Each input event rebuilds SearchQuery through OnInput, and the re-render that
            // follows the callback passes the new query to the grid.
            builder.AddAttribute(31, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

            // Filter dropdown
            builder.OpenElement(35, "div");
            builder.AddMarkupContent(36, "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\"><i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Filter</span></button>");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "dropdown-menu w-300px w-md-325px");
            builder.AddAttribute(39, "aria-labelledby", "filterdropdown");
            builder.AddMarkupContent(40, "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div><div class=\"separator border-gray-200\"></div>");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "px-7 py-5");

            // Period
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "mb-10");
            builder.AddMarkupContent(45, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
            // StartDate and EndDate are passed one way. Changes come back only through the
            // ValueChange event registered in the child content.
            builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(46);
            builder.AddAttribute(47, "Placeholder", "Choose a Range");
            builder.AddAttribute(48, "StartDate", StartValue);
            builder.AddAttribute(49, "EndDate", EndValue);
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(picker =>
            {
                picker.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(51);
                picker.AddAttribute(52, "ValueChange", EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
                picker.CloseComponent();
                picker.OpenComponent<DateRangePickerPresets>(54);
                picker.AddAttribute(55, "ChildContent", (RenderFragment)(presets =>
                {
                    // Each AddPreset call uses four sequence numbers starting at the one given.
                    // Starting points five apart, such as 56, 61 and 66, keep the ranges from
                    // overlapping.
                    AddPreset(presets, 56, "Today", Today, Today);
                    AddPreset(presets, 61, "This Week", WeekStart, WeekEnd);
                    AddPreset(presets, 66, "This Month", MonthStart, MonthEnd);
                    AddPreset(presets, 71, "Last Month", LastMonthStart, LastMonthEnd);
                    AddPreset(presets, 76, "This Year", YearStart, YearEnd);
                    AddPreset(presets, 81, "Last Year", LastYearStart, LastYearEnd);
                }));
                picker.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Status
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "mb-10");
            builder.AddMarkupContent(88, "<label class=\"form-label fs-5 fw-semibold mb-3\">Status:</label>");
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "d-flex flex-column flex-wrap fw-semibold");
            // Only Status is updated here. ValueExpression is supplied together with Value and
            // ValueChanged, as needed for this manual two-way binding.
            builder.OpenComponent<SfDropDownList<string, string>>(91);
            builder.AddAttribute(92, "Placeholder", "Status");
            builder.AddAttribute(93, "ShowClearButton", true);
            builder.AddAttribute(94, "DataSource", new[] { "Not Shipped", "Shipped", "Delivered" });
            builder.AddAttribute(95, "Value", Status);
            builder.AddAttribute(96, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Status = value));
            builder.AddAttribute(97, "ValueExpression", (Expression<Func<string>>)(() => Status));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Filter actions
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "d-flex justify-content-end");
            builder.OpenElement(101, "button");
            builder.AddAttribute(102, "type", "reset");
            builder.AddAttribute(103, "class", "btn btn-light btn-active-light-primary me-2");
            builder.AddAttribute(104, "data-kt-menu-dismiss", "true");
            // Reset clears the grid query only; see ResetFilter.
            builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
            builder.AddContent(106, "Reset");
            builder.CloseElement();
            builder.OpenElement(108, "button");
            builder.AddAttribute(109, "type", "button");
            builder.AddAttribute(110, "class", "btn btn-primary");
            // Apply builds the date-range filter, plus status when one is chosen, and closes the
            // panel.
            builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
            builder.AddContent(112, "Apply");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Export dropdown
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "dropdown");
            builder.AddMarkupContent(116, "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\"><i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> <span class=\"d-none d-md-inline\">Export Report</span></button>");
            builder.OpenElement(117, "ul");
            builder.AddAttribute(118, "class", "dropdown-menu w-150px");
            // AddExportItem uses six sequence numbers per call, so 119 covers 119 to 124 and the
            // next item starts at 126.
            AddExportItem(builder, 119, "Export as Excel", "excel");
            AddExportItem(builder, 126, "Export as PDF", "pdf");
            builder.CloseElement();
            builder.CloseElement();

            // Refresh
            builder.OpenElement(133, "button");
            builder.AddAttribute(134, "type", "button");
            builder.AddAttribute(135, "class", "btn btn-light-primary");
            // Reload re-runs every query, so the grid also picks up changes that replication has
            // brought in.
            builder.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
            builder.AddAttribute(137, "title", "Refresh");
            builder.AddMarkupContent(138, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.AddMarkupContent(139, "<span class=\"d-none d-md-inline\">Refresh</span>");
            builder.CloseElement();

            // New package
            builder.OpenElement(141, "button");
            builder.AddAttribute(142, "class", "btn btn-primary");
            builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPackage));
            builder.AddContent(144, "New Package");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Card body: package grid
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "card-body pt-0");
            // The grid pages, sorts and filters in memory over PackageGroupVMs, using whatever
            // SearchQuery is current at render time.
            builder.OpenComponent<SfGrid<PackageGroupVM>>(148);
            builder.AddAttribute(149, "DataSource", PackageGroupVMs);
            builder.AddAttribute(150, "AllowPaging", true);
            builder.AddAttribute(151, "AllowSorting", true);
            builder.AddAttribute(152, "RowHeight", 60d);
            builder.AddAttribute(153, "Query", SearchQuery);
            builder.AddAttribute(154, "AllowResizing", true);
            builder.AddAttribute(155, "AllowTextWrap", true);
            builder.AddAttribute(156, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridSearchSettings>(157);
                grid.AddAttribute(158, "Fields", InitSearch);
                grid.AddAttribute(159, "Operator", (Syncfusion.Blazor.Operator)5);
                // The search key is the current year as text, applied case-insensitively to the
                // PackageDate field listed in InitSearch.
                grid.AddAttribute(160, "Key", DateTimeOffset.Now.Year.ToString());
                grid.AddAttribute(161, "IgnoreCase", true);
                grid.CloseComponent();

                grid.OpenComponent<GridColumns>(163);
                grid.AddAttribute(164, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(165);
                    columns.AddAttribute(166, "Field", "PackageDate");
                    columns.AddAttribute(167, "HeaderText", "PACKAGE DATE");
                    columns.AddAttribute(168, "Width", "120");
                    columns.AddAttribute(169, "Type", (ColumnType)8);
                    columns.AddAttribute(170, "Format", "dd MMM, yyyy");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(172);
                    columns.AddAttribute(173, "Field", "PackageSlip");
                    columns.AddAttribute(174, "HeaderText", "PACKAGE #");
                    columns.AddAttribute(175, "Width", "120");
                    columns.AddAttribute(176, "ClipMode", ClipMode.EllipsisWithTooltip);
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(178);
                    columns.AddAttribute(179, "Field", "Carrier");
                    columns.AddAttribute(180, "HeaderText", "CARRIER");
                    columns.AddAttribute(181, "Width", "100");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(183);
                    columns.AddAttribute(184, "Field", "OrderNo");
                    columns.AddAttribute(185, "HeaderText", "SALES ORDER #");
                    columns.AddAttribute(186, "Visible", true);
                    columns.AddAttribute(187, "ClipMode", ClipMode.EllipsisWithTooltip);
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(189);
                    columns.AddAttribute(190, "Field", "Status");
                    columns.AddAttribute(191, "HeaderText", "STATUS");
                    columns.AddAttribute(192, "Width", "100");
                    columns.AddAttribute(193, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var package = context as PackageGroupVM;
                        // Matches status case-insensitively. Delivered and shipped get their own
                        // badge colours, and every other value, including Not Shipped, gets the
                        // danger badge.
                        var badge = package.Status.ToLower() switch
                        {
                            "delivered" => "badge badge-light-success",
                            "shipped" => "badge badge-light-info",
                            _ => "badge badge-light-danger"
                        };
                        cell.OpenElement(194, "span");
                        cell.AddAttribute(195, "class", badge);
                        cell.AddContent(196, package.Status);
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(204);
                    columns.AddAttribute(205, "Field", "ShipmentDate");
                    columns.AddAttribute(206, "HeaderText", "SHIPMENT DATE");
                    columns.AddAttribute(207, "Width", "150");
                    columns.AddAttribute(208, "Format", "dd MMM, yyyy");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(210);
                    columns.AddAttribute(211, "Field", "CustomerName");
                    columns.AddAttribute(212, "HeaderText", "CUSTOMER NAME");
                    columns.AddAttribute(213, "Width", "150");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(215);
                    columns.AddAttribute(216, "Field", "PackageCount");
                    columns.AddAttribute(217, "HeaderText", "QTY");
                    columns.AddAttribute(218, "TextAlign", TextAlign.Center);
                    columns.AddAttribute(219, "Width", "150");
                    columns.AddAttribute(220, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var package = context as PackageGroupVM;
                        cell.OpenElement(221, "span");
                        cell.AddAttribute(222, "class", "fwbold");
                        // Shows the summed quantity followed by the unit name of the first
                        // package's product. The unit is empty when no product matched.
                        cell.AddContent(223, package.PackageCount);
                        cell.AddContent(224, " ");
                        cell.AddContent(225, package.Unit);
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(227);
                    columns.AddAttribute(228, "HeaderText", "ACTIONS");
                    columns.AddAttribute(229, "Width", "100");
                    columns.AddAttribute(230, "TextAlign", TextAlign.Center);
                    columns.AddAttribute(231, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var record = context as PackageGroupVM;
                        cell.OpenComponent<SfDropDownButton>(232);
                        cell.AddAttribute(233, "Content", "Actions");
                        cell.AddAttribute(234, "CssClass", "e-outline e-primary");
                        cell.AddAttribute(235, "PopupContent", (RenderFragment)(popup =>
                        {
                            popup.OpenElement(236, "div");
                            popup.AddAttribute(237, "class", "menu menu-column menu-rounded menu-gray-600 menu-state-bg-light-primary fw-semibold fs-7 w-125px py-4");
                            popup.AddAttribute(238, "data-kt-menu", "true");
                            popup.OpenElement(239, "div");
                            popup.AddAttribute(240, "class", "menu-item px-3");
                            popup.OpenElement(241, "a");
                            popup.AddAttribute(242, "role", "button");
                            // The lambda captures this row's record, so each row's menu opens its
                            // own slip.
                            popup.AddAttribute(243, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewPackage(record)));
                            popup.AddAttribute(244, "class", "menu-link px-3");
                            popup.AddContent(245, "View Package");
                            popup.CloseElement();
                            popup.CloseElement();
                            popup.CloseElement();
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // Stores the grid instance for Export and RealmChanged. It is reassigned whenever the
            // grid instance is replaced.
            builder.AddComponentReferenceCapture(246, value => DefaultGrid = (SfGrid<PackageGroupVM>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Package modal
            builder.OpenComponent<PackageComponent>(248);
            // After a save in the modal, the list is reloaded from the database. The bool the
            // modal sends is not used.
            builder.AddAttribute(249, "OnSubmitSuccessful", EventCallback.Factory.Create<bool>(this, LoadPackages));
            // AddPackage and ViewPackage call through this captured reference.
            builder.AddComponentReferenceCapture(250, value => packageComponent = (PackageComponent)value);
            builder.CloseComponent();

            // Lets content in template cells and the grid content area, such as the actions
            // dropdown, extend beyond those areas instead of being cut off.
            builder.AddMarkupContent(252,
                "<style>\r\n" +
                "\t.e-grid .e-rowcell.e-templatecell {\r\n\t\toverflow: visible !important;\r\n\t}\r\n\r\n" +
                "\t.e-grid .e-gridcontent {\r\n\t\toverflow: visible !important;\r\n\t}\r\n" +
                "</style>");
        }

        /// <summary>
        /// Adds one preset to the date range picker and uses sequence numbers sequence to
        /// sequence+3.
        /// </summary>
        private static void AddPreset(RenderTreeBuilder builder, int sequence, string label, DateTime start, DateTime end)
        {
            builder.OpenComponent<DateRangePickerPreset>(sequence);
            builder.AddAttribute(sequence + 1, "Label", label);
            builder.AddAttribute(sequence + 2, "Start", start);
            builder.AddAttribute(sequence + 3, "End", end);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one export menu item and uses sequence numbers sequence to sequence+5. The captured
        /// type string is the value that Export checks.
        /// </summary>
        private void AddExportItem(RenderTreeBuilder builder, int sequence, string text, string type)
        {
            builder.OpenElement(sequence, "li");
            builder.OpenElement(sequence + 1, "a");
            builder.AddAttribute(sequence + 2, "role", "button");
            builder.AddAttribute(sequence + 3, "class", "dropdown-item px-3");
            builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export(type)));
            builder.AddContent(sequence + 5, text);
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion
    }
}
