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
        nopay = NoPayment,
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
        /// 系统免费
        /// </summary>
        SYSTEMFREE = 10,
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
        Scan = 40,
        /// <summary>
        /// 免费 (同无需支付)
        /// </summary>
        Free = NoPayment,
        /// <summary>
        /// 尚未确定 (计费时支付方式未知，同无需支付)
        /// </summary>
        Unknown = NoPayment,
        /// <summary>
        /// 尚未确定 (旧拼写)
        /// </summary>
        UnKonow = NoPayment,
        /// <summary>
        /// 尚未确定 (小写旧名)
        /// </summary>
        unknown = NoPayment,
        /// <summary>
        /// 现金 (旧名)
        /// </summary>
        CASH = Cash,
        /// <summary>
        /// 现金收费 (旧名)
        /// </summary>
        CashCharge = Cash,
        /// <summary>
        /// 微信 (旧名)
        /// </summary>
        WX = WxPay,
        /// <summary>
        /// 支付宝 (旧名)
        /// </summary>
        ZFB = Alipay,
        /// <summary>
        /// 支付宝手机支付
        /// </summary>
        AlipayMobile = Alipay,
        /// <summary>
        /// 付款码 (微信付款码)
        /// </summary>
        MicroPay = WxMicroPay,
        /// <summary>
        /// 第三方 APP 支付 (云平台)
        /// </summary>
        APP = CloudPay,
        /// <summary>
        /// 小程序支付 (云平台)
        /// </summary>
        MiniProgram = CloudPay,
        /// <summary>
        /// 第三方平台代收 (云平台)
        /// </summary>
        Spire = CloudPay
    }
}
