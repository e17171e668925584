namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 车道的出入标志 (X5001 应答的 InOutFlag)
    /// </summary>
    public enum InOutFlag : byte
    {
        /// <summary>
        /// 入口
        /// </summary>
        In = 0,

        /// <summary>
        /// 出口
        /// </summary>
        Out = 1
    }
}
