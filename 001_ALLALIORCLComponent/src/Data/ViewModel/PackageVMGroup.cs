/*
 * Groups the PackageVM rows for one product of an order, with the product, customer and market
 * details stated once. TotalQtyPacked is a plain value set by whoever builds the group and is not
 * summed from PackageVMs here.
 */
using System.Collections.Generic;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class PackageVMGroup
    {
        public string ProductCode { get; set; }

        public string OrderNo { get; set; }

        public string ProductName { get; set; }

        public string Brand { get; set; }

        public string? ImageUrl { get; set; }

        public string Size { get; set; }

        public string Unit { get; set; }

        public double TotalQtyPacked { get; set; }

        public string Status { get; set; }

        public string Remarks { get; set; }

        public string CustomerNo { get; set; }

        public string CustomerName { get; set; }

        public string Market { get; set; }

        public string Country { get; set; }

        public List<PackageVM> PackageVMs { get; set; }
    }
}
