namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 支付方式 (Pay_Order.PayType)
    /// </summary>
    public enum PayType
    {
        /// <summary>
        /// 无需支付
        /// </summary>
        NoPayment = 0,
        /// <summary>
        /// 现金
        /// </summary>
        Cash = 1,
        /// <summary>
        /// 微信支付
        /// </summary>
        WxPay = 2,
        /// <summary>
        /// 微信扫码
        /// </summary>
        WxQrcode = 3,
        /// <summary>
        /// 电子钱包卡
        /// </summary>
        ECard = 4,
        /// <summary>
        /// 贵宾
        /// </summary>
        VIP = 5,
        /// <summary>
        /// 零账户
        /// </summary>
        ZeroAccount = 6,
        /// <summary>
        /// 退保证金 (CustPayType 07)
        /// </summary>
        WithdrawBail = 7,
        /// <summary>
        /// 线下缴费 (CustPayType 08)
        /// </summary>
        OfflinePayment = 8,
        /// <summary>
        /// 微信付款码
        /// </summary>
        WxMicroPay = 11,
        /// <summary>
        /// 支付宝付款码
        /// </summary>
        AlipayMicroPay = 12,
        /// <summary>
        /// 支付宝 (同支付宝付款码)
        /// </summary>
        Alipay = 12,
        /// <summary>
        /// 统一下单
        /// </summary>
        UnifiedOrder = 15,
        /// <summary>
        /// 云平台支付
        /// </summary>
        CloudPay = 20,
        /// <summary>
        /// 自动缴费
        /// </summary>
        Auto = 21,
        /// <summary>
        /// 无感支付
        /// </summary>
        UnifiedPayNoPsw = 30,
        /// <summary>
        /// 银联
        /// </summary>
        Unionpay = 35,
        /// <summary>
        /// 扫码
        /// </summary>
        Scan = 40
    }
}
