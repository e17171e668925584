/*
 * Payload for a gate status report, sent to the service center. It has the same shape as the gate
 * fault payload, with gateStatus in place of gateFault.
 */
using System;

namespace ALROREN.Center.Notify
{
    /// <summary>
    /// 通道状态 (通知服务中心); ioFlag 0 入口, 1 出口
    /// </summary>
    [Serializable]
    public class GateStatusModel
    {
        public string deviceID { get; set; }
        public string controllerNo { get; set; }
        public string fullName { get; set; }
        public int gateStatus { get; set; }
        public int ioFlag { get; set; }
        public string time { get; set; }
    }
}
