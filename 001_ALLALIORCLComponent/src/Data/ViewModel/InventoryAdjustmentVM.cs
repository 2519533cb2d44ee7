/*
 * Form and list model for one stock adjustment of a product batch, pairing a required date, reason
 * and adjusted quantity with display values taken from the attached ProductVM.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class InventoryAdjustmentVM
    {
        public string? Id { get; set; }

        public string? RefNo { get; set; }

        [Required]
        public DateTimeOffset AdjustmentDate { get; set; }

        [Required]
        public string Reason { get; set; }

        public string? Description { get; set; }

        public ProductVM Product {  get; set; }

        public string ProductCode { get; set; }

        public string BatchNo { get; set; }
      
        /// <summary>
        /// QtyAvailable, QtyAdjusted and NewQty are independent stored values, and nothing in this
        /// class computes NewQty from the other two.
        /// </summary>
        public int QtyAvailable { get; set; }

        [Required]
        public int QtyAdjusted { get; set; }

        public int NewQty { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }

        public string? ReferenceNumber { get; set; }

        public string? Status { get; set; }

        public double Price { get; set; }

        public string AdjustmentType { get; set; }

        /// <summary>
        /// Total multiplies the adjusted quantity by price, so 4 units at 2.5 give 10.0, and a
        /// negative QtyAdjusted gives a negative total.
        /// </summary>
        public double Total { get { return QtyAdjusted * Price; } }

        /// <summary>
        /// The product-derived properties return an empty string when Product is null, so lists can
        /// bind them before a product is attached.
        /// </summary>
        public string ProductName { get { return Product == null ? "" : Product.Name; } }

        public string Brand { get { return Product == null ? "" : Product.Brand; } }

        public string Size { get { return Product == null ? "" : Product.Size; } }

        public string Unit { get { return Product == null ? "" : Product.Unit; } }

        public string ImageUrl { get { return Product == null ? "" : Product.ImageUrl; } }

        public string EmployeeName { get; set; }

    }
}
