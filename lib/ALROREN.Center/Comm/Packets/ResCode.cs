namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 合作方应答报文的结果码
    /// </summary>
    public enum ResCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS = 200,
        /// <summary>
        /// 错误
        /// </summary>
        ERROR = 500
    }
}
