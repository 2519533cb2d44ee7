/*
 * Job position with an identifier and a name that validation requires.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class PositionVM
    {
        public string Id { get; set; }

        [Required]
        public string PositionName { get; set; }
    }
}
