/*
 * Attaches a shopping receipt to an existing parking order and returns the order's recalculated
 * charge. It checks the request fields and confirms the order exists and is not cancelled. It also
 * checks that no receipt is already stored under the barcode, fetches the receipt through the
 * provider, saves it against the order and runs a recalculation. Errors before the save propagate
 * to the caller as exceptions, while errors from the save onward become a 500 response.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 购物小票添加
    /// </summary>
    public class ShoppingBillAdd4OrderHandler : HandlerBase
    {
        public ShoppingBillAdd4OrderHandler(Configurations.ServiceItemElement config)
            : base(config)
        {

        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            Park.ShoppingBill.ShoppingBillGetParameter param = new Park.ShoppingBill.ShoppingBillGetParameter();
            string orderNo = null;
            string barcode = null;

            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                throw new Exception("订单编号为空");
            }
            orderNo = req.Data["orderNo"].ToString();
            param.OrderNo = orderNo;
            //条码
            if (req.Data["barcode"] == null || req.Data["barcode"].ToString() == "")
            {
                throw new Exception("条码号为空");
            }
            barcode = req.Data["barcode"].ToString();
            param.Barcode = barcode;
            //柜台号
            if (req.Data["counter"] != null && req.Data["counter"].ToString() != "")
            {
                param.Counter = req.Data["counter"].ToString();
                // Only the local barcode gets the counter prefix, while param.Barcode stays raw.
                // With counter "A3" and barcode "123", the duplicate check and rollback use
                // "A3-123" but the provider receives "123".
                barcode = string.Format("{0}-{1}", param.Counter, barcode);
            }
            //金额
            if (req.Data["money"] != null && req.Data["money"].ToString() != "")
            {
                // This runs before the try block, so a non-numeric money value throws out of
                // Handle instead of producing a 500 response.
                param.Money = System.Convert.ToDecimal(req.Data["money"].ToString());
            }
            ResJsonPacket resp = new ResJsonPacket();
            Pub.PubFactory pubFactory = new Pub.PubFactory();
            Pub.SysInfoSet.ISysInfoSetService isyssvc = pubFactory.GetService<Pub.SysInfoSet.ISysInfoSetService>();

            //获取服务
            ParkFactory parkFactory = new ParkFactory();
            Park.Order.IOrderService iorderSvc = parkFactory.GetService<Park.Order.IOrderService>();
            // The order service is given the factory's SystemType before GetOrder is called.
            iorderSvc.SystemType = parkFactory.SystemType;
            Park.ShoppingBill.IShoppingBillService shoppingbillSvc = parkFactory.GetService<Park.ShoppingBill.IShoppingBillService>();
            Park.ShoppingBill.ShoppingBillProvider provider = parkFactory.CreateShoppingBillProvider(shoppingbillSvc);

            Center.WSModel.OrderModel orderModel = iorderSvc.GetOrder(orderNo);
            if (orderModel == null || orderModel.Status == Center.WSModel.OrderStatus.Cancel)
            {
                throw new Exception("订单不存在或因超时而被取消");
            }
            param.WSNo = orderModel.WorkStationNo;
            Park.ShoppingBill.ShoppingBillModel mdl = shoppingbillSvc.GetShoppingBillByBarCode(barcode);
            // Any stored receipt with this key is rejected: a used one gets its own message, an
            // unused one the "already added" message.
            if (mdl != null && mdl.Used)
            {
                throw new Exception("购物小票已使用");
            }
            else if (mdl != null)
            {
                throw new Exception("购物小票已添加");
            }
            // The currency unit is read here and only used later, to format the recalculated
            // result.
            string unit = isyssvc.GetItemValue("Parking", "TariffCur");
            mdl = provider.GetShoppingBill(param);
            if (mdl == null)
            {
                throw new Exception("购物小票不存在");
            }
            try
            {
                mdl.OrderNo = orderNo;
                mdl.CardID = orderModel.CardID;
                mdl.CardNo = orderModel.CardNo;
                mdl.WorkStationNo = orderModel.WorkStationNo;
                //增加购物小票
                shoppingbillSvc.InsertShoppingBill(mdl);

                //重算订单
                Park.Charge.CalcBase calculator = parkFactory.CreateCalculator();
                Park.Charge.CalcResult r = calculator.ReCalc(orderModel);
                // A failed recalculation is still treated as success when Status is 12 and the
                // result carries at least one shopping bill.
                if (!r.Success && !(r.Status == 12 && r.ShoppingBills != null && r.ShoppingBills.Count > 0))
                {
                    throw new Exception(r.Message);
                }

                resp.Data = r.ToJObject(unit);
                resp.Status = true;
                resp.Code = 200;

            }
            catch (Exception ex)
            {
                //撤销本次添加的购物小票
                shoppingbillSvc.DeleteShoppingBillByBarCode(barcode);
                resp.Code = 500;
                resp.Message = ex.Message;

            }

            return resp;
        }
    }
}
