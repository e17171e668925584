namespace ALROREN.Park
{
    /// <summary>
    /// 计费结果状态 (CalcResult.Status，计费过程的 RtnCode)
    /// </summary>
    public static class Status
    {
        /// <summary>
        /// 收费为0: 优惠已抵扣全部费用
        /// </summary>
        public static int Finish
        {
            get { return 12; }
        }

        /// <summary>
        /// 免费停车时长内
        /// </summary>
        public static int Exempt
        {
            get { return 7; }
        }
    }
}
