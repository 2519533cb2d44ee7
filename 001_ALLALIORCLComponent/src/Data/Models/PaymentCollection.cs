/*
 * Models a payment collection that links a customer and an employee both by number and,
 * optionally, by embedded object. The number keys ("customer", "employee") are always written. The
 * embedded "customerData" and "employeeData" objects are written only when loaded, so a collection
 * saved without them stores just the references. The name helpers read through the embedded
 * objects and are never serialized.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class PaymentCollection
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        [JsonPropertyName("collectionDate")]
        public DateTimeOffset CollectionDate { get; set; }

        [JsonPropertyName("customerData")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Customer Customer { get; set; }


        /// <summary>
        /// The customer number is kept under the plain "customer" key, while the object itself goes
        /// under "customerData".
        /// </summary>
        [JsonPropertyName("customer")]
        public string CustomerNo { get; set; }

        [JsonPropertyName("amountReceived")]
        public double AmountReceived { get; set; }

        [JsonPropertyName("receiptNo")]
        public string? ReceiptNo { get; set; }

        [JsonPropertyName("remarks")]
        public string? Remarks { get; set; }

        [JsonPropertyName("owner_id")]
        public string? CreatedBy { get; set; }

        [JsonPropertyName("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        [JsonPropertyName("updatedDate")]
        public DateTimeOffset? UpdatedDate { get; set; }

        [JsonPropertyName("employeeData")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Employee Employee { get; set; }

        [JsonPropertyName("employee")]
        public string EmployeeNo { get; set; }

        [JsonPropertyName("paymentMode")]
        public string PaymentMode { get; set; }

        /// <summary>
        /// Get-only, so it is written as "paymentCollection" and ignored on read.
        /// </summary>
        [JsonPropertyName("type")]
        public string Type => "paymentCollection";

        #region JSON Ignore Property
        /// <summary>
        /// Needs Customer to be set, because unlike EmployeeName below it has no fallback for a
        /// missing customer.
        /// </summary>
        [JsonIgnore]
        public string CustomerName => Customer.CustomerName;

        /// <summary>
        /// Returns "" when no employee was loaded.
        /// </summary>
        [JsonIgnore]
        public string EmployeeName => Employee == null ? "" : Employee.EmployeeName;
        #endregion

        public string ToJson() => JsonSerializer.Serialize(this);
    }
}
