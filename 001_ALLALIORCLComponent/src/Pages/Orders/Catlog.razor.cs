/*
 * Shows an authorized product catalog page backed by a local Couchbase Lite database, with a
 * search box, a brand filter and an add-to-cart dialog. On initialization it opens the database
 * and the product collection, starts replication for that collection and registers a live query
 * whose callback refreshes the product list. It also reads brands and discounts once. The live
 * query callback fills both the unfiltered list and the displayed list; the search and brand
 * handlers rebuild the displayed list from the unfiltered one. Clicking a product prepares a cart
 * line with quantity one and opens a modal form that adds it to the cart.
 */
using Couchbase.Lite.Mapping;
using Couchbase.Lite.Query;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Shared;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json;



using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data;


using System.Linq;

using System.Net.Http.Json;

using System.Threading.Tasks;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System.Security.Cryptography;
using Syncfusion.Blazor.Grids;

using Syncfusion.Blazor.PivotView;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Charts;

namespace ALLALIO.RCLComponent.Pages.Orders
{
    /// <summary>
    /// Only authenticated users can reach this page, and it is routed at /catlog.
    /// </summary>
    [Authorize]
    [Route("/catlog")]
    public class Catlog : PageBase, IDisposable
    {
        /// <summary>
        /// Holds the full active, code-sorted list from the latest live query result. The search
        /// and brand filters always start from this list, so one filter replaces the other instead
        /// of narrowing it.
        /// </summary>
        private IList<Product> _allProducts { get; set; }

        private IList<Discount> Discounts { get; set; }

        private IList<ProductBrand> Brands { get; set; }

        private string SelectedBrand { get; set; }

        [Inject]
        private ICartService cartService { get; set; }

        [Inject]
        private CartState CartState { get; set; }


        [Inject]
        private IGeoLocationService GeoLocation { get; set; }

        private GeoTracking GeoTracking { get; set; }


        /// <summary>
        /// The "product" collection. Every query on this page is created from this object, but each
        /// query names its own collections in the query text.
        /// </summary>
        private Collection ProductCollection { get; set; }

        protected override async Task OnInitializedAsync()
        {

            // The database and collection calls run through Task.Run so that any blocking work
            // stays off the rendering thread.
            Database = await Task.Run(() =>
            {
                return CouchbaseService.GetDatabase();
            });

            // collectionName is a field initializer, so it already holds "product" when this runs.
            ProductCollection = await Task.Run(() =>
            {

                return CouchbaseService.GetCollection(collectionName);

            });


            await Task.Run(() =>
            {
                // Replication is started only for the product collection, passed as a one-element
                // list.
                return CouchbaseService.StartReplication(new List<Collection> { ProductCollection });
            });


            // Builds one row per product, grouped by a.id. The inner joins drop any product that
            // lacks a matching brand, size, category or unit document. The left join keeps
            // products with no inventory and sums inventory qty into inventoryQty. "_" is the
            // default scope.
            var productQueryString = "select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id";

            var productQuery = ProductCollection.CreateQuery(productQueryString);


            // Registers UpdateRecord as the callback for this query's result sets, so the grid
            // refreshes from changes made locally or by replication.
            await CouchbaseService.GetLiveQueryAsync<Product>(productQuery, UpdateRecord);


            var productBrandQueryString = ("select * from _.productBrand");

            var productBrandQuery = ProductCollection.CreateQuery(productBrandQueryString);

            // select * nests each row under the collection name, which is why "productBrand" is
            // the key passed for mapping. If AllResults returned null, the null-conditional would
            // skip the whole chain and leave Brands null.
            Brands = productBrandQuery.Execute().AllResults()?.ToCObjects<ProductBrand>("productBrand").ToList();


            var discountQueryString = ("select * from _.discount");

            var discountQuery = ProductCollection.CreateQuery(discountQueryString);

            var result = discountQuery.Execute().AllResults();

            // An empty or null result becomes an empty list, so Discounts is never null once this
            // line runs.
            Discounts = result?.Count > 0 ? result?.ToCObjects<Discount>("discount").ToList() : new List<Discount>();






            await base.OnInitializedAsync();
        }




