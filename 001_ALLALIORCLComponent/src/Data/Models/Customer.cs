using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Customer document; the customer number is the document id. Fields as in CustomerVM.
/// </summary>
public class Customer
{
    /// <summary>
    /// The customer number is written under the JSON key id, not customerNo.
    /// </summary>
    [JsonPropertyName("id")]
    public string CustomerNo { get; set; }

    [JsonPropertyName("customerName")]
    public string? CustomerName { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("addressLine1")]
    public string? AddressLine1 { get; set; }

    [JsonPropertyName("addressLine2")]
    public string? AddressLine2 { get; set; }

    [JsonPropertyName("city")]
    public string? City { get; set; }

    [JsonPropertyName("region")]
    public string? Region { get; set; }

    [JsonPropertyName("country")]
    public string? Country { get; set; }

    /// <summary>
    /// Employee number of the sales rep.
    /// </summary>
    [JsonPropertyName("salesRep")]
    public string? SalesRep { get; set; }

    /// <summary>
    /// The creator is stored under owner_id, not createdBy.
    /// </summary>
    [JsonPropertyName("owner_id")]
    public string? CreatedBy { get; set; }

    [JsonPropertyName("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("creditLimit")]
    public double CreditLimit { get; set; }

    /// <summary>
    /// False when the key is missing from the stored JSON.
    /// </summary>
    [JsonPropertyName("releaseCreditLimit")]
    public bool ReleaseCreditLimit { get; set; }

    /// <summary>
    /// The sales rep's document, present only when a query joins it.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("employee")]
    public Employee? Employee { get; set; }

    /// <summary>
    /// Not serialized; null unless the employee document was joined in and has a name.
    /// </summary>
    [JsonIgnore]
    public string? SalesRepName => Employee?.EmployeeName;

    /// <summary>
    /// Get-only: written on every save, ignored when reading JSON.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type => "customer";

    public string ToJson() => JsonSerializer.Serialize(this);
}
