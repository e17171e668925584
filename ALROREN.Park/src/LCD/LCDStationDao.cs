using System;
using System.Collections.Generic;

namespace ALROREN.Park.LCD
{
    /// <summary>
    /// 公共屏工作站数据访问接口
    /// </summary>
    public interface LCDStationDao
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
        /// <param name="operTime"></param>
        /// <param name="creaDateTime"></param>
        /// <returns></returns>
        int UpdateWorkStationStatus(DateTime operTime, DateTime creaDateTime);
        /// <summary>
        /// 修复自助工作站状态
        /// </summary>
        /// <param name="validTime"></param>
        /// <returns></returns>
        int FixWorkStationStatus(int validTime);
    }
}
