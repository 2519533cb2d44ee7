namespace ALLALIO.RCLComponent.Data.ViewModel
{
    /// <summary>
    /// One customer's line in the customer orders report.
    /// </summary>
    public class CustomerOrdersVM
    {
        public string CustomerName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Status { get; set; }
        public int OrderCount { get; set; }
        public int ProductCount { get; set; }
        public double? Total { get; set; }
    }
}
