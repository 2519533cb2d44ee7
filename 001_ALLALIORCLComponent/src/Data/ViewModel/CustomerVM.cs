/*
 * Form model for a customer record: number, name, contact and address fields are required, along
 * with a credit limit, while description, sales rep, status, audit fields and the release flag are
 * optional.
 */
using System.ComponentModel.DataAnnotations;
using NumericWordsConversion;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class CustomerVM
    {
        /// <summary>
        /// Required rejects null, empty or whitespace-only values for these string fields.
        /// </summary>
        [Required]
        public string CustomerNo { get; set; }
        [Required]
        public string CustomerName { get; set; }
        [Required]
        public string Email { get; set; }
        [Required]
        public string Phone { get; set; }
        public string? Description { get; set; }
        [Required]
        public string AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        [Required]
        public string City { get; set; }
        [Required]
        public string Region { get; set; }
        [Required]
        public string Country { get; set; }
        public string? SalesRepId { get; set; }
        public string? CreatedBy { get; set; }
        /// <summary>
        /// CreatedDate holds DateTimeOffset.MinValue until set, while UpdatedDate starts null.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
        public string? Status { get; set; }
        /// <summary>
        /// CreditLimit is a non-nullable double, so it reads 0 when never set.
        /// </summary>
        [Required]
        public double CreditLimit { get; set; }
        /// <summary>
        /// ReleaseCreditLimit defaults to false.
        /// </summary>
        public bool ReleaseCreditLimit { get; set; }
    }
}
