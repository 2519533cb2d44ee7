/*
 * Product form and list model. The required Id properties hold the chosen brand, size, category
 * and unit of measure, while Category, Brand and Size hold the text that OrderVM and
 * InventoryAdjustmentVM show.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ProductVM
    {
        [Required]
        public string Code { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string ProductBrandId { get; set; }

        [Required]
        public string ProductSizeId { get; set; }

        public string? Unit { get; set; }

        public string Category { get; set; }

        public string Brand { get; set; }

        public string Size { get; set; }

        public string? Description { get; set; }

        [Required]
        public string ProductCategoryId { get; set; }

        [Required]
        public string UomId { get; set; }

        [Required]
        public double? Price { get; set; }

        /// <summary>
        /// Qty is the stock figure that OrderVM exposes as StockQty, and PackageVM checks packing
        /// quantities against it.
        /// </summary>
        [Required]
        public int? Qty { get; set; }

        /// <summary>
        /// QtyOnShelf starts at 0 rather than null, so Required passes unless it is set to null.
        /// </summary>
        [Required]
        public int? QtyOnShelf { get; set; } = 0;

        [Required]
        public string Status { get; set; }

        public string? ImageUrl { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }


        public IList<ProductDiscount>? Discounts { get; set; }


    }
}
