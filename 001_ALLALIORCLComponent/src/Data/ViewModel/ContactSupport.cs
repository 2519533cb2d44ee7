using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    /// <summary>
    /// Form model for a message to support.
    /// </summary>
    public class ContactSupport
    {
        [Required]
        public string FullName { get; set; }
        [Required]
        public string EmailorPhone { get; set; }
        [Required]
        public string Message { get; set; }
    }
}
