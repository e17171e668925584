namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸设备抓拍请求
    /// </summary>
    public class FaceSnapRequest
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// 设备 IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 设备端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 设备密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 是否抓拍全景 (否则只要人脸)
        /// </summary>
        public bool Overall { get; set; }
    }
}
