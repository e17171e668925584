namespace TordeNia.CardSystem.Server.Pkts
{
    /// <summary>
    /// 车道的出入标志 (X5001 应答的 InOutFlag)
    /// </summary>
    public enum EnumInOutFlag : byte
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
