/*
 * Carries one Pub_Device row as DeviceService reads it; IsDeleted marks a soft-deleted row, which
 * that lookup skips unless deleted rows are asked for.
 */
using System;

namespace ALROREN.Pub.Device
{
    /// <summary>
    /// 登记的终端设备 (Pub_Device)，如自助寻车机、云盒
    /// </summary>
    [Serializable]
    public class DeviceModel
    {
        public int DeviceID { get; set; }
        public string DeviceName { get; set; }
        public int DeviceType { get; set; }
        public string IpAddress { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
