using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Inventory adjustment reason document tagged "adjustmentReason".
/// </summary>
public class AdjustmentReason
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    /// <summary>
    /// Get-only, so it is written with every document and ignored when JSON is read back.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type => "adjustmentReason";

    public string ToJson() => JsonSerializer.Serialize(this);
}
