namespace ALROREN.Pub.Guest
{
    /// <summary>
    /// 访客服务
    /// </summary>
    public interface IGuestService
    {
        /// <summary>
        /// 访客订单是否存在
        /// </summary>
        bool ExistsOrder(string orderNo);

        /// <summary>
        /// 访客订单的访客人员ID (人员编号)，订单不存在时为 0
        /// </summary>
        int GetExamineUserId(string orderNo);

        /// <summary>
        /// 访客订单的回调状态 (1: 已入场)
        /// </summary>
        int GetCallBackStatus(string orderNo);

        /// <summary>
        /// 注销访客订单
        /// </summary>
        void ExamineLogOut(string orderNo);

        /// <summary>
        /// 取消 (删除) 访客订单，返回删除的行数
        /// </summary>
        int CancelVistor(string orderNo);

        /// <summary>
        /// 访客是否有效 (不在黑名单中): 按证件 (类型+号码) 或手机号
        /// </summary>
        bool ValidateGuestInfo(int identityType, string identityNo, string mobile);
    }
}
