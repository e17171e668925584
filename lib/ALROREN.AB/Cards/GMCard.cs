namespace ALROREN.AB.Recharge.Cards
{
    /// <summary>
    /// 团体月卡 (CardGroupType=1，属于用户组 UserGroupID)
    /// </summary>
    public class GMCard : MCard
    {
        /// <summary>
        /// 用户组编号
        /// </summary>
        public int GroupID { get; set; }
    }
}
