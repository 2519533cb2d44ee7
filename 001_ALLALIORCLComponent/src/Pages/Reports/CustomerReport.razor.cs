/*
 * Loads customers, each left-joined with the employee in their salesRep field, from a Couchbase
 * Lite database into a Syncfusion grid, with live search, and exports the rows the grid currently
 * shows to PDF or Excel. Initialization gets the database and customer collection, starts
 * replication for that collection, then runs the join. Export reads the grid's current view and
 * visible columns, so it follows the active search.
 */
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Grids;

namespace ALLALIO.RCLComponent.Pages.Reports;

[Authorize]
[Route("/report/customerlistreport")]
public partial class CustomerReport : PageBase, IDisposable
{
    private SfGrid<Customer> DefaultGrid;
    private Collection CustomerCollection{ get; set; }
    private IList<Customer> Customers { get; set; } = new List<Customer>();
    private string collectionName = "customer";
    
    protected override async Task OnInitializedAsync()
    {
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        CustomerCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
        // Replication is started before querying, so the query sees only documents already stored
        // locally at that moment.
        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { CustomerCollection }));
        
        // The left outer join keeps customers whose salesRep matches no employee id; the matched
        // employee document comes back under the name employee.
        var customerlist = CustomerCollection.CreateQuery($@"select a.id,a.customerName,a.email,a.phone,a.description,a.addressLine1,a.addressLine2,a.city,a.region,a.country,a.salesRep,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.status,a.creditLimit,a.releaseCreditLimit,e as employee from _.customer a left outer join _.employee e on a.salesRep=e.id").Execute().AllResults();
        // A null or empty result becomes an empty list, so the grid is never bound to null.
        Customers=customerlist?.Count > 0 ? customerlist?.ToCObjects<Customer>().ToList() : new List<Customer>();
        await base.OnInitializedAsync();
    }

    public void OnInput(ChangeEventArgs args)
    {
        // The search task is discarded, so input handling does not wait for the grid to refresh.
        _ = this.DefaultGrid.SearchAsync((string)args.Value);
    }

    public async Task Export(string type)
    {
        try 
        {
            var fileName = "Customer List";
            var title = "Customer List Report";
            var period = $"Date : {DateTime.Now:dd MMM yyy}";
            IEnumerable<Customer> query=DefaultGrid.CurrentViewData.Cast<Customer>();
            // Region and city share one cell, split by a newline; the credit limit is preformatted
            // as currency.
            var gridData = query.Select(x => new 
            {
                CustNo=x.CustomerNo,
                CustomerName=x.CustomerName,
                Email=x.Email,
                Contact=x.Phone,
                Location=x.Region + " \n " + x.City,
                Status=x.Status,
                SalesRep=x.SalesRepName,
                CreditLimit=x.CreditLimit.ToString("C2"),
                
            }).ToList<object>();
            // The first eight visible headers line up by position with the eight projected
            // properties, so grid column order must match.
            var columns= (await this.DefaultGrid.GetVisibleColumnsAsync()).Take(8).Select(x=>x.HeaderText).ToList();
            
            // Any type other than pdf or excel produces no file.
            if(type=="pdf")
            {
                var genpdf = new GeneratePDFService();
                using var pdfStream = genpdf.CreateGridPdf(gridData, columns, title, period);
                await SaveFile.Save(fileName + ".pdf", pdfStream);
            }
            else if(type=="excel")
            {
                var genexcel = new GenerateExcelService();
                using var pdfStream = genexcel.CreateGridExcel(gridData, title, period, columns);
                await SaveFile.Save(fileName + ".xlsx", pdfStream);
            }
        }
        catch(Exception){
        }
    }

    public void Dispose()
    {
    }
}
