/*
 * Detailed entry record for one parked vehicle. It combines entry time, plate, and photo data with
 * flags for manual, offline, and plate-recognition entry. InDate is a non-nullable DateTime, so an
 * unset value serializes as DateTime.MinValue.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 停车入场详细信息
    /// </summary>
    [Serializable]
    public class CarInDetailModel
    {
        public int AreaID { get; set; }
        public long AutoID { get; set; }
        public string ExchangeID { get; set; }
        public int InControlAddr { get; set; }
        public string InControllerNo { get; set; }
        public DateTime InDate { get; set; }
        public string InInCanvas { get; set; }
        public string InLicensePlate { get; set; }
        public string InPhoto { get; set; }
        public string InRemark { get; set; }
        public int InWatcher { get; set; }
        public bool IsHandIn { get; set; }
        public bool IsOffLineIn { get; set; }
        public bool IsRecgPlateIn { get; set; }
        public int PayStatus { get; set; }
        public string PhotoCertificate { get; set; }
        public bool PhotoIsDel { get; set; }
        public bool PhotoIsSaveLocal { get; set; }
        public int RecordType { get; set; }
        public string Remark { get; set; }
    }
}
