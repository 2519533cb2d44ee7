/*
 * Stock report row for a product on a date. An attached InventoryAdjustment, when present,
 * overrides the row's quantity, price and date.
 */
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class StockReportByDateVM
    {
        public DateTimeOffset StockDate { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public string Size { get; set; }

        public int Qty { get; set; }

        public double? Price { get; set; }

        public InventoryAdjustment? InventoryAdjustment { get; set; }

        /// <summary>
        /// Each derived value takes the adjustment's figure first and falls back to the row's own
        /// field. Without an adjustment, Price must have a value because Price.Value is read.
        /// TotalValue is UnitPrice times NewQty, so 2.0 and 5 give 10.0.
        /// </summary>
        public int QtyAvailable { get { return InventoryAdjustment?.QtyAvailable??Qty; } }

        public int NewQty { get { return InventoryAdjustment?.NewQty ?? Qty; } }

        public double UnitPrice { get { return InventoryAdjustment?.Price ?? Price.Value; } }

        public double TotalValue { get { return UnitPrice * NewQty; } }

        public DateTimeOffset DateUpdated { get { return InventoryAdjustment?.AdjustmentDate ?? StockDate; } }

    }
}
