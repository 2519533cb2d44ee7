using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// An employee found by email at registration (the server query names these three columns).
/// </summary>
public class EmployeeDoc
{
    [JsonPropertyName("employeeNo")]
    public string EmployeeNo { get; set; }

    [JsonPropertyName("firstName")]
    public string? FirstName { get; set; }

    [JsonPropertyName("lastName")]
    public string? LastName { get; set; }

    [JsonIgnore]
    public string EmployeeName => String.Join(' ', FirstName, LastName);
}
