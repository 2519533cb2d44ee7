using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// The company's own details, printed on documents; one document in "companyProfile".
/// </summary>
public class CompanyProfile
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("companyName")]
    public string? CompanyName { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("website")]
    public string? Website { get; set; }

    [JsonPropertyName("addressLine1")]
    public string? AddressLine1 { get; set; }

    [JsonPropertyName("addressLine2")]
    public string? AddressLine2 { get; set; }

    [JsonPropertyName("city")]
    public string? City { get; set; }

    [JsonPropertyName("region")]
    public string? Region { get; set; }

    [JsonPropertyName("country")]
    public string? Country { get; set; }

    /// <summary>
    /// The creator is stored under the JSON key owner_id, not createdBy, so anything reading the
    /// stored document must use that key.
    /// </summary>
    [JsonPropertyName("owner_id")]
    public string? CreatedBy { get; set; }

    /// <summary>
    /// Not nullable: a document without createdDate reads back as the default DateTimeOffset, not
    /// null.
    /// </summary>
    [JsonPropertyName("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    /// <summary>
    /// Get-only: always written, never read from JSON.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type => "companyProfile";

    public string ToJson() => JsonSerializer.Serialize(this);
}
