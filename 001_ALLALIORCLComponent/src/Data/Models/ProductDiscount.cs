/*
 * Pairs a nullable quantity with a nullable discount percentage, mapped by the qty and percentage
 * keys.
 */
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class ProductDiscount
    {
        [JsonPropertyName("qty")]
        public int? Qty { get; set; }

        [JsonPropertyName("percentage")]
        public double? Percentage { get; set; }
    }
}
