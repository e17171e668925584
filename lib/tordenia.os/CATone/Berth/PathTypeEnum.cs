namespace tordenia.os.CATone.Berth
{
    /// <summary>
    /// 寻车路线的类型 (页数)
    /// </summary>
    public enum PathTypeEnum
    {
        /// <summary>
        /// 无路线
        /// </summary>
        None = 0,
        /// <summary>
        /// 一页 (同一楼层)
        /// </summary>
        One = 1,
        /// <summary>
        /// 两页 (经电梯)
        /// </summary>
        Two = 2,
        /// <summary>
        /// 三页
        /// </summary>
        Three = 3
    }
}
