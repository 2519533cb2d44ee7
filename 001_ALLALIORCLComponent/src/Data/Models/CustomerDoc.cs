using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// A customer found by phone at sign-in (the server query names these three columns).
/// </summary>
public class CustomerDoc
{
    [JsonPropertyName("customerNo")]
    public string CustomerNo { get; set; }

    [JsonPropertyName("customerName")]
    public string? CustomerName { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }
}
