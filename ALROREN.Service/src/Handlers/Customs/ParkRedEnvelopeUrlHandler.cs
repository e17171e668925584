/*
 * Obtains a red-envelope URL for a parking order. The handler reads the optional record IDs,
 * controller number and plate, and requires orderNo and amount. It generates a merchant order
 * number and checks that any given controller is registered. It then asks the order service for
 * the URL, using the RedEnvelopeHost and CatAreaID app settings. An empty URL sets Status false;
 * otherwise the URL is returned as redEnvelopeUrl in Data.
 */
using System;
using System.Configuration;
using System.Text;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Controller;
using ALROREN.Park.Order;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取红包url
    /// </summary>
    public class ParkRedEnvelopeUrlHandler : HandlerBase
    {
        public ParkRedEnvelopeUrlHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// Seeded once and shared by all calls to RandomString.
        /// </summary>
        private static readonly Random StrRandom = new Random();

        /// <summary>
        /// Random.Next's upper bound is exclusive, so offset + 26 yields 'A'–'Z' (or 'a'–'z' when
        /// lowerCase). For example, size 3 might give "QXB". The final ToLower changes nothing for
        /// the lowercase range.
        /// </summary>
        public static string RandomString(int size, bool lowerCase = false)
        {
            var builder = new StringBuilder(size);

            // Unicode/ASCII Letters are divided into two blocks
            // (Letters 65–90 / 97–122):
            // The first group containing the uppercase letters and
            // the second group containing the lowercase.  

            // char is a single Unicode character  
            char offset = lowerCase ? 'a' : 'A';
            const int lettersOffset = 26; // A...Z or a..z: length=26  

            for (var i = 0; i < size; i++)
            {
                var @char = (char)StrRandom.Next(offset, offset + lettersOffset);
                builder.Append(@char);
            }

            return lowerCase ? builder.ToString().ToLower() : builder.ToString();
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            Logger.GetRoot().InfoFormat("参数：[{0}]", req.Data);

            ResJsonPacket resP = new ResJsonPacket()
            {
                Code = 200,
                Status = true
            };

            long cardInOutId = 0;//临时卡进出记录标识
            long calcId = 0;//料金计算标识
            string controllerNo = string.Empty;//控制机唯一编码
            string licensePlate = string.Empty;//车牌号
            // These IDs are parsed as Int32 and then widened to long, so values beyond the Int32
            // range throw. An empty or missing value leaves them at 0.
            if (req.Data["cardInOutId"] != null && !string.IsNullOrEmpty(req.Data["cardInOutId"].ToString())) cardInOutId = Convert.ToInt32(req.Data["cardInOutId"].ToString());
            if (req.Data["calcId"] != null && !string.IsNullOrEmpty(req.Data["calcId"].ToString())) calcId = Convert.ToInt32(req.Data["calcId"].ToString());
            if (req.Data["controllerNo"] != null) controllerNo = req.Data["controllerNo"].ToString();
            if (req.Data["licensePlate"] != null) licensePlate = req.Data["licensePlate"].ToString();

            // A missing orderNo key throws on ToString before the emptiness check; an empty value
            // throws the explicit message. The same pattern applies to amount.
            string orderNo = req.Data["orderNo"].ToString();
            if (string.IsNullOrEmpty(orderNo))
            {
                throw new Exception("订单号不能为空");
            }

            // The result is 17 timestamp digits plus 11 uppercase letters, 28 characters in all.
            string merchantOrderNo = DateTime.Now.ToString("yyyyMMddHHmmssfff") + RandomString(11, false);//商户+时间戳+随机数，生成唯一订单号 ，毫秒级的时间戳保证了大体的排序顺序

            if (string.IsNullOrEmpty(req.Data["amount"].ToString()))
            {
                throw new Exception("金额不能为空");
            }
            decimal amount = Convert.ToDecimal(req.Data["amount"].ToString());

            ParkFactory parkFactory = new ParkFactory();

            IOrderService orderService = parkFactory.GetService<IOrderService>();

            // The controller is checked only when a controller number was supplied. An unknown
            // controller aborts with an exception.
            if (!string.IsNullOrEmpty(controllerNo))
            {
                IControllerService controllerService = parkFactory.CreateControllerService();
                ControllerModel controllerModel = controllerService.GetController(controllerNo);
                if (controllerModel == null)
                    throw new Exception("此控制机未登记");
            }

            string RedEnvelopeHost = ConfigurationManager.AppSettings["RedEnvelopeHost"];
            string catAreaID = ConfigurationManager.AppSettings["CatAreaID"];
            string redEnvelopeUrl = orderService.GetRedEnvelopeUrl(RedEnvelopeHost, catAreaID, cardInOutId, calcId, controllerNo, licensePlate, orderNo, merchantOrderNo, amount);
            // Code stays 200 and no message is set; only Status signals the failure.
            if (string.IsNullOrEmpty(redEnvelopeUrl))
            {
                resP.Status = false;

            }
            else
            {
                resP.Data = new JObject();
                resP.Data["redEnvelopeUrl"] = redEnvelopeUrl;
            }
            return resP;
        }
    }
}
