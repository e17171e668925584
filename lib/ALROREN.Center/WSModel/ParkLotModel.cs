/*
 * Parking-space record uploaded to the platform. It carries the space's size, position, and angle
 * on a map, its type and detector type, and the plate currently parked there, if any.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 车位信息 (上传到车安通); SyncType 3 为删除
    /// </summary>
    [Serializable]
    public class ParkLotModel
    {
        public int AreaID { get; set; }
        public int SyncType { get; set; }
        public string ParkLotNo { get; set; }
        public string ParkLotName { get; set; }
        public int ParkLotHeight { get; set; }
        public int ParkLotWidth { get; set; }
        public int ParkLotX { get; set; }
        public int ParkLotY { get; set; }
        public int ParkLotAngle { get; set; }
        public string MapNo { get; set; }
        public int ParkLotType { get; set; }
        public int DetectionDevType { get; set; }
        public string AreaNo { get; set; }
        public string GroupNo { get; set; }
        public string ProbeNo { get; set; }
        public string LicensePlate { get; set; }
    }
}
