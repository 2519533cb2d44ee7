/*
 * Backs the employee list page, keeping a Couchbase Lite employee collection in sync with a
 * Syncfusion grid and a modal edit form. OnInitializedAsync opens the database and collection,
 * starts replication and registers a live query that joins employees to positions. Each live
 * result set reaches UpdateRecord, which replaces Employees and re-renders. AddRecord and
 * EditRecord only fill the shared model and open the modal. OnValidSubmit then saves a document
 * keyed by EmployeeNo, so new and edited records take the same save path. Country and state
 * choices come from an embedded JSON resource and feed the dropdowns.
 */
using System.IO;
using System.Reflection;
using System.Text.Json;

using Append.Blazor.Printing;

using Couchbase.Lite;
using Couchbase.Lite.Query;

using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;

namespace ALLALIO.RCLComponent.Pages.Employees
{
    [Authorize]
    [Route("/employee/list")]
    public partial class EmployeeList : PageBase, IDisposable
    {
        private List<CountryStateVM> CountryStates = new();
        private List<State> States = new();
        private Employee Employee { get; set; } = new();
        IList<Employee> Employees { get; set; }
        IList<Position> Positions { get; set; }
        EmployeeVM model = new();
        WhereFilter ColumnPredicate = new();
        List<WhereFilter> Predicate = new();
        public Query? StateQuery { get; set; }
        public Query? SearchQuery { get; set; }
        public string Status { get; set; }
        SfGrid<Employee>? DefaultGrid;
       

        string collectionName = "employee";
        Collection? EmployeeCollection { get; set; }
        protected override async Task OnInitializedAsync()
        {
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            // The collection has to be fetched before replication and the queries below, because
            // all of them use EmployeeCollection.
            EmployeeCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>{ EmployeeCollection }));


            // The left outer join keeps employees whose position id matches no position document,
            // so the grid still shows them without a position name.
            string QExpression = "select a.id,a.employeeNo,a.firstName,a.lastName,a.dateOfBirth,a.email,a.phone,a.addressLine1,a.addressLine2,a.codeName,a.city,a.region,a.country,a.status,a.position,b.positionName from _.employee a left outer join _.position b on a.position=b.id";
            IQuery LiveQuery = EmployeeCollection.CreateQuery(QExpression);
            // The query is handed over with UpdateRecord as its callback, so later changes to the
            // results reach the grid through that method.
            await CouchbaseService.GetLiveQueryAsync<Employee>(LiveQuery, UpdateRecord);

