/*
 * Row of stock for a product held in one store, with code, name, size, category, unit, price,
 * quantity and amount. Amount is a stored value and is not computed from Price and Qty in this
 * class.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class InventoryVM
    {
        public string Code { get; set; }

        public string Name { get; set; }
   
        public string Size { get; set; }

        public string Category { get; set; }

        public string Uom { get; set; }

        public double? Price { get; set; }

        public string StoreNo { get; set; }

        public string StoreName { get; set; }

        public int? Qty { get; set; }

        public double? Amount { get; set; }
     
    }
}
