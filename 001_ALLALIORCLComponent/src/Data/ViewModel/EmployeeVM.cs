/*
 * Employee form model whose Required attributes make names, code name, email, phone, city, region,
 * country, position and status mandatory, while number, birth date, address lines and audit fields
 * stay optional.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class EmployeeVM
    {
        public string? EmployeeNo { get; set; }

        [Required]
        public string FirstName { get; set; }

        [Required]
        public string LastName { get; set; }

        [Required]
        public string CodeName { get; set; }

        public DateTimeOffset? DateOfBirth { get; set; }

        /// <summary>
        /// DataType only marks Email as an email address for display and editors; the DataType
        /// attribute does not itself check the format.
        /// </summary>
        [Required]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        [Required]
        public string Phone { get; set; }


        public string? AddressLine1 { get; set; }

        public string? AddressLine2 { get; set; }

        [Required]
        public string City { get; set; }

        [Required]
        public string Region { get; set; }

        [Required]
        public string Country { get; set; }

        [Required]
        public string PositionId { get; set; }


        [Required]
        public string Status { get; set; }

        public IQueryable<Customer> Customers { get; }

        public IQueryable<Market> Markets { get; }

        public string? CreatedBy { get; set; }

        /// <summary>
        /// CreatedDate is non-nullable, unlike UpdatedDate, so an unset value is DateTimeOffset's
        /// default rather than null.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }
       
    }
}
