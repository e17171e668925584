namespace ALROREN.Elev.Grant
{
    /// <summary>
    /// 梯控权限明细: 某梯控控制器的某楼层在某时间段组内可达
    /// </summary>
    public class GrantDModel
    {
        /// <summary>
        /// 权限组ID
        /// </summary>
        public int GrantID { get; set; }

        /// <summary>
        /// 梯控控制器编号
        /// </summary>
        public string ControllerNo { get; set; }

        /// <summary>
        /// 楼层号
        /// </summary>
        public int FloorNo { get; set; }

        /// <summary>
        /// 时间段组ID
        /// </summary>
        public int? TimeGroupID { get; set; }
    }
}
