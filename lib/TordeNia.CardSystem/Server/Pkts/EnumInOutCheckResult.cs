namespace TordeNia.CardSystem.Server.Pkts
{
    /// <summary>
    /// 出入场检查结果 (X5001 应答的 InOutCheckResult, 描述见 X5001ResPackage.GetInOutCheckResultDesc)
    /// </summary>
    public enum EnumInOutCheckResult : byte
    {
        /// <summary>
        /// 允许出入场
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 入场: OpenId 已在场内; 出场: OpenId 不存在
        /// </summary>
        OpenIdCheckFailed = 1,

        /// <summary>
        /// 入场: 车牌号已在场内; 出场: 车牌不存在
        /// </summary>
        PlateCheckFailed = 2,

        /// <summary>
        /// 岗亭正在处理其它车牌
        /// </summary>
        Busy = 3,

        /// <summary>
        /// 出场: OpenId 与车牌不一致
        /// </summary>
        OpenIdPlateMismatch = 4,

        /// <summary>
        /// 车辆未在地感区域
        /// </summary>
        NotOnLoop = 5,

        /// <summary>
        /// 其它原因
        /// </summary>
        Other = 0xFF
    }
}
