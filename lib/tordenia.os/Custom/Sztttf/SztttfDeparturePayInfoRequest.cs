namespace tordenia.os.Custom.Sztttf
{
    /// <summary>
    /// 无感支付信息查询的请求
    /// </summary>
    public class SztttfDeparturePayInfoRequest
    {
        /// <summary>
        /// 车牌号
        /// </summary>
        public string CarCode { get; set; }
        /// <summary>
        /// 车牌颜色代码 (SztttfUtil.GetPlateColor)
        /// </summary>
        public int CodeColor { get; set; }
        public string ParkCode { get; set; }
    }
}
