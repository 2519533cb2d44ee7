/*
 * Shipment of one order that lists its packages as strings in Packages and records customer,
 * carrier, remarks, status and an optional notification flag. PackageGroupVM reads ShipmentDate
 * and Carrier from this model for display.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ShipmentVM
    {
        [Required]
        public string ShipmentNo { get; set; }

        [Required]
        public DateTimeOffset ShipmentDate { get; set; }

        [Required]
        public string[] Packages { get; set; }

        [Required]
        public string OrderNo { get; set; }

        public string CustomerNo { get; set; }

        public string Carrier { get; set; }

        public string Remarks { get; set; }

        public string Status { get; set; }

        public bool? SendNotification {  get; set; }

        public string? CreatedBy { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTimeOffset? UpdatedDate { get; set; }
    }
}
