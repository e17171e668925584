/*
 * Handles a payment-result notification from a handheld terminal. A non-successful payState is
 * acknowledged without committing anything. On success, the handler loads the pending charge by
 * its calculator id, commits it as a Spire payment for that licence plate, and returns the parking
 * details together with the branch number and name read from configuration.
 */
using System;

using ALROREN.Center.WSModel;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;

using ALROREN.Park;
using ALROREN.Park.Tariff;
using ALROREN.Pub.Card;

using tordenia.os.Util;
using ALROREN.Park.Order;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;
using ALROREN.Center.Configurations;
using System.Configuration;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 手持机支付返回信息处理类
    /// </summary>
    public class JalvoraPayFeeInfoHandler : HandlerBase
    {

        public JalvoraPayFeeInfoHandler(ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// 请求示例：{"notifyType":"returnPayFeeInfo","payState":1,"payMethod":4,"carNum":"京A00000","calcId":20180713184105365,
        /// "spaceType":11,"parkNumber":38,"orderAmount":3000}
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {

            //支付状态：0:支付失败 1:支付成功
            if (req.Data["payState"] == null || req.Data["payState"].ToString() == "")
                throw new Exception("支付状态为空");

            //返回对象
            JalvoraResJsonPacket resPacket = new JalvoraResJsonPacket();

            //计算器流水号             
            long calcId = 0;

            //如果不为1 则支付失败
            if (req.Data["payState"].ToString() != "1")
            {
                // Any payState other than "1" returns code 200 here, before carNum and calcId are
                // validated, so a failure notice needs neither field.
                resPacket.Code = 200;
                resPacket.Message = "支付失败，不提交费用";
                return resPacket;
            }

            if (req.Data["carNum"] == null || req.Data["carNum"].ToString() == "")
                throw new Exception("车牌号为空");

            if (req.Data["calcId"] == null || req.Data["calcId"].ToString() == "")
                throw new Exception("计费编号为空");


            // calcId is parsed as a long because it is a long serial number that may not fit in an
            // int.
            if (!long.TryParse(req.Data["calcId"].ToString(), out calcId))
            {
                throw new Exception("计费编号格式错误");
            }

            ParkFactory pFactory = new ParkFactory();
            // The section named "c" supplies the branch number and name copied into the response.
            CenterSection centerSection = ConfigurationManager.GetSection("c") as CenterSection;


            string carNum = req.Data["carNum"].ToString();

            IOrderService orderService = pFactory.GetService<IOrderService>();
            CommitParameter commitParameter = new CommitParameter();
            commitParameter.PayType = (PayType)PayType.Spire;
            commitParameter.Credential = carNum;
            commitParameter.CredentialType = 1;

            CalcBase calcBase = pFactory.CreateCalculator();
            // The pending order is looked up by calculator id; if none is found, nothing is
            // committed.
            OrderModel order = calcBase.GetTempChargeInfo(orderService, calcId);
            if (order == null) throw new Exception("缴费订单不存在");
            commitParameter.CalcID = calcId;
            // The commit uses the amount stored on the order; the request's orderAmount field is
            // not read.
            commitParameter.PayAmount = order.Amount;

            CommitResult commitResult = calcBase.Commit(commitParameter);
            // A failed commit is turned into an exception that carries the calculator's message.
            if (commitResult.Success == false)
            {
                throw new Exception(commitResult.Message);
            }

            //返回值
            resPacket.Code = 200;
            resPacket.Message = "成功";

            // leaveState is always "1", and orderNo carries the order's CardInId.
            JObject bis = new JObject();
            bis["carNum"] = order.LicensePlate;
            bis["stratTime"] = tordenia.os.Util.DateUtil.Format(order.InDate);
            bis["leaveTime"] = tordenia.os.Util.DateUtil.Format(order.OutDate);
            bis["shouldMoney"] = order.Amount.ToString();
            bis["dealTime"] = tordenia.os.Util.DateUtil.Format(DateTime.Now);
            bis["leaveState"] = "1";
            bis["parkId"] = centerSection.Branch.No;
            bis["parkName"] = centerSection.Branch.Name;
            bis["orderNo"] = order.CardInId.ToString();
            resPacket.Data = bis;
            return resPacket;
        }

    }
}
