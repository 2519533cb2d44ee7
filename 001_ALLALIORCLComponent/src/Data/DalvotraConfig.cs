using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data;

public class DalvotraConfig
{
  /// <summary>
  /// Gets or sets the CapellaConfig.
  /// </summary>
  [JsonPropertyName("CapellaConfig")]
  public CouchbaseAppConfig CapellaConfig { get; set; }
  public HubtelConfig HubtelConfig { get; set; }
  public EmailSettings EmailSettings { get; set; }
}
