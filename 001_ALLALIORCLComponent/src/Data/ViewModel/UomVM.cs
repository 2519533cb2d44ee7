/*
 * Unit of measure with an optional identifier and a required name.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class UomVM
    {
       
        public string? Id { get; set; }

        [Required]
        public string Name { get; set; }
    }
}
