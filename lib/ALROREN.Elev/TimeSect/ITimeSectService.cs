using System.Collections.Generic;

namespace ALROREN.Elev.TimeSect
{
    /// <summary>
    /// 梯控时间段服务
    /// </summary>
    public interface ITimeSectService
    {
        /// <summary>
        /// 时间段组内的时间段，按序号排序
        /// </summary>
        List<TimeSectDModel> GetTimeSectDList(int groupId);
    }
}
