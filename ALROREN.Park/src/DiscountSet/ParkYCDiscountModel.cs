/*
 * Carries one discount record for a license plate as a data contract: every property is a
 * [DataMember] wrapper over its own backing field, with no validation or logic, so values pass
 * through exactly as set. The DateTime fields are not nullable, so an unset start, end, use,
 * creation or change time reads as DateTime.MinValue rather than null.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.DiscountSet
{
	/// <summary>
	/// 实体类ParkYCDiscountModel。(属性说明自动提取数据库字段的描述信息)
	/// </summary>
    [DataContract]
	public class ParkYCDiscountModel :ResultData
	{

        /// <summary>
        /// AutoID defaults to 0 until assigned; this class never generates it.
        /// </summary>
        private Int32 _AutoID;
        /// <summary>
        /// AutoID
        /// </summary>
        [DataMember]
        public Int32 AutoID
        {
            get { return _AutoID; }
            set { _AutoID=value; }
        }
		
		private String _LicensePlate;
        /// <summary>
        /// 车牌号
        /// </summary>
        [DataMember]
        public String LicensePlate
        {
            get { return _LicensePlate; }
            set { _LicensePlate=value; }
        }
		
		private DateTime _StartTime;
        /// <summary>
        /// 起始时间
        /// </summary>
        [DataMember]
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime=value; }
        }
		
		private DateTime _EndTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime=value; }
        }
		
		private Int32 _BusinessID;
        /// <summary>
        /// 业务编号
        /// </summary>
        [DataMember]
        public Int32 BusinessID
        {
            get { return _BusinessID; }
            set { _BusinessID=value; }
        }
		
		private Int32 _DiscountID;
        /// <summary>
        /// 优惠编号
        /// </summary>
        [DataMember]
        public Int32 DiscountID
        {
            get { return _DiscountID; }
            set { _DiscountID=value; }
        }
		
		/// <summary>
		/// Status is an int, so values other than the two the comment names can still be stored;
		/// nothing here limits it.
		/// </summary>
		private Int32 _Status;
        /// <summary>
        /// 状态0:可使用，1已使用
        /// </summary>
        [DataMember]
        public Int32 Status
        {
            get { return _Status; }
            set { _Status=value; }
        }
		
		/// <summary>
		/// UsedTime has no link to Status in this class; setting one does not change the other.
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
		
		/// <summary>
		/// InOutID and the other Int32 id fields default to 0 when not set.
		/// </summary>
		private Int32 _InOutID;
        /// <summary>
        /// 出口编号
        /// </summary>
        [DataMember]
        public Int32 InOutID
        {
            get { return _InOutID; }
            set { _InOutID=value; }
        }
		
		private Int32 _COperID;
        /// <summary>
        /// 创建者
        /// </summary>
        [DataMember]
        public Int32 COperID
        {
            get { return _COperID; }
            set { _COperID=value; }
        }
		
		private DateTime _CDateTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CDateTime
        {
            get { return _CDateTime; }
            set { _CDateTime=value; }
        }
		
		private Boolean _OnlyOne;
        /// <summary>
        /// 是否至出口一行
        /// </summary>
        [DataMember]
        public Boolean OnlyOne
        {
            get { return _OnlyOne; }
            set { _OnlyOne=value; }
        }
		
		private Int32 _MOperID;
        /// <summary>
        /// 修改者
        /// </summary>
        [DataMember]
        public Int32 MOperID
        {
            get { return _MOperID; }
            set { _MOperID=value; }
        }
		
		private DateTime _MDateTime;
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime MDateTime
        {
            get { return _MDateTime; }
            set { _MDateTime=value; }
        }
		
		/// <summary>
		/// UploadStatus is a boolean, so the 0 and 1 in its comment correspond to false and true on
		/// this side.
		/// </summary>
		private Boolean _UploadStatus;
        /// <summary>
        /// 是否上传0否1是
        /// </summary>
        [DataMember]
        public Boolean UploadStatus
        {
            get { return _UploadStatus; }
            set { _UploadStatus=value; }
        }
		
		private String _Comment;
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public String Comment
        {
            get { return _Comment; }
            set { _Comment=value; }
        }
		
		/// <summary>
		/// Name and Mobile carry no description comment but are serialized like the other members,
		/// and both default to null.
		/// </summary>
		private String _Name;
        [DataMember]
        public String Name
        {
            get { return _Name; }
            set { _Name=value; }
        }
		
		private String _Mobile;
        [DataMember]
        public String Mobile
        {
            get { return _Mobile; }
            set { _Mobile=value; }
        }
		
	}
}
