/*
 * Price entry with an identifier, a required price and an optional description.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ProductPriceVM
    {
        public string Id { get; set; }

        [Required]
        public double Price { get; set; }

        public string? Description { get; set; }
    }
}
