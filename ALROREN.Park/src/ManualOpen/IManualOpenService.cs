using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.ManualOpen
{
    /// <summary>
    /// 手动抬杆服务接口
    /// </summary>
    [ServiceContract]
    public interface IManualOpenService
    {
        ///<summary>
        /// 获取指定间隔内的手动抬杆数据
        ///</summary>
        ///<param name="seconds">时间间隔(秒)</param>
        ///<returns>手动抬杆数据集</returns>
        [OperationContract]
        List<ManualOpenModel> GetManualOpenListByTimeInterval(int seconds);

        /// <summary>
        /// 获取手动抬杆数据
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>手动抬杆数据集</returns>
        [OperationContract]
        List<ManualOpenModel> GetManualOpenList(ManualOpenConditionModel condition);
        /// <summary>
        /// 更新上传状态
        /// </summary>
        /// <param name="autoId">自动ID</param>
        /// <param name="status">状态</param>
        /// <returns>是否更新成功</returns>
        [OperationContract]
        bool UpdateManualOpenUploadStatus(int autoId,int status);

    }
}
