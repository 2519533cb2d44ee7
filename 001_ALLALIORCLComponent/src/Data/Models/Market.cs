using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Market document; fields as in MarketList.MarketModel.
/// </summary>
public class Market
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("region")]
    public string? Region { get; set; }

    [JsonPropertyName("country")]
    public string? Country { get; set; }

    /// <summary>
    /// Employee number of the sales rep.
    /// </summary>
    [JsonPropertyName("salesRep")]
    public string? SalesRepId { get; set; }

    /// <summary>
    /// Left out of the JSON when null, so saving an unjoined market writes no employee key.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("employee")]
    public Employee? Employee { get; set; }

    /// <summary>
    /// Null unless the employee was joined in.
    /// </summary>
    [JsonIgnore]
    public string? SalesRepName => Employee?.EmployeeName;

    [JsonPropertyName("type")]
    public string Type => "market";

    public string ToJson() => JsonSerializer.Serialize(this);
}
