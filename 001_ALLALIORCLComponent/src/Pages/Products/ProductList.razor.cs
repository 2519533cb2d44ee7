/*
 * Shows a product list page backed by a Couchbase Lite "product" collection. On start it opens the
 * database and collection, starts replication, and registers a live query that joins each product
 * with its brand, size, category, unit and summed inventory. Every result set reaches
 * UpdateRecord, which replaces Products and re-renders the page. The search and status handlers
 * each rebuild SearchQuery from Syncfusion WhereFilter predicates. Export turns the grid's current
 * view into a PDF or Excel file.
 */
using Couchbase.Lite.Query;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Repositories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using ALLALIO.RCLComponent.Data.Models;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System.Collections;
using ALLALIO.RCLComponent.Data.ViewModel;
using Syncfusion.Blazor.Inputs;
using ALLALIO.RCLComponent.Data.Constants;

namespace ALLALIO.RCLComponent.Pages.Products
{
    [Authorize]
    [Route("/product/list")]
    public partial class ProductList : PageBase, IDisposable
    {
        #region Properties
        /// <summary>
        /// Export reads both the rows currently in view and the visible columns from this grid.
        /// </summary>
        private SfGrid<Product> DefaultGrid { get; set; }
       
        private Product Product { get; set; } = new Product();
        private ProductVM model = new ProductVM();



        /// <summary>
        /// Replaced whole by UpdateRecord each time the live query reports, and never edited in
        /// place.
        /// </summary>
        private IList<Product> Products { get; set; }

        /// <summary>
        /// Loaded once during initialisation and not refreshed afterwards.
        /// </summary>
        private IList<Inventory> Inventories { get; set; }


        WhereFilter ColumnPredicate = new WhereFilter();
        List<WhereFilter> Predicate = new List<WhereFilter>();


        /// <summary>
        /// Each filter handler replaces this whole, so a text search and a status filter never
        /// combine: the last handler called wins. An empty Query means no filtering.
        /// </summary>
        public Query? SearchQuery { get; set; }
        /// <summary>
        /// Applyfilter reads this value.
        /// </summary>
        public string Status { get; set; }

        string collectionName = "product";

        private Collection ProductCollection { get; set; } = null;
        #endregion

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Task.Run moves the synchronous service calls onto the thread pool.
                this.Database = await Task.Run<Database>((() => this.CouchbaseService.GetDatabase()));

                this.ProductCollection = await Task.Run<Collection>((() => this.CouchbaseService.GetCollection(this.collectionName)));

                // Only the product collection is passed in, as a one-element collection
                // expression.
                await Task.Run((() => this.CouchbaseService.StartReplication([ProductCollection])));

                // The inner joins drop any product whose brand, size, category or unit row is
                // missing. The left join keeps products with no inventory, and group by a.id
                // yields one row per product, with inventoryQty summing i.qty over its inventory
                // rows.
                var x = this.ProductCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join _.productSize s on a.size=s.id inner join _.productCategory c on a.category=c.id inner join _.uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id");
                // UpdateRecord is the callback that receives the mapped Product lists.
                await this.CouchbaseService.GetLiveQueryAsync<Product>(x, UpdateRecord);

                var inventoyrquery = this.ProductCollection.CreateQuery(@"select * from _.inventory").Execute().AllResults();
                // If the query returns no rows, Inventories becomes an empty list rather than
                // null.
                Inventories = inventoyrquery?.Count > 0 ? inventoyrquery?.ToCObjects<Inventory>("inventory").ToList() : [];

