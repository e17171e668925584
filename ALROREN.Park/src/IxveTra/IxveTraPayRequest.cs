using ALROREN.Center.Comm;
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.IxveTra
{
    /// <summary>
    /// 产业园支付请求
    /// </summary>
    [DataContract]
    public class IxveTraPayRequest
    {
        /// <summary>
        /// 必选
        /// 产业园应用ID
        /// </summary>
        [DataMember(Name = "appId")]
        public string AppId { get; set; }

        /// <summary>
        /// 必选
        /// </summary>
        [DataMember(Name = "key")]
        public string Key { get; set; }

        /// <summary>
        /// 必选
        /// </summary>
        [DataMember(Name = "parkId")]
        public int ParkId { get; set; }

        /// <summary>
        /// 必选
        /// 整型毫秒时间戳
        /// </summary>
        [DataMember(Name = "ts")]
        public string Ts { get; set; }

        /// <summary>
        /// 可选
        /// 保留，可用作签到等请求追踪
        /// </summary>
        [DataMember(Name = "reqId")]
        public string ReqId { get; set; }

        /// <summary>
        /// 必选
        /// 车牌 10086 带汉字 10086粤Z
        /// </summary>
        [DataMember(Name = "plateNo")]
        public string PlateNo { get; set; }

        /// <summary>
        /// 必选   停车记录ID
        /// </summary>
        [DataMember(Name = "orderNo")]
        public string OrderNo { get; set; }

        /// <summary>
        /// 必选 支付金额 单位为分
        /// </summary>
        [DataMember(Name = "money")]
        public int Money { get; set; }

        /// <summary>
        /// 可选  入场时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        [DataMember(Name = "entryTime")]
        public string EntryTime { get; set; }

        /// <summary>
        /// 可选  入场时长，单位为分钟
        /// </summary>
        [DataMember(Name = "elapsedTime")]
        public int ElapsedTime { get; set; }

        /// <summary>
        /// 可选
        /// 车牌颜色，"黄色,蓝色,黑色,白色"
        /// </summary>
        [DataMember(Name = "plateColor")]
        public string PlateColor { get; set; }


        /// <summary>
        /// AppId, ParkId and Ts are filled here from config and the clock. Ts is in milliseconds
        /// and fixed at construction, not at send time. Key, PlateNo, OrderNo and Money (in fen, so
        /// 1500 is 15 yuan) must still be set by the caller.
        /// </summary>
        public IxveTraPayRequest()
        {
            this.AppId = Convert.ToString(IxveTraConfig.AppId);
            this.ParkId = IxveTraConfig.ParkId;
            this.Ts = Convert.ToString(DateUtil.DateTimeToLongTimeStamp(DateTime.Now));
        }
    }
}
