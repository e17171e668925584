namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// 月租卡改签接口
    /// </summary>
    public interface ICharger
    {
        /// <summary>
        /// 获取月租卡信息
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        InfoResult GetCardInfo(Parameter p);

        /// <summary>
        /// 处理月租卡充值
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        ChargeResult Charge(ChargeParameter p);
    }
}
