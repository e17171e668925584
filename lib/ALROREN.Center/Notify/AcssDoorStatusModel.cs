/*
 * Payload for a door status report, sent to the service center. The status is an int code and the
 * time is a caller-formatted string.
 */
using System;

namespace ALROREN.Center.Notify
{
    /// <summary>
    /// 门点状态 (通知服务中心)
    /// </summary>
    [Serializable]
    public class AcssDoorStatusModel
    {
        public string deviceID { get; set; }
        public string controllerNo { get; set; }
        public string fullName { get; set; }
        public int doorno { get; set; }
        public int doorStatus { get; set; }
        public string time { get; set; }
    }
}
