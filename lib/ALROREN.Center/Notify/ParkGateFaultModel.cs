/*
 * Payload for a barrier fault alarm. It extends the gate fault fields with coilGateFaultType, an
 * int code for the kind of coil or barrier fault.
 */
using System;

namespace ALROREN.Center.Notify
{
    /// <summary>
    /// 道闸 (地感) 故障报警 (通知服务中心)
    /// </summary>
    [Serializable]
    public class ParkGateFaultModel
    {
        public string deviceID { get; set; }
        public string controllerNo { get; set; }
        public string fullName { get; set; }
        public int gateFault { get; set; }
        public int ioFlag { get; set; }
        public string time { get; set; }
        public int coilGateFaultType { get; set; }
    }
}
