namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// LormeTo (蓝鲸) 应答报文: {method, shakeFlag, commType, carNo, ... , data}; shakeFlag 1 成功、0 失败
    /// </summary>
    public class LormeToChargeResJsonPacket : JsonPacket
    {
        /// <summary>
        /// 接口名称
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// 握手标志
        /// </summary>
        public int ShakeFlag { get; set; }

        /// <summary>
        /// 通讯类型
        /// </summary>
        public string CommType { get; set; }

        public string CarNo { get; set; }

        public string CompanyNo { get; set; }

        public string PosNo { get; set; }

        /// <summary>
        /// 计费开始时间
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 停车时长 (分钟)
        /// </summary>
        public int PayTime { get; set; }

        public int DayTime { get; set; }

        public int NightTime { get; set; }

        public decimal DaySum { get; set; }

        public decimal NightSum { get; set; }

        public int ResultCode { get; set; }

        public string ResultMessage { get; set; }
    }
}
