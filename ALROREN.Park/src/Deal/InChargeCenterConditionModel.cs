/*
 * Query condition contract that extends InChargeCenterModel with a charge-date range and optional
 * TopCount, LastDays and Uploaded filters. Unset dates default to DateTime.MinValue, and unset
 * filters stay null.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Deal
{
    [DataContract]
    public class InChargeCenterConditionModel : InChargeCenterModel
    {
        [DataMember]
        public DateTime ChargeBeginDate { get; set; }
        [DataMember]
        public DateTime ChargeEndDate { get; set; }

        [DataMember]
        public int? TopCount { get; set; }

        [DataMember]
        public int? LastDays { get; set; }

        [DataMember]
        public int? Uploaded { get; set; }

    }
}
