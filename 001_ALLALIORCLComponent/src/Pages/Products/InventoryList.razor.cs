/*
 * Shows a grid of inventory rows fed by a Couchbase Lite live query that joins each inventory
 * document with its product, the product's brand, size, category and unit, and the employee who
 * last updated it. Startup opens the database and collection, starts replication for that
 * collection, then registers UpdateRecord as the live-query callback. UpdateRecord replaces
 * Inventories and re-renders. The search box, status dropdown and filter dropdown each rebuild the
 * shared Predicate and ColumnPredicate fields and publish a new SearchQuery for the grid. Export
 * and Print read the grid's current rows and visible headers and hand them to the PDF or Excel
 * generators.
 */
using System.IO;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.SplitButtons;
using Append.Blazor.Printing;
using System.Collections.ObjectModel;
using ALLALIO.RCLComponent.Data.Models;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.DropDowns;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Products
{
    [Authorize]
    public partial class InventoryList : PageBase, IDisposable
    {
        /// <summary>
        /// Export and Print read this grid's current view data and visible columns, so both depend
        /// on the grid having rendered.
        /// </summary>
        private SfGrid<Inventory> DefaultGrid;
        /// <summary>
        /// Replaced as a whole on every live-query result, and null until the first callback
        /// arrives.
        /// </summary>
        private IList<Inventory> Inventories { get; set; }
        /// <summary>
        /// Scratch state shared by OnInput, OnStatusChanged and Applyfilter, each of which
        /// overwrites it; only SearchQuery carries the outcome to the grid.
        /// </summary>
        private WhereFilter ColumnPredicate = new WhereFilter();
        private List<WhereFilter> Predicate = new List<WhereFilter>();
        /// <summary>
        /// Every filter method assigns a brand-new Query, so filters never combine: choosing a
        /// status discards an active text search, and the reverse.
        /// </summary>
        public Query SearchQuery { get; set; }
        public string Status { get; set; }
        public string Brand { get; set; }
        public string Category { get; set; }
        public string Size { get; set; }


        private string collectionName = "inventory";
        private Collection InventoryCollection
        {
            get;
            set;
        }
        protected async override Task OnInitializedAsync()
        {
            try
            {
                Database = await Task.Run(() => CouchbaseService.GetDatabase());
                InventoryCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
                await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { InventoryCollection }));
                // The inner joins on brand, size, category and unit leave out any inventory row
                // whose product lacks a matching document in one of those collections, while a
                // missing employee still keeps the row.
                var query = InventoryCollection.CreateQuery("select i.id,i.productCode,i.batchNo,i.qty,i.qtyOnShelf,i.updatedBy,i.updatedDate, p as product,b as productBrand,c as productCategory,s as productSize,u as productUom, e as employee from _.inventory i left join _.product p on i.productCode=p.id inner join _.productBrand b on p.brand=b.id inner join _.productSize s on p.size=s.id inner join _.productCategory c on p.category=c.id inner join _.uom u on p.unit=u.id left outer join _.employee e on i.updatedBy=e.id");

                query.Execute().AllResults();

                //Activate live query updates
                await CouchbaseService.GetLiveQueryAsync<Inventory>(query, UpdateRecord);

                // Reached only after the live query is registered; a failure in any earlier step
                // skips it and shows the error toast instead.
                await base.OnInitializedAsync();
            }
            catch (Exception)
            {
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }

        }
        /// <summary>
        /// Runs on each input event and ORs case-insensitive "contains" tests over four fields, so
        /// typing "abc" keeps a row whose ProductName, BrandName, BatchNo or Category contains
        /// "ABC".
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            Predicate = new List<WhereFilter>()
            {
            new WhereFilter { Field = "ProductName", value = args.Value, Operator = "contains", IgnoreCase = true },
            new WhereFilter { Field = "BrandName", value = args.Value, Operator = "contains", IgnoreCase = true },

            new WhereFilter { Field = "BatchNo", value = args.Value, Operator = "contains", IgnoreCase = true },
            new WhereFilter { Field = "Category", value = args.Value, Operator = "contains", IgnoreCase = true },
            };

            ColumnPredicate = WhereFilter.Or(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }
        public void OnStatusChanged(ChangeEventArgs<string, string> args)
        {

            // A cleared dropdown yields a null value, which resets the grid to an unfiltered
            // query.
            if (args.Value is null)
            {
                SearchQuery = new Query();
                return;
            }

            Predicate = new List<WhereFilter>()
            {
                new WhereFilter { Field = "Status", value = args.Value, Operator = "equal", IgnoreCase = true },

            };
            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// ANDs an exact, case-insensitive match for each of Brand, Category and Size that is
        /// non-empty. For example, Brand "X", Category empty and Size "L" give two conditions, so
        /// rows must match both.
        /// </summary>
        private async Task Applyfilter()
        {
            Predicate = new List<WhereFilter>();

            if (!string.IsNullOrEmpty(Brand))
            {
                Predicate.Add(new WhereFilter() { Field = "BrandName", value = Brand, Operator = "equal", IgnoreCase = true });
            }
            if (!string.IsNullOrEmpty(Category))
            {
                Predicate.Add(new WhereFilter() { Field = "Category", value = Category, Operator = "equal", IgnoreCase = true });
            }
            if (!string.IsNullOrEmpty(Size))
            {
                Predicate.Add(new WhereFilter() { Field = "Size", value = Size, Operator = "equal", IgnoreCase = true });
            }

            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);

            // Closes the filter dropdown once the new query is set, and ResetFilter does the same.
            await HideDropDown("filterdropdown");
        }

        private async Task ResetFilter()
        {
            SearchQuery = new Query();


            await HideDropDown("filterdropdown");
        }

        private async Task Reload()
        {

            // Calls the base implementation, not this class's override, so the Couchbase setup and
            // live query are not run again.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Accepts "pdf" or "excel"; any other value builds the data but writes no file.
        /// </summary>
        public async Task Export(string type)
        {
            try
            {
                string fileName = "Inventory List";
                string title = "Inventroy List";
                string period = $"Date : {System.DateTime.Now.ToString("dd MMM yyy")}";

                // Takes only the rows the grid currently shows, so the export follows the active
                // filter and view.
                var data = DefaultGrid.CurrentViewData.Cast<Inventory>();

                // The ten properties here, in this order, define the exported columns, and the
                // header list below must line up with them.
                var gridData = data.Select(x => new
                {
                    ProductCode = x.ProductCode,
                    ProductName = x.ProductName,
                    BatchNo = x.BatchNo,
                    Brand = x.BrandName,
                    Category = x.Category,
                    Size = x.Size,
                    Qty = x.Qty,
                    Unit = x.ProductUom.Unit,
                    Price = x.Price.Value.ToString("C2"),
                    Total = x.Total.Value.ToString("C2"),
                }).ToList<object>();
                var headers = await DefaultGrid.GetVisibleColumnsAsync();
                // The unit has no visible grid column, so a "UNIT" header goes in at index 7 to
                // sit over Unit, the eighth property. Take(10) then trims the headers to the ten
                // data columns.
                headers.Insert(7, new GridColumn() { HeaderText = "UNIT" });

                var headerTexts = headers.Take(10).Select(x => x.HeaderText).ToList();

                if (type == "pdf")
                {
                    GeneratePDFService generatePDF = new GeneratePDFService();

                    using (MemoryStream pdfStream = generatePDF.CreateGridPdf(gridData, headerTexts, title, period))
                    {
                        // The file is named "Inventory List.pdf", and the Excel branch uses the
                        // same name with ".xlsx".
                        await SaveFile.Save($"{fileName}.pdf", pdfStream);
                    }
                }
                else if (type == "excel")
                {
                    GenerateExcelService generateExcel = new GenerateExcelService();
                    using (MemoryStream pdfStream = generateExcel.CreateGridExcel(gridData, title, period, headerTexts))
                    {
                        await SaveFile.Save($"{fileName}.xlsx", pdfStream);
                    }

                }

            }
            catch (Exception)
            {
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }
        /// <summary>
        /// Builds the same rows and headers as Export, but always as a PDF that goes to the print
        /// dialog instead of a file.
        /// </summary>
        private async Task Print()
        {
            try
            {
                string title = "Inventroy List";
                string period = $"Date : {System.DateTime.Now.ToString("dd MMM yyy")}";

                var data = DefaultGrid.CurrentViewData.Cast<Inventory>();
                var gridData = data.Select(x => new
                {
                    ProductCode = x.ProductCode,
                    ProductName = x.ProductName,
                    BatchNo = x.BatchNo,
                    Brand = x.BrandName,
                    Category = x.Category,
                    Size = x.Size,
                    Qty = x.Qty,
                    Unit = x.ProductUom.Unit,
                    Price = x.Price.Value.ToString("C2"),
                    Total = x.Total.Value.ToString("C2"),
                }).ToList<object>();
                var headers = await DefaultGrid.GetVisibleColumnsAsync();
                headers.Insert(7, new GridColumn() { HeaderText = "UNIT" });
                var headerTexts = headers.Take(10).Select(x => x.HeaderText).ToList();

                GeneratePDFService generatePDF = new GeneratePDFService();

                using (MemoryStream pdfStream = generatePDF.CreateGridPdf(gridData, headerTexts, title, period))
                {

                    // The printing library receives the PDF as a base64 data URI, and the Base64
                    // flag tells it to decode that string rather than fetch a URL.
                    string byteArray = Convert.ToBase64String(pdfStream.ToArray());
                    PrintOptions printOptions = new PrintOptions();
                    printOptions.Base64 = true;
                    printOptions.Printable = "data:application/pdf;base64," + byteArray;
                    printOptions.ShowModal = true;
                    await PrintingService.Print(printOptions);
                }


            }
            catch (Exception)
            {

                // Unlike Export, a failure here shows no toast and goes back to the caller.
                throw;
            }
        }

        /// <summary>
        /// Callback for the live query, which can run outside the renderer's context. InvokeAsync
        /// moves StateHasChanged onto that context so the grid redraws with the new records.
        /// </summary>
        public async void UpdateRecord(IList<Inventory> records)
        {
            Inventories = records;

            await InvokeAsync(StateHasChanged);
        }
        public void Dispose()
        {

        }
    }
}
