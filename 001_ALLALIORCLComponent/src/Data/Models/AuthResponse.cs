namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Outcome of a sign-in or registration.
/// </summary>
public class AuthResponse
{
    public bool IsAuthSuccessful { get; set; }
    public string? ErrorMessage { get; set; }
}
