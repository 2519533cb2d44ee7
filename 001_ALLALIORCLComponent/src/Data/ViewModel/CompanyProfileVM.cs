using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    /// <summary>
    /// Form model for the company profile.
    /// </summary>
    public class CompanyProfileVM
    {
        /// <summary>
        /// No validation attribute, so an empty or null Id passes the form.
        /// </summary>
        public string Id { get; set; }
        [Required]
        public string CompanyName { get; set; }
        /// <summary>
        /// Required only: with no EmailAddress check, any non-empty text passes.
        /// </summary>
        [Required]
        public string Email { get; set; }
        [Required]
        public string Phone { get; set; }
        public string? Website { get; set; }
        [Required]
        public string AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        [Required]
        public string City { get; set; }
        [Required]
        public string Region { get; set; }
        [Required]
        public string Country { get; set; }
        public string? CreatedBy { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
    }
}
