/*
 * Barrier state report. Unlike the other notify payloads, every field here, including direction
 * and state, is a string.
 */
using System;

namespace ALROREN.Center.WSModel.Tariff
{
    /// <summary>
    /// 道闸状态 (通知服务中心)
    /// </summary>
    [Serializable]
    public class ParkGateStateModel
    {
        public string DeviceID { get; set; }
        public string ControllerNo { get; set; }
        public string FullName { get; set; }
        public string InOut { get; set; }
        public string CoilGateState { get; set; }
        public string GateLimitState { get; set; }
        public string Time { get; set; }
    }
}
