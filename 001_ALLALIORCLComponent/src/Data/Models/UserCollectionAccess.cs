/*
 * Carries a user's name, password, email, disabled flag and lists of admin channels and roles. Its
 * property names match their JSON keys exactly. It has no ToJson, so callers serialize it
 * themselves.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class UserCollectionAccess
    {
        [JsonPropertyName("name")]
        public string name { get; set; }

        [JsonPropertyName("password")]
        public string password { get; set; }

        [JsonPropertyName("admin_channels")]
        public List<string> admin_channels { get; set; }

        [JsonPropertyName("email")]
        public string email { get; set; }

        [JsonPropertyName("disabled")]
        public bool disabled { get; set; }

        [JsonPropertyName("admin_roles")]
        public List<string> admin_roles { get; set; }
    }
}
