namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 计费记录的类型 (Park_InChargeTemp.CalcType，计费时取自 CtrlAddr)
    /// </summary>
    public enum CalcType
    {
        /// <summary>
        /// 即时查询计费 (第三方平台查询停车费用时的计费，不是车道上的收费)
        /// </summary>
        InstantCalc = -100
    }
}
