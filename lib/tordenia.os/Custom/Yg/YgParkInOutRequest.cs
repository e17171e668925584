namespace tordenia.os.Custom.Yg
{
    /// <summary>
    /// 上传到 Yg (AI 无人停车场) 的进出场记录
    /// </summary>
    public class YgParkInOutRequest
    {
        /// <summary>
        /// 平台记录主键 (入场时为空，由平台生成；出场时为入场时的主键)
        /// </summary>
        public string ApiKeyId { get; set; }
        /// <summary>
        /// 进出状态: 1 入场，0 出场
        /// </summary>
        public int JCStatus { get; set; }
        public string LicensePlate { get; set; }
        public string JCTime { get; set; }
        public string JCGateCode { get; set; }
        public string JCLaneCode { get; set; }
        public string FrontPhoto { get; set; }
        public string TopPhoto { get; set; }
        /// <summary>
        /// 车牌颜色代码 (YgUtil.GetPlateColorCode)
        /// </summary>
        public string PlateColor { get; set; }
        /// <summary>
        /// 预约编号 (预约入场时)
        /// </summary>
        public string ApplyCode { get; set; }
    }
}
