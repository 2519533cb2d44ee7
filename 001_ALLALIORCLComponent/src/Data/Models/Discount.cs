/*
 * Discount rule with a quantity, a percentage and a fixed value, serialized with a constant type
 * tag of "discount".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;
public class Discount{
    /// <summary>
    /// Not initialized; null! only silences the nullable warning, so Id is null until it is
    /// assigned.
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = null!;

    [JsonPropertyName("qty")]
    public int Qty { get; set; }

    [JsonPropertyName("percentage")]
    public double Percentage { get; set; }

    [JsonPropertyName("discountValue")]
    public double DiscountValue { get; set; }

    [JsonPropertyName("default")]
    public string? Default { get; set; }

    [JsonPropertyName("type")]
    public string Type { get => "discount"; }

    public String ToJson(){
        return JsonSerializer.Serialize(this);
    }
}
