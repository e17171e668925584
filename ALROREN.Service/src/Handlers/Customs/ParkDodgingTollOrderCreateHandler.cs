/*
 * Builds a system-free parking order from request fields and inserts it through the order service,
 * returning the order number, card number and card id. Missing required fields (plate, amount,
 * inTime, outTime) throw before anything is stored. Only errors from InsertOrder are caught and
 * returned as an error packet. The plate serves at once as voucher, bar code and licence plate.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 系统免停车订单创建接口
    /// </summary>
    public class ParkDodgingTollOrderCreateHandler : HandlerBase
    {
        public ParkDodgingTollOrderCreateHandler(ServiceItemElement config) : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            string lp = null;
            OrderModel order = new OrderModel();
            order.ChargeType = (ChargeType)5;//系统免
            // ChargeStartTime is the server's current time, not the request's inTime.
            order.ChargeStartTime = DateTime.Now;
            if (req.Data["plate"] == null || req.Data["plate"].ToString() == "")
            {
                throw new Exception("车牌号为空");
            }
            else
            {
                lp = req.Data["plate"].ToString();
                order.VoucherType = (int)VoucherTypeWhat.LICENSEPLATE;
                order.BarCode = lp;
                order.LicensePlate = lp;
            }

            if (req.Data["amount"] == null || req.Data["amount"].ToString() == "")
            {
                throw new Exception("应收金额为空");
            }
            else
            {
                // Receivable and Amount are both read from the amount field, so the order records
                // them as equal. The value must convert to decimal, or Convert.ToDecimal throws.
                order.Receivable = Convert.ToDecimal(req.Data["amount"].ToString());
            }
            if (req.Data["amount"] == null || req.Data["amount"].ToString() == "")
            {
                throw new Exception("实收金额为空");
            }
            else
            {
                order.Amount = Convert.ToDecimal(req.Data["amount"].ToString());
            }

            // Without payType the order uses PayType.SYSTEMFREE. A supplied value is cast from its
            // integer, so a number with no matching enum member is stored as it is.
            if (req.Data["payType"] == null || req.Data["payType"].ToString() == "")
            {
                order.PayType = PayType.SYSTEMFREE;//10
            }
            else
            {
                order.PayType = (PayType)Convert.ToInt32(req.Data["payType"].ToString());
            }

            if (req.Data["inTime"] == null || req.Data["inTime"].ToString() == "")
            {
                throw new Exception("入场时间为空");
            }
            else
            {
                // inTime and outTime are parsed with the current culture's date formats, and an
                // unparsable value throws FormatException.
                order.InDate = Convert.ToDateTime(req.Data["inTime"].ToString());
            }

            if (req.Data["outTime"] == null || req.Data["outTime"].ToString() == "")
            {
                throw new Exception("出场时间为空");
            }
            else
            {
                order.OutDate = Convert.ToDateTime(req.Data["outTime"].ToString());
            }

            //可选
            if (req.Data["wsNo"] != null && req.Data["wsNo"].ToString() != "")
            {
                order.WorkStationNo = req.Data["wsNo"].ToString();
            }

            //目的类型
            order.PurposeType = 1;

            ResJsonPacket res = new ResJsonPacket();
            ParkFactory factory = new ParkFactory();
            IOrderService orderService = factory.GetService<IOrderService>();
            orderService.SystemType = factory.SystemType;
            try
            {
                orderService.InsertOrder(order);
                JObject data = new JObject();
                // OrderNo, CardNo and CardID are read from the order after InsertOrder returns;
                // this handler never sets CardNo or CardID itself.
                data["orderNo"] = order.OrderNo;
                data["cardNo"] = order.CardNo;
                data["cardId"] = order.CardID;
                res.Data = data;

                res.Status = true;
                res.Code = (int)RestCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // Status is set to true only on success, so on failure only Code and Message carry
                // the error.
                res.Code = (int)RestCode.ERROR;
                res.Message = ex.Message;
            }
            return res;
        }
    }
}
