/*
 * Outdoor parking-space detector record uploaded to the platform. AreaID and SyncType select the
 * area and the sync action, and the remaining fields describe the device and its map position.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 室外车位检测器 (上传到车安通); SyncType 3 为删除
    /// </summary>
    [Serializable]
    public class OutdoorDetectionDevModel
    {
        public int AreaID { get; set; }
        public int SyncType { get; set; }
        public string DevNo { get; set; }
        public string FullName { get; set; }
        public string Mac { get; set; }
        public int DevType { get; set; }
        public string MapNo { get; set; }
        public string AreaNo { get; set; }
        public string Remark { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
