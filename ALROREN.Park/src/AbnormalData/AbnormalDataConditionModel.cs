using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.AbnormalData
{
    /// <summary>
    /// 异常数据
    /// </summary>
    [DataContract]
    public class AbnormalDataConditionModel : AbnormalDataModel
    {
        /// <summary>
        /// 异常起始时间
        /// </summary>
        [DataMember(Name = "OccurBeginDate")]
        public DateTime OccurBeginDate { get; set; }

        /// <summary>
        /// 异常结束时间
        /// </summary>
        [DataMember(Name = "OccurEndDate")]
        public DateTime OccurEndDate{get;set;}

        /// <summary>
        /// 进出标志
        /// </summary>
        [DataMember(Name = "InOutFlag")]
        public int? InOutFlag { get; set; }

        /// <summary>
        /// Top条数
        /// </summary>
        [DataMember]
        public int? TopCount { get; set; }

        /// <summary>
        /// 最近天数
        /// </summary>
        [DataMember]
        public int? LastDays { get; set; }

        /// <summary>
        /// 异常数据上传状态（-1->全部，1->已上传,2->未上传）
        /// </summary>
        [DataMember]
        public int? UploadStatus { get; set; }

        /// <summary>
        /// 异常图片上传状态（-1->全部，1->已上传,2->未上传）
        /// </summary>
        [DataMember]
        public int? PicUploadStatus { get; set; }
    }
}
