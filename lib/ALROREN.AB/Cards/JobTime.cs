namespace ALROREN.AB.Recharge.Cards
{
    /// <summary>
    /// 缴费记录的同步时机 (Park_MonthlyCharge.HasSend)
    /// </summary>
    public static class JobTime
    {
        /// <summary>
        /// 由中心同步
        /// </summary>
        public const int CenterSync = 1;
    }
}
