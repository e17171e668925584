/*
 * Adds a StartDate range to the WorkStationBase fields as serializable query conditions; both
 * bounds are non-nullable, so an unset bound is DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using TordeNia.Common.Data;

namespace ALROREN.Park.WorkStation
{
    [DataContract]
    public class WorkStationConditionModel : WorkStationBase
    {
        /// <summary>
        /// 根据StartDate进行过滤的开始值
        /// </summary>
        [DataMember]
        public DateTime StartDateStart { get; set; }
        /// <summary>
        /// 根据StartDate进行过滤的结束值
        /// </summary>
        [DataMember]
        public DateTime StartDateEnd { get; set; }
    }

}
