using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// Base data contract shared by vehicle exit records and their search filters.
    /// CarOutConditionModel adds the search fields on top of these identifying fields. The members
    /// are marked DataMember, so they travel through WCF. Renaming or removing one changes the wire
    /// contract for every client that shares it. The nullable filters in the derived class
    /// (TopCount, LastDaysOut, Uploaded, MaxPicUploadStatus) let a caller leave a criterion unset
    /// without sending zero. The DateTime and int members here are not nullable, so they always
    /// carry a value, which is the type default when the caller does not set one.
    /// </summary>
    [DataContract]
    public class CarOutBase
    {
        /// <summary>
        /// 入场序列号
        /// </summary>
        [DataMember]
        public long InSeqNo { get; set; }
        /// <summary>
        /// 出场序列号
        /// </summary>
        [DataMember]
        public long OutSeqNo { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        [DataMember]
        public string CardNo { get; set; }
        /// <summary>
        /// 卡类型项号
        /// </summary>
        [DataMember]
        public string CardTypeItemId { get; set; }
        /// <summary>
        /// 卡片ID
        /// </summary>
        [DataMember]
        public string CardItemId { get; set; }
        /// <summary>
        /// 卡片材质Id
        /// </summary>
        [DataMember]
        public int CardMaterialID { get; set; }
        /// <summary>
        /// 车牌号码
        /// </summary>
        [DataMember]
        public string LicensePlate { get; set; }
        /// <summary>
        /// 分区ID
        /// </summary>
        [DataMember]
        public int AreaID { get; set; }
    }

    /// <summary>
    /// 车辆出场条件
    /// </summary>
    [DataContract]
    public class CarOutConditionModel : CarOutBase
    {
        /// <summary>
        /// 查询出场记录的时间
        /// </summary>
        [DataMember]
        public DateTime SyncTime { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [DataMember]
        public string UserNo { get; set; }
        /// <summary>
        /// 入场起始时间
        /// </summary>
        [DataMember]
        public DateTime InDateStart { get; set; }
        /// <summary>
        /// 入场结束时间
        /// </summary>
        [DataMember]
        public DateTime InDateEnd { get; set; }
        /// <summary>
        /// 出场起始时间
        /// </summary>
        [DataMember]
        public DateTime OutDateStart { get; set; }
        /// <summary>
        /// 出场结束时间
        /// </summary>
        [DataMember]
        public DateTime OutDateEnd { get; set; }
        /// <summary>
        /// 缴费类型
        /// </summary>
        [DataMember]
        public int PayType { get; set; }
        /// <summary>
        /// 支付卡卡号
        /// </summary>
        [DataMember]
        public string PayCardNo { get; set; }
        /// <summary>
        /// 票据号
        /// </summary>
        [DataMember]
        public string BillCode { get; set; }
        /// <summary>
        /// 发票号
        /// </summary>
        [DataMember]
        public string BillNo { get; set; }
        /// <summary>
        /// 收费员
        /// </summary>
        [DataMember]
        public int Charger { get; set; }
        /// <summary>
        /// 收费时间
        /// </summary>
        [DataMember]
        public DateTime ChargeDate { get; set; }
        /// <summary>
        /// 取出前几条记录
        /// </summary>
        [DataMember]
        public int? TopCount { get; set; }
        /// <summary>
        /// 距离今天几天内的出场记录
        /// </summary>
        [DataMember]
        public int? LastDaysOut { get; set; }
        /// <summary>
        /// 是否上传过图片： 0否， 1 是，
        /// </summary>
        [DataMember]
        public int? Uploaded { get; set; }
        /// <summary>
        /// 待上传图片的状态
        /// </summary>
        [DataMember]
        public int? MaxPicUploadStatus { get; set; }
    }
}
