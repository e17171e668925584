namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 收费提交标志 (存储过程 Post_ParkingChargeEx 的 @PostFlag)
    /// </summary>
    public enum PostResultType
    {
        /// <summary>
        /// 取消收费
        /// </summary>
        Cancel = 0,
        /// <summary>
        /// 收费成功
        /// </summary>
        PostSuccess = 1
    }
}
