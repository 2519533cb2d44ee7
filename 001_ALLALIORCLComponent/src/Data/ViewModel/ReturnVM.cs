/*
 * Return of a quantity from one order line, with a required return number, date, batch, reason and
 * quantity. Product details and the ordered and delivered quantities are read through the attached
 * OrderVM.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ReturnVM
    {
        public string? Id { get; set; }

        [Required]
        public string RMANo { get; set; }

        [Required]
        public DateTimeOffset ReturnDate { get; set; }

        public OrderVM? Order { get; set; }

        public string OrderNo { get; set; }

        [Required]
        public string BatchNo { get; set; }
      
        /// <summary>
        /// These getters read Order without a null check, so Order must be assigned before they are
        /// read.
        /// </summary>
        public string ProductName { get { return Order.ProductName; } }

        public string Brand { get { return Order.Brand; } }

        public string Size { get { return Order.Size; } }

        public string Unit { get { return Order.Unit; } }

        public int? QtyOrdered { get { return Order.Qty; } }

        /// <summary>
        /// QtyDelivered comes from OrderVM.QtyDelivered, the same count that OrderVM subtracts from
        /// Qty to get QtyRemaining.
        /// </summary>
        public int? QtyDelivered {  get { return Order.QtyDelivered; } }

        [Required]
        public string Reason { get; set; }

        /// <summary>
        /// QtyReturn and QtyReceived are independent stored values, kept alongside the Status and
        /// ReceiveStatus strings.
        /// </summary>
        [Required]
        public int QtyReturn { get; set; }

        public int QtyReceived { get; set; }

        public string? Remarks { get; set; }

        public string Status { get; set; }

        public string? ReceiveStatus { get; set; }

        public string? ImageUrl { get { return Order.ImageUrl; } }

        public string? EmployeeNo { get; set; }

        public string? UnitName { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }
    }
}
