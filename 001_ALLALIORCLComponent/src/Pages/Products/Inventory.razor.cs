/*
 * Builds the product inventory page by writing its Blazor render tree by hand instead of from a
 * Razor template. BuildRenderTree calls RenderHeader and then RenderContent. RenderContent draws
 * the toolbar and then the table, and RenderTable calls RenderRow once for each item in
 * Inventories. Fixed HTML is kept in string constants and inserted as raw markup blocks, while
 * data values go through element and content frames. After the first render the component imports
 * its JavaScript module from the library's static asset path.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Shared;

namespace ALLALIO.RCLComponent.Pages.Products;

/// <summary>
/// Only authenticated users can open this route.
/// </summary>
[Authorize]
[Route("/product/inventory")]
public class Inventory : ComponentBase
{
    /// <summary>
    /// Each markup constant is emitted as one raw markup frame, so Blazor neither diffs nor binds
    /// anything inside it, and its data-kt-* attributes pass through unchanged.
    /// </summary>
    private const string PageTitleMarkup =
        "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\"><h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Inventory</h1>\r\n\t\t\t\r\n\t\t\t\r\n\t\t\t<ul class=\"breadcrumb fw-semibold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>\r\n\t\t\t\t<li class=\"breadcrumb-item text-muted\">Product</li>\r\n\t\t\t\t<li class=\"breadcrumb-item text-gray-900\">Inventory</li></ul></div>\r\n\t\t\r\n\t\t";

    /// <summary>
    /// The search input has no binding, so nothing typed into it reaches this class's C# code.
    /// </summary>
    private const string SearchMarkup =
        "<div class=\"card-title\"><div class=\"d-flex align-items-center position-relative my-1\"><i class=\"ki-duotone ki-magnifier fs-3 position-absolute ms-4\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t<span class=\"path2\"></span></i>\r\n\t\t\t\t\t\t<input type=\"text\" data-kt-ecommerce-product-filter=\"search\" class=\"form-control form-control-solid w-250px ps-12\" placeholder=\"Search Product\"></div></div>\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t";

    /// <summary>
    /// The header defines ten columns: checkbox, product, category, size, store, qty, unit, price,
    /// total value and actions. RenderRow must emit exactly ten cells in this same order.
    /// </summary>
    private const string TableHeadMarkup =
        "<thead><tr class=\"text-start text-gray-500 fw-bold fs-7 text-uppercase gs-0\"><th class=\"w-10px pe-2\"><div class=\"form-check form-check-sm form-check-custom form-check-solid me-3\"><input class=\"form-check-input\" type=\"checkbox\" data-kt-check=\"true\" data-kt-check-target=\"#kt_ecommerce_products_table .form-check-input\" value=\"1\"></div></th>\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t<th class=\"min-w-150px\">Product</th>\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t<th class=\"min-w-80px\">Category</th>\r\n\t\t\t\t\t\t\t<th class=\"min-w-80px\">Size</th>\r\n\t\t\t\t\t\t\t<th class=\"min-w-100px\">Store</th>\r\n\t\t\t\t\t\t\t<th class=\"text-end min-w-50px\">Qty</th>\r\n\t\t\t\t\t\t\t<th class=\"min-w-80px\">Unit</th>\r\n\t\t\t\t\t\t\t<th class=\"text-end min-w-80px\">Price</th>\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t<th class=\"text-end min-w-80px\">Total Value</th>\r\n\t\t\t\t\t\t\t<th class=\"text-end min-w-70px\">Actions</th></tr></thead>\r\n\t\t\t\t\t";

    private const string RowCheckMarkup =
        "<td><div class=\"form-check form-check-sm form-check-custom form-check-solid\"><input class=\"form-check-input\" type=\"checkbox\" value=\"1\"></div></td>\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t";

    private const string RowImageMarkup =
        "<a href=\"#\" class=\"symbol symbol-50px\"><span class=\"symbol-label\" style=\"background-image:url();\"></span></a>\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t";

    /// <summary>
    /// Every row gets this same actions markup, so its Edit and Delete links carry nothing that
    /// identifies the row.
    /// </summary>
    private const string RowActionsMarkup =
        "<td class=\"text-end\"><a href=\"#\" class=\"btn btn-sm btn-light btn-flex btn-center btn-active-light-primary\" data-kt-menu-trigger=\"click\" data-kt-menu-placement=\"bottom-end\">\r\n\t\t\t\t\t\t\t\t\tActions\r\n\t\t\t\t\t\t\t\t\t<i class=\"ki-duotone ki-down fs-5 ms-1\"></i></a>\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t<div class=\"menu menu-sub menu-sub-dropdown menu-column menu-rounded menu-gray-600 menu-state-bg-light-primary fw-semibold fs-7 w-125px py-4\" data-kt-menu=\"true\"><div class=\"menu-item px-3\"><a href=\"apps/ecommerce/catalog/edit-product.html\" class=\"menu-link px-3\">Edit</a></div>\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t<div class=\"menu-item px-3\"><a href=\"#\" class=\"menu-link px-3\" data-kt-ecommerce-product-filter=\"delete_row\">Delete</a></div></div></td>";

    /// <summary>
    /// Filled by the framework's dependency injection and used only by OnAfterRenderAsync.
    /// </summary>
    [Inject] private IJSRuntime jsRuntime { get; set; }    

    public List<Product> Products { get; set; } = new List<Product> { };
    /// <summary>
    /// The toolbar reads only StoreName from these entries, using it as both the option value and
    /// the option text. List order therefore sets the order of the options.
    /// </summary>
    private List<Store> Stores = new List<Store>
    {
        new Store(){ StoreNo="S01",StoreName="Warehouse", IsPrimary=true},
        new Store(){ StoreNo="S02",StoreName="Distributor Store 1"},
        new Store(){ StoreNo="S01",StoreName="Distributor Store 2"},
    };

    /// <summary>
    /// Source of the table body. While it is empty, the table renders with its header and no rows.
    /// </summary>
    public List<InventoryVM> Inventories { get; set; } = new List<InventoryVM>();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // firstRender is true once per component instance, so the import runs once. JS interop is
        // only usable after rendering, which is why the import sits here rather than in
        // OnInitializedAsync.
        if (firstRender)
        {

            // The path points at this Razor class library's static web assets, served under
            // _content/ followed by the library name.
            var module = await Task.Run(async () => await jsRuntime
               .InvokeAsync<IJSObjectReference>("import", "./_content/ALLALIO.RCLComponent/Pages/Products/Inventory.razor.js"));
        }
    }

    /// <summary>
    /// Every frame gets a fixed literal sequence number, and the numbers rise in source order so
    /// Blazor's diff can match frames between renders. The helpers use a run of numbers from a base
    /// value, so their callers leave gaps: AddSpanCell at 71 uses 71 to 75, and the next literal is
    /// 76.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderHeader(builder);
        // Whitespace-only markup that separates the header from the content area.
        builder.AddMarkupContent(11, "\r\n\r\n\r\n\r\n");
        RenderContent(builder);
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        // Attributes must be added straight after their OpenElement and before any child frame, or
        // the builder rejects them.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "kt_header");
        builder.AddAttribute(2, "class", "header");
        builder.AddAttribute(3, "data-kt-sticky", "true");
        builder.AddAttribute(4, "data-kt-sticky-name", "header");
        builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
        builder.AddAttribute(8, "id", "kt_header_container");
        builder.AddMarkupContent(9, PageTitleMarkup);
        // TopWrapper is rendered with no parameters, so its component frame is closed at once.
        builder.OpenComponent<TopWrapper>(10);
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the outer kt_header div. The previous CloseElement closed the inner container.
        builder.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Three nested divs hold the content area, the container and the card. The three
        // CloseElement calls at the end close them innermost first.
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
        builder.AddAttribute(14, "id", "kt_content");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "container-xxl");
        builder.AddAttribute(17, "id", "kt_content_container");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "card card-flush");

        RenderToolbar(builder);
        builder.AddMarkupContent(43, "\r\n\t\t\t\r\n\t\t\t\r\n\t\t\t");
        RenderTable(builder);

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "card-header align-items-center py-5 gap-2 gap-md-5");
        builder.AddMarkupContent(22, SearchMarkup);

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "w-100 mw-150px");

        builder.OpenElement(27, "select");
        builder.AddAttribute(28, "class", "form-select form-select-solid");
        builder.AddAttribute(29, "data-control", "select2");
        builder.AddAttribute(30, "data-hide-search", "true");
        builder.AddAttribute(31, "data-placeholder", "Store");
        builder.AddAttribute(32, "data-kt-ecommerce-product-filter", "store");

        // The empty first option gives the select a blank entry ahead of All.
        builder.OpenElement(33, "option");
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n\t\t\t\t\t\t\t");

        builder.OpenElement(35, "option");
        builder.AddAttribute(36, "value", "all");
        builder.AddContent(37, "All");
        builder.CloseElement();

        // Each store reuses sequence numbers 38 to 40. Without keys, the diff matches these
        // options to stores by position.
        foreach (var store in Stores)
        {
            builder.OpenElement(38, "option");
            builder.AddAttribute(39, "value", store.StoreName);
            builder.AddContent(40, store.StoreName);
            builder.CloseElement();
        }

        // Closes the select and then its width wrapper, so the Quick Inventory link becomes a
        // sibling of the wrapper inside card-toolbar.
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(41, "\r\n\t\t\t\t\t\r\n\t\t\t\t ");
        builder.AddMarkupContent(42, "<a href=\"#\" class=\"btn btn-primary\">Quick Inventory</a>");

        // Closes card-toolbar and then card-header.
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "card-body pt-0");

        builder.OpenElement(46, "table");
        builder.AddAttribute(47, "class", "table align-middle table-row-dashed fs-6 gy-5");
        builder.AddAttribute(48, "id", "kt_ecommerce_products_table");
        builder.AddMarkupContent(49, TableHeadMarkup);

        builder.OpenElement(50, "tbody");
        builder.AddAttribute(51, "class", "fw-semibold text-gray-600");

        // Rows appear in the list's order. No sorting or filtering happens in C# here.
        foreach (var inventory in Inventories)
        {
            RenderRow(builder, inventory);
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Static, so the row is built only from the given item. Product name and code sit in a nested
    /// cell, and the remaining columns come from the two cell helpers.
    /// </summary>
    private static void RenderRow(RenderTreeBuilder builder, InventoryVM inventory)
    {
        builder.OpenElement(52, "tr");
        builder.AddMarkupContent(53, RowCheckMarkup);

        builder.OpenElement(54, "td");
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "d-flex align-items-center");
        builder.AddMarkupContent(57, RowImageMarkup);

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "d-flex flex-row ms-5");
        builder.OpenElement(60, "div");

        builder.OpenElement(61, "a");
        builder.AddAttribute(62, "href", "#");
        builder.AddAttribute(63, "class", "text-gray-800 text-hover-primary fs-5 fw-bold mb-1");
        builder.AddAttribute(64, "data-kt-ecommerce-product-filter", "product_name");
        builder.AddContent(65, inventory.Name);
        builder.CloseElement();

        builder.AddMarkupContent(66, "\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t");

        builder.OpenElement(67, "span");
        builder.AddAttribute(68, "class", "text-muted fw-semibold d-block pt-1");
        builder.AddContent(69, inventory.Code);
        builder.CloseElement();

        // Closes, in order, the inner div, the flex-row div, the d-flex div and the product td.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(70, "\r\n\t\t\t\t\t\t\t\t");
        // Category, size and store go through AddSpanCell, which takes five sequence numbers.
        // Category therefore uses 71 to 75, and the separator takes 76.
        AddSpanCell(builder, 71, "fw-bold", inventory.Category);
        builder.AddMarkupContent(76, "\r\n\r\n\t\t\t\t\t\t\t\t");
        AddSpanCell(builder, 77, "fw-bold", inventory.Size);
        builder.AddMarkupContent(82, "\r\n\r\n\t\t\t\t\t\t\t\t");
        AddSpanCell(builder, 83, "badge badge-light-primary", inventory.StoreName);
        builder.AddMarkupContent(88, "\r\n\r\n\t\t\t\t\t\t\t\t");
        // Qty and Uom are passed as object and turned into text by AddContent. AddTextCell takes
        // three numbers, so 89 to 91 are used here and 92 follows.
        AddTextCell(builder, 89, "text-end pe-0", inventory.Qty);
        builder.AddMarkupContent(92, "\r\n\r\n\t\t\t\t\t\t\t\t");
        AddTextCell(builder, 93, "pe-0", inventory.Uom);
        builder.AddMarkupContent(96, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");
        // The N2 format gives two decimals with group separators in the current culture. For
        // example, 1234.5 shows as 1,234.50 under en-US.
        AddTextCell(builder, 97, "text-end pe-0", inventory.Price.Value.ToString("N2"));
        builder.AddMarkupContent(100, "\r\n\r\n\t\t\t\t\t\t\t\t");
        AddTextCell(builder, 101, "text-end pe-0", inventory.Amount.Value.ToString("N2"));
        builder.AddMarkupContent(104, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
        // Raw actions markup supplies the tenth cell. The CloseElement that follows ends the tr.
        builder.AddMarkupContent(105, RowActionsMarkup);

        builder.CloseElement();
    }

    /// <summary>
    /// Emits a td with the fixed class pe-0 that wraps a span carrying spanClass and the value. It
    /// uses the numbers sequence to sequence+4, so the caller's next literal must be at least
    /// sequence+5.
    /// </summary>
    private static void AddSpanCell(RenderTreeBuilder builder, int sequence, string spanClass, object value)
    {
        builder.OpenElement(sequence, "td");
        builder.AddAttribute(sequence + 1, "class", "pe-0");
        builder.OpenElement(sequence + 2, "span");
        builder.AddAttribute(sequence + 3, "class", spanClass);
        builder.AddContent(sequence + 4, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits a td with cellClass and the value as direct text. It uses sequence to sequence+2, so
    /// for example 97 uses 97 to 99 and the next call starts at 100.
    /// </summary>
    private static void AddTextCell(RenderTreeBuilder builder, int sequence, string cellClass, object value)
    {
        builder.OpenElement(sequence, "td");
        builder.AddAttribute(sequence + 1, "class", cellClass);
        builder.AddContent(sequence + 2, value);
        builder.CloseElement();
    }
}
