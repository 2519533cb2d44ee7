/*
 * Models a shipment identified by ShipmentNo, which is stored as the document id. It lists its
 * packages as id strings under "packages". It may also carry the loaded Package objects and
 * Customer under "packagesData" and "customerData", both written only when non-null. ToJson
 * serializes it with the attribute keys and the fixed write-only type "shipment".
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Shipment
    {
        [JsonPropertyName("id")]
        public string ShipmentNo { get; set; }

        [JsonPropertyName("shipmentDate")]
        public DateTimeOffset ShipmentDate { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("packagesData")]
        public IList<Package> Packages { get; set; }

        /// <summary>
        /// Always written, even when Packages holds the loaded objects, and nothing here keeps the
        /// two lists aligned.
        /// </summary>
        [JsonPropertyName("packages")]
        public IList<string> PackageIds { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("customerData")]
        public Customer Customer { get; set; }

        [JsonPropertyName("customer")]
        public string CustomerNo { get; set; }

        [JsonPropertyName("orderNo")]
        public string OrderNo { get; set; }

        [JsonPropertyName("carrier")]
        public string Carrier { get; set; }

        [JsonPropertyName("remarks")]
        public string? Remarks { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        /// <summary>
        /// Nullable, so a document can leave notification unset rather than false.
        /// </summary>
        [JsonPropertyName("sendNotification")]
        public bool? SendNotification { get; set; }

        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }

        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }

        [JsonPropertyName("type")]
        public string Type => "shipment";
        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
