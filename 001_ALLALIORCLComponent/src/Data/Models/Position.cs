/*
 * Models a named position document, which ToJson serializes with the attribute keys plus the
 * fixed, write-only type "position".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Position
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        [JsonPropertyName("positionName")]
        public string PositionName { get; set; }

        [JsonPropertyName("type")]
        public string Type => "position";
        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
