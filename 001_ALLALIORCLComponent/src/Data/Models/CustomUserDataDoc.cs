/*
 * Stored-document form of the user record. Each property is pinned to an explicit JSON name, and
 * Employee and Customer are plain strings rather than embedded objects, so the record reads and
 * writes as flat JSON with no nested employee or customer data.
 */
using System.Text.Json.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.Models;

public class CustomUserDataDoc{
    [JsonPropertyName("id")]
    public string? id { get; set; }

    [DefaultValue("")]
    [JsonPropertyName("Name")]
    public string? Name { get; set; }

    [DefaultValue("")]
    [Required]
    [JsonPropertyName("Username")]
    public string? Username { get; set; }

    [JsonPropertyName("Preferences")]
    public UserPreferenceModel? Preferences { get; set; }

    [JsonPropertyName("Roles")]
    public IList<string>? Roles {get;set;}

    [JsonPropertyName("UserPermissions")]
    public IList<UserPermission>? UserPermissions { get; set; }

    [JsonPropertyName("Employee")]
    public string? Employee { get; set; }

    [JsonPropertyName("Customer")]
    public string? Customer { get; set; }

    [JsonPropertyName("AppPermissions")]
    public IList<string>? AppPermissions { get; set; }
    [JsonPropertyName("IsActivated")]
    public bool IsActivated { get; set; }


    /// <summary>
    /// Get-only constant, so it is written on serialization but skipped when JSON is read back.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get => "customUserData"; }   

    

}
