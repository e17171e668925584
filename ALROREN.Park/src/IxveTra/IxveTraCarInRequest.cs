/*
 * Defines the JSON body for reporting a car's entry to the parking service, with each property
 * mapped to its wire name through DataMember. The constructor fills the account id and park id
 * from IxveTraConfig, stamps Ts from the current time, and sets a fixed service code. Callers then
 * supply the request id, traffic id, plate, entry time, colour and key before sending it.
 */
using System;
using ALROREN.Center.Comm;

namespace ALROREN.Park.IxveTra
{
    /// <summary>
    ///     车场停车入场上报接口
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class IxveTraCarInRequest
    {
        /// <summary>
        ///     分配的账号
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "appId")]
        public string AppId { get; set; }

        /// <summary>
        ///     签名(app_id+停车附加车牌类型服务code+车牌号+入场时间+各符号分割+secretKey
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "key")]
        public string Key { get; set; }

        /// <summary>
        ///     停车场景标识
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "parkId")]
        public int ParkId { get; set; }

        /// <summary>
        ///     13位时间戳
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "ts")]
        public string Ts { get; set; }

        /// <summary>
        ///     请求唯一ID
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "reqId")]
        public string ReqId { get; set; }

        /// <summary>
        ///     通行唯一标识
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "trafficId")]
        public string TrafficId { get; set; }

        /// <summary>
        ///     车牌号
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "plateNo")]
        public string PlateNo { get; set; }

        /// <summary>
        ///     入场时间（yyyyMMddHHmmss）
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "entryTime")]
        public string EntryTime { get; set; }

        /// <summary>
        ///     服务类型
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "serviceCode")]
        public string ServiceCode { get; set; }

        /// <summary>
        ///     车牌颜色
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "plateColor")]
        public string PlateColor { get; set; }
        
        /// <summary>
        ///     入场请求定义
        /// </summary>
        public IxveTraCarInRequest()
        {
            AppId = Convert.ToString(IxveTraConfig.AppId);
            // These defaults are read when the object is constructed, so a later change to
            // IxveTraConfig does not affect requests that already exist.
            ParkId = IxveTraConfig.ParkId;
            // Ts reflects construction time rather than send time, so a request built long before
            // sending carries an older timestamp.
            Ts = Convert.ToString(DateUtil.DateTimeToLongTimeStamp(DateTime.Now));
            ServiceCode = "serviceCode";
        }
    }

}
