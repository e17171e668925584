using System;
using System.Collections.Generic;

namespace ALROREN.Park.LCD
{
    /// <summary>
    /// 公共屏工作站服务接口
    /// </summary>
    public interface ILCDStationService
    {
        /// <summary>
        /// 获取活跃超时的公共屏
        /// </summary>
        /// <param name="expireDate"></param>
        /// <returns></returns>
        List<LCDStationModel> GetCheckTimeoutWorkStations(DateTime expireDate);
        /// <summary>
        /// 修改工作站状态
        /// </summary>
        /// <param name="workStation"></param>
        /// <returns></returns>
        int UpdateWorkStationStatus(LCDStationModel workStation);
        /// <summary>
        /// 修复工作站状态
        /// </summary>
        /// <param name="validTime"> </param>
        /// <returns></returns>
        int FixWorkStationStatus(int validTime);
    }
}
