/*
 * Location sample for a sales rep, holding coordinates and an update time, with the rep optionally
 * embedded to supply display names.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

public class GeoTracking{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    /// <summary>
    /// The embedded rep is written under "employee", while its id goes under "salesRep".
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("employee")]
    public Employee? SalesRep { get; set; }

    [JsonPropertyName("salesRep")]
    public string? SalesRepId { get; set; }

    [JsonPropertyName("updatedDate")]
    public DateTimeOffset UpdatedDate { get; set; }

    [JsonPropertyName("owner_id")]
    public string? UserId { get; set; }

    /// <summary>
    /// Coordinates start at -1 until a position is assigned.
    /// </summary>
    [JsonPropertyName("latitude")]
    public double Latitude { get; set; } = -1;

    [JsonPropertyName("longitude")]
    public double Longitude { get; set; } = -1;

    [JsonPropertyName("type")]
    public string Type { get => "geoTracking"; }

    /// <summary>
    /// Returns an empty string when no rep is attached, so display code gets no null from a missing
    /// rep.
    /// </summary>
    [JsonIgnore]
    public string? SalesRepName{
        get {
            if(SalesRep is null){
                return "";
            }
            
            return SalesRep.EmployeeName;
        }
    }

    [JsonIgnore]
    public string? CodeName{
        get {
            if(SalesRep is null){
                return "";
            }
            
            return SalesRep.CodeName;
        }
    }

    public String ToJson() {
        return JsonSerializer.Serialize(this);
    }
}
