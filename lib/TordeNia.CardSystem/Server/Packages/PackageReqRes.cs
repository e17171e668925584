namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 请求/应答标志 (包头 ReqRes)
    /// </summary>
    public enum PackageReqRes : byte
    {
        /// <summary>
        /// 请求
        /// </summary>
        REQ = 0,

        /// <summary>
        /// 应答
        /// </summary>
        RES = 1
    }
}
