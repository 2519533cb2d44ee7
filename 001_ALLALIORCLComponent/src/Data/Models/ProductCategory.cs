using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Category lookup document tagged "productCategory".
/// </summary>
public class ProductCategory
{
    /// <summary>
    /// A null Id is still written, as "id": null.
    /// </summary>
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("type")]
    public string Type => "productCategory";

    public string ToJson() => JsonSerializer.Serialize(this);
}
