/*
 * Holds one coupon record as a data contract; each property is a [DataMember] wrapper over its own
 * backing field with no checks or derived values, so serialization sends exactly what was
 * assigned.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace ALROREN.Park.Order
{
	/// <summary>
	/// 实体类CouponInfoModel。(属性说明自动提取数据库字段的描述信息)
	/// </summary>
    [DataContract]
	public class CouponInfoModel 
	{

        private Int32 _ID;
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public Int32 ID
        {
            get { return _ID; }
            set { _ID=value; }
        }
		
		private String _CouponNumber;
        /// <summary>
        /// 优惠券号
        /// </summary>
        [DataMember]
        public String CouponNumber
        {
            get { return _CouponNumber; }
            set { _CouponNumber=value; }
        }
		
		/// <summary>
		/// CouponType is a free int; only the value 1 is described, and nothing here rejects
		/// others.
		/// </summary>
		private Int32 _CouponType;
        /// <summary>
        /// 优惠券规则 1 自己发放的二维码优惠券
        /// </summary>
        [DataMember]
        public Int32 CouponType
        {
            get { return _CouponType; }
            set { _CouponType=value; }
        }
		
		/// <summary>
		/// Used, UsedTime and UsageCount are independent fields; this class does not keep them
		/// consistent, so callers must update them together.
		/// </summary>
		private Boolean _Used;
        /// <summary>
        /// 是否使用
        /// </summary>
        [DataMember]
        public Boolean Used
        {
            get { return _Used; }
            set { _Used=value; }
        }
		
		/// <summary>
		/// UsedTime, ExpiryDate and ImportDate are non-nullable, so an unset date reads as
		/// DateTime.MinValue, and a comparison with the current time would treat an unset
		/// ExpiryDate as already past.
		/// </summary>
		private DateTime _UsedTime;
        /// <summary>
        /// 使用时间
        /// </summary>
        [DataMember]
        public DateTime UsedTime
        {
            get { return _UsedTime; }
            set { _UsedTime=value; }
        }
		
		private DateTime _ExpiryDate;
        /// <summary>
        /// 过期日
        /// </summary>
        [DataMember]
        public DateTime ExpiryDate
        {
            get { return _ExpiryDate; }
            set { _ExpiryDate=value; }
        }
		
		private Int32 _BusinessId;
        /// <summary>
        /// 二维码对应的优惠规则
        /// </summary>
        [DataMember]
        public Int32 BusinessId
        {
            get { return _BusinessId; }
            set { _BusinessId=value; }
        }
		
		private String _MemoStr;
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public String MemoStr
        {
            get { return _MemoStr; }
            set { _MemoStr=value; }
        }
		
		private DateTime _ImportDate;
        /// <summary>
        /// 导入日期
        /// </summary>
        [DataMember]
        public DateTime ImportDate
        {
            get { return _ImportDate; }
            set { _ImportDate=value; }
        }
		
		private Int32 _UsageCount;
        /// <summary>
        /// 使用次数
        /// </summary>
        [DataMember]
        public Int32 UsageCount
        {
            get { return _UsageCount; }
            set { _UsageCount=value; }
        }

        /// <summary>
        /// Status records issuing while Used records redemption; both are stored without any
        /// cross-check between them.
        /// </summary>
        private Int32 _Status;
        /// <summary>
        /// 优惠券状态0、未发放 1、已发放
        /// </summary>
        [DataMember]
        public Int32 Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
	}
}
