/*
 * Payment against an order, recording balance brought forward, amount paid and resulting balance.
 * Date, mode and all three amounts are required, and because they are nullable, a null value fails
 * validation.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class PaymentVM
    {
        public string? Id { get; set; }

        public string? OrderNo { get; set; }

        [Required]
        public DateTimeOffset? PaymentDate { get; set; }

        [Required]
        public string PaymentMode { get; set; }

        public string? Remarks { get; set; }

        /// <summary>
        /// Balance is a stored value and is not computed from BalanceBF and AmountPaid in this
        /// class.
        /// </summary>
        [Required]
        public double? BalanceBF { get; set; }

        [Required]
        public double? AmountPaid { get; set; }

        [Required]
        public double? Balance { get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }

    }
}
