/*
 * Removes a coupon, identified by barcode, from an existing parking order and returns a
 * recalculated charge. The handler checks orderNo and barcode, loads the order through the order
 * service, deletes the coupon records keyed by the order's license plate and the barcode, then has
 * the calculator recalculate the order. The result is serialized with the configured tariff
 * currency. Failed checks and a missing order throw out of Handle, while a failure during deletion
 * or recalculation becomes a 500 packet carrying the exception message.
 */
using System;
using System.Linq;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Park.ShoppingBill;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.TollData;

namespace ALROREN.Service.Handlers.Customs
{
    public class CouponDelete4OrderHandler : HandlerBase
    {
        public CouponDelete4OrderHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            string orderNo = null;
            string barcode = null;

            // A missing key and an empty string are both rejected, and any other JSON token is
            // accepted in its ToString form; barcode below follows the same rule.
            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                throw new Exception("订单编号为空");
            }
            else
            {
                orderNo = req.Data["orderNo"].ToString();
            }

            if (req.Data["barcode"] == null || req.Data["barcode"].ToString() == "")
            {
                throw new Exception("条码号为空");
            }
            else
            {
                barcode = req.Data["barcode"].ToString();
            }

            int del = 0;

            ResJsonPacket packet = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysInfoSetService = pubFactory.GetService<ISysInfoSetService>();
            ParkFactory parkFactory = new ParkFactory();
            IOrderService orderService = parkFactory.GetService<IOrderService>();
            ITollDataService tollDataService = parkFactory.GetService<ITollDataService>();
            
            // The factory's system type is copied onto the order service before GetOrder is
            // called.
            orderService.SystemType = parkFactory.SystemType;
            
            string tariffCur = sysInfoSetService.GetItemValue("Parking", "TariffCur");
            
            // An order that is missing or in Overdue status is rejected before any coupon record
            // is touched.
            OrderModel order = orderService.GetOrder(orderNo);
            //检查订单是否已存在
            if (order == null || order.Status == OrderStatus.Overdue)
            {
                throw new Exception("订单不存在或因超时而被取消");
            }

            try
            {
                //包含折扣券和免费券
                //先删除折扣记录，避免重复统计消息
                del = tollDataService.DeleteCoupon4LicensePlate(order.LicensePlate,barcode);
                // A zero count only logs a warning and recalculation still runs, so the caller
                // gets a fresh charge even when no coupon row matched.
                if (del == 0)
                {
                    Logger.GetRoot().Warn(string.Format("无法删除优惠券【{0}】优惠记录", barcode));
                }

                //重新计费
                ALROREN.Park.Charge.CalcBase calcLib = parkFactory.CreateCalculator();
                ALROREN.Park.Charge.CalcResult result = calcLib.ReCalc(order);
                // A failed result is still accepted when its status is Finish and it holds at
                // least one bill discount. Every other failure throws, and the catch below turns
                // it into a 500 response.
                if (!result.Success && 
                    (result.Status != ALROREN.Park.Status.Finish
                    || result.BillDiscounts == null || result.BillDiscounts.Count <= 0))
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

            return packet;
        }
    }
}
