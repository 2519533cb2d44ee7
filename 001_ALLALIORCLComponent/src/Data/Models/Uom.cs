using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Unit of measure document tagged "uom"; UomVM names the unit Name.
/// </summary>
public class Uom
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("unit")]
    public string Unit { get; set; }

    [JsonPropertyName("type")]
    public string Type => "uom";

    public string ToJson() => JsonSerializer.Serialize(this);
}
