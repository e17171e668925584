/*
 * Data contracts for car-exit detail queries and traffic figures. CarOutDetailConditionModel
 * extends the exit-detail model with entry and charge date ranges plus optional TopCount, LastDays
 * and Uploaded filters. TrafficModel carries the entry and exit counts for one StartTime to
 * EndTime interval.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    #region 中心查询条件

    [DataContract]
    public class CarOutDetailConditionModel : CarOutDetailModel
    {
        [DataMember]
        public DateTime InBeginDateTime { get; set; }
        [DataMember]
        public DateTime InEndDateTime { get; set; }
        [DataMember]
        public DateTime ChargeBeginDate { get; set; }
        [DataMember]
        public DateTime ChargeEndDate { get; set; }

        /// <summary>
        /// Nullable, so an unset filter stays distinct from zero; the DateTime ranges above are not
        /// nullable and default to DateTime.MinValue when unset.
        /// </summary>
        [DataMember]
        public int? TopCount { get; set; }

        [DataMember]
        public int? LastDays { get; set; }

        [DataMember]
        public int? Uploaded { get; set; }
    }

    #endregion

    #region 流量分析

    [Serializable]
    [DataContract(Name = "TrafficModel")]
    public class TrafficModel
    {
        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public int InNum { get; set; }

        [DataMember]
        public int OutNum { get; set; }

    }

    #endregion
}
