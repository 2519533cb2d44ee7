/*
 * Sales order line that ties a product, customer, sales rep and market to a price, quantities, a
 * discount, a stored total and several status fields. Each link is stored as a key (product,
 * customer, salesRep, market), with an optional embedded copy under a matching *Data name that is
 * dropped from JSON when null. QtySold, TotalDue and TotalSold are computed and not serialized.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

public class Order{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("orderNo")]
    public string OrderNo { get; set; } = null!;

    [JsonPropertyName("orderDate")]
    public DateTimeOffset OrderDate { get; set; }

    [JsonPropertyName("productData")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Product? Product { get; set; }

    [JsonPropertyName("product")]
    public string? ProductCode { get; set; }

    [JsonPropertyName("customerData")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Customer? Customer { get; set; }

    [JsonPropertyName("customer")]
    public string CustomerNo { get; set; } = null!;

    [JsonPropertyName("salesRepData")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Employee? Employee { get; set; }

    [JsonPropertyName("salesRep")]
    public string? SalesRepNo { get; set; }

    [JsonPropertyName("marketData")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Market? Market { get; set; }

    [JsonPropertyName("market")]
    public string? MarketNo { get; set; }

    [JsonPropertyName("price")]
    public double Price { get; set; }

    [JsonPropertyName("qty")]
    public int Qty { get; set; }

    [JsonPropertyName("qtyDelivered")]
    public int QtyDelivered { get; set; }

    /// <summary>
    /// Total is stored as given; nothing here applies Discount or recomputes Total from Price and
    /// Qty.
    /// </summary>
    [JsonPropertyName("discount")]
    public double? Discount { get; set; }

    [JsonPropertyName("discountApplied")]
    public string? DiscountApplied { get; set; }

    [JsonPropertyName("total")]
    public double Total { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; } = null!;

    /// <summary>
    /// Has no JsonPropertyName, so default options write it as "Remarks".
    /// </summary>
    public string? Remarks { get; set; }

    [JsonPropertyName("owner_id")]
    public string? CreatedBy { get; set; }

    [JsonPropertyName("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    [JsonPropertyName("saleType")]
    public string? SaleType { get; set; }

    [JsonPropertyName("itemStatus")]
    public string? ItemStatus { get; set; }

    [JsonPropertyName("paymentStatus")]
    public string? PaymentStatus { get; set; }

    [JsonPropertyName("approvalStatus")]
    public string? ApprovalStatus { get; set; }

    [JsonPropertyName("shipmentStatus")]
    public string? ShipmentStatus { get; set; }

    [JsonPropertyName("qtyReturned")]
    public int QtyReturned { get; set; }

    [JsonPropertyName("type")]
    public string Type { get => "order";}

    /// <summary>
    /// Delivered minus returned: 10 delivered and 2 returned give 8. The result goes negative if
    /// more is returned than delivered.
    /// </summary>
    [JsonIgnore]
    public int QtySold => QtyDelivered - QtyReturned;

    /// <summary>
    /// Mirrors the stored Total, so it is never null despite the nullable type.
    /// </summary>
    [JsonIgnore]
    public double? TotalDue => Total;

    /// <summary>
    /// Net sold quantity times unit price: 8 sold at 12.5 gives 100. Discount plays no part in this
    /// figure.
    /// </summary>
    [JsonIgnore]
    public double? TotalSold => QtySold * Price;

    public String ToJson() {
        return JsonSerializer.Serialize(this);
    }
    
}
