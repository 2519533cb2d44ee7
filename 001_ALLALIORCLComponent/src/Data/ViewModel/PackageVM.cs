/*
 * Model for packing a quantity of one order line under a package slip. Product, ordered and stock
 * values are read through the attached OrderVM and its ProductVM, and PackageQtyValidator checks
 * Qty against the stock figure.
 */
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel.CustomValidators;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class PackageVM
    {
        public string? Id { get; set; }

        [Required]
        public string PackageSlipNo { get; set; }

        [Required]
        public DateTimeOffset PackageDate { get; set; }

        [Required]
        public string OrderNo { get; set; }

        public OrderVM? Order { get; set; }

        public string BatchNo { get; set; }
      
        /// <summary>
        /// These getters dereference Order, and ProductCode and Category also dereference
        /// Order.Product, so both must be set before they are read.
        /// </summary>
        public string ProductCode { get { return Order.Product.Code; } }

        public string ProductName { get { return Order.ProductName; } }

        public string Brand { get { return Order.Brand; } }

        public string Size { get { return Order.Size; } }

        public string Unit { get { return Order.Unit; } }

        public string Category { get { return Order.Product.Category; } }

        /// <summary>
        /// Required rejects a null Qty. The custom validator then reads StockQty by name and fails
        /// when Qty exceeds it, so Qty 8 with stock 5 fails while 5 passes.
        /// </summary>
        [Required(ErrorMessage = "Qty must be greather than zero")]
        [PackageQtyValidator("StockQty", "IsGreaterThan", ErrorMessage = "Qty should be less than or equal to Stock Qty")]
        public int? Qty { get; set; }

        public int? QtyPacked { get; set; }

        public int? QtyOrdered { get { return Order.Qty; } }

        public int? StockQty { get { return Order.StockQty; }  }

        public string? ImageUrl { get { return Order.ImageUrl; } }

        /// <summary>
        /// Remaining is ordered minus packed, and lifted int? subtraction makes it null if either
        /// value is null. For example, 10 ordered and 4 packed give 6.
        /// </summary>
        public int? QtyRemaining { get { return QtyOrdered - QtyPacked; }}

        public string Status { get; set; }

        public string? Remarks { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }

        public string CustomerNo { get; set; }

        public string? CustomerName { get; set; }

        public string? Market { get; set; }

        public string? Country { get; set; }
    }
}
