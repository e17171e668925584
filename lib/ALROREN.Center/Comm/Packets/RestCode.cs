namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 响应报文的状态码
    /// </summary>
    public enum RestCode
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
