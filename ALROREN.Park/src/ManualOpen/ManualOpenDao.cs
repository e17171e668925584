using System.Collections.Generic;

namespace ALROREN.Park.ManualOpen
{
    /// <summary>
    /// 手动抬杆数据访问接口
    /// </summary>
    public interface ManualOpenDao
    {
         ///<summary>
        /// 获取指定间隔内的手动抬杆数据
        ///</summary>
        ///<param name="seconds">时间间隔(秒)</param>
        ///<returns>手动抬杆数据集</returns>
        List<ManualOpenModel> GetManualOpenListByTimeInterval(int seconds);
        /// <summary>
        /// 获取手动抬杆数据
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>车辆信息集</returns>
        List<ManualOpenModel> GetManualOpenList(ManualOpenConditionModel condition);
        /// <summary>
        /// 更新上传状态
        /// </summary>
        /// <param name="autoId">自动ID</param>
        /// <param name="status">状态</param>
        /// <returns>是否更新成功</returns>
        bool UpdateManualOpenUploadStatus(int autoId,int status);
    }
}
