using System;

namespace tordenia.os.Custom.SanDing
{
    /// <summary>
    /// 道闸状态 (通知客户系统): 带本车场的服务密钥
    /// </summary>
    [Serializable]
    public class GateState
    {
        /// <summary>
        /// 服务密钥 (本车场的私钥)
        /// </summary>
        public string ServiceKey { get; set; }
        public string DeviceID { get; set; }
        public string ControllerNo { get; set; }
        public string FullName { get; set; }
        public string InOut { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// 道闸限位状态
        /// </summary>
        public string GateLimitState { get; set; }
        /// <summary>
        /// 线圈状态 (可能为空)
        /// </summary>
        public string CoilGateState { get; set; }
    }
}
