namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 计费请求的来源 (作为 CtrlAddr 传给计费过程，记入 Park_InChargeTemp.CalcType)
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// LormeTo (蓝鲸) 折扣服务查询停车费用，即 CalcType.InstantCalc
        /// </summary>
        LormeToDisSer = CalcType.InstantCalc
    }
}
