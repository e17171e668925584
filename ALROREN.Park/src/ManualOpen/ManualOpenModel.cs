using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.ManualOpen
{
    /// <summary>
    /// 人工开闸实体Model
    /// </summary>
    [DataContract]
    public class ManualOpenModel
    {
        /// <summary>
        /// 设备编号
        /// </summary>
        [DataMember]
        public string DeviceId { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        [DataMember]
        public string DeviceName { get; set; }
        /// <summary>
        /// 开闸动作自增序列
        /// </summary>
        [DataMember]
        public int AutoId { get; set; }
        /// <summary>
        /// 工作站编号
        /// </summary>
        [DataMember]
        public string WorkStationNo { get; set; }
        /// <summary>
        /// 工作站名称
        /// </summary>
        [DataMember]
        public string WorkStationName { get; set; }
        /// <summary>
        /// 车牌号码
        /// </summary>
        [DataMember]
        public string LicensePlate { get; set; }
        /// <summary>
        /// 车道入口道闸控制地址
        /// </summary>
        [DataMember]
        public int ControlAddr { get; set; }
        /// <summary>
        /// 发生时间
        /// </summary>
        [DataMember]
        public DateTime OccurDateTime { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        [DataMember]
        public string OperType { get; set; }
        /// <summary>
        /// 操作员编号
        /// </summary>
        [DataMember]
        public int OperID { get; set; }
        /// <summary>
        /// 入口照片(base64)
        /// </summary>
        [DataMember]
        public string Photo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }
        /// <summary>
        /// 控制机编号
        /// </summary>
        [DataMember]
        public string ControllerNo { get; set; }
        /// <summary>
        /// 控制机名称
        /// </summary>
        [DataMember]
        public string ControllerName { get; set; }
        /// <summary>
        /// 操作员姓名
        /// </summary>
        [DataMember]
        public string OperName { get; set; }
        /// <summary>
        /// 出口照片(base64)
        /// </summary>
        [DataMember]
        public string Photo_Out { get; set; }
        /// <summary>
        /// 进出标志位;0入;1出
        /// </summary>
        [DataMember]
        public int InOutFlag { get; set; }
    }
    /// <summary>
    /// 人工开闸条件查询模型
    /// </summary>
    [DataContract]
    public class ManualOpenConditionModel : ManualOpenModel
    {
        /// <summary>
        /// 发生日期开始时间
        /// </summary>
        [DataMember(Name = "OccurBeginDate")]
        public DateTime OccurBeginDate { get; set; }
        /// <summary>
        /// 发生日期结束时间
        /// </summary>
        [DataMember(Name = "OccurEndDate")]
        public DateTime OccurEndDate { get; set; }
        /// <summary>
        /// 进出标志
        /// </summary>
        [DataMember(Name = "InOutFlag")]
        public int? InOutFlag { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int? TopCount { get; set; }
        /// <summary>
        /// 最近天数
        /// </summary>
        [DataMember]
        public int? LastDays { get; set; }
        /// <summary>
        /// 上传状态;0未上传;1已上传
        /// </summary>
        [DataMember]
        public int? UploadStatus { get; set; }
        /// <summary>
        /// 上传状态;0未上传;1已上传
        /// </summary>
        [DataMember]
        public int? PicUploadStatus { get; set; }
    }
}
