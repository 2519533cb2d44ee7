namespace ALLALIO.RCLComponent.Data.ViewModel
{
    /// <summary>
    /// One adjustment (all product lines under one reference number) in the adjustment list.
    /// </summary>
    public class InventoryAdjustmentGroupVM
    {
        public string RefNo { get; set; }
        public string ReferenceNo { get; set; }
        public DateTimeOffset AdjustmentDate { get; set; }
        public string Reason { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string AdjustmentType { get; set; }
        public string CreatedBy { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public int ProductCount { get; set; }
    }
}
