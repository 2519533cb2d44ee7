/*
 * Shows, edits, deletes, filters and exports customers held in a local Couchbase Lite database. On
 * initialization it opens the customer, employee and position collections and starts replication
 * for all three. It then loads employees with their position names and registers a live customer
 * query whose results arrive through UpdateRecord and replace Customers. AddRecord and EditRecord
 * fill the shared model and open the modal, and OnValidSubmit saves that model back under its
 * CustomerNo as the document id. The filter handlers rebuild SearchQuery, Export writes the grid's
 * current rows to PDF or Excel, and the country and state lists come from an embedded JSON
 * resource.
 */
using System.IO;
using CommunityToolkit.Mvvm.Messaging;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using ALLALIO.RCLComponent.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Customers
{
    [Authorize]
    [Route("/customer/list")]
    public partial class CustomerList : PageBase, IDisposable
    {
        /// <summary>
        /// Grid reference used by DeleteRecord to refresh and by Export to read the rows currently
        /// shown and the visible column headers.
        /// </summary>
        SfGrid<Data.Models.Customer> DefaultGrid;
        /// <summary>
        /// Replaced as a whole list by UpdateRecord each time the live query reports results.
        /// </summary>
        IList<Data.Models.Customer>? Customers { get; set; }
        IList<Data.Models.Employee>? Employees { get; set; }
        /// <summary>
        /// Set by OnValueChange so the state list is limited to the selected country.
        /// </summary>
        public Query StateQuery { get; set; }
        public Query SearchQuery { get; set; }
        /// <summary>
        /// Status value that Applyfilter matches against; it starts as null.
        /// </summary>
        public string? Status { get; set; } = null;
        Couchbase.Lite.Collection CustomerCollection { get; set; }
        Couchbase.Lite.Collection EmployeeCollection { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Each blocking Couchbase call is wrapped in Task.Run so it runs on a thread pool
            // thread rather than the caller's thread.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
          
            CustomerCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            EmployeeCollection = await Task.Run(() => CouchbaseService.GetCollection("employee"));
            var PositionCollection = await Task.Run(() => CouchbaseService.GetCollection("position"));

        // Replication covers all three collections, and employee and position are needed for the
        // joins below.
        await Task.Run(() => CouchbaseService.StartReplication(new List<Couchbase.Lite.Collection> { CustomerCollection, EmployeeCollection, PositionCollection }));

            // The left outer join keeps employees who have no matching position, and their
            // positionName is then absent.
            var queryEmployee = EmployeeCollection.CreateQuery(@$"select a.id,a.firstName,a.lastName,b.positionName from _.employee a left outer join _.position b on a.position=b.id");
            // A null or empty result gives an empty list rather than null; otherwise the rows are
            // mapped to Employee. The query is executed separately for each check and for the
            // mapping.
            Employees = (queryEmployee.Execute().AllResults() == null || queryEmployee.Execute().AllResults().Count <= 0) ? new List<Data.Models.Employee>() : queryEmployee.Execute().AllResults()?.ToCObjects<Data.Models.Employee>(null).ToList();

            // The whole joined employee document is returned as employee, so each customer row
            // carries its sales rep; the left join keeps customers whose salesRep matches no
            // employee.
            var query = CustomerCollection.CreateQuery(@$"select a.id,a.customerName,a.email,a.phone,a.description,a.addressLine1,a.addressLine2,a.city,a.region,a.country,a.salesRep,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.status,a.creditLimit,a.releaseCreditLimit,e as employee from _.customer a left outer join _.employee e on a.salesRep=e.id");


            // UpdateRecord is the callback that receives the mapped customer list whenever the
            // live query produces results.
            await CouchbaseService.GetLiveQueryAsync<Data.Models.Customer>(query, UpdateRecord);

            CountryStates = await GetCountryStates();

            // Flattens countries into one State per state, tagged with its country name; a country
            // with three states yields three entries, which StateQuery later filters on the
            // Country field.
            States = CountryStates.SelectMany(p => p.States.Select(x => new Data.ViewModel.State
            {
                Name = x.Name,
                Country = p.Name,
                
            })).ToList();


          
        }
        public async Task AddRecord(Data.Models.Customer record)
        {
            // Customer numbers are built from the local clock down to the millisecond,
            // e.g. 14:05:07.123 on 3 March 2025 gives "C250303140507123".
            var CustomerNo = $"C{DateTime.Now.ToString("yyMMddHHmmssfff")}";
            
            // A new record starts as Inactive and is stamped with the current user and time; the
            // sales rep is not copied from the record.
            model = new CustomerVM
            {
                CustomerNo = CustomerNo,
                CustomerName = record.CustomerName,
                Description = record.Description,
                Email = record.Email,
                Phone = record.Phone,
                AddressLine1 = record.AddressLine1,
                AddressLine2 = record.AddressLine2,
                City = record.City,
                Status = "Inactive",
                Region = record.Region,
                Country = record.Country,
                CreatedBy = PageBase.CurrentUserProfile.id,
                CreatedDate = DateTimeOffset.Now,
                CreditLimit = record.CreditLimit,
                ReleaseCreditLimit = record.ReleaseCreditLimit
            };
            // Nothing is saved here; saving happens in OnValidSubmit when the modal form is
            // submitted.
            await OpenModal("kt_modal_customer");
        }

        public async Task EditRecord(Data.Models.Customer record)
        {
           

            // Keeping the original CustomerNo makes the later save overwrite the same document,
            // while the update user and time are stamped afresh.
            model = new CustomerVM
            {
                CustomerNo = record.CustomerNo,
                CustomerName = record.CustomerName,
                Description = record.Description,
                Email = record.Email,
                Phone = record.Phone,
                AddressLine1 = record.AddressLine1,
                AddressLine2 = record.AddressLine2,
                SalesRepId = record.SalesRep,
                Country = record.Country,
                Region = record.Region,
                City = record.City,
                Status = record.Status,
                CreatedBy = record.CreatedBy,
                CreatedDate = record.CreatedDate,
                UpdatedBy = PageBase.CurrentUserProfile.id,
                UpdatedDate = DateTime.Now,
                CreditLimit = record.CreditLimit,
                ReleaseCreditLimit = record.ReleaseCreditLimit
            };
            await OpenModal("kt_modal_customer");
        }
        private async Task DeleteRecord(Data.Models.Customer record)
        {
            try
            {
                // The customer named "Unknown" is protected from deletion.
                if (record.CustomerName == "Unknown")
                {
                    await ShowToast(ToastLevel.Warning, "Warning", "This record cannot be deleted");
                    return;
                }
                // Deletion proceeds only if the user confirms; a null name is shown as an empty
                // string.
                if (await ConfirmDeleteDialog(record.CustomerName ?? ""))
                {
                    // Documents are keyed by CustomerNo, the same id OnValidSubmit saves under.
                    var getDocument = CustomerCollection.GetDocument(record.CustomerNo);
                    if (getDocument is not null)
                    {
                        CustomerCollection.Delete(getDocument);

                    }
                   record=null;
                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
                    // Refreshes the grid straight away, without waiting for the live query to
                    // replace Customers.
                    await DefaultGrid.Refresh(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, the delete or the refresh ends here as a generic
                // toast.
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }

        private async Task OnValidSubmit()
        {
            try
            {
                // Copies the modal's fields back into a Customer, including SalesRepId as
                // SalesRep.
                var NewModel = new Data.Models.Customer()
                {
                    CustomerNo = model.CustomerNo,
                    CustomerName = model.CustomerName,
                    Description = model.Description,
                    Email = model.Email,
                    Phone = model.Phone,
                    AddressLine1 = model.AddressLine1,
                    AddressLine2 = model.AddressLine2,
                    City = model.City,
                    Status = model.Status,
                    Region = model.Region,
                    Country = model.Country,
                    SalesRep = model.SalesRepId,
                    CreatedBy = model.CreatedBy,
                    CreatedDate = model.CreatedDate,
                    UpdatedBy=model.UpdatedBy,
                    UpdatedDate=model.UpdatedDate,
                    CreditLimit=model.CreditLimit,
                    ReleaseCreditLimit=model.ReleaseCreditLimit
                };

                var json = NewModel.ToJson();
                // Saving a MutableDocument whose id already exists replaces that document, so the
                // same call serves both add and edit.
                var getDocument = new MutableDocument(NewModel.CustomerNo, json);
                    CustomerCollection.Save(getDocument);
                // The modal closes only after a successful save; on failure it stays open and an
                // error toast is shown.
                await CloseModal("kt_modal_customer");
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }

        public async Task OnValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CountryStateVM> args)
        {
            var eventData = args.ItemData;


            // The false argument makes the match case-sensitive, so the state's Country must equal
            // the selected value exactly.
            StateQuery = new Query().Where("Country", "equal", args.Value, false);
        }
        public void OnInput(ChangeEventArgs args)
        {
            // Search is a case-insensitive substring match on CustomerName; assigning a new
            // SearchQuery drops any status filter already applied.
            this.Predicate = new List<Syncfusion.Blazor.Data.WhereFilter>() {
            new Syncfusion.Blazor.Data.WhereFilter() { Field = "CustomerName", value = args.Value, Operator = "contains", IgnoreCase = true }
            };
            ColumnPredicate = Syncfusion.Blazor.Data.WhereFilter.Or(Predicate);
            SearchQuery = new Query().Where(ColumnPredicate);
        }

        public void OnStatusChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
        {
            // Clearing the status removes the filter and shows all customers.
            if (args.Value == null)
            {
                SearchQuery = new();
                return;
            }

            // Status must match case-insensitively, and this filter replaces any name search
            // already in SearchQuery.
            this.Predicate = new List<Syncfusion.Blazor.Data.WhereFilter>() {
            new Syncfusion.Blazor.Data.WhereFilter() { Field = "Status", value = args.Value, Operator = "equal", IgnoreCase = true }
            };
            ColumnPredicate = Syncfusion.Blazor.Data.WhereFilter.And(Predicate);
            SearchQuery = new Query().Where(ColumnPredicate);


        }

        private async Task Applyfilter()
        {
            // Uses the Status property bound elsewhere on the page rather than an event argument.
            this.Predicate = new List<Syncfusion.Blazor.Data.WhereFilter>() {
            new Syncfusion.Blazor.Data.WhereFilter() { Field = "Status", value = Status, Operator = "equal", IgnoreCase = true }
            };
            ColumnPredicate = Syncfusion.Blazor.Data.WhereFilter.And(Predicate);
            SearchQuery = new Query().Where(ColumnPredicate);
            await HideDropDown("filterdropdown");
        }

        private async Task ResetFilter()
        {
            // An empty Query removes every filter, so all customers are shown again.
            SearchQuery = new Query();
            await HideDropDown("filterdropdown");
        }
        public async Task Export(string type)
        {
            try
            {
                string fileName = "Customer List";
                string title = "Customer List";
                string period = $"Date : {DateTime.Now.ToString("dd MMM yyy")}";
                // Only CurrentViewData is exported, meaning the rows the grid currently holds in
                // view. Credit limit uses the current culture's currency format with two decimals,
                // e.g. 1500 gives "$1,500.00" under en-US.
                var GridData = DefaultGrid.CurrentViewData.Cast<Data.Models.Customer>().Select(x => new
                {
                    a = x.CustomerName,
                    b = x.Email,
                    c = x.Phone, 
                    d = $"{x.Region} \n {x.City}",
                    e = x.Status ,
                    f = x.SalesRepName,
                    g = x.CreditLimit.ToString("C2")
                }).ToList<object>();

                // The first seven visible headers are paired by position with fields a to g, so
                // the grid's column order has to match that field order.
                var columnTitles = (await DefaultGrid.GetVisibleColumnsAsync()).Take(7).Select(x => x.HeaderText).ToList();
                // A type other than "pdf" or "excel" exports nothing.
                if (type == "pdf")
                {
                    var ExportService = new Data.Repositories.GeneratePDFService();
                    // The using declaration disposes the stream once the method scope ends, after
                    // Save has completed.
                    using var pdfStream = ExportService.CreateGridPdf(GridData, columnTitles, title, period);


                    await SaveFile.Save(fileName + ".pdf", pdfStream);

                }
                else if (type == "excel")
                {
                    var ExportService = new Data.Repositories.GenerateExcelService();
                    using var pdfStream = ExportService.CreateGridExcel(GridData, title, period, columnTitles);
                    await SaveFile.Save(fileName + ".xlsx", pdfStream);

                }

            }
            catch (Exception ex)
            {

            }

        }
        private async Task Reload()
        {

        }
        /// <summary>
        /// Reads the embedded resource by its manifest name; it returns null when the resource is
        /// missing and rethrows any other failure.
        /// </summary>
        public static async Task<List<CountryStateVM>> GetCountryStates()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                using (Stream stream = assembly.GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.countries_states.json"))
                {
                    if (stream == null)
                        return null;

                    using (StreamReader reader = new StreamReader(stream))
                    {
                        var jsonData = await reader.ReadToEndAsync();
                        // Case-insensitive matching lets JSON keys map to the properties whatever
                        // their casing.
                        var options = new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        };
                        var countries = System.Text.Json.JsonSerializer.Deserialize<List<CountryStateVM>>(jsonData, options);
                        return countries;
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Declared async void to fit the live query callback signature; InvokeAsync runs
        /// StateHasChanged on the component's dispatcher, whichever thread delivers the results.
        /// </summary>
        public async void UpdateRecord(IList<Data.Models.Customer> items)
        {
            Customers = items.ToList();
            await InvokeAsync(StateHasChanged);
        }
        private async void RealmChanged(object? sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }
        public void Dispose() { }
    }
}
