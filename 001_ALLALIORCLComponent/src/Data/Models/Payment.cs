/*
 * Models a payment record that System.Text.Json maps to and from a document using the keys set by
 * the attributes. ToJson writes it with default serializer options, which honor those keys and add
 * the fixed type "payment".
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Payment
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }
        [JsonPropertyName("orderNo")]
        public string OrderNo { get; set; }
        [JsonPropertyName("customerNo")]
        public string CustomerNo { get; set; }
        [JsonPropertyName("paymentDate")]
        public DateTimeOffset? PaymentDate { get; set; }
        [JsonPropertyName("paymentMode")]
        public string PaymentMode { get; set; }
        [JsonPropertyName("remarks")]
        public string? Remarks { get; set; }
        /// <summary>
        /// This key is capitalized, unlike its neighbors, and default reading is case-sensitive, so
        /// documents must use "BalanceBF" exactly.
        /// </summary>
        [JsonPropertyName("BalanceBF")]
        public double? BalanceBF { get; set; }
        [JsonPropertyName("amountPaid")]
        public double? AmountPaid { get; set; }
        [JsonPropertyName("balance")]
        public double? Balance { get; set; }

        /// <summary>
        /// Stored under "owner_id", not under a createdBy key.
        /// </summary>
        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }
        /// <summary>
        /// Not nullable, so a document without createdDate reads as DateTimeOffset.MinValue.
        /// </summary>
        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }
        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }
        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }

        /// <summary>
        /// Get-only, so it is written to JSON but skipped when reading.
        /// </summary>
        [JsonPropertyName("type")]
        public string Type => "payment";
        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
