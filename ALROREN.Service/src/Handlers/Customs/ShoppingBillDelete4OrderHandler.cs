/*
 * Removes a shopping receipt from an order by bar code and returns the order's recalculated
 * charge. The order is fetched and checked before the try block, so a missing or timed-out order
 * throws out of the handler. Failures during deletion or recalculation become a code 500 packet
 * instead. After the delete, a ParkFactory calculator recalculates the order, and the result is
 * serialized with the current tariff.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park;
using ALROREN.Pub;
using ALROREN.Center.Comm;
using Newtonsoft.Json.Linq;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.Charge;
using ALROREN.Park.Order;
using ALROREN.Center.WSModel;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 订单中删除不匹配的购物小票
    /// </summary>
    public class ShoppingBillDelete4OrderHandler : HandlerBase
    {
        public ShoppingBillDelete4OrderHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            string orderNo = null;
            string barCode = null;
            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                throw new Exception("订单编号为空");
            }
            orderNo = req.Data["orderNo"].ToString();
            if (req.Data["barcode"] == null || req.Data["barcode"].ToString() == "")
            {
                throw new Exception("条码号为空");
            }
            barCode = req.Data["barcode"].ToString();
            // When counter is given it becomes a prefix of the bar code: counter 3 and barcode
            // 8801 give 3-8801, which is the key passed to the delete.
            if (req.Data["counter"] != null && req.Data["counter"].ToString() != "")
            {   // 小票收银机编号(可选,数字)
                barCode = string.Format("{0}-{1}", req.Data["counter"].ToString(), barCode);
            }

            int param_ret = 0;
            ResJsonPacket res = new ResJsonPacket();

            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysInfoSetSvc = pubFactory.GetService<ISysInfoSetService>();
            ParkFactory pfactory = new ParkFactory();
            IOrderService orderSvc = pfactory.GetService<IOrderService>();
            IShoppingBillService shopBillSvc = pfactory.GetService<IShoppingBillService>();
            // SystemType is copied from the factory onto the order service before the order is
            // read.
            orderSvc.SystemType = pfactory.SystemType;
            string curTariff = sysInfoSetSvc.GetItemValue("Parking", "TariffCur");
            
            OrderModel order = orderSvc.GetOrder(orderNo);
               
            if (order == null || order.Status == OrderStatus.TimeOut)
            {
                throw new Exception("订单不存在或因超时而被取消");
            }
           
            try
            {

                param_ret = shopBillSvc.DeleteShoppingBillByBarCode(barCode);
                // A result of 0 only logs a warning. The order is still recalculated, so the
                // response reflects whatever receipts remain.
                if (param_ret == 0)
                {
                    Logger.GetRoot().Warn(string.Format("无法删除购物小票【{0}】记录",barCode));
                }

                CalcBase calcBase = pfactory.CreateCalculator();
                CalcResult calcRes = calcBase.ReCalc(order);
                if (!calcRes.Success)
                {
                    // A failed recalculation with status 12 that still has at least one receipt
                    // attached is accepted and returned as a success. Any other failure throws,
                    // and its message becomes the response message.
                    if (calcRes.Status == 12 && calcRes.ShoppingBills != null && calcRes.ShoppingBills.Count>0)// 小票冲抵
                    { 
                    }else
                    {
                        throw new Exception(calcRes.Message);
                    }
                }

                res.Data = calcRes.ToJObject(curTariff);
                res.Status = true;
                res.Code = 200;
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Message = ex.Message;

            }
            return res;
        }
    }
}
