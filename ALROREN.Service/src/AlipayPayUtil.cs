/*
 * Sends an Alipay barcode payment for a parking order. TradePay builds the request content from
 * the order and the customer's scanned payment code, then passes it to one shared trade service
 * client, which is created once from the gateway URL and the app ID and key pair in AlipayConfig.
 */
using tordenia.AlipayServices.AlipayF2FPay;
using tordenia.AlipayServices.WapPay;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel;
using System.Configuration;

namespace ALROREN.Service
{
    public class AlipayPayUtil
    {
        public static IAlipayTradeService _serviceClient =
            new AlipayTradeImpl(
                "https://openapi.alipay.com/gateway.do",
                AlipayConfig.Instance().AppID,
                AlipayConfig.MerchantPrivateKey,
                AlipayConfig.AlipayPublicKey);


        public static AlipayF2FPayResult TradePay(OrderModel order, string paymentCode)
        {
            var alipayContent = BuildPayContent(order, paymentCode);
            AlipayF2FPayResult repose = _serviceClient.TradePay(alipayContent);
            return repose;
        }



        /// <summary>
        /// The subject joins the area ID, the configured branch name and a fixed suffix, so area 3
        /// gives "3-&lt;branch name&gt;-" and then the suffix. total_amount always has two
        /// decimals, so 12.5 becomes "12.50". An OperID of 0 sends an empty operator_id.
        /// </summary>
        private static AlipayTradePayContentBuilder BuildPayContent(OrderModel order, string paymentCode)
        {
            var section = ConfigurationManager.GetSection("c") as CenterSection;

            var outTradeNo = order.OrderNo;

            var info = new AlipayTradePayContentBuilder
            {
                seller_id = AlipayConfig.Instance().Partner,
                out_trade_no = outTradeNo,
                scene = "bar_code",
                auth_code = paymentCode,
                total_amount = order.Amount.ToString("F2"),
                subject = string.Format("{0}-{1}-停车缴费", order.AreaID, section.Branch.Name),
                timeout_express = "2m",
                body = "",
                store_id = order.AreaID.ToString(),
                operator_id = order.OperID == 0 ? "" : order.OperID.ToString()
            };

            return info;
        }
    }
}
