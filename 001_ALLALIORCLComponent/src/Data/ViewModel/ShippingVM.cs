/*
 * Shipping record for a quantity of one order line. Product name, brand, size, unit and stock are
 * read from the attached OrderVM, while QtyRemaining is stored here and is not derived.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ShippingVM
    {
        public string? Id { get; set; }

        public string? ShippingNo { get; set; }

        [Required]
        public DateTimeOffset ShippingDate { get; set; }

        public string? OrderNo { get; set; }

        public OrderVM? Order { get; set; }

        /// <summary>
        /// These getters dereference Order directly, so Order must be set before any of them is
        /// read.
        /// </summary>
        public string ProductName {get { return Order.ProductName; }}

        public string Brand {get { return Order.Brand; }}

        public string Size {get { return Order.Size; }}

        public string Unit {get { return Order.Unit; }}

        public int? StockQty {get { return Order.StockQty; }}

        public int? QtyRemaining { get; set; }

        [Required]
        public int? Qty { get; set; }

        public string? ApprovalStatus { get; set; }

        public string Status { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }

    }
}
