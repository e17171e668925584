using System;
using System.Collections.Generic;

namespace ALROREN.Park.SelfWorkStation
{
    /// <summary>
    /// 自助工作站数据访问接口
    /// </summary>
    public interface SelfWorkStationDao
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
        /// <param name="deviceID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        int UpdateWorkStationStatus(int deviceID,SelfStatus status);
        /// <summary>
        /// 修复自助机工作站状态
        /// </summary>
        /// <param name="validTime"></param>
        /// <returns></returns>
        int FixWorkStationStatus(int validTime);
    }
}
