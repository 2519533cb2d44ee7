/*
 * Models a product size document whose Size text is what Product.SizeName returns, serialized with
 * the fixed write-only type "productSize".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class ProductSize
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        [JsonPropertyName("size")]
        public string Size { get; set; }

        [JsonPropertyName("type")]
        public string Type => "productSize";

        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
