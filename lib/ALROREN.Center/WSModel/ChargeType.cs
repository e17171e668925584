namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 收费类型 (Pay_Order.ChargeType)
    /// </summary>
    public enum ChargeType
    {
        /// <summary>
        /// 临时车停车费
        /// </summary>
        Normal = 0
    }
}
