using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Sign-in record of the server's "user" collection; Password holds the bcrypt hash when read
/// from there.
/// </summary>
public class CBUser
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("username")]
    public string UserName { get; set; }

    [JsonPropertyName("password")]
    public string Password { get; set; }

    [JsonPropertyName("resetPassword")]
    public bool ResetPassword { get; set; }
}
