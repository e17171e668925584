namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 停车计费结果状态 (计费过程的 RtnCode) 中需要单独判断的值
    /// </summary>
    public static class CarChargeResult
    {
        /// <summary>
        /// 正常计费，未缴费 (RtnCode 0)
        /// </summary>
        public static int NotPayed { get { return 0; } }

        /// <summary>
        /// 收过费，不重新收费 (RtnCode 8)
        /// </summary>
        public static int Exempted { get { return 8; } }
    }
}
