/*
 * Stock adjustment record for one product batch, storing available, adjusted and new quantities
 * with a reason and a status. The linked product and employee can travel as embedded objects under
 * productData and employeeData, while their keys are stored under product and employee.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

public class InventoryAdjustment{
    [JsonPropertyName("id")]
    public string? Id { get; set; }
    
    /// <summary>
    /// Not initialized; null! only suppresses the warning, so RefNo, Reason, BatchNo,
    /// ReferenceNumber and Status are null until they are assigned.
    /// </summary>
    [JsonPropertyName("refNo")]
    public string RefNo { get; set; } = null!;

    [JsonPropertyName("adjDate")]
    public DateTimeOffset AdjustmentDate { get; set; }

    [JsonPropertyName("reason")]
    public string Reason { get; set; } = null!;

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("productData")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Product? Product { get; set; }

    [JsonPropertyName("product")]
    public string? ProductCode { get; set; }

    [JsonPropertyName("batchNo")]
    public string BatchNo { get; set; } = null!;

    [JsonPropertyName("qtyAvailable")]
    public int QtyAvailable { get; set; }

    [JsonPropertyName("qtyAdjusted")]
    public int QtyAdjusted { get; set; }

    /// <summary>
    /// Stored as given; nothing here derives it from QtyAvailable and QtyAdjusted.
    /// </summary>
    [JsonPropertyName("newQty")]
    public int NewQty { get; set; }

    [JsonPropertyName("referenceNumber")]
    public string ReferenceNumber { get; set; } = null!;

    [JsonPropertyName("status")]
    public string Status { get; set; } = null!;

    [JsonPropertyName("price")]
    public double Price { get; set; }

    [JsonPropertyName("owner_id")]
    public string? CreatedBy { get; set; }

    [JsonPropertyName("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    [JsonPropertyName("employeeData")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Employee? Employee {get;set;} 

    [JsonPropertyName("employee")]
    public string? EmployeeNo {get;set;}

    /// <summary>
    /// Has no initializer, so it is null until assigned.
    /// </summary>
    [JsonPropertyName("adjustmentType")]
    public string AdjustmentType {get;set;}

    [JsonPropertyName("type")]
    public string Type { get => "inventoryAdjustment";}

    /// <summary>
    /// Null when Employee is not attached; it is ignored in JSON, so it is never stored.
    /// </summary>
    [JsonIgnore]
    public string? EmployeeName => Employee?.EmployeeName;

    public String ToJson() {
        return JsonSerializer.Serialize(this);
    }
}
