namespace ALROREN.Elev.TimeSect
{
    /// <summary>
    /// 梯控时间段: 一天内的起止时刻 (HH:mm) 与适用的星期 (7 位, 周一至周日, 1 为适用)
    /// </summary>
    public class TimeSectDModel
    {
        /// <summary>
        /// 时间段组ID
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// 组内序号
        /// </summary>
        public int SectNo { get; set; }

        /// <summary>
        /// 开始时刻
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 结束时刻
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 适用的星期
        /// </summary>
        public string WeekDays { get; set; }
    }
}