            IQuery PositionQuery = EmployeeCollection.CreateQuery("select * from _.position");
            // With SELECT *, Couchbase Lite nests each row's properties under the data source
            // name, which is why "position" is passed as the key.
            Positions = PositionQuery.Execute().AllResults()?.ToCObjects<Position>("position").ToList();
            CountryStates = await GetCountryStates();
            // Flattens countries into one list of states, each tagged with its country; a country
            // with states A and B yields two State entries carrying that country's name, ready for
            // the Country filter in OnValueChange.
            States = CountryStates.SelectMany(p => p.States.Select(x => new State { Name = x.Name, Country = p.Name })).ToList();
        }
        public async Task AddRecord(Employee record)
        {
            // Employee numbers come from the local clock down to milliseconds, for example 25 03
            // 14 09 30 45 and 123 ms giving "E250314093045123"; two adds in the same millisecond would
            // produce the same id and the second save would replace the first.
            string EmpNo = $"E{DateTime.Now:yyMMddHHmmssfff}";
            // A fresh employee number marks this as a new record, and the creator comes from the
            // signed-in profile.
            model = new EmployeeVM { EmployeeNo = EmpNo, FirstName = record.FirstName, LastName = record.LastName, DateOfBirth = record.DateOfBirth, Email = record.Email, Phone = record.Phone, AddressLine1 = record.AddressLine1, AddressLine2 = record.AddressLine2, CodeName = record.CodeName, City = record.City, Status = record.Status, Region = record.Region, Country = record.Country, CreatedBy = PageBase.CurrentUserProfile.id, CreatedDate = DateTimeOffset.Now };
            await OpenModal("kt_modal_employee");

        }

        public async Task EditRecord(Employee record)
        {
            // The existing EmployeeNo and creation fields are carried over, so the later save
            // overwrites the same document, and only the update fields are stamped anew.
            model = new EmployeeVM { EmployeeNo = record.EmployeeNo, FirstName = record.FirstName, LastName = record.LastName, DateOfBirth = record.DateOfBirth, Email = record.Email, Phone = record.Phone, AddressLine1 = record.AddressLine1, AddressLine2 = record.AddressLine2, CodeName = record.CodeName, PositionId = record.Position, Country = record.Country, Region = record.Region, City = record.City, Status = record.Status, CreatedBy = record.CreatedBy, CreatedDate = record.CreatedDate, UpdatedBy = PageBase.CurrentUserProfile.id, UpdatedDate = DateTimeOffset.Now };
            await OpenModal("kt_modal_employee");
        }

        async Task DeleteRecord(Employee record)
        {
            try
            {
                if (await ConfirmDeleteDialog(record.FirstName + " " + record.LastName))
                {
                    // Document ids are employee numbers, the same id OnValidSubmit saves under.
                    // When no such document exists, nothing is deleted but the success toast below
                    // still shows.
                    Document? document = EmployeeCollection.GetDocument(record.EmployeeNo);
                    if (document is not null)
                    {
                        EmployeeCollection.Delete(document);
                    }
                    record = null;

                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");

                }
            }
            catch (Exception)
            {

                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }
        async Task OnValidSubmit()
        {
            try
            {

                Employee Empl = new()
                {
                    EmployeeNo = model.EmployeeNo,
                    FirstName = model.FirstName,
                    LastName = model.LastName,
                    DateOfBirth = model.DateOfBirth,
                    Email = model.Email,
                    Phone = model.Phone,
                    AddressLine1 = model.AddressLine1,
                    AddressLine2 = model.AddressLine2,
                    CodeName = model.CodeName,
                    City = model.City,
                    Status = model.Status,
                    Region = model.Region,
                    Country = model.Country,
                    Position = model.PositionId,
                    CreatedBy = model.CreatedBy,
                    CreatedDate = model.CreatedDate,
                    UpdatedBy = model.UpdatedBy,
                    UpdatedDate = model.UpdatedDate,
                };
                string json = Empl.ToJson();
                // The EmployeeNo becomes the document id, so Save creates a document for a new
                // number and replaces the stored one when editing.
                MutableDocument NewDoc = new(Empl.EmployeeNo, json);
                EmployeeCollection.Save(NewDoc);
                await DefaultGrid.Refresh(false);
                await CloseModal("kt_modal_employee");
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception)
            {

                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }
        public async Task OnValueChange(ChangeEventArgs<string, CountryStateVM> args)
        {
            var data = args.ItemData;

            // Use query with where condition.
            StateQuery = new Query().Where(new Syncfusion.Blazor.Data.WhereFilter
            {
                Field = "Country",
                Operator = "equal",
                value = args.Value,
                IgnoreCase = false,
                IgnoreAccent = false
            });
        }
        public void OnInput(ChangeEventArgs args)
        {
            // Passes the typed text straight to the grid's built-in search across its rows.
            this.DefaultGrid.SearchAsync((string)args.Value!);
        }
        #region Export Data
        public async Task Export(string type)
        {
            try
            {
                string fileName = "Employee List";
                string title = "Employee List";
                string period = $"Date : {DateTime.Now:dd MMM yyy}";
                // Only the grid's current view data is exported, reduced to six fields in a fixed
                // order.
                var gridData = this.DefaultGrid.CurrentViewData.Cast<Employee>().Select(x => new
                {
                    x.FirstName,
                    x.LastName,
                    x.CodeName,
                    x.PositionName,
                    x.Email,
                    x.Phone,
                }).ToList<object>();
                // The first six visible column headers label the six projected fields by position,
                // so the grid's column order must match the projection above.
                List<string> columns = (await this.DefaultGrid.GetVisibleColumnsAsync())
                    .Take(6)
                    .Select(x => x.HeaderText).ToList();

                // Any type other than "pdf" or "excel" produces no file.
                if (type == "pdf")
                {
                    GeneratePDFService generatePDFService = new();
                    using MemoryStream pdfStream = generatePDFService.CreateGridPdf(gridData, columns, title, period);
                    // The stream is disposed only after Save has finished, because of the using
                    // declaration.
                    await this.SaveFile.Save($"{fileName}.pdf", pdfStream);
                }
                else if (type == "excel")
                {
                    GenerateExcelService generateExcelService = new();
                    using MemoryStream pdfStream = generateExcelService.CreateGridExcel(gridData, title, period, columns);
                    await this.SaveFile.Save($"{fileName}.xlsx", pdfStream);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
        private async Task Reload()
        {

        }

        public static async Task<List<CountryStateVM>> GetCountryStates()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                using Stream stream = assembly.GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.countries_states.json");
                if (stream == null)
                {
                    // A missing resource yields null rather than an empty list.
                    return null;
                }

                // Read the stream and parse it as JSON
                using StreamReader reader = new(stream);
                var jsonString = await reader.ReadToEndAsync();
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                // Case-insensitive matching lets JSON keys in any casing fill the view-model
                // properties.
                return JsonSerializer.Deserialize<List<CountryStateVM>>(jsonString, options);

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Serves as the live query callback. InvokeAsync runs the re-render on the component's
        /// dispatcher even when the callback arrives from another thread.
        /// </summary>
        public async void UpdateRecord(IList<Employee> items)
        {
            this.Employees = items.ToList();
            await this.InvokeAsync(StateHasChanged);
        }

        private async void RealmChanged(object sender, EventArgs eventArgs)
        {

            StateHasChanged();
        }


        public void Dispose()
        {
        }
    }
}
