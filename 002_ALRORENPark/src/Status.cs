namespace ALROREN.Park
{
    /// <summary>
    /// 计费结果状态 (Result.Status，即计费过程的 RtnCode) 中需要单独判断的值
    /// </summary>
    public static class Status
    {
        /// <summary>
        /// 收过费，不重新收费 (RtnCode 8)
        /// </summary>
        public static int Finish { get { return 8; } }

        /// <summary>
        /// 进入费用全免区 (RtnCode 15)
        /// </summary>
        public static int Exempt { get { return 15; } }
    }
}
