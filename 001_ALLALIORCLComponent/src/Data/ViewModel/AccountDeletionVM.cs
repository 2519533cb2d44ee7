using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    /// <summary>
    /// Form model for an account deletion request.
    /// </summary>
    public class AccountDeletionVM
    {
        [Required]
        public string FullName { get; set; }
        [Required]
        public string Username { get; set; }
        public string? Reason { get; set; }
        /// <summary>
        /// A range from true to true fails validation unless the box is ticked.
        /// </summary>
        [Range(typeof(bool), "true", "true", ErrorMessage = "Please confirm the request.")]
        public bool Accept { get; set; }
    }
}
