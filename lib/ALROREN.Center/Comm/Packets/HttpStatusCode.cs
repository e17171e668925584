namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 响应报文的 HTTP 状态码
    /// </summary>
    public enum HttpStatusCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Ok = 200,
        /// <summary>
        /// 服务器内部错误
        /// </summary>
        InternalServerError = 500
    }
}
