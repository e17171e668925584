namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 应答的执行状态 (包头 Status)
    /// </summary>
    public enum PackageStatus : byte
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// 失败
        /// </summary>
        Failure = 1,

        /// <summary>
        /// 不支持的命令
        /// </summary>
        UnknownCommand = 2
    }
}
