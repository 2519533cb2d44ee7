/*
 * Summary row for a return on an order, with return number, date, reason, total quantity returned,
 * status, receive status, employee and unit.
 */
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class ReturnGroupVM
    {
        public string? RMANo { get; set; }

        public DateTimeOffset ReturnDate { get; set; }

        public string OrderNo { get; set; }

        public string? Reason { get; set; }

        public int TotalQtyReturn { get; set; }

        public string Status { get; set; }

        public string? ReceiveStatus { get; set; }

        public string? EmployeeName { get; set; }

        public string? Unit { get; set; }
    }
}
