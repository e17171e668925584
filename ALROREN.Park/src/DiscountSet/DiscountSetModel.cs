using System;
using System.Runtime.Serialization;

using TordeNia.Common.Data;

using tordenia.os.Util;

namespace ALROREN.Park.DiscountSet
{
    /// <summary>
    /// 优惠设置
    /// </summary>
    [DataContract]
    public class DiscountSetModel : ResultData
    {
        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public int AutoID { get; set; }

        /// <summary>
        /// 停车场编号
        /// </summary>
        [DataMember]
        public int BusinessID { get; set; }
        /// <summary>
        /// 优惠类型编号
        /// </summary>
        [DataMember]
        public int DiscountID { get; set; }
        /// <summary>
        /// 优惠类型名称
        /// </summary>
        [DataMember]
        public string DiscountName { get; set; }
        /// <summary>
        /// 处理方式
        /// </summary>
        [DataMember]
        public int PresentType { get; set; }
        /// <summary>
        /// 优惠比率
        /// </summary>
        [DataMember]
        public int DiscountRate { get; set; }
        /// <summary>
        /// 优惠最大值
        /// </summary>
        [DataMember]
        public int MaxValue { get; set; }
        /// <summary>
        /// 默认优惠类型
        /// </summary>
        [DataMember]
        public bool DefaultType { get; set; }
        /// <summary>
        /// 启用月租卡
        /// </summary>
        [DataMember]
        public bool Licensed { get; set; }
        /// <summary>
        /// 优惠证卡编号
        /// </summary>
        [DataMember]
        public string LicenseCardNo { get; set; }
        /// <summary>
        /// 发放优惠券
        /// </summary>
        [DataMember]
        public bool IssueCoupon { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [DataMember]
        public string CouponName { get; set; }
        /// <summary>
        /// 优惠开始时间
        /// </summary>
        [DataMember]
        public DateTime AlipayStartDate { get; set; }
        /// <summary>
        /// 优惠截止时间
        /// </summary>
        [DataMember]
        public DateTime AlipayEndDate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        public int CreateOperID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        [DataMember]
        public int UpdateOperID { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime UpdateDate { get; set; }
    }
}
