namespace tordenia.os.Util
{
    /// <summary>
    /// 商家状态 (Park_BusinessSet.Status)
    /// </summary>
    public enum BusinessStatusEnum
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 登录失败次数达到上限而锁定
        /// </summary>
        Locked = 1
    }
}
