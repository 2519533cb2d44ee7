using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// An employee assigned to promote products over a date range; fields as in BrandAmbassadorVM.
/// </summary>
public class BrandAmbassador
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    /// <summary>
    /// Employee number of the ambassador.
    /// </summary>
    [JsonPropertyName("ambassador")]
    public string EmployeeId { get; set; }

    [JsonPropertyName("products")]
    public IList<AmbassadorProduct> Products { get; set; }

    [JsonPropertyName("startDate")]
    public DateTimeOffset StartDate { get; set; }

    [JsonPropertyName("endDate")]
    public DateTimeOffset EndDate { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("employee")]
    public Employee? Employee { get; set; }

    [JsonPropertyName("type")]
    public string Type => "brandAmbassador";

    public string ToJson() => JsonSerializer.Serialize(this);
}