                await base.OnInitializedAsync();
            }
            catch (Exception ex)
            {
                // Any setup failure ends here with a generic toast, and the page keeps whatever
                // state was already set.
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }

        }


        #region Methods

        public void AddRecord()
        {
            navigationManager.NavigateTo("product/addedit", false, false);
        }

        public void EditRecord(string code)
        {
            navigationManager.NavigateTo($"product/addedit/{code}", false, false);
        }

        private async Task DeleteRecord(Product record)
        {
            try
            {

                // Nothing is deleted unless the user confirms; a null name is shown as an empty
                // string.
                if (await ConfirmDeleteDialog(record.Name ?? string.Empty))
                {
                    // The document is looked up by Code. If it is already gone, nothing is
                    // deleted, but the success toast below still shows.
                    var p = ProductCollection.GetDocument(record.Code);

                    if (p != null)
                    {
                        ProductCollection.Delete(p);
                    }

                    record = null;

                    await ShowToast(ToastLevel.Success, "Success", "Record Deleted");
                }
            }
            catch (Exception ex)
            {
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }

        public void OnInput(ChangeEventArgs args)
        {
            // Text is matched case-insensitively against Name or BrandName, with the two filters
            // joined by Or.
            this.Predicate = new List<WhereFilter>()
            {
                new WhereFilter() { Field = "Name", value = args.Value, Operator = "contains", IgnoreCase = true },
                new WhereFilter() { Field = "BrandName", value = args.Value, Operator = "contains", IgnoreCase = true }
            };
            ColumnPredicate = WhereFilter.Or(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }

        public void OnStatusChanged(ChangeEventArgs<string, string> args)
        {
            // Clearing the status dropdown resets to an unfiltered query, which also drops any
            // text search.
            if (args.Value == null)
            {
                SearchQuery = new Query();
                return;
            }

            // The match ignores case, so "Active" matches a stored "active".
            this.Predicate = [new WhereFilter() { Field = "Status", value = args.Value.ToString(), Operator = "equal", IgnoreCase = true }];
            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }

        async Task Applyfilter()
        {
            this.Predicate = [new WhereFilter() { Field = "Status", value = this.Status, Operator = "equal", IgnoreCase = true }];
            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);

            // The filter popup is closed by its element id once the filter is set.
            await this.HideDropDown("filterdropdown");
        }

        async Task ResetFilter()
        {
            SearchQuery = new Query();
            await this.HideDropDown("filterdropdown");
        }

        async Task Reload()
        {
            await base.OnInitializedAsync();
        }

        public async Task Export(string type)
        {
            try
            {
                var fileName = $"Product List";
                var title = "Product List";

                var period = $"Date : {DateTime.Now:dd MMM yyy}";

                // Only the rows currently shown are exported, after filtering and paging.
                var griddata = DefaultGrid.CurrentViewData.Cast<Product>();

                // The anonymous type holds eight fields in a fixed order, with Unit in sixth
                // place, and the headers below must line up with it.
                var gridData = griddata.Select(x => new
                {
                    Product = x.Name,
                    Brand = x.BrandName,
                    Category = x.CategoryName,
                    Size = x.SizeName,
                    Qty = x.Qty,
                    Unit = x.UnitName,
                    Price = x.Price.Value.ToString("C2"),
                    Status = x.Status
                }).ToList<object>();


                var columns = await this.DefaultGrid.GetVisibleColumnsAsync();
                // A Unit header is put at index 5 to match the sixth field, and Take(8) trims any
                // extra columns. For example, Name, Brand, Category, Size, Qty, Price, Status,
                // Actions becomes Name, Brand, Category, Size, Qty, Unit, Price, Status.
                columns.Insert(5, new GridColumn() { HeaderText = "Unit" });

                var columnHeaders =
                    columns.Take(8).Select(x => x.HeaderText).ToList();

                // Only "pdf" and "excel" produce a file; any other type does nothing.
                if (type == "pdf")
                {
                    var pdfService = new GeneratePDFService();
                    using var pdfStream = pdfService.CreateGridPdf(gridData, columnHeaders, title, period);
                    await this.SaveFile.Save($"{fileName}.pdf", pdfStream);
                }
                if (type == "excel")
                {
                    var exlService = new GenerateExcelService();
                    using var pdfStream = exlService.CreateGridExcel(gridData, title, period, columnHeaders);
                    await this.SaveFile.Save($"{fileName}.xlsx", pdfStream);
                }

            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// InvokeAsync runs StateHasChanged on the renderer's context, because this callback may
        /// arrive from another thread.
        /// </summary>
        public async void UpdateRecord(IList<Product> records)
        {
            this.Products = records;
            await InvokeAsync(StateHasChanged);
        }

        private async void RealmChanged(object sender, EventArgs eventArgs)
        {
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
        }
        #endregion
    }
}
