/*
 * A page for authorized users that loads products from a local Couchbase Lite store and shows them
 * in a Syncfusion grid with search, sorting and paging. Each product is joined with its brand,
 * category, size and unit, and its inventory quantities are summed. OnInitializedAsync fills
 * Products, which the grid takes as its data source. BuildRenderTree captures the grid instance in
 * DefaultGrid, and OnInput and Export work through that reference. Export writes the rows the grid
 * is currently showing to a PDF or Excel file.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Reports
{
    [Authorize]
    [Route("/report/stockreport")]
    public class StockReport : PageBase, IDisposable
    {
        /// <summary>
        /// Name of the collection that is opened and handed to replication. The query below reads
        /// its other collections by name.
        /// </summary>
        const string collectionName = "product";

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree. It stays null until the
        /// grid has rendered, so OnInput and Export only work after that first render.
        /// </summary>
        SfGrid<Product> DefaultGrid;
        private IList<Product> Products { get; set; }
        private Collection ProductCollection { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Sets the Database member inherited from PageBase. The query below runs through
            // ProductCollection, not through this value.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            ProductCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            // Replication is started for the product collection only. The brand, size, category,
            // unit and inventory collections that the query joins are not in this list.
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>() { ProductCollection }));

            // The inner joins drop any product whose brand, size, category or unit has no matching
            // row. The left join keeps products that have no inventory rows. Grouping by a.id
            // folds one row per inventory record into one row per product, so inventory rows of 5
            // and 3 give inventoryQty 8. Execute runs on the calling thread, not inside Task.Run.
            var query = ProductCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();

            // When the result is empty, Products becomes a new empty list; otherwise each result
            // is mapped through ToCObjects<Product>.
            this.Products = (query.Count() > 0 ? query?.ToCObjects<Product>().ToList() : new List<Product>());

            // The base initializer runs last, after Products has been filled. Once this method
            // completes, Blazor renders again with the loaded list.
            await base.OnInitializedAsync();
        }

        public void OnInput(ChangeEventArgs args)
        {
            // Fires on every keystroke and passes the whole input text to the grid search. The
            // returned task is not awaited, so the handler returns before the grid has finished
            // filtering.
            this.DefaultGrid.SearchAsync((string)args.Value);
        }

        public async Task Export(string type)
        {
            // Any failure while building or saving the export is caught and shown to the user as an
            // error toast.
            try
            {
                var fileName = "Current Stock List";
                var title = "Current Stock List";
                // Formatted from the local clock when the export runs, with a day, abbreviated
                // month and year.
                var period = $"Date : {DateTime.Now:dd MMM yyy}";

                // Matches the eight columns declared in RenderColumns and the eight properties of
                // each anonymous row below.
                var visibleColumns = 8;

                // Only CurrentViewData is exported, so the file holds the rows the grid currently
                // shows after search, sort and paging, not the whole product list. Price and
                // TotalValue are formatted as currency with two decimals; a null one is exported
                // as an empty cell.
                var gridData = this.DefaultGrid.CurrentViewData.Cast<Product>().Select(x => new { code = x.Code, name = x.Name, brand = x.BrandName, size = x.SizeName, qty = x.Qty, unit = x.UnitName, price = x.Price?.ToString("C2") ?? string.Empty, total = x.TotalValue?.ToString("C2") ?? string.Empty }).ToList<object>();

                // Headers are taken in visible-column order. They line up with the row fields only
                // while that order matches code, name, brand, size, qty, unit, price and total.
                var headerList = (await this.DefaultGrid.GetVisibleColumnsAsync()).Take(visibleColumns).Select(x => x.HeaderText).ToList<string>();

                if (type == "pdf")
                {
                    var pdf = new GeneratePDFService();
                    // The stream returned by the service is owned here and disposed in the finally
                    // block, whether or not saving succeeds.
                    var pdfStream = pdf.CreateGridPdf(gridData, headerList, title, period);

                    try
                    {
                        await SaveFile.Save(fileName + ".pdf", pdfStream);
                    }
                    finally { if (pdfStream != null) pdfStream.Dispose(); }
                }
                else if (type == "excel")
                {
                    var excel = new GenerateExcelService();
                    // Same pattern as the PDF branch, but this service takes the header list as
                    // its last argument. The variable holds the Excel stream despite its name.
                    var pdfStream = excel.CreateGridExcel(gridData, title, period, headerList);

                    try { await SaveFile.Save(fileName + ".xlsx", pdfStream); }
                    finally { if (pdfStream != null) pdfStream.Dispose(); }
                }

            }
            catch (Exception)
            {
                // Only a generic message is shown; the exception itself is neither shown nor
                // rethrown. Any type other than "pdf" or "excel" falls through both branches and
                // produces no file and no toast.
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }

        /// <summary>
        /// Has no body, so disposing the page releases nothing of its own.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// The render tree is built by hand. Each sequence number is a fixed literal so Blazor's
        /// diff can match frames between renders, and each Open call must be paired with its Close
        /// call in nesting order.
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
                "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Stock Report</h1>\r\n" +
                "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
                "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>\r\n" +
                "<li class=\"breadcrumb-item text-muted\">Report</li>\r\n" +
                "<li class=\"breadcrumb-item text-gray-900\">Stock Report</li></ul></div>\r\n");
            // The TopWrapper component sits inside the header container, after the title and
            // breadcrumb markup.
            builder.OpenComponent<TopWrapper>(10);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(11, "\r\n\r\n");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
            builder.AddAttribute(14, "id", "kt_content");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "container-xxl");
            builder.AddAttribute(17, "id", "kt_content_container");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card card-flush mb-5 mb-xl-10");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card-title");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-flex align-items-center position-relative my-1");
            builder.AddMarkupContent(26, "<i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span>\r\n<span class=\"path2\"></span></i>\r\n");
            builder.OpenElement(27, "input");
            builder.AddAttribute(28, "type", "text");
            builder.AddAttribute(29, "class", "form-control form-control-solid w-250px ps-12");
            builder.AddAttribute(30, "placeholder", "Search Report");
            // Wires the search box to OnInput, so the grid is searched on each input event rather
            // than on change.
            builder.AddAttribute(31, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n<div id=\"kt_ecommerce_report_customer_orders_export\" class=\"d-none\"></div>");
            builder.CloseElement();

            builder.AddMarkupContent(33, "\r\n");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "dropdown");
            builder.AddMarkupContent(38,
                "<button type=\"button\" class=\"btn btn-light-primary\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\" title=\"Export\">" +
                "<i class=\"ki-duotone ki-exit-up fs-2\"><span class=\"path1\"></span>\r\n<span class=\"path2\"></span></i> " +
                "<span class=\"d-none d-md-inline\">Export Report</span></button>\r\n\r\n");
            builder.OpenElement(39, "ul");
            builder.AddAttribute(40, "class", "dropdown-menu w-150px");

            builder.OpenElement(41, "li");
            builder.OpenElement(42, "a");
            builder.AddAttribute(43, "role", "button");
            builder.AddAttribute(44, "class", "dropdown-item px-3");
            // The lambda returns the Task from Export, so the event callback awaits it and
            // re-renders the page when the export finishes.
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("excel")));
            builder.AddContent(46, "Export as Excel");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(47, "\r\n");

            builder.OpenElement(48, "li");
            builder.OpenElement(49, "a");
            builder.AddAttribute(50, "role", "button");
            builder.AddAttribute(51, "class", "dropdown-item px-3");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Export("pdf")));
            builder.AddContent(53, "Export as PDF");
            builder.CloseElement();
            builder.CloseElement();

            // Closes, in order, the ul menu, the dropdown div, the card-toolbar div and the
            // card-header div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(54, "\r\n");

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "card-body pt-0 e-bigger");
            builder.OpenComponent<SfGrid<Product>>(57);
            // The grid receives whatever list Products holds at render time.
            builder.AddAttribute(58, "DataSource", this.Products);
            builder.AddAttribute(59, "AllowPaging", true);
            builder.AddAttribute(60, "AllowSorting", true);
            builder.AddAttribute(61, "RowHeight", 60d);
            builder.AddAttribute(62, "AllowResizing", true);
            builder.AddAttribute(63, "AllowTextWrap", true);
            // The grid's child content wraps a GridColumns component whose own child content is
            // RenderColumns.
            builder.AddAttribute(64, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(65);
                grid.AddAttribute(66, "ChildContent", (RenderFragment)RenderColumns);
                grid.CloseComponent();
            }));
            // Stores the rendered SfGrid instance in DefaultGrid. Sequence 108 is only required to
            // be a fixed number distinct from its sibling frames.
            builder.AddComponentReferenceCapture(108, component => DefaultGrid = (SfGrid<Product>)component);
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the card div, the container-xxl div and the kt_content div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The order of these calls sets the grid's column order, which Export assumes when it
        /// pairs headers with row fields. Each field name binds to a Product property of the same
        /// name.
        /// </summary>
        private static void RenderColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, "Code", "Code", "40");
            AddColumn(builder, "Name", "Product Name", "120");
            AddColumn(builder, "BrandName", "Brand", "100");
            AddColumn(builder, "SizeName", "Size", "50");
            AddColumn(builder, "Qty", "Qty", "50");
            AddColumn(builder, "UnitName", "Unit", "50");
            AddColumn(builder, "Price", "Price", "80", "C2");
            AddColumn(builder, "TotalValue", "Total", "100", "C2");
        }

        /// <summary>
        /// Every call reuses sequence numbers 0 to 4, the way a loop body would. Format is added
        /// only when one is passed, so only Price and Total get the "C2" currency format of two
        /// decimals.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, string field, string headerText, string width, string format = null)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", field);
            builder.AddAttribute(2, "HeaderText", headerText);
            builder.AddAttribute(3, "Width", width);
            if (format != null)
            {
                builder.AddAttribute(4, "Format", format);
            }
            builder.CloseComponent();
        }
    }

}
