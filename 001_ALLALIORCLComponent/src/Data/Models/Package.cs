/*
 * Packing slip record for one order, holding the order and customer keys, a batch, a quantity and
 * a status, with optional embedded Order and Customer. Display helpers read through the embedded
 * Order and its Product and Market. Three settable JsonIgnore properties hold values kept only in
 * memory.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

public class Package{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("packageSlipNo")]
    public string? PackageSlipNo { get; set; }

    [JsonPropertyName("packageDate")]
    public DateTimeOffset PackageDate { get; set; }

    [JsonPropertyName("orderNo")]
    public string? OrderNo { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("orderData")]
    public Order? Order { get; set; }

    [JsonPropertyName("order")]
    public string? OrderId { get; set; }

    [JsonPropertyName("batchNo")]
    public string? BatchNo { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("customerData")]
    public Customer? Customer { get; set; }

    [JsonPropertyName("customer")]
    public string? CustomerNo { get; set; }

    [JsonPropertyName("qty")]
    public int? Qty { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("remarks")]
    public string? Remarks { get; set; }

    [JsonPropertyName("owner_id")]
    public string? CreatedBy { get; set; }

    [JsonPropertyName("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    [JsonPropertyName("type")]
    public string Type { get => "package";}

    /// <summary>
    /// Null when Qty is null or when Order is not attached.
    /// </summary>
    [JsonIgnore]
    public double? Total { get=>Qty * Order?.Price; }

    /// <summary>
    /// Requires Customer to be attached; reading it throws NullReferenceException when Customer is
    /// null.
    /// </summary>
    [JsonIgnore]
    public string CustomerName => Customer.CustomerName;

    /// <summary>
    /// Requires Order to be attached; returns an empty string when the order has no Market.
    /// </summary>
    [JsonIgnore]
    public string Market { 
        get {
            if(Order.Market is null){
                return "";
            }    

            return Order.Market.Name;
        }
    }

    /// <summary>
    /// Null when Order is missing, but throws if Order is present without Product, since ?. guards
    /// only Order. Size, Unit and ProductCode follow the same rule.
    /// </summary>
    [JsonIgnore]
    public string? ProdctName => Order?.Product.Name;

    [JsonIgnore]
    public string? Size => Order?.Product.SizeName;

    [JsonIgnore]
    public string? Unit => Order?.Product.UnitName;

    [JsonIgnore]
    public string? ProductCode => Order?.Product.Code;

    /// <summary>
    /// Not serialized: BatchQtyAvailable, Price and PackageProductCode hold in-memory values only,
    /// starting at 0, 0 and null.
    /// </summary>
    [JsonIgnore]
    public int BatchQtyAvailable { get; set; } = 0;

    [JsonIgnore]
    public double Price { get; set; } = 0;

    [JsonIgnore]
    public string? PackageProductCode { get; set; }

    public String ToJson() {
        return JsonSerializer.Serialize(this);
    }
}
