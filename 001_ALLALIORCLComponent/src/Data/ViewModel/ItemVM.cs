/*
 * Line of a product batch adjustment with product display fields, price and quantities, where
 * ProductCode, BatchNo and QtyAdjusted are required.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ItemVM
    {
        public string? Id { get; set; }

        [Required]
        public string ProductCode { get; set; }

        [Required]
        public string BatchNo { get; set; }


        public string ImageUrl { get; set; }

        public string ProductName { get; set; }

        public string Brand { get; set; }

        public string Size { get; set; }

        public string Unit { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// Total is recomputed on each read as QtyAdjusted times Price, so 3 at 1.5 gives 4.5.
        /// NewQty is set separately and is not derived.
        /// </summary>
        public double Total { get { return QtyAdjusted * Price; } }

        public int QtyAvailable { get; set; }
        
        [Required]
        public int QtyAdjusted { get; set; }

        public int NewQty { get; set; }
    }
}
