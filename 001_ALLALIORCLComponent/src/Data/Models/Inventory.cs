/*
 * Stock line for a product batch, holding quantities plus optional embedded product, brand,
 * category, size, unit and employee objects. The get-only helpers read straight through those
 * embedded objects for display and totals, so each helper needs its matching object attached.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

public class Inventory{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("productCode")]
    public string? ProductCode { get; set; }

    [JsonPropertyName("batchNo")]
    public string BatchNo { get; set; } = null!;

    [JsonPropertyName("product")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Product? Product { get; set; }

    [JsonPropertyName("productBrand")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ProductBrand? ProductBrand { get; set; }

    [JsonPropertyName("productCategory")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ProductCategory? ProductCategory { get; set; }

    [JsonPropertyName("productSize")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ProductSize? ProductSize { get; set; }

    [JsonPropertyName("productUom")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Uom? ProductUom { get; set; }

    [JsonPropertyName("qty")]
    public int? Qty { get; set; }

    [JsonPropertyName("qtyOnShelf")]
    public int? QtyOnShelf { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    [JsonPropertyName("employee")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]    
    public Employee? Employee {get;set;}

    [JsonPropertyName("type")]
    public string Type { get => "inventory";}

    /// <summary>
    /// Requires ProductBrand to be attached; reading it while ProductBrand is null throws
    /// NullReferenceException. Category, Size, ProductName and Price behave the same way with their
    /// own objects.
    /// </summary>
    [JsonIgnore]
    public string BrandName => ProductBrand.BrandName;

    [JsonIgnore]
    public string Category => ProductCategory.Name;

    [JsonIgnore]
    public string Size => ProductSize.Size;

    [JsonIgnore]
    public string ProductName => Product.Name;

    [JsonIgnore]
    public double? Price => Product.Price;

    /// <summary>
    /// Nullable multiply: the result is null when Qty or Price is null; otherwise Qty 3 at Price
    /// 2.5 gives 7.5.
    /// </summary>
    [JsonIgnore]
    public double? Total => Qty * Price;

    /// <summary>
    /// Null when no Employee is attached; it has no JsonIgnore, so it is also serialized as
    /// EmployeeName.
    /// </summary>
    public string? EmployeeName => Employee?.EmployeeName;

    public String ToJson() {
        return JsonSerializer.Serialize(this);
    }
}
