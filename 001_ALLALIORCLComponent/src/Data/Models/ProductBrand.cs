/*
 * Models a product brand document keyed by id, whose BrandName is what Product.BrandName returns,
 * written with the fixed write-only type "productBrand".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class ProductBrand
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }
        [JsonPropertyName("brandName")]
        public string BrandName { get; set; }

        [JsonPropertyName("type")]
        public string Type => "productBrand";

        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
