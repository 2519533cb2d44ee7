/*
 * One product line in a cart, holding the product, quantity, total and discount values.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel;

public class CartProduct {
	public ProductVM? Product { get; set; }

	/// <summary>
	/// Price reads through to the product and gives 0 when no product is set.
	/// </summary>
	public double? Price => Product == null ? 0 : Product.Price;

	[Required(AllowEmptyStrings = false, ErrorMessage = "Qty is required")]
	public int? Qty { get; set; }

	/// <summary>
	/// TotalAmount starts at 0 rather than null.
	/// </summary>
	public double? TotalAmount { get; set; } = 0;
	public double? Discount { get; set; }
	public double? PriceDiscount { get; set; }

	public CartProduct() {
	}
}
