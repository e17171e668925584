namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 凭证类型 (1 车牌，2 卡号)
    /// </summary>
    public enum CredentialType
    {
        /// <summary>
        /// 购物小票条码
        /// </summary>
        Barcode = 3
    }
}
