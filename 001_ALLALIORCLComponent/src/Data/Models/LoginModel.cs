using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Sign-in form model.
/// </summary>
public class LoginModel
{
    /// <summary>
    /// Required also rejects empty and whitespace-only text by default.
    /// </summary>
    [Required]
    public string Username { get; set; }

    [Required]
    public string Password { get; set; }
}
