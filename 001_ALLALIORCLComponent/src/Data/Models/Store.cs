/*
 * Describes a store and whether it is primary; with no attributes, JSON uses the property names as
 * keys.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Store
    {
        public string StoreNo { get; set; }
        public string StoreName { get; set; }
        public bool IsPrimary { get; set; }
    }
}
