/*
 * Models application settings as a JSON document: each property maps to a camelCase field, and the
 * read-only Type always yields "appConfig" so the document carries a fixed type tag. ToJson
 * serializes the whole object with System.Text.Json, including Type and any null-valued strings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public  class AppConfig
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        [JsonPropertyName("appUrl")]
        public string? AppUrl { get; set; }

        [JsonPropertyName("mapApi")]
        public string? MapApi { get; set; }

        [JsonPropertyName("smsClientId")]
        public string? SMSClientId { get; set; }

        [JsonPropertyName("smsClientSecret")]
        public string? SMSClientSecret { get; set; }

        [JsonPropertyName("smsSender")]
        public string? SMSSender { get; set; }

        [JsonPropertyName("supportEmail")]
        public string? SupportEmail { get; set; }

        [JsonPropertyName("type")]
        public string Type
        {
            get { return "appConfig"; }
        }

        public string ToJson()
        {
            return JsonSerializer.Serialize(this);
        }
    }
}
