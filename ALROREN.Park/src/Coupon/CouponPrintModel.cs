using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Coupon
{
    /// <summary>
    /// 优惠券打印表
    /// </summary>
    [DataContract]
    public class CouponPrintModel
    {
        /// <summary>
        /// 主表ID
        /// </summary>
        [DataMember]
        public long MainID { get; set; }
        /// <summary>
        /// 优惠券业务ID
        /// </summary>
        [DataMember]
        public int BusinessID { get; set; }
        /// <summary>
        /// 优惠券类型ID
        /// </summary>
        [DataMember]
        public int DiscountID { get; set; }
        /// <summary>
        /// 打印间隔天数
        /// </summary>
        [DataMember]
        public int SpaceDay { get; set; }
        /// <summary>
        /// 每天打印最大张数
        /// </summary>
        [DataMember]
        public int EveryDayMaxNo { get; set; }
        /// <summary>
        /// 打印到什么时候
        /// </summary>
        [DataMember]
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// 优惠券打印总张数
        /// </summary>
        [DataMember]
        public int PrintTotalPage { get; set; }
        /// <summary>
        /// 打印时间
        /// </summary>
        [DataMember]
        public DateTime PrintDate { get; set; }
        /// <summary>
        /// 操作人员
        /// </summary>
        [DataMember]
        public int OperID { get; set; }
        /// <summary>
        /// 记录操作
        /// </summary>
        [DataMember]
        public int RecordType { get; set; }
    }
}
