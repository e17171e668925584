using System;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡组 (Park_UserGroupM)：团体卡/集体卡/复合卡
    /// </summary>
    [Serializable]
    public class ParkUserGroupMModel
    {
        public int GroupID { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// 组类型 (1 团体，2 集体，3 复合)
        /// </summary>
        public int GroupTypeId { get; set; }
        /// <summary>
        /// 团体车位数
        /// </summary>
        public int GroupBerth { get; set; }
        /// <summary>
        /// 团体卡月最高扣费限额
        /// </summary>
        public int MaxChargeOfMonth { get; set; }
        public string Remark { get; set; }
    }
}
