/*
 * Cancels a parking charge order. The calculator's Cancel runs first. Only when it succeeds is the
 * stored order marked cancelled, its score card cancelled, its unused shopping bills deleted and,
 * depending on configuration, its toll data removed. A failed cancel is logged and rethrown as an
 * exception, so this method returns no error packet.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Park.Order;
using ALROREN.Park.ScoreCard;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park.TollData;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class ChargeCancelHandler : HandlerBase
    {
        public ChargeCancelHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            res.Code = 200;
            res.Status = true;
            ParkFactory fact = new ParkFactory();
            CalcBase calculator = fact.CreateCalculator();
            Parameter parameter = new Parameter();
            // credential and credentialtype are read without checks, so both must be present, and
            // credentialtype must convert to int.
            parameter.Credential = req.Data["credential"].ToString();
            parameter.CredentialType = req.Data["credentialtype"].ToObject<int>();
            if (req.Data["orderno"] != null && req.Data["orderno"].ToString() != "")
            {
                parameter.OrderNo = req.Data["orderno"].ToString();
            }
            else//缺少订单号
            {
                // Without an orderno, the prepared success packet is returned and nothing is
                // cancelled.
                return res;
            }

            Logger.GetRoot().Info(string.Format("正在取消订单【{0}】...", parameter.OrderNo));

            CommitResult result = calculator.Cancel(parameter);
            if (result.Success)
            {
                IOrderService orderService = fact.GetService<IOrderService>();
                // The order is read before its status changes. A null result skips only the steps
                // that need its OrderNo and CardID; the status update and the score card cancel
                // still run with the request's order number.
                OrderModel order = orderService.GetOrder(parameter.OrderNo);
                orderService.UpdateOrderStatus(parameter.OrderNo, OrderStatus.CANCELLED); //将订单的状态改为取消


                ParkFactory parkFact = new ParkFactory();
                ScoreCardProvider scProvider = parkFact.CreateScoreCardProvider();
                scProvider.CancelScoreCard(parameter.OrderNo);//取消积分卡

                if (order != null)
                {
                    IShoppingBillService shoppingBillService = parkFact.GetService<IShoppingBillService>();
                    shoppingBillService.DeleteUnusedShoppingBillByOrderNo(order.OrderNo);
                    // When ParkFactory.KeepTollData is true, the toll records for the order's
                    // CardID are kept.
                    if (!ParkFactory.KeepTollData)//受费记录不保留时，清除受费记录
                    {
                        ITollDataService tollDataSrv = parkFact.GetService<ITollDataService>();
                        tollDataSrv.DeleteTollDataByCardId(order.CardID);
                    }
                }
                Logger.GetRoot().Info(string.Format("已成功取消订单【{0}】。", parameter.OrderNo));
            }
            else
            {
                Logger.GetRoot().Error(string.Format("取消订单时出现错误：{0}", result.Message));
                throw new Exception(result.Message);
            }
            return res;
        }
    }
}
