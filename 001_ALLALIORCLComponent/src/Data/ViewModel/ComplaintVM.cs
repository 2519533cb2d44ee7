/*
 * Form model for a customer complaint: date, reason and description are required, while number,
 * status, resolution and audit fields are optional.
 */
using System.ComponentModel.DataAnnotations;
namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ComplaintVM
    {
        public string? ComplaintNo { get; set; }
        [Required]
        public DateTimeOffset ComplaintDate { get; set; }
        [Required]
        public string Reason { get; set; }
        [Required]
        public string Description { get; set; }
        public string? Status { get; set; }
        public string? CreatedBy { get; set; }
        /// <summary>
        /// CreatedDate is non-nullable, so it holds DateTimeOffset.MinValue until set, whereas
        /// UpdatedDate stays null.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
        public string ComplaintType { get; set; }
        public string ComplaintName { get; set; }
        public string? Resolution { get; set; }

    }
}
