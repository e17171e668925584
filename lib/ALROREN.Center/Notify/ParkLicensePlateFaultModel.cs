/*
 * Payload for a license-plate reader fault. It extends the gate fault fields with the reader's
 * state code and travels through the separately named NotifyParkLicensePlateFault operation.
 */
using System;

namespace ALROREN.Center.Notify
{
    /// <summary>
    /// 车牌识别器故障报警 (通知服务中心)
    /// </summary>
    [Serializable]
    public class ParkLicensePlateFaultModel
    {
        public string deviceID { get; set; }
        public string controllerNo { get; set; }
        public string fullName { get; set; }
        public int gateFault { get; set; }
        public int ioFlag { get; set; }
        public string time { get; set; }
        public int LicensePlateReaderState { get; set; }
    }
}
