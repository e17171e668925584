namespace TordeNia.Common.Data
{
    /// <summary>
    /// 电子发票状态
    /// </summary>
    public enum EInvoiceStatusType
    {
        /// <summary>
        /// 待开票
        /// </summary>
        Unefined = 0,
        /// <summary>
        /// 已开票
        /// </summary>
        Confirm = 1,
        /// <summary>
        /// 开票超时
        /// </summary>
        Overtime = 2,
        /// <summary>
        /// 已红冲
        /// </summary>
        RedFlush = 3
    }
}
