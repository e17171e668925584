namespace ALROREN.Park.SCardCharge
{
    /// <summary>
    /// 储值卡会员卡充值接口
    /// </summary>
    public interface ICharger
    {
        /// <summary>
        /// 获取储值卡会员卡信息
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        InfoResult GetCardInfo(Parameter p);

        /// <summary>
        /// 处理储值卡会员卡充值
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        ChargeResult Charge(ChargeParameter p);
    }
}
