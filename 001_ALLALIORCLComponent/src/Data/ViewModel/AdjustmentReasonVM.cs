/*
 * Form model for an adjustment reason; validation requires Reason to be non-empty.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class AdjustmentReasonVM
    {
        public string Id { get; set; }
        [Required]
        public string Reason { get; set; }
    }
}
