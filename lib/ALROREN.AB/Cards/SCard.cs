namespace ALROREN.AB.Recharge.Cards
{
    /// <summary>
    /// 储值卡 (Park_CardInfo.ParkCardTypeID=20)
    /// </summary>
    public class SCard : Card
    {
        /// <summary>
        /// 余额 (Park_RechargeBalance.Balance)
        /// </summary>
        public decimal Balance { get; set; }
    }
}
