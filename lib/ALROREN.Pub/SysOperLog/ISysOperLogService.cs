namespace ALROREN.Pub.SysOperLog
{
    /// <summary>
    /// 操作日志服务 (Sys_OperLog)
    /// </summary>
    public interface ISysOperLogService
    {
        /// <summary>
        /// 写一条操作日志 (时间为数据库当前时间)
        /// </summary>
        void AddOperLog(SysOperLogModel model);
    }
}