        /// <summary>
        /// Handles each keystroke in the search box. It keeps products whose Name starts with the
        /// typed text, ignoring case. For example, "co" keeps "Cola" and "coffee" but not "Tacos".
        /// </summary>
        private void OnInput(ChangeEventArgs args)
        {

            if (!string.IsNullOrEmpty((string)args.Value))
            {
                var result = _allProducts.Where(e => e.Name.StartsWith(args.Value.ToString(), StringComparison.OrdinalIgnoreCase));

                Products = result.ToList();
            }
            else
            {
                // An empty box restores the full list, which also clears any brand filter set
                // earlier.
                Products = _allProducts;
            }


        }




        /// <summary>
        /// Handles the brand drop-down. Because the field settings use BrandName as the value,
        /// args.Value is a brand name string. The clear button sends null, which restores the full
        /// list.
        /// </summary>
        public void OnBrandChanged(ChangeEventArgs<string, ProductBrand> args)
        {
            try
            {
                var brand = args.Value;

                if (brand != null)
                {

                    // Uses an ordinal, case-sensitive substring test, so "Ace" also matches
                    // "Acer". Any exception thrown while filtering is caught below and leaves
                    // Products unchanged.
                    var result = _allProducts.Where(e => e.Brand.BrandName.Contains(brand));

                    Products = result.ToList();
                }
                else
                {
                    Products = _allProducts;


                }
            }
            catch (Exception)
            {
            }


        }

        public CartProduct SelectedProduct { get; set; } = new CartProduct();

        /// <summary>
        /// Copies the clicked product into a ProductVM. It then starts a new cart line with
        /// quantity 1, no discount and a total equal to the unit price, before showing the dialog.
        /// </summary>
        private async Task ViewProduct(Product product)
        {
            var pr = new ProductVM()
            {
                Code = product.Code,
                Name = product.Name,
                Price = product.Price,
                ImageUrl = product.ImageUrl,
                Discounts = product.Discounts,
                Unit = product.UnitName,
                Category = product.CategoryName,
                Brand = product.BrandName
            }
            ;


            SelectedProduct = new CartProduct
            {
                Product = pr,
                Qty = 1,
                Discount = 0,
                TotalAmount = pr.Price

            };

            // The id must match the modal div's id in BuildRenderTree, or the dialog will not
            // open.
            await OpenModal("exampleModalCenter");


        }

