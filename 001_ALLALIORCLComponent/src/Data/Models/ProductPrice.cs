using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Price lookup document tagged "productPrice"; fields as in ProductPriceVM.
/// </summary>
public class ProductPrice
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("price")]
    public double Price { get; set; }

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("type")]
    public string Type => "productPrice";

    public string ToJson() => JsonSerializer.Serialize(this);
}
