using System;
using System.Runtime.Serialization;
using TordeNia.Common.Data;

namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// Filter for monthly payment records; the DateTime bounds are non-nullable, so an unset bound
    /// is DateTime.MinValue rather than absent.
    /// </summary>
    [DataContract]
    public class MonthlyPaymentConditionModel : MonthlyPaymentBase
    {
        /// <summary>
        /// 上传时间进行过期缴费记录查询的开始值
        /// </summary>
        [DataMember]
        public DateTime SyncTime { get; set; }
        /// <summary>
        /// 缴费记录缴费日期进行过滤的开始值
        /// </summary>
        [DataMember]
        public DateTime PayDateStart { get; set; }
        /// <summary>
        /// 缴费记录缴费日期进行过滤的结束值
        /// </summary>
        [DataMember]
        public DateTime PayDateEnd { get; set; }
        /// <summary>
        /// 缴费记录本次缴费到期日期进行过滤的开始值
        /// </summary>
        [DataMember]
        public DateTime CurExpiryStart { get; set; }
        /// <summary>
        /// 缴费记录本次缴费到期日期进行过滤的结束值
        /// </summary>
        [DataMember]
        public DateTime CurExpiryEnd { get; set; }
        /// <summary>
        /// 缴费记录上次缴费到期日期进行过滤的开始值
        /// </summary>
        [DataMember]
        public DateTime PreExpiryStart { get; set; }
        /// <summary>
        /// 缴费记录上次缴费到期日期进行过滤的结束值
        /// </summary>
        [DataMember]
        public DateTime PreExpiryEnd { get; set; }
        /// <summary>
        /// 交费人编号全匹配查询
        /// </summary>
        [DataMember]
        public string PayerPerNo { get; set; }
        /// <summary>
        /// 卡编码全匹配查询
        /// </summary>
        [DataMember]
        public string CardCode { get; set; }
        /// <summary>
        /// 获取缴费排在前面的记录（在排好序之后的记录集上进行调用）
        /// </summary>
        [DataMember]
        public int? TopCount { get; set; }
        /// <summary>
        /// 获取缴费几天之内的记录（以缴费日期为依据）
        /// </summary>
        [DataMember]
        public int? LastDays { get; set; }
        /// <summary>
        /// 上传状态
        /// </summary>
        [DataMember]
        public int? UploadStatus { get; set; }
    }

}
