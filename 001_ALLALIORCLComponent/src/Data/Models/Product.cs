/*
 * Models a product that stores brand, size, category and unit as id strings. It can also carry the
 * matching objects embedded under "product…" keys, which are written only when set. Stock is held
 * in the nullable InventoryQty and exposed through Qty, which is never null. The JsonIgnore
 * helpers derive display names and stock value from the embedded objects and these numbers, and
 * ToJson writes the product with default serializer options.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Product
    {
        /// <summary>
        /// The product code serves as the document id.
        /// </summary>
        [JsonPropertyName("id")]
        public string? Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("brand")]
        public string BrandId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("productBrand")]
        public ProductBrand Brand { get; set; }

        [JsonPropertyName("size")]
        public string? SizeId { get; set; }

        [JsonPropertyName("productSize")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ProductSize Size { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("category")]
        public string? CategoryId { get; set; }

        [JsonPropertyName("productCategory")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ProductCategory Category { get; set; }

        /// <summary>
        /// Unit id under "unit", resolved to the embedded Uom whose Unit text feeds UnitName.
        /// </summary>
        [JsonPropertyName("unit")]
        public string UomId { get; set; }

        [JsonPropertyName("productUom")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Uom? Uom { get; set; }

        [JsonPropertyName("price")]
        public double? Price { get; set; }

        
        /// <summary>
        /// Omitted from the JSON when null, in which case Qty below still reports 0.
        /// </summary>
        [JsonPropertyName("inventoryQty")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? InventoryQty { get; set; }

        /// <summary>
        /// Get-only and serialized as "qty": with InventoryQty null this writes 0, with 12 it
        /// writes 12, and reading a document never sets it.
        /// </summary>
        [JsonPropertyName("qty")]
        public int? Qty => InventoryQty ?? 0;

        [JsonPropertyName("qtyOnSelf")]
        public int? QtyOnShelf { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        [JsonPropertyName("imageUrl")]
        public string ImageUrl { get; set; }

        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }

        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }

        [JsonIgnore]
        [JsonPropertyName("discounts")]
        public IList<ProductDiscount> Discounts { get; }


        /// <summary>
        /// Get-only, so it is written as "product" and skipped on read.
        /// </summary>
        [JsonPropertyName("type")]
        public string Type => "product";

        #region JSON Ignore Property
        /// <summary>
        /// These derived names are null when the embedded objects were not loaded, as for a
        /// product whose brand, category, unit or size is missing.
        /// </summary>
        [JsonIgnore]
        public string BrandName => Brand?.BrandName;

        [JsonIgnore]
        public string CategoryName => Category?.Name;

        [JsonIgnore]
        public string UnitName => Uom?.Unit;

        [JsonIgnore]
        public string SizeName => Size?.Size;

        /// <summary>
        /// Qty is never null, so this is null only when Price is; for example, Qty 4 and Price 2.5
        /// give 10.
        /// </summary>
        [JsonIgnore]
        public double? TotalValue => Qty * Price;
        #endregion
        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
