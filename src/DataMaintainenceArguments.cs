using System;
using System.Collections.Generic;

namespace IxdaRex.DataMaintainer
{
    /// <summary>
    /// Bound from the command line; values stay null when an option is not given, and Actions
    /// stays empty.
    /// </summary>
    public class DataMaintainenceArguments
    {
        public List<MaintainenceAction> Actions { get; set; } = new List<MaintainenceAction>();
        public string File { get; set; }
        public DateTime? DeleteBeforeDate { get; set; }
        /// <summary>
        /// A fractional day count is accepted, for example 1.5.
        /// </summary>
        public double? DeleteDaysOld { get; set; }
    }
}
