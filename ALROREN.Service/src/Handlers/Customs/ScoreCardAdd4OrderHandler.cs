/*
 * Applies a score card to a parking order and returns the recalculated charge, reversing the card
 * operation if the recalculation fails. After checking orderNo, cardNo and an optional numeric
 * cardType, it loads the order and computes a provisional charge for it. It then asks the score
 * card provider for score data built from the order and that charge. The data is inserted, the
 * order recalculated and the result serialized. If that step fails, CancelScoreCard is called for
 * the order, and its outcome sets the final Status and Message.
 */
using System;
using System.Linq;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park.ScoreCard;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;

namespace ALROREN.Service.Handlers.Customs
{
    public class ScoreCardAdd4OrderHandler : HandlerBase
    {
        public ScoreCardAdd4OrderHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            ShoppingBillGetParameter parameter = new ShoppingBillGetParameter();
            string orderNo = null;
            string barcode = null;
            int cardType = 0;


            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                throw new Exception("订单编号为空");
            }
            else
            {
                orderNo = req.Data["orderNo"].ToString();
            }

            // The card number arrives under the key cardNo but is kept in barcode and sent as
            // ScoreCardId.
            if (req.Data["cardNo"] == null || req.Data["cardNo"].ToString() == "")
            {
                throw new Exception("卡号为空");
            }
            else
            {
                barcode = req.Data["cardNo"].ToString();
            }

            parameter.Barcode = barcode;

            if (req.Data["cardType"] != null)
            {
                // An empty cardType leaves cardType at 0, while a non-empty value that is not an
                // integer throws.
                if (req.Data["cardType"].ToString() != "" && !int.TryParse(req.Data["cardType"].ToString(), out cardType))
                {
                    throw new Exception("无效的卡类型");
                }
            }

            ResJsonPacket packet = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysInfoSetService = pubFactory.GetService<ISysInfoSetService>();
            ParkFactory parkFactory = new ParkFactory();
            IOrderService orderService = parkFactory.GetService<IOrderService>();
            // The factory's system type is copied onto the order service before it is used to read
            // the order.
            orderService.SystemType = parkFactory.SystemType;
            ScoreCardProvider scoreCardService = parkFactory.CreateScoreCardProvider();
            IScoreCardService shoppingBillService = parkFactory.GetService<IScoreCardService>();

            ALROREN.Park.Charge.CalcBase calcLib = parkFactory.CreateCalculator();
            
            OrderModel order = orderService.GetOrder(orderNo);
            //检查订单是否已存在
            if (order == null || order.Status == OrderStatus.Overdue)
            {
                throw new Exception("订单不存在或因超时而被取消");
            }
            //实时计费
            OrderModel chargeOrder = calcLib.GetTempChargeInfo(orderService, orderNo);
            if (chargeOrder == null)
            {
                throw new Exception("计费信息已不存在");
            }

            ScoreCardGetParameter scoreCardGetParameter = new ScoreCardGetParameter();
            scoreCardGetParameter.CardId = order.CardID;
            scoreCardGetParameter.CardNo = order.CardNo;
            scoreCardGetParameter.LicensePlate = order.LicensePlate;
            scoreCardGetParameter.ScoreCardId = barcode;
            scoreCardGetParameter.ScoreCardType = cardType;
            scoreCardGetParameter.WorkStationNo = order.WorkStationNo;
            scoreCardGetParameter.OperId = order.OperID;
            scoreCardGetParameter.DayPayTime = chargeOrder.DayPayTime;
            scoreCardGetParameter.NightPayTime = chargeOrder.NightPayTime;
            scoreCardGetParameter.DayPaySum = chargeOrder.DayPaySum;
            scoreCardGetParameter.NightPaySum = chargeOrder.NightPaySum;

            // A null result means the card number was not found. This throws before any score data
            // is written, so no reversal is needed.
            ScoreDataModel model = scoreCardService.GetScoreCard(scoreCardGetParameter);
            if (model == null)
            {
                throw new Exception("卡号不存在");
            }

            string tariffCur = sysInfoSetService.GetItemValue("Parking", "TariffCur");
            try
            {
                // Score data is written first and the order recalculated afterwards; when
                // recalculation fails, CancelScoreCard is asked to reverse the card for this
                // order.
                shoppingBillService.InsertScoreData(model);

                //重新计费
                ALROREN.Park.Charge.CalcResult result = calcLib.ReCalc(order);
                // Exempt results are always accepted. Any other failed result passes only with
                // status Finish and at least one shopping bill, where coupon removal checks bill
                // discounts instead.
                if (result.Status != ALROREN.Park.Status.Exempt && (!result.Success &&
                    (result.Status != ALROREN.Park.Status.Finish || result.ShoppingBills == null || result.ShoppingBills.Count <= 0)))
                {
                    throw new Exception(result.Message);
                }

                packet.Data = result.ToJObject(tariffCur);
                packet.Status = true;
                packet.Code = 200;
            }
            catch (Exception ex)
            {
                packet.Code = 500;
                packet.Message = ex.Message;
            }
            // Reversal runs whenever Status is not true after the try block.
            if (!packet.Status)
            {
                Logger.GetRoot().Error("刷卡时计费失败：" + packet.Message);
                // Status is overwritten with the reversal outcome. A successful reversal therefore
                // returns Status true together with Code 500 and the original error message.
                packet.Status = scoreCardService.CancelScoreCard(orderNo);
                if (!packet.Status)
                {
                    Logger.GetRoot().Error("刷卡时计费失败且无法冲正会员卡");
                    packet.Message = "刷卡时计费失败且无法冲正会员卡";
                }
                else
                {
                    Logger.GetRoot().Info(string.Format("会员卡已冲正【{0},{1}】", orderNo, barcode));
                }
            }
            return packet;
        }
    }
}
