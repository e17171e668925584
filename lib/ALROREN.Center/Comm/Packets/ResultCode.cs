namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 第三方接口应答的结果编号 (resCode): 0 为成功
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// 系统错误
        /// </summary>
        ERR_SYS = 1
    }
}
