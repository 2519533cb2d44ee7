/*
 * Lists payment collections from a Couchbase Lite collection in a Syncfusion grid.
 * OnInitializedAsync opens the collection, starts its replication and registers a live query whose
 * callback, UpdateRecord, replaces PaymentCollections and re-renders; customers and employees are
 * read once. AddRecord and EditRecord fill the shared model shown in the modal form, and
 * OnValidSubmit saves it as a document keyed by its id. The search box and the filter dropdown
 * each overwrite SearchQuery, which the grid receives as its Query, and Export turns the grid's
 * current view into a PDF or Excel file.
 */
namespace ALLALIO.RCLComponent.Pages.Orders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Syncfusion.Blazor.Data;
    using ALLALIO.RCLComponent.Data.Models;
    using ALLALIO.RCLComponent.Data.Constants;
    using Syncfusion.Blazor.Grids;
    using ALLALIO.RCLComponent.Data.Repositories;
    using Syncfusion.Blazor.DropDowns;
    using Syncfusion.Blazor.Calendars;
    using Syncfusion.Blazor.Inputs;
    using Syncfusion.Blazor.SplitButtons;
    using ALLALIO.RCLComponent.Data.ViewModel;
    using ALLALIO.RCLComponent.Shared;
    using Microsoft.AspNetCore.Components.Forms;
    using Couchbase.Lite;
    using Couchbase.Lite.Mapping;
    using Couchbase.Lite.Query;


    /// <summary>
    /// Authorize lets only authenticated users reach this route; the Create, Update and Delete
    /// permission claims are checked separately inside the render tree, where they decide which
    /// buttons and menu items appear.
    /// </summary>
    [Authorize]
    [Route("/order/collectionlist")]
    public class CollectionList  : PageBase, IDisposable
    {
        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree, so it is null until the
        /// grid has rendered once; OnValidSubmit and Export dereference it without a check.
        /// </summary>
        private SfGrid<PaymentCollection> DefaultGrid;
        /// <summary>
        /// Filled once in OnInitializedAsync and used as the data source of both customer
        /// dropdowns; it stays null if the customer query yields null results.
        /// </summary>
        private IList<Customer> Customers { get; set; }
        /// <summary>
        /// Replaced as a whole by UpdateRecord on each live-query result and passed to the grid as
        /// DataSource; OnValidSubmit also searches it to keep an edited record's EmployeeNo. It is
        /// null before the first callback.
        /// </summary>
        private IList<PaymentCollection> PaymentCollections { get; set; }
        private IList<Employee> Employees { get; set; }
        /// <summary>
        /// The form model behind the modal EditForm. AddRecord and EditRecord replace the instance
        /// rather than clearing it, so EditForm receives a new Model, builds a fresh EditContext
        /// and drops earlier validation messages.
        /// </summary>
        private PaymentCollectionVM model = new PaymentCollectionVM();
        /// <summary>
        /// Predicate and ColumnPredicate are rebuilt from scratch by OnInput and Applyfilter; only
        /// the SearchQuery built from them reaches the grid.
        /// </summary>
        private WhereFilter ColumnPredicate = new WhereFilter();
        private List<WhereFilter> Predicate = new List<WhereFilter>();
        public Query StateQuery { get; set; }
        /// <summary>
        /// Passed to the grid's Query parameter. It is null until the user types in the search box,
        /// applies or resets the filter, and whichever of those ran last alone decides the grid's
        /// filtering.
        /// </summary>
        public Query SearchQuery { get; set; }
        /// <summary>
        /// Set by the filter dropdown, whose value field is CustomerName, so it holds a customer's
        /// name rather than a number; the clear button sets it to null, which Applyfilter treats as
        /// no customer condition.
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// Null until OnInitializedAsync assigns it; the query, delete and save code uses it
        /// without a null check, so those paths depend on initialization having finished.
        /// </summary>
        private Collection? PayCollection { get; set; }

        /// <summary>
        /// Steps run in order: set up the preset date ranges, open the database and collection,
        /// start replication, register the live query, then read customers and employees.
        /// InitPredifinedDateRange runs before the first await, so it completes before Blazor's
        /// first render of this component.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            InitPredifinedDateRange();
            // Task.Run moves each Couchbase call onto the thread pool so the renderer's thread is
            // not held while it works; the awaited result is then assigned back.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            // collectionName is an instance field initializer, so it already holds
            // "paymentCollection" here even though it is declared further down the class.
            PayCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

            // Replication is started for this one collection only; the customer and employee
            // collections joined below are not in the list passed here.
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>{PayCollection}));

            // Each payment row carries its joined customer document as customerData and its
            // employee document as employeeData. The left outer joins keep a payment whose
            // customer or employee id matches nothing; for such a row those two values are missing
            // instead of the row being dropped. The _ scope is the default scope.
            var query = PayCollection.CreateQuery(
             "select a.id,a.collectionDate,a.customer,c as customerData,a.amountReceived,a.receiptNo,a.remarks,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,e as employeeData,a.paymentMode from _.paymentCollection a left outer join _.customer c on a.customer=c.id left outer join _.employee e on a.employee=e.id"
           );

            // UpdateRecord receives the mapped result list; the grid's rows come only through this
            // callback, never from a direct Execute of this query.
            await CouchbaseService.GetLiveQueryAsync<PaymentCollection>(query, UpdateRecord);

            // Both lookup queries run once with Execute, so later changes to customers or
            // employees show in the dropdowns only after the page is initialized again.
            var customerQuery = PayCollection.CreateQuery(
             "select * from _.customer"
           );

            var customerResults = customerQuery.Execute().AllResults();
            // select * nests each row under its collection name, which is the key passed here; if
            // AllResults gives null, the null-conditional leaves Customers null and the ! only
            // silences the compiler.
            this.Customers = customerResults?.ToList().ToCObjects<Customer>("customer").ToList()!;

            var employeeQuery = PayCollection.CreateQuery(
             "select a.id,a.employeeNo,a.firstName,a.lastName,a.dateOfBirth,a.email,a.phone,a.addressLine1,a.addressLine2,a.codeName,a.city,a.region,a.country,a.status,a.position,b.positionName from _.employee a left outer join _.position b on a.position=b.id"
           );

            var userResults = employeeQuery.Execute().AllResults();
            // The employee query names its columns, so its rows are flat and no nesting key is
            // passed; positionName comes from the joined position document and is missing when the
            // employee's position matches none.
            this.Employees = userResults?.ToList().ToCObjects<Employee>(null).ToList()!;

        }

        /// <summary>
        /// The record argument is not read. A blank model gets the current time as collection and
        /// creation date and the current user's id as creator. Id is not set here; OnValidSubmit
        /// generates a new Guid whenever model.Id is null, which makes the save a new document.
        /// </summary>
        public async Task AddRecord(PaymentCollection record)
        {
            model = new PaymentCollectionVM();
            model.CollectionDate = DateTimeOffset.Now;
            model.CreatedBy = CurrentUserProfile.id;
            model.CreatedDate = DateTimeOffset.Now;
            await OpenModal("kt_modal_customer");
        }

        /// <summary>
        /// Copies the listed row into a new model, so typing in the form does not change the grid's
        /// row before saving. Creator fields are carried over while UpdatedBy and UpdatedDate are
        /// stamped now. EmployeeNo is not copied; OnValidSubmit recovers it from PaymentCollections
        /// by id.
        /// </summary>
        public async Task EditRecord(PaymentCollection record)
        {
            model = new PaymentCollectionVM();
            // Id is stored as text because OnValidSubmit compares it with x.Id.ToString() and uses
            // it as the document id.
            model.Id = record.Id.ToString();
            model.CustomerNo = record.CustomerNo;
            model.ReceiptNo = record.ReceiptNo;
            model.CollectionDate = record.CollectionDate;
            model.AmountReceived = record.AmountReceived;
            model.Remarks = record.Remarks;
            model.CreatedBy = record.CreatedBy;
            model.CreatedDate = record.CreatedDate;
            model.UpdatedBy = CurrentUserProfile.id;
            model.UpdatedDate = DateTimeOffset.Now;
            model.PaymentMode = record.PaymentMode;
            // AddRecord and EditRecord open the same modal, whose element id is kt_modal_customer
            // in BuildRenderTree; these id strings must match.
            await OpenModal("kt_modal_customer");
        }


        /// <summary>
        /// Deletes after confirmation, looking the document up by the row's Id; a null ReceiptNo is
        /// shown as an empty string in the dialog. The grid is not refreshed here, and
        /// PaymentCollections changes only when the live query calls UpdateRecord. Any exception
        /// from the dialog, lookup or delete ends in the error toast.
        /// </summary>
        private async Task DeleteRecord(PaymentCollection record)
        {
            try
            {

                if (await ConfirmDeleteDialog(record.ReceiptNo ?? ""))
                {
                    var _doc = PayCollection.GetDocument(record.Id);
                    // When no document has that id, nothing is deleted and the success toast below
                    // still appears.
                    if (_doc != null)
                    {
                        PayCollection.Delete(_doc);
                    }

                    // Setting the parameter to null affects only this local copy; the caller's
                    // reference and the grid's row are unchanged.
                    record = null;

                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");

                }

            }
            catch (Exception)
            {

                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }

        /// <summary>
        /// Runs only after EditForm's DataAnnotationsValidator has passed. It builds a
        /// PaymentCollection from the model, turns it into JSON and saves it under its id, so an
        /// edit writes over the document with the same id while a new Guid id creates one. It then
        /// refreshes the grid, closes the modal and shows a toast; an exception skips the remaining
        /// steps and shows the error toast.
        /// </summary>
        private async Task OnValidSubmit()
        {
            try
            {

                // Guid format "N" gives 32 hex digits with no hyphens. An edited record keeps the
                // EmployeeNo of its listed row; a new record takes it from the signed-in user. A
                // null EmployeeNo is stored as an empty string.
                var doc = new PaymentCollection
                {
                    Id = model.Id ?? Guid.NewGuid().ToString("N"),
                    ReceiptNo = model.ReceiptNo,
                    CollectionDate = model.CollectionDate,
                    AmountReceived = model.AmountReceived,
                    Remarks = model.Remarks,
                    CustomerNo = model.CustomerNo,
                    CreatedBy = model.CreatedBy,
                    CreatedDate = model.CreatedDate,
                    UpdatedBy = model.UpdatedBy,
                    UpdatedDate = model.UpdatedDate,
                    EmployeeNo = PaymentCollections?.FirstOrDefault(x => model.Id != null && x.Id.ToString() == model.Id)?.EmployeeNo ?? CurrentUserProfile.EmployeeNo ?? "",
                    PaymentMode = model.PaymentMode
                };

                var _docJson = doc.ToJson();
                MutableDocument mutableDoc  = new MutableDocument(doc.Id, _docJson);
                // Couchbase Lite's default concurrency control is last-write-wins, so a document
                // already stored under this id is replaced by this save.
                PayCollection.Save(mutableDoc);

                // DefaultGrid must already be captured by a render, which holds once the modal has
                // been opened from the page.
                await DefaultGrid.Refresh();

                // The modal closes only after the save and refresh succeed, so a failed save
                // leaves the user's input in the open form.
                await CloseModal("kt_modal_customer");
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");

            }
            catch (Exception)
            {

                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }

        /// <summary>
        /// Fires on every keystroke of the search box. It replaces Predicate with two
        /// case-insensitive contains conditions joined by OR, so typing "ab" keeps rows whose
        /// CustomerName or ReceiptNo contains "ab", "AB" or "Ab". Because SearchQuery is replaced,
        /// any date or customer filter from Applyfilter stops applying until Apply is pressed
        /// again.
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            Predicate = new() {
                new WhereFilter() { Field = "CustomerName", value = args.Value, Operator = "contains", IgnoreCase = true },
                new WhereFilter() { Field = "ReceiptNo", value = args.Value, Operator = "contains", IgnoreCase = true }
      };
            ColumnPredicate = WhereFilter.Or(Predicate);

            // Blazor re-renders after the event callback, which hands this new Query to the grid.
            SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// Both defaults are computed at construction from the local clock as the first and last
        /// day of the current year, converted from DateTime with the local offset. They also feed
        /// Export's period line.
        /// </summary>
        public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
        public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);


        /// <summary>
        /// Only stores the chosen bounds; the grid is not filtered until Applyfilter runs. Either
        /// bound may arrive null when the picker is cleared.
        /// </summary>
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            StartValue = args.StartDate;
            EndValue = args.EndDate;
        }

        /// <summary>
        /// Passed to GridSearchSettings as the search field, together with a NotEqual operator and
        /// the current year as the key.
        /// </summary>
        public string[] InitSearch = { "CollectionDate" };

        /// <summary>
        /// All conditions are combined with AND. The range runs from StartValue through the whole
        /// day of EndValue, so records on both boundary days are included. IgnoreCase has no
        /// effect on date comparisons.
        /// </summary>
        private async Task Applyfilter()
        {
            // Worked example: a range picked as the 3rd to the 5th of a month gives CollectionDate
            // at or after the start of the 3rd and before the start of the 6th. A null EndValue
            // leaves the upper bound's value null.
            Predicate = new() {
            new WhereFilter() { Field = "CollectionDate", value = StartValue, Operator = "greaterThanOrEqual", IgnoreCase = true },
            new WhereFilter() { Field = "CollectionDate", value = EndValue?.AddDays(1), Operator = "lessThan", IgnoreCase = true }
            };
            // IsNullOrEmpty covers both a cleared dropdown and an empty name, so neither adds a
            // customer condition.
            if (!string.IsNullOrEmpty(CustomerName))
            {
                // An exact, case-insensitive match on the name, since the filter dropdown stores
                // CustomerName as its value.
                Predicate.Add(new WhereFilter() { Field = "CustomerName", value = CustomerName, Operator = "equal", IgnoreCase = true });
            }
            ColumnPredicate = WhereFilter.And(Predicate);
            SearchQuery = new Query().Where(ColumnPredicate);
            // The filter menu is opened with data-bs-auto-close set to false, so it stays open
            // until closed here through the button id filterdropdown.
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// Gives the grid an empty Query, which removes both the filter and any typed search; the
        /// search box text stays visible but no longer filters until the next keystroke.
        /// StartValue, EndValue and CustomerName keep their values, so the picker and dropdown
        /// still show the last choices and the next Apply reuses them.
        /// </summary>
        private async Task ResetFilter()
        {
            SearchQuery = new();
            await HideDropDown("filterdropdown");
        }

        private string collectionName = "paymentCollection";
        /// <summary>
        /// Saves a PDF for "pdf" or an Excel file for "excel"; any other type writes nothing. Every
        /// exception is caught by the empty catch, so a failed export ends without any message to
        /// the user.
        /// </summary>
        public async Task Export(string type)
        {
            try
            {

                var fileName = "Collection List";
                var title = "Collection List";

                // StartValue and EndValue are forced with .Value; when either is null this throws
                // and the catch ends the export before any file is made.
                var period = $"Period : {StartValue!.Value:dd MMM yyy} - {EndValue!.Value:dd MMM yyy}";

                // CurrentViewData is the grid's current view, so the export follows the active
                // query and sort rather than the whole PaymentCollections list.
                var data = DefaultGrid.CurrentViewData.Cast<PaymentCollection>();

                // Each row becomes seven text columns in grid order. Col1 is day/month/year, and
                // Col5 uses the "C2" currency format of the current culture, so under en-US 1234.5
                // becomes $1,234.50.
                var gridData = data.Select(x => new
                {
                    Col1 = x.CollectionDate.ToString("dd/MM/yyyy"),
                    Col2 = x.PaymentMode,
                    Col3 = x.ReceiptNo,
                    Col4 = x.CustomerName,
                    Col5 = x.AmountReceived.ToString("C2"),
                    Col6 = x.Remarks,
                    Col7 = x.EmployeeName,
                }).ToList<object>();

                // The grid defines eight columns with ACTIONS last; Take(7) keeps the seven data
                // headers so their count and order line up with Col1 to Col7. Hiding or reordering
                // grid columns would shift this pairing.
                var gridColumns = (await DefaultGrid.GetVisibleColumnsAsync())
                    .Take(7)
                   .Select(x => x.HeaderText)
                   .ToList();


                // The two branches are independent ifs, and type must match exactly in lower case.
                if (type == "pdf")
                {
                    var gridExport = new GeneratePDFService();
                    // The PDF builder takes the columns before title and period, while the Excel
                    // builder below takes them last, so each call keeps its own argument order.
                    // The stream is disposed when this block ends, after Save has completed.
                    using var pdfStream = gridExport.CreateGridPdf(gridData, gridColumns, title, period);

                    await SaveFile.Save($"{fileName}.pdf", pdfStream, CancellationToken.None);
                }

                if (type == "excel")
                {
                    var gridExport = new GenerateExcelService();
                    using var pdfStream = gridExport.CreateGridExcel(gridData, title, period, gridColumns);

                    await SaveFile.Save($"{fileName}.xlsx", pdfStream, CancellationToken.None);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls the base class's OnInitializedAsync, not the override in this class, so the
        /// collection, live query and lookup lists set up above are not rebuilt by the Refresh
        /// button.
        /// </summary>
        private async Task Reload() => await base.OnInitializedAsync();

        /// <summary>
        /// Called with the full result list each time the live query reports. The list is copied
        /// with ToList, then StateHasChanged is run through InvokeAsync so it executes on the
        /// renderer's dispatcher whichever thread raises the callback. As async void, an exception
        /// here cannot be awaited or caught by the caller.
        /// </summary>
        public async void UpdateRecord(IList<PaymentCollection> items)
        {
            this.PaymentCollections = items.ToList();
            await InvokeAsync(StateHasChanged);
        }

        private async void RealmChanged(object? sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Builds the page by hand. Sequence numbers identify each frame for Blazor's diff: keep
        /// every number fixed to its call and increasing in source order, and never reuse one; gaps
        /// are allowed. The tree holds a sticky header, a card with search box, filter, export,
        /// refresh and add controls, the grid, and the add/edit modal.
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
                "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Payment Collection</h1>" +
                "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
                "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>" +
                "<li class=\"breadcrumb-item text-muted\">Orders</li>" +
                "<li class=\"breadcrumb-item text-gray-900\">Payment Collections</li></ul></div>");
            // TopWrapper is rendered inside the header container with no parameters.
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
            builder.AddAttribute(19, "class", "card");

            // Card header: search box and toolbar
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card-header border-0 pt-6");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card-title");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-flex align-items-center position-relative my-1");
            builder.AddMarkupContent(26, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-5\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            // The input has no value attribute, so re-renders leave the typed text alone; its
            // contents reach the page only through OnInput.
            builder.OpenElement(27, "input");
            builder.AddAttribute(28, "type", "text");
            builder.AddAttribute(29, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddAttribute(30, "class", "form-control form-control-solid w-250px ps-12");
            builder.AddAttribute(31, "placeholder", "Search Collection");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

            // Filter dropdown
            builder.OpenElement(35, "div");
            // Keeping the menu open while dates and a customer are picked means Applyfilter and
            // ResetFilter must close it through HideDropDown with this button's id.
            builder.AddMarkupContent(36,
                "<button class=\"btn btn-light-primary\" id=\"filterdropdown\" type=\"button\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"false\" aria-expanded=\"false\" title=\"Filter\">" +
                "<i class=\"ki-duotone ki-filter fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
                "<span class=\"d-none d-md-inline\">Filter</span></button>");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "dropdown-menu w-300px w-md-325px");
            builder.AddAttribute(39, "aria-labelledby", "filterdropdown");
            builder.AddMarkupContent(40,
                "<div class=\"px-7 py-5\"><div class=\"fs-4 text-gray-900 fw-bold\">Filter Options</div></div>" +
                "<div class=\"separator border-gray-200\"></div>");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "px-7 py-5");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "mb-10");
            builder.AddMarkupContent(45, "<label class=\"form-label fs-5 fw-semibold mb-3\">Period:</label>");
            // StartDate and EndDate are passed one way; picker changes come back only through the
            // ValueChange event to onDateRangeChange.
            builder.OpenComponent<SfDateRangePicker<DateTimeOffset?>>(46);
            builder.AddComponentParameter(47, "Placeholder", "Choose a Range");
            builder.AddComponentParameter(48, "StartDate", StartValue);
            builder.AddComponentParameter(49, "EndDate", EndValue);
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(pickerBuilder =>
            {
                pickerBuilder.OpenComponent<DateRangePickerEvents<DateTimeOffset?>>(51);
                pickerBuilder.AddComponentParameter(52, "ValueChange",
                    EventCallback.Factory.Create<RangePickerEventArgs<DateTimeOffset?>>(this, onDateRangeChange));
                pickerBuilder.CloseComponent();
                pickerBuilder.OpenComponent<DateRangePickerPresets>(54);
                pickerBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(presetBuilder =>
                {
                    // These preset bounds are read on every render; InitPredifinedDateRange runs
                    // before OnInitializedAsync first awaits, so it has already run when the first
                    // render reads them.
                    presetBuilder.OpenComponent<DateRangePickerPreset>(56);
                    presetBuilder.AddComponentParameter(57, "Label", "Today");
                    presetBuilder.AddComponentParameter(58, "Start", Today);
                    presetBuilder.AddComponentParameter(59, "End", Today);
                    presetBuilder.CloseComponent();
                    presetBuilder.OpenComponent<DateRangePickerPreset>(61);
                    presetBuilder.AddComponentParameter(62, "Label", "This Week");
                    presetBuilder.AddComponentParameter(63, "Start", WeekStart);
                    presetBuilder.AddComponentParameter(64, "End", WeekEnd);
                    presetBuilder.CloseComponent();
                    presetBuilder.OpenComponent<DateRangePickerPreset>(66);
                    presetBuilder.AddComponentParameter(67, "Label", "This Month");
                    presetBuilder.AddComponentParameter(68, "Start", MonthStart);
                    presetBuilder.AddComponentParameter(69, "End", MonthEnd);
                    presetBuilder.CloseComponent();
                    presetBuilder.OpenComponent<DateRangePickerPreset>(71);
                    presetBuilder.AddComponentParameter(72, "Label", "Last Month");
                    presetBuilder.AddComponentParameter(73, "Start", LastMonthStart);
                    presetBuilder.AddComponentParameter(74, "End", LastMonthEnd);
                    presetBuilder.CloseComponent();
                    presetBuilder.OpenComponent<DateRangePickerPreset>(76);
                    presetBuilder.AddComponentParameter(77, "Label", "This Year");
                    presetBuilder.AddComponentParameter(78, "Start", YearStart);
                    presetBuilder.AddComponentParameter(79, "End", YearEnd);
                    presetBuilder.CloseComponent();
                    presetBuilder.OpenComponent<DateRangePickerPreset>(81);
                    presetBuilder.AddComponentParameter(82, "Label", "Last Year");
                    presetBuilder.AddComponentParameter(83, "Start", LastYearStart);
                    presetBuilder.AddComponentParameter(84, "End", LastYearEnd);
                    presetBuilder.CloseComponent();
                }));
                pickerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "mb-10");
            builder.AddMarkupContent(88, "<label class=\"form-label fs-5 fw-semibold mb-3\">Customer:</label>");
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "d-flex flex-column flex-wrap fw-semibold");
            // Both the value and text fields are CustomerName, so selecting a customer stores the
            // name that Applyfilter compares with equal; ValueChanged with ValueExpression forms
            // the two-way binding to CustomerName.
            builder.OpenComponent<SfDropDownList<string, Customer>>(91);
            builder.AddComponentParameter(92, "Placeholder", "Select Customer");
            builder.AddComponentParameter(93, "ShowClearButton", true);
            builder.AddComponentParameter(94, "DataSource", (IEnumerable<Customer>)this.Customers);
            builder.AddComponentParameter(95, "AllowFiltering", true);
            builder.AddComponentParameter(96, "Value", CustomerName);
            builder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CustomerName = value));
            builder.AddComponentParameter(98, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => CustomerName));
            builder.AddAttribute(99, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<DropDownListFieldSettings>(100);
                fieldBuilder.AddComponentParameter(101, "Value", "CustomerName");
                fieldBuilder.AddComponentParameter(102, "Text", "CustomerName");
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "d-flex justify-content-end");
            builder.OpenElement(106, "button");
            builder.AddAttribute(107, "type", "reset");
            builder.AddAttribute(108, "class", "btn btn-light btn-active-light-primary me-2");
            builder.AddAttribute(109, "data-kt-menu-dismiss", "true");
            builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
            builder.AddContent(111, "Reset");
            builder.CloseElement();
            builder.OpenElement(113, "button");
            builder.AddAttribute(114, "type", "button");
            builder.AddAttribute(115, "class", "btn btn-primary");
            // Apply is the only path by which the date range and customer choice reach the grid.
            builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Applyfilter));
            builder.AddContent(117, "Apply");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Export dropdown
            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "dropdown");
            builder.AddMarkupContent(121,
                "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\">" +
                "<i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i> " +
                "<span class=\"d-none d-md-inline\">Export Report</span></button>");
            builder.OpenElement(122, "ul");
            builder.AddAttribute(123, "class", "dropdown-menu w-150px");
            builder.OpenElement(124, "li");
            builder.OpenElement(125, "a");
            builder.AddAttribute(126, "role", "button");
            builder.AddAttribute(127, "class", "dropdown-item px-3");
            // Each menu item passes the lower-case type string that Export compares against.
            builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("excel")));
            builder.AddContent(129, "Export as Excel");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(131, "li");
            builder.OpenElement(132, "a");
            builder.AddAttribute(133, "role", "button");
            builder.AddAttribute(134, "class", "dropdown-item px-3");
            builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("pdf")));
            builder.AddContent(136, "Export as PDF");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Refresh button
            builder.OpenElement(138, "button");
            builder.AddAttribute(139, "type", "button");
            builder.AddAttribute(140, "class", "btn btn-light-primary");
            builder.AddAttribute(141, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
            builder.AddAttribute(142, "title", "Refresh");
            builder.AddMarkupContent(143, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.AddMarkupContent(144, "<span class=\"d-none d-md-inline\">Refresh</span>");
            builder.CloseElement();

            // Add button
            builder.OpenComponent<AuthorizeView>(146);
            // The Add button is rendered only for users holding the Permission claim
            // Permission.PaymentCollection.Create; others see nothing in this slot.
            builder.AddAttribute(147, "Authorized", (RenderFragment<AuthenticationState>)(context => addBuilder =>
            {
                if (context.User.HasClaim("Permission", "Permission.PaymentCollection.Create"))
                {
                    addBuilder.OpenElement(148, "button");
                    addBuilder.AddAttribute(149, "type", "button");
                    addBuilder.AddAttribute(150, "class", "btn btn-primary");
                    // AddRecord does not read the PaymentCollection passed here.
                    addBuilder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRecord(new PaymentCollection())));
                    addBuilder.AddContent(152, "Add Collection");
                    addBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Card body: grid
            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "class", "card-body pt-0");
            builder.OpenComponent<SfGrid<PaymentCollection>>(156);
            // PaymentCollections is null until UpdateRecord first runs; the grid's Query filters
            // whatever list it holds.
            builder.AddComponentParameter(157, "DataSource", (IEnumerable<PaymentCollection>)PaymentCollections);
            builder.AddComponentParameter(158, "AllowPaging", true);
            builder.AddComponentParameter(159, "AllowSorting", true);
            builder.AddComponentParameter(160, "AllowResizing", true);
            builder.AddComponentParameter(161, "RowHeight", 60d);
            // A new SearchQuery from OnInput, Applyfilter or ResetFilter reaches the grid through
            // this parameter on the next render.
            builder.AddComponentParameter(162, "Query", SearchQuery);
            builder.AddComponentParameter(163, "AllowExcelExport", true);
            builder.AddComponentParameter(164, "AllowPdfExport", true);
            builder.AddAttribute(165, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridSearchSettings>(166);
                gridBuilder.AddComponentParameter(167, "Fields", InitSearch);
                gridBuilder.AddComponentParameter(168, "Operator", Syncfusion.Blazor.Operator.NotEqual);
                gridBuilder.AddComponentParameter(169, "Key", DateTimeOffset.Now.Year.ToString());
                gridBuilder.AddComponentParameter(170, "IgnoreCase", true);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridColumns>(172);
                gridBuilder.AddAttribute(173, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    // The order of the first seven columns must match Export's Col1 to Col7;
                    // CollectionDate shows as day, short month and year, and AmountReceived uses
                    // the culture's currency format.
                    columnBuilder.OpenComponent<GridColumn>(174);
                    columnBuilder.AddComponentParameter(175, "Field", "CollectionDate");
                    columnBuilder.AddComponentParameter(176, "HeaderText", "DATE");
                    columnBuilder.AddComponentParameter(177, "Format", "dd MMM yyyy");
                    columnBuilder.AddComponentParameter(178, "Width", "150");
                    columnBuilder.CloseComponent();

                    columnBuilder.OpenComponent<GridColumn>(180);
                    columnBuilder.AddComponentParameter(181, "Field", "PaymentMode");
                    columnBuilder.AddComponentParameter(182, "HeaderText", "MODE");
                    columnBuilder.AddComponentParameter(183, "Width", "100");
                    columnBuilder.CloseComponent();

                    columnBuilder.OpenComponent<GridColumn>(185);
                    columnBuilder.AddComponentParameter(186, "Field", "ReceiptNo");
                    columnBuilder.AddComponentParameter(187, "HeaderText", "RECEIPT NO");
                    columnBuilder.AddComponentParameter(188, "Width", "150");
                    columnBuilder.CloseComponent();

                    columnBuilder.OpenComponent<GridColumn>(190);
                    columnBuilder.AddComponentParameter(191, "Field", "CustomerName");
                    columnBuilder.AddComponentParameter(192, "HeaderText", "CUSTOMER NAME");
                    columnBuilder.AddComponentParameter(193, "Width", "150");
                    columnBuilder.CloseComponent();

                    columnBuilder.OpenComponent<GridColumn>(195);
                    columnBuilder.AddComponentParameter(196, "Field", "AmountReceived");
                    columnBuilder.AddComponentParameter(197, "HeaderText", "AMOUNT");
                    columnBuilder.AddComponentParameter(198, "Format", "C2");
                    columnBuilder.AddComponentParameter(199, "Width", "120");
                    columnBuilder.CloseComponent();

                    columnBuilder.OpenComponent<GridColumn>(201);
                    columnBuilder.AddComponentParameter(202, "Field", "Remarks");
                    columnBuilder.AddComponentParameter(203, "HeaderText", "REMARKS");
                    columnBuilder.AddComponentParameter(204, "Width", "150");
                    columnBuilder.CloseComponent();

                    columnBuilder.OpenComponent<GridColumn>(206);
                    columnBuilder.AddComponentParameter(207, "Field", "EmployeeName");
                    columnBuilder.AddComponentParameter(208, "HeaderText", "RECEIVED BY");
                    columnBuilder.AddComponentParameter(209, "Width", "150");
                    columnBuilder.CloseComponent();

                    // This column has no Field, so Export's Take(7) leaves it out as long as it
                    // stays last.
                    columnBuilder.OpenComponent<GridColumn>(211);
                    columnBuilder.AddComponentParameter(212, "HeaderText", "ACTIONS");
                    columnBuilder.AddComponentParameter(213, "Width", "120");
                    columnBuilder.AddComponentParameter(214, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                    columnBuilder.AddAttribute(215, "Template", (RenderFragment<object>)(context => templateBuilder =>
                    {
                        // The row object is cast with as, giving null if it is not a
                        // PaymentCollection; the Edit and Delete lambdas capture this record.
                        var record = context as PaymentCollection;
                        templateBuilder.OpenComponent<AuthorizeView>(216);
                        templateBuilder.AddAttribute(217, "Authorized", (RenderFragment<AuthenticationState>)(uContext => actionBuilder =>
                        {
                            actionBuilder.OpenComponent<SfDropDownButton>(218);
                            actionBuilder.AddComponentParameter(219, "Content", "Actions");
                            actionBuilder.AddComponentParameter(220, "CssClass", "e-outline e-primary");
                            actionBuilder.AddAttribute(221, "PopupContent", (RenderFragment)(menuBuilder =>
                            {
                                menuBuilder.OpenElement(222, "div");
                                menuBuilder.AddAttribute(223, "class", "menu menu-column menu-rounded menu-gray-600 menu-state-bg-light-primary fw-semibold fs-7 w-125px py-4");
                                menuBuilder.AddAttribute(224, "data-kt-menu", "true");
                                // Edit appears only with the Update claim and Delete only with the
                                // Delete claim; with neither, the Actions button still opens an
                                // empty menu.
                                if (uContext.User.HasClaim("Permission", "Permission.PaymentCollection.Update"))
                                {
                                    menuBuilder.OpenElement(225, "div");
                                    menuBuilder.AddAttribute(226, "class", "menu-item px-3");
                                    menuBuilder.OpenElement(227, "a");
                                    menuBuilder.AddAttribute(228, "role", "button");
                                    menuBuilder.AddAttribute(229, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRecord(record)));
                                    menuBuilder.AddAttribute(230, "class", "menu-link px-3");
                                    menuBuilder.AddContent(231, "Edit");
                                    menuBuilder.CloseElement();
                                    menuBuilder.CloseElement();
                                }
                                if (uContext.User.HasClaim("Permission", "Permission.PaymentCollection.Delete"))
                                {
                                    menuBuilder.OpenElement(232, "div");
                                    menuBuilder.AddAttribute(233, "class", "menu-item px-3");
                                    menuBuilder.OpenElement(234, "a");
                                    menuBuilder.AddAttribute(235, "role", "button");
                                    menuBuilder.AddAttribute(236, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(record)));
                                    menuBuilder.AddAttribute(237, "class", "menu-link px-3");
                                    menuBuilder.AddContent(238, "Delete");
                                    menuBuilder.CloseElement();
                                    menuBuilder.CloseElement();
                                }
                                menuBuilder.CloseElement();
                            }));
                            actionBuilder.CloseComponent();
                        }));
                        templateBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // The captured instance is written to DefaultGrid after the grid renders; the capture
            // must follow all of the grid's parameters and come before CloseComponent.
            builder.AddComponentReferenceCapture(239, value => DefaultGrid = (SfGrid<PaymentCollection>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Add / edit modal
            builder.OpenElement(241, "div");
            builder.AddAttribute(242, "class", "modal fade");
            // This id is what AddRecord, EditRecord and OnValidSubmit pass to OpenModal and
            // CloseModal.
            builder.AddAttribute(243, "id", "kt_modal_customer");
            builder.AddAttribute(244, "tabindex", "-1");
            builder.AddAttribute(245, "aria-hidden", "true");
            // Setting data-bs-focus to false turns off Bootstrap's focus trap, so popups of the
            // date picker and dropdowns that render outside the modal element can still take
            // focus.
            builder.AddAttribute(246, "data-bs-focus", "false");
            builder.OpenElement(247, "div");
            builder.AddAttribute(248, "class", "modal-dialog modal-dialog-centered mw-650px");
            builder.OpenElement(249, "div");
            builder.AddAttribute(250, "class", "modal-content");
            builder.OpenComponent<EditForm>(251);
            builder.AddComponentParameter(252, "Model", model);
            builder.AddComponentParameter(253, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddComponentParameter(254, "class", "form e-bigger");
            builder.AddAttribute(255, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                // DataAnnotationsValidator checks the attributes on PaymentCollectionVM;
                // OnValidSubmit is called only when they pass.
                formBuilder.OpenComponent<DataAnnotationsValidator>(256);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(258,
                    "<div class=\"modal-header\" id=\"kt_modal_add_customer_header\"><h2 class=\"fw-bold\">Payment Collection</h2>" +
                    "<div id=\"kt_modal_add_customer_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\">" +
                    "<i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span><span class=\"path2\"></span></i></div></div>");
                formBuilder.OpenElement(259, "div");
                formBuilder.AddAttribute(260, "class", "modal-body py-10 px-lg-17");
                formBuilder.OpenElement(261, "div");
                formBuilder.AddAttribute(262, "class", "scroll-y me-n7 pe-7 ps-7");
                formBuilder.AddAttribute(263, "id", "kt_modal_add_customer_scroll");
                formBuilder.AddAttribute(264, "data-kt-scroll", "true");
                formBuilder.AddAttribute(265, "data-kt-scroll-activate", "{default: false, lg: true}");
                formBuilder.AddAttribute(266, "data-kt-scroll-max-height", "auto");
                formBuilder.AddAttribute(267, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
                formBuilder.AddAttribute(268, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
                formBuilder.AddAttribute(269, "data-kt-scroll-offset", "300px");

                formBuilder.OpenElement(270, "div");
                formBuilder.AddAttribute(271, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(272, "<label class=\"required fs-6 fw-semibold mb-2\">Date</label>");
                // Each Syncfusion input pairs Value, ValueChanged and ValueExpression; the
                // expression ties the field to the EditContext so its ValidationMessage shows
                // errors for that property.
                formBuilder.OpenComponent<SfDatePicker<DateTimeOffset>>(273);
                formBuilder.AddComponentParameter(274, "Value", model.CollectionDate);
                formBuilder.AddComponentParameter(275, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset>(this, value => model.CollectionDate = value));
                formBuilder.AddComponentParameter(276, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTimeOffset>>)(() => model.CollectionDate));
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationMessage<DateTimeOffset>>(278);
                formBuilder.AddComponentParameter(279, "For", (System.Linq.Expressions.Expression<Func<DateTimeOffset>>)(() => model.CollectionDate));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(281, "div");
                formBuilder.AddAttribute(282, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(283, "<label class=\"required fs-6 fw-semibold mb-2\">Payment Mode</label>");
                // Payment mode is limited to these five strings, and the chosen string is stored
                // unchanged in model.PaymentMode.
                formBuilder.OpenComponent<SfDropDownList<string, string>>(284);
                formBuilder.AddComponentParameter(285, "Placeholder", "Select Mode");
                formBuilder.AddComponentParameter(286, "DataSource", (IEnumerable<string>)new string[] { "Cash", "Cheque", "Mobile Money", "Bank Transfer", "Other" });
                formBuilder.AddComponentParameter(287, "Value", model.PaymentMode);
                formBuilder.AddComponentParameter(288, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.PaymentMode = value));
                formBuilder.AddComponentParameter(289, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => model.PaymentMode));
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationMessage<string>>(291);
                formBuilder.AddComponentParameter(292, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => model.PaymentMode));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(293, "<div class=\"text-muted fs-7\"></div>");
                formBuilder.CloseElement();

                formBuilder.OpenElement(295, "div");
                formBuilder.AddAttribute(296, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(297, "<label class=\"required fs-6 fw-semibold mb-2\">Receipt No.</label>");
                formBuilder.OpenElement(298, "input");
                formBuilder.AddAttribute(299, "type", "text");
                formBuilder.AddAttribute(300, "class", "form-control form-control-solid");
                formBuilder.AddAttribute(301, "placeholder", "");
                formBuilder.AddAttribute(302, "value", BindConverter.FormatValue(model.ReceiptNo));
                // CreateBinder on onchange updates model.ReceiptNo when the field loses focus, not
                // on each keystroke; SetUpdatesAttributeName tells the renderer that this binding
                // keeps the value attribute in step.
                formBuilder.AddAttribute(303, "onchange", EventCallback.Factory.CreateBinder(this, value => model.ReceiptNo = value, model.ReceiptNo));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();
                formBuilder.OpenComponent<ValidationMessage<string>>(305);
                formBuilder.AddComponentParameter(306, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => model.ReceiptNo));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(308, "div");
                formBuilder.AddAttribute(309, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(310, "<label class=\"required fs-6 fw-semibold mb-2\">Customer Name</label>");
                // Unlike the filter dropdown, this one stores CustomerNo as its value and shows
                // CustomerName as text, so the model keeps the customer's number.
                formBuilder.OpenComponent<SfDropDownList<string, Customer>>(311);
                formBuilder.AddComponentParameter(312, "Placeholder", "Select Customer");
                formBuilder.AddComponentParameter(313, "DataSource", (IEnumerable<Customer>)this.Customers);
                formBuilder.AddComponentParameter(314, "ShowClearButton", true);
                formBuilder.AddComponentParameter(315, "Value", model.CustomerNo);
                formBuilder.AddComponentParameter(316, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.CustomerNo = value));
                formBuilder.AddComponentParameter(317, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => model.CustomerNo));
                formBuilder.AddAttribute(318, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<DropDownListFieldSettings>(319);
                    fieldBuilder.AddComponentParameter(320, "Value", "CustomerNo");
                    fieldBuilder.AddComponentParameter(321, "Text", "CustomerName");
                    fieldBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationMessage<string>>(323);
                formBuilder.AddComponentParameter(324, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => model.CustomerNo));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(326, "div");
                formBuilder.AddAttribute(327, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(328, "<label class=\"required fs-6 fw-semibold mb-2\">Amount Recceived</label>");
                // A double field with no spin buttons, so the amount is typed directly.
                formBuilder.OpenComponent<SfNumericTextBox<double>>(329);
                formBuilder.AddComponentParameter(330, "ShowSpinButton", false);
                formBuilder.AddComponentParameter(331, "Value", model.AmountReceived);
                formBuilder.AddComponentParameter(332, "ValueChanged", EventCallback.Factory.Create<double>(this, value => model.AmountReceived = value));
                formBuilder.AddComponentParameter(333, "ValueExpression", (System.Linq.Expressions.Expression<Func<double>>)(() => model.AmountReceived));
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationMessage<double>>(335);
                formBuilder.AddComponentParameter(336, "For", (System.Linq.Expressions.Expression<Func<double>>)(() => model.AmountReceived));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(338, "div");
                formBuilder.AddAttribute(339, "class", "fv-row mb-7");
                formBuilder.AddMarkupContent(340, "<label class=\"required fs-6 fw-semibold mb-2\">Remarks</label>");
                formBuilder.OpenElement(341, "textarea");
                formBuilder.AddAttribute(342, "class", "form-control form-control-solid");
                formBuilder.AddAttribute(343, "rows", "3");
                formBuilder.AddAttribute(344, "value", BindConverter.FormatValue(model.Remarks));
                // The same change-event binding as Receipt No., here for Remarks.
                formBuilder.AddAttribute(345, "onchange", EventCallback.Factory.CreateBinder(this, value => model.Remarks = value, model.Remarks));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();
                formBuilder.OpenComponent<ValidationMessage<string>>(347);
                formBuilder.AddComponentParameter(348, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => model.Remarks));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.CloseElement();
                formBuilder.CloseElement();

                // The Discard button is a form reset that calls no method of this class; model
                // keeps its values until the next AddRecord or EditRecord replaces it.
                formBuilder.OpenComponent<AuthorizeView>(350);
                formBuilder.AddAttribute(351, "Authorized", (RenderFragment<AuthenticationState>)(uContext => footerBuilder =>
                {
                    // Only users with the Create or Update claim get the Submit button.
                    if (uContext.User.HasClaim("Permission", "Permission.PaymentCollection.Create") || uContext.User.HasClaim("Permission", "Permission.PaymentCollection.Update"))
                    {
                        footerBuilder.AddMarkupContent(352,
                            "<div class=\"modal-footer flex-center\">" +
                            "<button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button>" +
                            "<button type=\"submit\" id=\"kt_modal_add_customer_submit\" class=\"btn btn-primary\">" +
                            "<span class=\"indicator-label\">Submit</span>" +
                            "<span class=\"indicator-progress\">Please wait... " +
                            "<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
                    }
                }));
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

    }

}
