/*
 * Models a shipping entry for an order, referenced by OrderId and OrderNo and optionally embedding
 * the loaded Order under "orderData" when non-null. The JsonIgnore helpers read product details
 * and a total through Order.Product. Both Order and its Product must therefore be loaded before
 * any helper is used.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Shipping
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }
        /// <summary>
        /// ShippingNo is a separate string from the document id held in Id.
        /// </summary>
        [JsonPropertyName("shippingNo")]
        public string ShippingNo { get; set; }

        [JsonPropertyName("shippingDate")]
        public DateTimeOffset ShippingDate { get; set; }

        [JsonPropertyName("orderNo")]
        public string OrderNo { get; set; }

        [JsonPropertyName("orderData")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Order Order { get; set; }

        [JsonPropertyName("order")]
        public string OrderId { get; set; }

        [JsonPropertyName("qty")]
        public int? Qty { get; set; }

        /// <summary>
        /// Approval is tracked in its own string beside Status.
        /// </summary>
        [JsonPropertyName("approvalStatus")]
        public string ApprovalStatus { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }

        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }

        [JsonPropertyName("type")]
        public string Type => "shipping";

        #region JSON Ignore Property 
        [JsonIgnore]
        public string ProductName => Order.Product.Name;

        /// <summary>
        /// Brand, size and unit pass on null from Product when its own brand, size or unit object
        /// is missing.
        /// </summary>
        [JsonIgnore]
        public string BrandName => Order.Product.BrandName;

        [JsonIgnore]
        public string Size => Order.Product.SizeName;

        [JsonIgnore]
        public string Unit => Order.Product.UnitName;

        /// <summary>
        /// Qty is nullable, so a missing quantity gives null; for example, an order price of 10 and
        /// Qty 3 give 30.
        /// </summary>
        [JsonIgnore]
        public double? Total => Order.Price * Qty;
        #endregion
    }
}
