namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 扫码出入场的结果码中控制机检查结果 (X5001 应答的 InOutCheckResult: 0..5, 0xFF) 以外的两种情况.
    /// 取值是本程序自定的, 与检查结果不重叠
    /// </summary>
    public enum ScanResult
    {
        /// <summary>
        /// 出口车道不允许入场
        /// </summary>
        OutlinkNotSupportInpark = 0xFD,

        /// <summary>
        /// 控制机未应答
        /// </summary>
        UnconnectedController = 0xFE
    }
}
