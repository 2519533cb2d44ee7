/*
 * Holds a quantity for one store, keyed by store number and name, in a class with no ToJson or
 * type key.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Stock
    {
        [JsonPropertyName("storeNo")]
        public string StoreNo { get; set; }
        [JsonPropertyName("storeName")]
        public string StoreName { get; set; }
        [JsonPropertyName("qty")]
        public int Qty { get; set; }
    }
}
