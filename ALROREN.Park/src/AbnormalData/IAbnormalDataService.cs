using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.AbnormalData
{
    /// <summary>
    /// Data access for abnormal gate openings at exits. It mirrors IAbnormalDataService method for
    /// method, so a change to one must be made to the other.
    /// </summary>
    public interface AbnormalDataDao
    {
        /// <summary>
        /// 获取出口异常开闸数据(按时间段顺序)
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        List<AbnormalDataModel> GetAbnormalOpenGateListByTimeInterval(int seconds);

        /// <summary>
        /// 获取出口异常开闸数据(按时间时间点逆序)
        /// </summary>
        /// <param name="dataCount"></param>
        /// <returns></returns>
        List<AbnormalDataModel> GetAbnormalOpenGateList(int dataCount);

        /// <summary>
        /// 获取异常开闸记录
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<AbnormalDataModel> GetAbnormalDataList(AbnormalDataConditionModel condition);

        /// <summary>
        /// 更新异常数据上传状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        bool UpdateAbnormalDataUploadStatus(int autoId, int status);
    }

    /// <summary>
    /// 异常数据服务接口
    /// </summary>
    [ServiceContract]
    public interface IAbnormalDataService
    {
        /// <summary>
        /// 获取出口异常开闸数据(按时间段顺序)
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        [OperationContract]
        List<AbnormalDataModel> GetAbnormalOpenGateListByTimeInterval(int seconds);

        /// <summary>
        /// 获取出口异常开闸数据(按时间时间点逆序)
        /// </summary>
        /// <param name="dataCount"></param>
        /// <returns></returns>
        [OperationContract]
        List<AbnormalDataModel> GetAbnormalOpenGateList(int dataCount);

        /// <summary>
        /// 获取异常开闸记录
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        [OperationContract]
        List<AbnormalDataModel> GetAbnormalDataList(AbnormalDataConditionModel condition);

        /// <summary>
        /// 更新异常数据上传状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateAbnormalDataUploadStatus(int autoId, int status);
    }
}
