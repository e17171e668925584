namespace ALROREN.Acss.Controller
{
    /// <summary>
    /// 门禁控制器服务
    /// </summary>
    public interface IControllerService
    {
        /// <summary>
        /// 记录一次开门: 门点状态为开，插入通行记录 (Acss_IORecord)
        /// </summary>
        /// <param name="cardId">卡片ID，无卡时为 null</param>
        /// <param name="controllerNo">门禁控制器编号</param>
        /// <param name="roomId">门点所在房间</param>
        /// <param name="doorNo">门号</param>
        /// <param name="openMode">开门方式 (3: 远程开门)</param>
        /// <param name="memo">备注 (抓拍图片路径)</param>
        /// <param name="ioFlag">进出标志</param>
        void UpdateRecordState(string cardId, string controllerNo, int roomId, int doorNo, int openMode, string memo, int ioFlag);
    }
}
