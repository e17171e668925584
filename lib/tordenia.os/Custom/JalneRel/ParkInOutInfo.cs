using System;

namespace tordenia.os.Custom.JalneRel
{
    /// <summary>
    /// 车牌识别的进出信息 (通知客户系统)
    /// </summary>
    [Serializable]
    public class ParkInOutInfo
    {
        /// <summary>
        /// 服务密钥 (本车场的私钥)
        /// </summary>
        public string ServiceKey { get; set; }
        public string DeviceID { get; set; }
        public string ControllerNo { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// 进出: 1 进，其它为出
        /// </summary>
        public string InOut { get; set; }
        public string PlateNo { get; set; }
        public string PlateColor { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// 车辆图片 (Base64)
        /// </summary>
        public string Image { get; set; }
    }
}
