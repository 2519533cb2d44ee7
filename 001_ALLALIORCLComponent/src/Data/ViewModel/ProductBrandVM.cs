/*
 * Product brand with an identifier and a name that validation requires.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ProductBrandVM
    {
        public string Id { get; set; }

        [Required]
        public string Name { get; set; }
     
    }
}
