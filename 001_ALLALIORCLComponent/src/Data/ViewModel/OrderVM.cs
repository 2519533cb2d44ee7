/*
 * One product line of an order, holding the ProductVM it refers to and exposing that product's
 * name, unit, brand, size, stock and image. It also carries price, quantities, discount and
 * several status fields, and requires employee, market and status.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class OrderVM
    {
        public string? Id { get; set; }

        public string? OrderNo { get; set; }

        public DateTimeOffset OrderDate { get; set; }

        /// <summary>
        /// All the product-derived getters below read Product directly, so Product must be set
        /// before any of them is read.
        /// </summary>
        public ProductVM Product { get; set; }      
        
        public string ProductName { get { return Product.Name; } }

        public string Unit { get { return Product.Unit; } }

        public string Brand { get { return Product.Brand; } }

        public string Size { get { return Product.Size; } }

        public int? StockQty {get {return Product.Qty; } }

        public string? ImageUrl { get { return Product.ImageUrl; } }

        public string CustomerId { get; set; }

        [Required]
        public string EmployeeId { get; set; }

        [Required]
        public string MarketId { get; set; }

        public double Price { get; set; }

        public int Qty { get; set; }

        public int QtyDelivered { get; set; }

        public int QtyReturned { get; set; }

        /// <summary>
        /// QtyRemaining is ordered minus delivered and ignores returns, so Qty 10 with 6 delivered
        /// gives 4.
        /// </summary>
        public int QtyRemaining { get { return Qty - QtyDelivered; } }

        public double? Discount { get; set; }

        public string? DiscountApplied { get; set; }

        /// <summary>
        /// Total is Price times Qty and does not apply Discount, so 3 at 20.0 gives 60.0.
        /// </summary>
        public double Total { get { return Price * Qty; } set { } }

        [Required]
        public string Status { get; set; }

        public string? Remarks { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }

        /// <summary>
        /// GrandTotal is stored separately and is not derived from Total in this class.
        /// </summary>
        public double GrandTotal { get; set; }

        public string SaleType { get; set; }

        public string ItemStatus { get; set; }

        public string PaymentStatus { get; set; }

        public string ApprovalStatus { get; set; }

        public string ShipmentStatus { get; set; }
    }
}
