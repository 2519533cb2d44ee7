using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Form model for setting a user's password; ForcePasswordChange becomes CBUser.ResetPassword.
/// </summary>
public class PasswordResetModel
{
    public string Id { get; set; }

    [Required]
    public string Email { get; set; }

    [Required]
    public string Password { get; set; }

    [Required]
    [Compare(nameof(Password))]
    public string ConfirmPassword { get; set; }

    public bool ForcePasswordChange { get; set; }
}
