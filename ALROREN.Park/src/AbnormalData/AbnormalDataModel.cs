using System.Runtime.Serialization;
using System;

namespace ALROREN.Park.AbnormalData
{
    /// <summary>
    /// 异常数据
    /// </summary>
    [DataContract]
    public class AbnormalDataModel
    {
        /// <summary>
        /// 设备编码(称重数据的设备编码)
        /// </summary>
        [DataMember(Name = "DeviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// 设备名称(称重数据的设备名称)
        /// </summary>
        [DataMember(Name = "DeviceName")]
        public string DeviceName { get; set; }
        /// <summary>
        /// 自增ID(称重数据的AutoId)
        /// </summary>
        [DataMember(Name = "AutoId")]
        public int AutoId { get; set; }
        /// <summary>
        /// 站点编号(称重数据的站点编号)
        /// </summary>
        [DataMember(Name = "WorkStationNo")]
        public string WorkStationNo { get; set; }

        /// <summary>
        /// 车牌(称重数据的车牌号)
        /// </summary>
        [DataMember]
        public string LicensePlate { get; set; }

        /// <summary>
        /// 设备控制器板卡地址(数据来源：称重采集到的称重数据结构中的）称重设备的控制器透传地址(板卡地址)
        /// </summary>
        [DataMember(Name = "ControlAddr")]
        public int ControlAddr { get; set; }

        /// <summary>
        /// 发生时间
        /// </summary>
        [DataMember(Name = "OccurDateTime")]
        public DateTime OccurDateTime { get; set; }

        /// <summary>
        /// 异常事件类型，建议编码：01：手动开闸；02：红外异常放行;03：车尾未到位;04：双轴速度过快;05：指定车速过快;06：收费员离岗超1小时;07：故障报修;08：自动落杆报警;09：远程开闸;10：车道监视异常;11：自动落杆报警（调用代码为:86个性化提出来的进出口无车自动落杆报警）
        /// </summary>
        [DataMember(Name = "AbnormalType")]
        public string AbnormalType { get; set; }

        /// <summary>
        /// 异常事件类型名称
        /// </summary>
        [DataMember(Name = "AbnormalTypeName")]
        public string AbnormalTypeName { get; set; }

        /// <summary>
        /// 操作员ID(车道工作机登录时的人员内码)
        /// </summary>
        [DataMember(Name = "OperID")]
        public int OperID { get; set; }

        /// <summary>
        /// 照片ZIP包路径(该车道工作机全天的图像抓拍数据统一压缩成一个文件上传到文件服务器对应的目录)
        /// </summary>
        [DataMember(Name = "Photo")]
        public string Photo { get; set; }

        /// <summary>
        /// 留言
        /// </summary>
        [DataMember(Name = "Remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 设备控制器编码(称重数据对应的登录的车道编码)
        /// </summary>
        [DataMember(Name = "ControllerNo")]
        public string ControllerNo { get; set; }

        /// <summary>
        /// 设备控制器名称(称重数据对应的登录的车道名称)
        /// </summary>
        [DataMember(Name = "ControllerName")]
        public string ControllerName { get; set; }

        /// <summary>
        /// 操作员名称
        /// </summary>
        [DataMember(Name = "OperName")]
        public string OperName { get; set; }

        /// <summary>
        /// 称重照片
        /// </summary>
        [DataMember(Name = "Photo2")]
        public string Photo2 { get; set; }

        /// <summary>
        /// 称重对应的流水类型(0：入场称重；1：出场称重）
        /// </summary>
        [DataMember(Name = "InOutFlag")]
        public int InOutFlag { get; set; }
    }
}
