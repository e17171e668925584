using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 硬件车辆交易过车信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class RallerenPreCarOutModel
    {
        /// <summary>
        /// 车牌
        /// </summary>
        [DataMember]
        public string Plate { get; set; }
        /// <summary>
        /// 车牌颜色
        /// </summary>
        [DataMember]
        public string Color { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        [DataMember]
        public string Timestamp { get; set; }
        /// <summary>
        /// 是否优惠出口
        /// </summary>
        [DataMember]
        public string Exit { get; set; }
    }
}
