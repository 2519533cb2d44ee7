/*
 * Form model for a payment received from a customer, requiring collection date, customer number,
 * amount, receipt number and payment mode.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class PaymentCollectionVM
    {
        public string? Id { get; set; }

        [Required]
        public DateTimeOffset CollectionDate { get; set; }

        [Required]
        public string CustomerNo { get; set; }

        [Required]
        public double AmountReceived { get; set; }

        [Required]
        public string ReceiptNo { get; set; }

        [Required]
        public string PaymentMode { get; set; }

        public string? Remarks { get; set; }

        /// <summary>
        /// The audit fields carry no attributes, so validation never checks them.
        /// </summary>
        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }
    }
}
