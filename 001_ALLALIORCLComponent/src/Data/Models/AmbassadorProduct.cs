/*
 * Holds a product code that is read from and written to JSON as productCode.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class AmbassadorProduct
    {
        [JsonPropertyName("productCode")]
        public string? ProductCode { get; set; }
    }
}
