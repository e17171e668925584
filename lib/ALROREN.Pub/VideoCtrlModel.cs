namespace ALROREN.Pub
{
    /// <summary>
    /// 人脸设备 (表 Pub_VideoCtrl)
    /// </summary>
    public class VideoCtrlModel
    {
        /// <summary>
        /// 设备编号
        /// </summary>
        public string ControllerNo { get; set; }

        /// <summary>
        /// 设备地址 (IP)
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 设备端口
        /// </summary>
        public int PortNo { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// 设备密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 厂商
        /// </summary>
        public string Vendor { get; set; }
    }
}
