/*
 * Summary row for one order that groups customer, market, total, discount, dates, sales rep and
 * the order, payment and approval statuses. It declares no validation attributes, so validating
 * the model checks nothing here.
 */
using ALLALIO.RCLComponent.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class OrderGroupVM
    {
        public string? OrderNo { get; set; }

        public string CustomerName { get; set; }

        public string? Market { get; set; }

        public double? TotalAmount { get; set; }

        public string Status { get; set; }

        public DateTimeOffset OrderDate { get; set; }

        public DateTimeOffset ModifiedDate { get; set; }

        public string? PaymentStatus { get; set; }

        public string? SalesRep { get; set; }

        public double? Discount { get; set; }

        public string? ApprovalStatus { get; set; }

        public string? CreatedBy { get; set; }
    }
}
