namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 计费证件类型
    /// </summary>
    public enum CardType
    {
        /// <summary>
        /// 临时车 (按车牌计费)
        /// </summary>
        Temporary = 1
    }
}
