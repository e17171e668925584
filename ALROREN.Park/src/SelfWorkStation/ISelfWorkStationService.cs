using System;
using System.Collections.Generic;

namespace ALROREN.Park.SelfWorkStation
{
    /// <summary>
    /// 自助工作站服务接口
    /// </summary>
    public interface ISelfWorkStationService
    {
        /// <summary>
        /// 获取活跃超时的自助机
        /// </summary>
        /// <param name="expireDate"></param>
        /// <returns></returns>
        List<SelfWorkStationModel> GetCheckTimeoutWorkStations(DateTime expireDate);
        /// <summary>
        /// 修改工作站状态
        /// </summary>
        /// <param name="workStation">更新目标</param>
        /// <param name="status">更新状态</param>
        /// <returns></returns>
        int UpdateWorkStationStatus(SelfWorkStationModel workStation, SelfStatus status);
        /// <summary>
        /// 修复工作站状态
        /// </summary>
        /// <param name="validTime"></param> 
        /// <returns></returns>
        int FixWorkStationStatus(int validTime);
    }
}
