/*
 * Models a product return that references its order and employee by id. The loaded Order and
 * Employee objects are embedded under "orderData" and "employeeData" only when present. It records
 * returned and received quantities with two status strings. Its JsonIgnore helpers read through
 * the embedded objects to give an employee name and the order product's unit, and ToJson writes it
 * with default options plus the write-only type "return".
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Return
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        [JsonPropertyName("rmaNo")]
        public string? RMANo { get; set; }

        [JsonPropertyName("returnDate")]
        public DateTimeOffset ReturnDate { get; set; }

        [JsonPropertyName("orderData")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Order Order { get; set; }

        /// <summary>
        /// Holds the order's id, while OrderNo below keeps its number as a separate string; nothing
        /// in this model keeps either in step with Order.
        /// </summary>
        [JsonPropertyName("order")]
        public string OrderId { get; set; }

        [JsonPropertyName("orderNo")]
        public string OrderNo { get; set; }

        [JsonPropertyName("batchNo")]
        public string? BatchNo { get; set; }

        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        /// <summary>
        /// Returned quantity is kept apart from QtyReceived so the two can differ, for example 5
        /// returned with 3 received.
        /// </summary>
        [JsonPropertyName("qtyReturn")]
        public int QtyReturn { get; set; }

        /// <summary>
        /// The JSON key is spelled "qtyRecieved", and documents must use that spelling for this
        /// value to load.
        /// </summary>
        [JsonPropertyName("qtyRecieved")]
        public int QtyReceived { get; set; }

        [JsonPropertyName("remarks")]
        public string? Remarks { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        /// <summary>
        /// Receive state is tracked in its own string beside Status.
        /// </summary>
        [JsonPropertyName("receiveStatus")]
        public string ReceiveStatus { get; set; }

        [JsonPropertyName("employeeData")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Employee Employee { get; set; }

        [JsonPropertyName("employee")]
        public string EmployeeNo { get; set; }

        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }

        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }
        [JsonPropertyName("type")]
        public string Type => "return";

        #region JSON Ignore Property
        /// <summary>
        /// Requires Employee to be loaded, since there is no empty-string fallback like the one
        /// UnitName has.
        /// </summary>
        [JsonIgnore]
        public string EmployeeName => Employee.EmployeeName;

        /// <summary>
        /// Only a missing order is guarded; a missing product still throws, a missing unit gives null.
        /// </summary>
        [JsonIgnore]
        public string UnitName => Order == null ? "" : Order.Product.UnitName;
        #endregion
        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
