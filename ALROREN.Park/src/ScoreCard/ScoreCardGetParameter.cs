namespace ALROREN.Park.ScoreCard
{
    /// <summary>
    /// 扫码参数
    /// </summary>
    public class ScoreCardGetParameter
    {
        /// <summary>
        /// 卡片Id
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 用户车牌号
        /// </summary>
        public string LicensePlate { get; set; }

        /// <summary>
        /// 积分卡Id
        /// </summary>
        public string ScoreCardId { get; set; }

        /// <summary>
        /// 积分卡类型
        /// </summary>
        public int ScoreCardType { get; set; }

        /// <summary>
        /// 设备编号
        /// </summary>
        public string WorkStationNo { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperId { get; set; }

        /// <summary>
        /// 白天的金额
        /// </summary>
        public decimal DayPaySum { get; set; }
        
        /// <summary>
        /// 晚上的金额
        /// </summary>
        public decimal NightPaySum { get; set; }

        /// <summary>
        /// 白天的时长
        /// </summary>
        public int DayPayTime { get; set; }

        /// <summary>
        /// 晚上的时长
        /// </summary>
        public int NightPayTime { get; set; }
    }
}