        /// <summary>
        /// Recalculates the dialog total while the quantity is typed. Both an empty box and 0
        /// become 1. For example, a price of 2.50 with input "4" gives a total of 10.00.
        /// </summary>
        private void QtyChanged(ChangeEventArgs args)
        {

            try
            {

                // The ternary's branches are int and object, so the result is typed as object and
                // Convert.ToInt32 parses the string. Input that does not parse throws, and the
                // catch below keeps the previous Qty and total.
                var qty = Convert.ToInt32(string.IsNullOrEmpty((string)args.Value) ? 1 : args.Value);

                SelectedProduct.Qty = qty == 0 ? 1 : qty;



                // Multiplies SelectedProduct.Price, not the ProductVM price, by the quantity just
                // set.
                SelectedProduct.TotalAmount = SelectedProduct.Price * SelectedProduct.Qty;

                StateHasChanged();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Runs only after the form validates. The steps run in order, so if AddToCart throws, the
        /// rethrow skips the count refresh, leaves the modal open and shows no toast.
        /// </summary>
        private async Task AddToCard()
        {



            try
            {


                await cartService.AddToCart(SelectedProduct);


                // Refreshes the shared cart count after the add, so the count includes the new
                // line.
                CartState.GetProductCount();

                await CloseModal("exampleModalCenter");

                await ShowToast(ToastLevel.Success, "Added To Card", SelectedProduct.Product.Name);




            }
            catch (Exception)
            {

                throw;
            }







        }








        /// <summary>
        /// Starts as an empty list so the first render can loop over it before the live query
        /// delivers results. This is the list the grid shows, and it may be a filtered copy of
        /// _allProducts.
        /// </summary>
        private IList<Product> Products { get; set; } = new List<Product>();



        string collectionName = "product";

        /// <summary>
        /// Live query callback. It keeps only products whose Status is exactly "Active" and orders
        /// them by Code. Any search or brand filter in effect is replaced by the full list on each
        /// update.
        /// </summary>
        private async void UpdateRecord(IList<Product> products)
        {

            Products = products.Where(x => x.Status == "Active").OrderBy(x => x.Code).ToList();

            // Both properties point to the same list. The filters assign new lists rather than
            // mutating this one, so _allProducts stays complete.
            _allProducts = Products;
            // The callback may not run on the renderer's sync context, so the re-render is
            // marshalled through InvokeAsync.
            await InvokeAsync(StateHasChanged);

        }



        private async void RealmChanged(object sender, EventArgs eventArgs)
        {


            StateHasChanged();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Builds the markup by hand. Sequence numbers are fixed per source position, and the
        /// foreach body reuses the same numbers on every iteration, which is how the diffing
        /// expects repeated content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page header with title and breadcrumb
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "kt_header");
            builder.AddAttribute(2, "class", "header");
            builder.AddAttribute(3, "data-kt-sticky", "true");
            builder.AddAttribute(4, "data-kt-sticky-name", "header");
            builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
            builder.AddAttribute(8, "id", "kt_header_container");
            builder.AddMarkupContent(9, "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\"><h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Catlog</h1><ul class=\"breadcrumb fw-semibold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li><li class=\"breadcrumb-item text-muted\">Order</li><li class=\"breadcrumb-item text-gray-900\">Catlog</li></ul></div>");
            builder.OpenComponent<TopWrapper>(10);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Content card
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
            builder.AddAttribute(14, "id", "kt_content");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "container-xxl");
            builder.AddAttribute(17, "id", "kt_content_container");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card card-flush");

            // Search box and brand filter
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
            // Binds the search box's oninput to OnInput, so filtering runs on every keystroke
            // instead of on change.
            builder.AddAttribute(30, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddAttribute(31, "placeholder", "Search Product");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "w-100 mw-150px");
            // Brand drop-down with a clear button, which lets OnBrandChanged receive null and
            // reset the list.
            builder.OpenComponent<SfDropDownList<string, ProductBrand>>(37);
            builder.AddComponentParameter(38, "FloatLabelType", FloatLabelType.Always);
            builder.AddComponentParameter(39, "Placeholder", "Filter By Brand");
            builder.AddComponentParameter(40, "ShowClearButton", true);
            // Brands is read at render time. If it is still null, the drop-down gets no items.
            builder.AddComponentParameter(41, "DataSource", (IEnumerable<ProductBrand>)Brands);
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(dropDownBuilder =>
            {
                dropDownBuilder.OpenComponent<DropDownListEvents<string, ProductBrand>>(43);
                dropDownBuilder.AddComponentParameter(44, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, ProductBrand>>(this, OnBrandChanged));
                dropDownBuilder.CloseComponent();
                dropDownBuilder.OpenComponent<DropDownListFieldSettings>(46);
                dropDownBuilder.AddComponentParameter(47, "Value", "BrandName");
                dropDownBuilder.AddComponentParameter(48, "Text", "BrandName");
                dropDownBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Product grid
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "card-body pt-0 ");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "row row-cols-1 row-cols-sm-2 row-cols-md-4");
            // Each iteration of foreach gets its own item variable, so each ADD TO CART button's
            // lambda opens its own product.
            foreach (var item in Products)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "col mb-10");
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "product-grid");

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "product-image");
                builder.OpenElement(60, "a");
                builder.AddAttribute(61, "class", "image");
                builder.OpenElement(62, "img");
                builder.AddAttribute(63, "src", item.ImageUrl);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(65, "span");
                builder.AddAttribute(66, "class", "product-sale-label");
                // The corner badge shows the product's size name.
                builder.AddContent(67, item.SizeName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "product-content");
                builder.OpenElement(71, "h3");
                builder.AddAttribute(72, "class", "title");
                builder.OpenElement(73, "a");
                builder.AddAttribute(74, "href", "#");
                builder.AddContent(75, item.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "price text-gray-700");
                // Formatted with the current culture's currency symbol and digits. Price is
                // nullable, and .Value needs it set.
                builder.AddContent(79, item.Price.Value.ToString("C"));
                builder.CloseElement();
                builder.OpenElement(81, "ul");
                builder.AddAttribute(82, "class", "product-links");
                builder.OpenElement(83, "li");
                builder.OpenElement(84, "a");
                builder.AddAttribute(85, "class", "btn btn-sm btn-light-primary");
                // Despite its label, this button only opens the dialog through ViewProduct; the
                // add itself happens on form submit.
                builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewProduct(item)));
                builder.AddMarkupContent(87, "<i class=\"fa fa-shopping-cart\"></i> ADD TO CART");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Add to cart dialog
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "modal fade");
            builder.AddAttribute(91, "id", "exampleModalCenter");
            builder.AddAttribute(92, "tabindex", "-1");
            builder.AddAttribute(93, "role", "dialog");
            builder.AddAttribute(94, "aria-labelledby", "exampleModalCenterTitle");
            builder.AddAttribute(95, "aria-hidden", "true");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "modal-dialog modal-dialog-centered");
            builder.AddAttribute(98, "role", "document");
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "modal-content");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "modal-body");
            builder.OpenComponent<EditForm>(103);
            // The form is bound to SelectedProduct, which ViewProduct replaces on each click, so
            // the dialog always reflects the last product opened.
            builder.AddComponentParameter(104, "Model", (object)SelectedProduct);
            // AddToCard is wired to OnValidSubmit, so it runs only when the data-annotation
            // validator below passes.
            builder.AddComponentParameter(105, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddToCard));
            builder.AddAttribute(106, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(107);
                formBuilder.CloseComponent();

                formBuilder.OpenElement(109, "div");
                formBuilder.AddAttribute(110, "class", "d-flex main-content");
                formBuilder.OpenElement(111, "div");
                formBuilder.AddAttribute(112, "class", "bg-image promo-img");
                // Uses an empty image url until a product has been selected, so the first render
                // does not dereference a null Product.
                formBuilder.AddAttribute(113, "style", "background-image: url('" + (SelectedProduct.Product != null ? SelectedProduct.Product.ImageUrl : "") + "');");
                formBuilder.CloseElement();

                formBuilder.OpenElement(115, "div");
                formBuilder.AddAttribute(116, "class", "align-items-center");
                formBuilder.OpenElement(117, "div");
                formBuilder.AddAttribute(118, "class", "text-center");
                formBuilder.OpenElement(119, "h3");
                formBuilder.AddContent(120, SelectedProduct.Product != null ? SelectedProduct.Product.Name : "");
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.OpenElement(122, "div");
                formBuilder.AddAttribute(123, "class", "coupon");
                formBuilder.OpenComponent<SfNumericTextBox<int?>>(124);
                formBuilder.AddComponentParameter(125, "Min", (int?)1);
                // oninput recomputes the total while typing. ValueChanged and ValueExpression
                // below form the two-way binding that ValidationMessage uses to show Qty errors.
                formBuilder.AddComponentParameter(126, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => QtyChanged(e)));
                formBuilder.AddComponentParameter(127, "CssClass", "e-style");
                formBuilder.AddComponentParameter(128, "ShowSpinButton", false);
                formBuilder.AddComponentParameter(129, "Value", SelectedProduct.Qty);
                // Writes the committed numeric value straight to Qty without recomputing
                // TotalAmount; only the oninput handler updates the total.
                formBuilder.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<int?>(this, (Action<int?>)(value => SelectedProduct.Qty = value)));
                formBuilder.AddComponentParameter(131, "ValueExpression", (System.Linq.Expressions.Expression<Func<int?>>)(() => SelectedProduct.Qty));
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationMessage<int?>>(133);
                formBuilder.AddComponentParameter(134, "For", (System.Linq.Expressions.Expression<Func<int?>>)(() => SelectedProduct.Qty));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(136, "div");
                formBuilder.AddAttribute(137, "class", "fw-bold fs-4 text-center mb-2");
                formBuilder.OpenElement(138, "span");
                // C2 always shows two decimals. TotalAmount is nullable, and .Value needs
                // ViewProduct to have set it.
                formBuilder.AddContent(139, SelectedProduct.TotalAmount.Value.ToString("C2"));
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.AddMarkupContent(141, "<p class=\"text-center\"><button type=\"submit\" class=\"btn py-3 btn-primary btn-block\">ADD TO Cart</button></p>");
                // The cancel link closes the modal through the data-bs-dismiss attribute, with no
                // server call. SelectedProduct stays as it was until the next product is opened.
                formBuilder.AddMarkupContent(142, "<p class=\"text-center\"><a role=\"button\" class=\"cancel\" data-bs-dismiss=\"modal\">Sorry, I don't want this.</a></p>");
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The style block is emitted after all page markup as part of the component's output,
            // not as a separate stylesheet.
            builder.AddMarkupContent(144, CatalogStyles);
        }

        /// <summary>
        /// Page-specific styles for the product cards, the modal layout and the centered numeric
        /// quantity box.
        /// </summary>
        private const string CatalogStyles = @"<style>
	.e-listview .e-list-item {
		border: none;
	}

	.e-listview:not(.e-list-template) .e-list-item {
		height: auto;
	}

	.e-listview {
		border: none;
	}

	#kt_content_container .e-listview .e-list-item {
		width: 350px;
		height:auto;
		float: left;
	}

	.modal {
		border-radius: 7px;
		overflow: hidden;
		background-color: transparent;
	}

		.modal .logo a img {
			width: 30px;
		}

		.modal .modal-content {
			border: none;
			border-radius: 7px;
		}

			.modal .modal-content .modal-body {
				border-radius: 7px;
				overflow: hidden;
				padding-left: 0px;
				padding-right: 0px;
				-webkit-box-shadow: 0 10px 50px -10px rgba(0, 0, 0, 0.9);
				box-shadow: 0 10px 50px -10px rgba(0, 0, 0, 0.9);
			}

				.modal .modal-content .modal-body h2 {
					font-size: 18px;
				}

				.modal .modal-content .modal-body p {
					font-size: 14px;
				}

				.modal .modal-content .modal-body h3 {
					font-size: 22px;
				}

				.modal .modal-content .modal-body .promo-img {
					-webkit-box-flex: 0;
					-ms-flex: 0 0 200px;
					flex: 0 0 200px;
				}

		.modal .main-content {
			padding-left: 20px;
			padding-right: 20px;
		}

		.modal .coupon {
			padding: 10px;
			text-align: center;
			margin-bottom: 10px;
		}

		.modal .cancel {
			color: gray;
			font-size: 14px;
		}

	.bg-image {
		background-size: cover;
		background-position: center;
		background-repeat: no-repeat;
	}

	.e-numeric.e-style .e-control.e-numerictextbox {
		font-size: large;
		text-align:center;
	}

	.product-grid{
    font-family: 'Jost', sans-serif;
    text-align: center;
    margin: 0 10px;
    border-radius: 5px;
    border: 1px solid #eee;
    transition: all 0.3s ease;
}
.product-grid:hover{ box-shadow: 0 0 10px -3px rgba(0,0,0,0.2); }
.product-grid .product-image{
    border-radius: 5px;
    position: relative;
}
.product-grid .product-image a.image{ display: block; }
.product-grid .product-image img{
    width: 100%;
    height: auto;
}
.product-grid .product-sale-label{
    color: #fff;
	background-color: var(--bs-primary);
    font-size: 13px;
    font-weight: 500;
    text-transform: capitalize;
    padding: 5px 10px 4px;
    border-radius: 5px;
    position: absolute;
    top: 15px;
    right: -10px;
}
.product-grid .product-content{ padding: 20px 15px 15px; }
.product-grid .title{
    font-size: 20px;
    font-weight: 400;
    text-transform: capitalize;
    margin: 0 0 15px;
}
.product-grid .title a{
    transition: all 0.3s ease 0s;
}

				.product-grid .title a:hover {
					color: var(--bs-primary);
				}
.product-grid .price{
    font-size: 18px;
    font-weight: 400;
    margin: 0 0 15px;
}
.product-grid .price span{
    color: #ccc;
    text-decoration: line-through;
    margin: 0 5px 0 0;
}
.product-grid .product-links{
    font-size: 0;
    padding: 0;
    margin: 0;
    list-style: none;
}
.product-grid .product-links li{
    font-size: 15px;
    width: 100%;
    display: inline-block;
}
.product-grid .product-links li a{
    padding: 12px 0 10px;
    border: 1px solid #eee;
    border-right: none;
    display: block;
    transition: all 0.3s ease 0s;
}
.product-grid .product-links li:first-child a{ border-radius: 5px 0 0 5px; }
.product-grid .product-links li:last-child a{
    border-radius: 0 5px 5px 0;
    border-right: 1px solid #eee;
}
.product-grid .product-links li a:hover{
    color: #999;
    background-color: #e9e9e9;
}

</style>";
    }
}
