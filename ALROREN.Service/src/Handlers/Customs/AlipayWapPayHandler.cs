/*
 * Produces an Alipay mobile-web payment page for an unpaid parking order. Handle reads the order
 * number and request source, takes the callback and notify URLs from the request or, when they are
 * absent or empty, builds them from the branch address in the "c" configuration section, and then
 * calls BuildRequest. BuildRequest reloads the order and runs ReCalc on it. It then calls the
 * configured gateway with alipay.wap.trade.create.direct to get a request_token, and builds the
 * alipay.wap.auth.authAndExecute request whose text is returned as payPage. An order that is
 * missing or no longer unpaid returns code 1 and no Alipay call is made.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Park.Entity;
using ALROREN.Park.Order;
using ALROREN.Service.Configurations;
using log4net;
using ALROREN.Center.WSModel;
using System.Configuration;
using System.Collections.Generic;
using tordenia.AlipayServices;
using tordenia.AlipayServices.WapPay;

using System.Web;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{

    /// <summary>
    /// 调用支付宝手机网站支付处理器
    /// </summary>
    public class AlipayWapPayHandler : HandlerBase
    {
        public AlipayWapPayHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            //商户订单号，商户网站订单系统中唯一订单号，必填
            string out_trade_no = req.Data["orderNo"].ToString();
            // payRequestSource must be an integer string, because it is later passed to int.Parse
            // and cast to PayRequestSource.
            string payRequestSource = req.Data["payRequestSource"].ToString();

            //服务器异步通知页面路径
            string notify_url = null;
            //需http://格式的完整路径，不能加?id=123这类自定义参数

            //页面跳转同步通知页面路径
            string call_back_url = null;

            // The branch address from this section is used only for URLs the request leaves out.
            CenterSection section = ConfigurationManager.GetSection("c") as CenterSection;

            if (req.Data["callbackUrl"] == null || string.IsNullOrEmpty(req.Data["callbackUrl"].ToString()))
            {
                call_back_url = string.Format("{0}:{1}/{2}",
                    section.Branch.RemoteIp, section.Branch.Port, "alipay.wappay.aspx/callback");
            }
            else
            {
                call_back_url = req.Data["callbackUrl"].ToString();
            }

            if (string.IsNullOrEmpty(call_back_url))
            {
                throw new Exception("同步通知页面路径缺失");
            }

            if (req.Data["notifyUrl"] == null || string.IsNullOrEmpty(req.Data["notifyUrl"].ToString()))
            {
                // Built the same way as the callback URL, with "notify" as the last path segment.
                notify_url = string.Format("{0}:{1}/{2}",
                    section.Branch.RemoteIp, section.Branch.Port, "alipay.wappay.aspx/notify");
            }
            else
            {
                notify_url = req.Data["notifyUrl"].ToString();
            }

            if (string.IsNullOrEmpty(notify_url))
            {
                throw new Exception("服务器异步通知页面路径缺失");
            }

            // A non-numeric payRequestSource makes int.Parse throw here, before any order lookup.
            var packet = BuildRequest(out_trade_no, (PayRequestSource)int.Parse(payRequestSource),
                call_back_url, notify_url);

            return packet;
        }

        /// <summary>
        /// Runs the park calculator's recalculation on the order before its Amount is read. A
        /// failed result throws with the calculator's message. The one exception is status 12 when
        /// at least one bill discount is returned, which is allowed to continue to payment.
        /// </summary>
        private void ReCalc(OrderModel payOrder)
        {
            ParkFactory parkFactory = new ParkFactory();
            CalcBase calculator = parkFactory.CreateCalculator();
            var calcResult = calculator.ReCalc(payOrder);
            if (!calcResult.Success)
            {
                if (calcResult.Status == 12 && calcResult.BillDiscounts != null && calcResult.BillDiscounts.Count > 0)
                { }
                else
                {
                    throw new Exception(calcResult.Message);
                }
            }
        }

        /// <summary>
        /// 创建请求源
        /// </summary>
        private ResJsonPacket BuildRequest(string orderNo, PayRequestSource payRequestSource, string callbackUrl, string notifyUrl)
        {
            ResJsonPacket packet = new ResJsonPacket();

            ParkFactory parkFactory = new ParkFactory();
            IOrderService payOrderService = parkFactory.GetService<IOrderService>();
            OrderModel payOrder = payOrderService.GetOrder(orderNo);//加载订单
            // A null order, or any status other than Unpaid, ends here with code 1, so an order
            // cancelled elsewhere never reaches the gateway.
            if (payOrder == null || payOrder.Status != OrderStatus.Unpaid)
            {
                packet.Code = 1;
                packet.Message = "订单已在别处取消";
                return packet;
            }

            payOrder.PayRequestSource = (int)payRequestSource;
            DateTime payRequestTime = DateTime.Now;

            string CatAreaID = null;
            string catEnabled = ConfigurationManager.AppSettings["CatEnabled"];
            // CatEnabled counts as on for "true" in any letter case or for "1". Only then is
            // CatAreaID read, and it prefixes the subject. For example, area "A3" gives "A3-缴停车费",
            // while an off setting gives just "缴停车费".
            if (!string.IsNullOrEmpty(catEnabled) && 
                (catEnabled.ToLower() == "true" || catEnabled == "1"))
            {
                CatAreaID = System.Configuration.ConfigurationManager.AppSettings["CatAreaID"];
            }

            // The recalculation runs before the amount is formatted, so the fee sent to Alipay is
            // the one computed here, not the stored one.
            this.ReCalc(payOrder);
            
            string gateway = ConfigurationManager.AppSettings["alipay.gateway"];

            //2、构造要请求的参数数组，无需改动
            string format = "xml";
            // format and v are shared by both gateway requests. req_id is the request time to the
            // second, in yyyyMMddHHmmss form.
            string v = "2.0";
            //请求号，须保证每次请求都是唯一
            string req_id = payRequestTime.ToString("yyyyMMddHHmmss");

            //支付宝服务器主动通知商户网站里指定的页面http路径。
            string notify_url1 = System.Security.SecurityElement.Escape(notifyUrl);

            //需http://格式的完整路径，不能加?id=123这类自定义参数

            //页面跳转同步通知页面路径
            string call_back_url1 = System.Security.SecurityElement.Escape(callbackUrl);

            //商户网站的wap地址，出现在支付宝支付宝内的我的账户页面，提示"上支付宝XXX页面购买"按照文案设置规则，"XXX"为获取到的请求a参数"发起支付app的app_name"的值，当发起的支付请求a参数中"发起支付app的app_name"的值为"WAP"时显示WAP首页的URL。
            string merchant_url1 = AlipayConfig.Instance().Merchant_Url;
            // For Client requests the merchant URL from AlipayConfig is replaced with the
            // CatPayBackUrl app setting.
            if (payRequestSource == PayRequestSource.Client )
            {
                merchant_url1 = ConfigurationManager.AppSettings["CatPayBackUrl"];
            }

            //卖家支付宝帐户
            string seller_email = AlipayConfig.Instance().Seller_EMail;
            //商户订单号,商户网站订单系统中唯一订单号，必填
            string out_trade_no1 = orderNo.Trim();

            //订单名称
            string subject = string.Format("{0}缴停车费",
                (string.IsNullOrEmpty(CatAreaID) ? string.Empty : CatAreaID + "-"));

            //付款金额
            string total_fee = payOrder.Amount.ToString("F2");

            //请求业务参数详细
            string req_data = "<direct_trade_create_req><notify_url>" + notify_url1 + "</notify_url><call_back_url>"
    + call_back_url1 + "</call_back_url><seller_account_name>" + seller_email
    + "</seller_account_name><out_trade_no>" + out_trade_no1 + "</out_trade_no><subject>" + subject
    + "</subject><total_fee>" + total_fee + "</total_fee><merchant_url>"
    + merchant_url1 + "</merchant_url><pay_expire>5</pay_expire></direct_trade_create_req>";

            //把请求参数打包成数组
            Dictionary<string, string> sParaTemp = new Dictionary<string, string>();
            // Both parameter sets carry partner, the lower-cased charset, the upper-cased sign
            // type, format and v; only the create call also carries req_id. Inside req_data the
            // amount uses "F2" (12.5 becomes "12.50"). Only the two URLs pass through
            // SecurityElement.Escape, so characters such as & and < in them stay valid XML.
            sParaTemp.Add("partner", AlipayConfig.Instance().Partner);
            sParaTemp.Add("_input_charset", AlipayConfig.Instance().Input_charset.ToLower());
            sParaTemp.Add("sec_id", AlipayConfig.Instance().Sign_type.ToUpper());
            sParaTemp.Add("service", "alipay.wap.trade.create.direct");
            sParaTemp.Add("format", format);
            sParaTemp.Add("v", v);
            sParaTemp.Add("req_id", req_id);
            sParaTemp.Add("req_data", req_data);

            //建立请求
            string sHtmlText = AlipaySubmit.BuildRequest(gateway, sParaTemp);

            //URLDECODE返回的信息
            Encoding code = Encoding.GetEncoding(AlipayConfig.Instance().Input_charset);

            // The gateway reply is URL-encoded in the configured charset, so it is decoded with
            // that same encoding before ParseResponse. If the parsed reply has no request_token,
            // the dictionary lookup below throws KeyNotFoundException.
            sHtmlText = HttpUtility.UrlDecode(sHtmlText, code);

            //解析远程模拟提交后返回的信息
            Dictionary<string, string> sPara = AlipaySubmit.ParseResponse(sHtmlText);

            //获取request_token
            string request_token = sPara["request_token"];

            //req_data内容
            string req_data_auth = "<auth_and_execute_req><request_token>" + request_token + "</request_token></auth_and_execute_req>";
            //构造请求参数数组
            Dictionary<string, string> sParaTemp_auth = new Dictionary<string, string>();
            // The second call carries only the token from the first call. This overload is given
            // "get" and the button text "确认", and its result goes to the caller unparsed as
            // payPage.
            sParaTemp_auth.Add("partner", AlipayConfig.Instance().Partner);
            sParaTemp_auth.Add("_input_charset", AlipayConfig.Instance().Input_charset.ToLower());
            sParaTemp_auth.Add("sec_id", AlipayConfig.Instance().Sign_type.ToUpper());
            sParaTemp_auth.Add("service", "alipay.wap.auth.authAndExecute");
            sParaTemp_auth.Add("format", format);
            sParaTemp_auth.Add("v", v);
            sParaTemp_auth.Add("req_data", req_data_auth);

            //建立请求
            string sHtmlText_auth = AlipaySubmit.BuildRequest(gateway, sParaTemp_auth, "get", "确认");

            // Success is reached only after both gateway steps, because any exception from them
            // propagates out of Handle.
            packet.Code = 200;
            packet.Status = true;
            JObject data = new JObject();
            data["payPage"] = sHtmlText_auth;
            packet.Data = data;

            return packet;
        }

    }
}
