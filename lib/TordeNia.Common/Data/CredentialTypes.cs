namespace TordeNia.Common.Data
{
    /// <summary>
    /// 凭证类型
    /// </summary>
    public enum CredentialTypes
    {
        /// <summary>
        /// 车牌号
        /// </summary>
        LICENSE_PLATE_NO = 1,
        /// <summary>
        /// 卡号 (印刷号)
        /// </summary>
        NUM_NO = 2
    }
}
