using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 车安通心跳 (健康检查) 请求
    /// </summary>
    [Serializable]
    public class CatHealthCheckReqPackage
    {
        public CatHealthCheckReqPackage()
        {
            FreeLeaveMinutes = 15;
            CurrentCheckInterval = 60;
        }

        public int ParkID { get; set; }
        /// <summary>
        /// 免费离场时间 (分钟)
        /// </summary>
        public int FreeLeaveMinutes { get; set; }
        /// <summary>
        /// 检查间隔 (秒); -1 表示固定的远程IP
        /// </summary>
        public int CurrentCheckInterval { get; set; }
    }
}
