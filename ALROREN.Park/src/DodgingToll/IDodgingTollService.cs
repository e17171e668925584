using System;
using System.Collections.Generic;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.DodgingToll
{
    /// <summary>
    /// 上下班卡服务接口
    /// </summary>
    public interface IDodgingTollService
    {
        /// <summary>
        /// 获取未上传的上下班卡信息
        /// </summary>
        /// <param name="inTimeStart">入场时间起</param>
        /// <param name="inTimeEnd">入场时间止</param>
        /// <returns>上下班卡信息</returns>
        List<DodgingTollModel> GetUnUploadDodgingList(DateTime inTimeStart, DateTime inTimeEnd);

        /// <summary>
        /// 更新上下班卡信息为已上传
        /// </summary>
        /// <param name="cardInOutId">停车ID</param>
        /// <param name="uploadStatus">上传状态</param>
        /// <returns>影响行数</returns>
        int UpdateDodgingTollUploadStatus(long cardInOutId, int uploadStatus);
    }
}
