/*
 * Summary row for one shipment, holding the included Package entities from the Models namespace
 * together with customer name, order, carrier and status.
 */
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ShippingGroupVM
    {
        public string ShipmentNo { get; set; }

        public DateTimeOffset ShipmentDate { get; set; }

        public IList<ALLALIO.RCLComponent.Data.Models.Package> Packages { get; set; }

        public string CustomerName { get; set; }

        public string OrderNo { get; set; }

        public string Carrier { get; set; }

        public string Status { get; set; }

    }
}
