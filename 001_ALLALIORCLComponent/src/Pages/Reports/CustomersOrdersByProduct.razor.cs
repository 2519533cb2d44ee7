/*
 * Shows a signed-in user a pivot table of order quantities and amounts, with customers as rows and
 * products split by size as columns. On initialisation it opens the database and the order
 * collection and starts replication on that collection. It then queries orders with their joined
 * documents and a separate product list, and attaches products to orders. Each order is flattened
 * into a PivotCustOrders row in OrderVMs. BuildRenderTree builds the page header and passes
 * OrderVMs to the Syncfusion pivot view.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Constants;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Syncfusion.Blazor.PivotView;
using System.Globalization;
using ALLALIO.RCLComponent.Shared;
using ALLALIO.RCLComponent.Data;

namespace ALLALIO.RCLComponent.Pages.Reports
{
    [Authorize]
    [Route("/report/customerordersbyproduct")]
    public class CustomersOrdersByProduct : PageBase
    {
        /// <summary>
        /// Passed to GetCollection in OnInitializedAsync; the order query below names its own
        /// collections and does not read this field.
        /// </summary>
        private string collectionName = "order";

        /// <summary>
        /// Handed to the pivot view's Toolbar parameter in BuildRenderTree; adding or removing an
        /// entry changes the buttons shown.
        /// </summary>
        public List<ToolbarItems> PivotToolbar = new()
    {
        ToolbarItems.Grid,
        ToolbarItems.Chart,
        ToolbarItems.Export,
        ToolbarItems.SubTotal,
        ToolbarItems.GrandTotal,
        ToolbarItems.Formatting,
        ToolbarItems.ConditionalFormatting
    };

        public IList<Data.Models.Order> Orders { get; set; }

        public IList<PivotCustOrders> OrderVMs { get; set; }

        private Collection OrderCollection { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The steps run in order: the collection must exist before it can be wrapped in the
            // list given to StartReplication.
            Database = await Task.Run(() => { return CouchbaseService.GetDatabase(); });

            OrderCollection = await Task.Run(() => { return CouchbaseService.GetCollection(collectionName); });

            await Task.Run(() => CouchbaseService.StartReplication(new() { OrderCollection }));

            // These set the default culture for threads that have not set their own, so they take
            // effect from here on.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GH");
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-GH");

            //Order Query
            string orderQuery = "select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id";

            //Order Query
            var orderResult = OrderCollection.CreateQuery(orderQuery)
                .Execute()
                .AllResults();
            // An empty result becomes an empty list, so the product loop and the Select below
            // simply run zero times.
            Orders = orderResult.Count() > 0 ? orderResult?.ToCObjects<Order>().ToList() : new List<Order>();

            // The joined product document holds only its size id; as in the other sales reports,
            // each order takes the product record joined with its lookups, which carries SizeName.
            var productResult = OrderCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id").Execute().AllResults();
            // The inner joins drop any product whose brand, size, category or unit record is
            // missing, and sum(i.qty) with group by a.id totals inventory per product. An order
            // pointing at such a dropped product gets a null Product from the loop below.
            var products = productResult.Count > 0 ? productResult.ToCObjects<Product>().ToList() : new List<Product>();
            // Matches each order's ProductCode against every product's Code and takes the first
            // match, or null. The cost is orders × products comparisons, e.g. 500 orders and 200
            // products is up to 100,000 checks.
            foreach (var order in Orders)
                order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode);

            // Each order becomes one flat pivot row. Customer comes from the left outer join, Product
            // from the list above, so an order whose customer or product matches no record has no joined
            // data here; these lines then leave the matching fields null.
            OrderVMs = Orders.Select(x => new PivotCustOrders
            {
                CustomerName = x.Customer?.CustomerName,
                Product = x.Product?.Name,
                Size = x.Product?.SizeName,
                Qty = x.Qty,
                Total = x.Total
            })
            .ToList();
            
            // Called only after OrderVMs is filled, so the base initialisation runs with the data
            // in place.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Builds the page by hand. The sequence numbers are fixed literals that Blazor uses to
        /// diff renders. Each must stay constant for its position in the code, so new frames need
        /// new numbers rather than renumbering the existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "kt_header");
            builder.AddAttribute(2, "class", "header");
            builder.AddAttribute(3, "data-kt-sticky", "true");
            builder.AddAttribute(4, "data-kt-sticky-name", "header");
            // Passed to the page as a plain attribute string for client-side script to read; it is
            // not parsed here.
            builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
            builder.AddAttribute(8, "id", "kt_header_container");
            // A static title and breadcrumb, emitted as one markup block.
            builder.AddMarkupContent(9,
                "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\">" +
                "<h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Customer Orders By Product</h1>\r\n" +
                "<ul class=\"breadcrumb fw-semibold fs-base my-1\">" +
                "<li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>\r\n" +
                "<li class=\"breadcrumb-item text-muted\">Report</li>\r\n" +
                "<li class=\"breadcrumb-item text-gray-900\">Customer Orders By Product</li></ul></div>\r\n");
            // TopWrapper sits in the header container after the title block; the two CloseElement
            // calls then close that container and the header.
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
            builder.AddAttribute(21, "class", "card-body pt-5");

            // Every Name parameter below must match a PivotCustOrders property name exactly.
            // Renaming a property without changing the string leaves that pivot field without
            // data.
            builder.OpenComponent<SfPivotView<PivotCustOrders>>(22);
            builder.AddComponentParameter(23, "ShowFieldList", true);
            builder.AddComponentParameter(24, "AllowExcelExport", true);
            builder.AddComponentParameter(25, "AllowPdfExport", true);
            builder.AddComponentParameter(26, "ShowToolbar", true);
            builder.AddComponentParameter(27, "Toolbar", PivotToolbar);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(pivot =>
            {
                pivot.OpenComponent<PivotViewDisplayOption>(29);
                // Shows the table first while keeping the chart view available (View.Both), which
                // fits the Grid and Chart toolbar entries.
                pivot.AddComponentParameter(30, "Primary", Primary.Table);
                pivot.AddComponentParameter(31, "View", View.Both);
                pivot.CloseComponent();

                pivot.AddMarkupContent(32, "\r\n");

                pivot.OpenComponent<PivotViewDataSourceSettings<PivotCustOrders>>(33);
                // Blazor can render while OnInitializedAsync is still awaiting, and at that point
                // OrderVMs is still null. The render after initialisation completes supplies the
                // rows.
                pivot.AddComponentParameter(34, "DataSource", (IEnumerable<PivotCustOrders>)OrderVMs);
                // Starts with headers collapsed; the user expands them.
                pivot.AddComponentParameter(35, "ExpandAll", false);
                pivot.AddComponentParameter(36, "EnableSorting", true);
                pivot.AddAttribute(37, "ChildContent", (RenderFragment)(settings =>
                {
                    settings.OpenComponent<PivotViewColumns>(38);
                    settings.AddAttribute(39, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<PivotViewColumn>(40);
                        // Product is listed before Size, so sizes appear as sub-columns beneath
                        // each product header.
                        columns.AddComponentParameter(41, "Name", "Product");
                        columns.CloseComponent();
                        columns.AddMarkupContent(42, "\r\n");
                        columns.OpenComponent<PivotViewColumn>(43);
                        columns.AddComponentParameter(44, "Name", "Size");
                        columns.CloseComponent();
                    }));
                    settings.CloseComponent();

                    settings.AddMarkupContent(45, "\r\n");

                    settings.OpenComponent<PivotViewRows>(46);
                    settings.AddAttribute(47, "ChildContent", (RenderFragment)(rows =>
                    {
                        rows.OpenComponent<PivotViewRow>(48);
                        // One row per distinct CustomerName; orders whose customer did not join
                        // share a single null-named row.
                        rows.AddComponentParameter(49, "Name", "CustomerName");
                        rows.CloseComponent();
                    }));
                    settings.CloseComponent();

                    settings.AddMarkupContent(50, "\r\n");

                    settings.OpenComponent<PivotViewValues>(51);
                    settings.AddAttribute(52, "ChildContent", (RenderFragment)(values =>
                    {
                        values.OpenComponent<PivotViewValue>(53);
                        // Each value is aggregated per customer and product/size cell; Caption
                        // only changes the header text, not the field binding.
                        values.AddComponentParameter(54, "Name", "Qty");
                        values.AddComponentParameter(55, "Caption", "Qty Sold");
                        values.CloseComponent();
                        values.AddMarkupContent(56, "\r\n");
                        values.OpenComponent<PivotViewValue>(57);
                        values.AddComponentParameter(58, "Name", "Total");
                        values.AddComponentParameter(59, "Caption", "Sold Amount");
                        values.CloseComponent();
                    }));
                    settings.CloseComponent();

                    settings.AddMarkupContent(60, "\r\n");

                    settings.OpenComponent<PivotViewFormatSettings>(61);
                    settings.AddAttribute(62, "ChildContent", (RenderFragment)(formats =>
                    {
                        formats.OpenComponent<PivotViewFormatSetting>(63);
                        formats.AddComponentParameter(64, "Name", "Qty");
                        // N0 shows whole numbers with group separators.
                        formats.AddComponentParameter(65, "Format", "N0");
                        formats.CloseComponent();
                        formats.AddMarkupContent(66, "\r\n");
                        formats.OpenComponent<PivotViewFormatSetting>(67);
                        formats.AddComponentParameter(68, "Name", "Total");
                        // C formats Total as currency according to the culture in effect.
                        formats.AddComponentParameter(69, "Format", "C");
                        formats.CloseComponent();
                    }));
                    settings.CloseComponent();
                }));
                pivot.CloseComponent();

                pivot.AddMarkupContent(70, "\r\n");

                pivot.OpenComponent<PivotViewGridSettings>(71);
                // Typed as a double literal (120d) to match the component parameter's type.
                pivot.AddComponentParameter(72, "ColumnWidth", 120d);
                pivot.CloseComponent();
            }));
            builder.CloseComponent();

            // These close, in order, card-body, card, container-xxl and kt_content, matching the
            // four OpenElement calls above the pivot.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A flat row shape the pivot can group directly. Customer and product data are copied in
        /// as plain strings, so the pivot never reads the nested order objects.
        /// </summary>
        public class PivotCustOrders
        {
            public string CustomerName { get; set; }
            public string Product { get; set; }
            public string Size { get; set; }
            /// <summary>
            /// Taken from Order.Qty as ordered, not qtyDelivered or qtyReturned.
            /// </summary>
            public int Qty { get; set; }
            /// <summary>
            /// Copied from the order's own total field rather than computed from price and quantity
            /// here.
            /// </summary>
            public double Total { get; set; }
        }
    }
}
