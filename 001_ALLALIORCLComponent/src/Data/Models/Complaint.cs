/*
 * Models a complaint as a JSON document whose field names differ from the property names where
 * mapped, with a fixed "complaint" type tag; ToJson serializes every property, null ones included,
 * with System.Text.Json.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Complaint
    {
        /// <summary>
        /// ComplaintNo is stored as the document's id field.
        /// </summary>
        [JsonPropertyName("id")]
        public string ComplaintNo { get; set; }

        [JsonPropertyName("complaintDate")]
        public DateTimeOffset ComplaintDate { get; set; }

        [JsonPropertyName("reason")]
        public string? Reason { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        /// <summary>
        /// CreatedBy is read and written under the owner_id field name.
        /// </summary>
        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }

        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedDate, so a never-updated complaint can serialize null here.
        /// </summary>
        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }

        [JsonPropertyName("complaintType")]
        public string? ComplaintType { get; set; }

        [JsonPropertyName("complaintName")]
        public string? ComplaintName { get; set; }

        [JsonPropertyName("resolution")]
        public string? Resolution { get; set; }

        [JsonPropertyName("type")]
        public string Type
        {
            get { return "complaint"; }
        }

        public string ToJson()
        {
            return JsonSerializer.Serialize(this);
        }
    }
}
