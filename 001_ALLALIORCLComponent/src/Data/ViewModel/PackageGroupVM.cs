/*
 * Summary row for a packing slip, with order, customer, package count and total, and with the date
 * and carrier of the linked ShipmentVM shown as text.
 */
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class PackageGroupVM
    {
        public string? PackageSlip { get; set; }

        public string OrderNo { get; set; }

        public string CustomerName { get; set; }

        public string SalesRep { get; set; }

        public DateTimeOffset PackageDate { get; set; }

        public string Status { get; set; }

        public ShipmentVM ShipmentVM { get; set; }

        public int? PackageCount { get; set; }

        /// <summary>
        /// With no ShipmentVM both shipment fields return empty text. Otherwise the date uses the
        /// pattern dd MMM yyyy, which gives a two-digit day, an abbreviated month name in the
        /// current culture and a four-digit year.
        /// </summary>
        public string ShipmentDate { get { return ShipmentVM == null ? "" : ShipmentVM.ShipmentDate.ToString("dd MMM yyyy"); } }

        public string Carrier { get { return ShipmentVM == null ? "" : ShipmentVM.Carrier; } }

        public double? Total { get; set; }

        public string Unit { get; set; }
    }
}
