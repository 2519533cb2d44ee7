using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    /// <summary>
    /// Form model for registering an employee's account.
    /// </summary>
    public class RegisterModel
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; }
        [Required]
        public string Password { get; set; }
        /// <summary>
        /// Fails unless it equals Password exactly, case included.
        /// </summary>
        [Required]
        [Compare(nameof(Password))]
        public string ConfirmPassword { get; set; }
        /// <summary>
        /// A range from true to true: only a ticked box passes.
        /// </summary>
        [Range(typeof(bool), "true", "true", ErrorMessage = "Please accept the terms and conditions.")]
        public bool Agree { get; set; }
    }
}
