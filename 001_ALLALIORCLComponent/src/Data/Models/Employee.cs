/*
 * Employee record mapped to camelCase JSON names, with EmployeeNo stored as the document id and
 * CreatedBy as owner_id. ToJson serializes the whole object with default options, including the
 * constant type tag and the computed EmployeeName.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

public class Employee
{
    /// <summary>
    /// The employee number doubles as the document id, so it is written and read under "id".
    /// </summary>
    [JsonPropertyName("id")]
    public string EmployeeNo { get; set; } = null!;

    [JsonPropertyName("firstName")]
    public string? FirstName { get; set; }

    [JsonPropertyName("lastName")]
    public string? LastName { get; set; }

    [JsonPropertyName("codeName")]
    public string? CodeName { get; set; }

    [JsonPropertyName("dateOfBirth")]
    public DateTimeOffset? DateOfBirth { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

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

    [JsonPropertyName("position")]
    public string? Position { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }

    /// <summary>
    /// Left out of serialized JSON whenever it is null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("customers")]
    public IQueryable<Customer> Customers { get; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("markets")]
    public IQueryable<Market> Markets { get; }

    [JsonPropertyName("owner_id")]
    public string? CreatedBy { get; set; }

    [JsonPropertyName("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonPropertyName("updatedBy")]
    public string? UpdatedBy { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset? UpdatedDate { get; set; }

    [JsonPropertyName("type")]
    public string Type { get => "employee"; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("positionName")] public string? PositionName { get; set; }

    /// <summary>
    /// Joins FirstName and LastName with one space and treats null as empty: "Ann" and "Lee" give
    /// "Ann Lee", while "Ann" and null give "Ann ". Join never returns null, so this is always
    /// written, under the name EmployeeName.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string EmployeeName => String.Join(' ', FirstName, LastName);

    public String ToJson() {
        return JsonSerializer.Serialize(this);
    }
}
