/*
 * Lists six status strings in a static, settable list that every caller shares, so an edit made
 * anywhere is seen everywhere.
 */
using System.Collections.Generic;

namespace ALLALIO.RCLComponent.Data.Constants
{
    public static class ProcessStatus
    {
        public static List<string> Statues { get; set; } = new List<string> {"Draft","Confirmed","Closed", "OnHold","Void","Pending Approval"};
    }
}
