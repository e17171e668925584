namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 电子发票开具状态
    /// </summary>
    public enum EInvoiceStatus
    {
        /// <summary>
        /// 已开票
        /// </summary>
        Successful = 1
    }
}
