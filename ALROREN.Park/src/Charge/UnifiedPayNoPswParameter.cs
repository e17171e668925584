namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 统一支付接口刷卡支付无密（含授权码、二维码、人脸等等）支付参数类
    /// </summary>
    public class UnifiedPayNoPswParameter : MicroPayParameter
    {
        /// <summary>
        /// 支付控制机编号
        /// </summary>
        public string ControllerNo { get; set; }
    }
}
