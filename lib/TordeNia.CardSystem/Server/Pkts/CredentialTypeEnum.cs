namespace TordeNia.CardSystem.Server.Pkts
{
    /// <summary>
    /// 放行凭证类型 (X5001 的 CardType). 1、2 同 TordeNia.Common.Data.CredentialTypes, 3、6 见 X5001ReqPackage;
    /// 二维码的取值是本程序自定的
    /// </summary>
    public enum CredentialTypeEnum : byte
    {
        /// <summary>
        /// 车牌号
        /// </summary>
        LicensePlate = 1,

        /// <summary>
        /// 卡号 (印刷号)
        /// </summary>
        NumNo = 2,

        /// <summary>
        /// 卡片编码
        /// </summary>
        CardCode = 3,

        /// <summary>
        /// 二维码 (扫码出入场)
        /// </summary>
        QrCode = 4,

        /// <summary>
        /// 卡片序列号
        /// </summary>
        SN = 6
    }
}
