/*
 * Adds a merchant discount from a toll device to a parking order and returns the recalculated
 * charge. Handle reads orderNo, tollDevID, discountId and the optional operId and recordType. It
 * then checks that the device exists, belongs to a business, and that the business has the given
 * discount. After the order and system-rule checks, it inserts a toll record carrying the device's
 * business and discount and re-runs the fee calculator on the order. Checks before the try block
 * throw to the caller; failures inside it come back as a Code 500 packet.
 */
using System;

using Newtonsoft.Json.Linq;

using ALROREN.Park.Order;

using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub.Card;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.TollData;
using ALROREN.Center.Comm;
using ALROREN.Pub;
using ALROREN.Park.TollDevice;
using ALROREN.Park;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 添加订单折扣
    /// </summary>
    public class DiscountAdd4OrderHandler : HandlerBase
    {
        public DiscountAdd4OrderHandler(ServiceItemElement config)
            : base(config)
        {

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            //1.纠正参数类型
            string orderNo = null;
            int tollDevID = 0;//消费机编号
            int discountId = 0;//折扣优惠类型
            int operId = 0;
            int recordType = -1; //优惠记录类型，0-停车场上行接口消费 1-即缴，2-场外扫码 3-自助机，4-工商银行移动支付，5-外部商户发放优惠
            if (req.Data["operId"] != null)
            {
                if (!int.TryParse(req.Data["operId"].ToString(), out operId))
                {
                    throw new Exception("操作员ID参数有误");
                }
            }
            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                throw new Exception("订单编号为空");
            }
            orderNo = req.Data["orderNo"].ToString();
            // tollDevID and discountId are required: a missing, empty or non-numeric value is
            // rejected.
            if (req.Data["tollDevID"] == null || req.Data["tollDevID"].ToString() == "" || !int.TryParse(req.Data["tollDevID"].ToString(), out tollDevID))
            {
                throw new Exception("消费设备号为空或无效");
            }
            if (req.Data["discountId"] == null || req.Data["discountId"].ToString() == "" || !int.TryParse(req.Data["discountId"].ToString(), out discountId))
            {
                throw new Exception("折扣编号为空或无效");
            }
            // recordType is optional and keeps -1 when missing or empty.
            if (req.Data["recordType"] != null && req.Data["recordType"].ToString() != "" && !int.TryParse(req.Data["recordType"].ToString(), out recordType))
            {
                throw new Exception("优惠记录类型为空或无效");
            }
            //2.业务操作
            ResJsonPacket resJson = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysService = pubFactory.GetService<ISysInfoSetService>();
            ICardService cardService = pubFactory.GetService<ICardService>();

            ParkFactory factory = new ParkFactory();
            IOrderService orderService = factory.GetService<IOrderService>();
            ITollDataService tollService = factory.GetService<ITollDataService>();
            ITollDeviceService tollDevService = factory.GetService<ITollDeviceService>();

            orderService.SystemType = factory.SystemType;

            string appCur = sysService.GetItemValue("Parking", "TariffCur");

            //3.扫描的是消费机二维码
            TollDeviceModel tolldev = tollDevService.GetTollDeviceByDevID(tollDevID);
            if (tolldev == null)
            {
                throw new Exception("消费机设备不存在");
            }
            // A device whose business ID is 0 or negative cannot grant discounts, because that ID
            // keys both the discount lookup and the stored record.
            if (tolldev.BusinessID <=0)
            {
                throw new Exception("消费机未指定商户");
            }
            // The discount must be defined for this device's business, not merely exist as an ID.
            if (!cardService.ExistsDiscountSet(tolldev.BusinessID, discountId))
            {
                throw new Exception("折扣编号不存在");
            }
            
            //4.得到订单
            ALROREN.Center.WSModel.OrderModel order = orderService.GetOrder(orderNo);

            // Besides cancelled orders, this handler also refuses overdue ones.
            if (order == null || order.Status == ALROREN.Center.WSModel.OrderStatus.Cancelled || order.Status == ALROREN.Center.WSModel.OrderStatus.Overdue)
            {
                throw new Exception("订单不存在或因超时而被取消");
            }
            //5.若只允许在入场当天发优惠，则进行入场时间比较
            if (sysService.OnlyDiscountForCarOnEnterDay() && order.InDate.Date != DateTime.Now.Date)
            {
                throw new Exception("只允许对当天入场的车辆发放优惠");
            }
            //6.判断当前卡已经使用了该类型的优惠券的张数，如果大于零则不能继续使用
            if (sysService.IsSamDiscountUseOnce() && tollService.GetDiscountTypeNumber(order.CardID, tolldev.BusinessID, discountId) > 0)
            {
                // Counted by the device's business and the requested discount ID, and only when
                // the one-use-per-type setting is on.
                throw new Exception("同一折扣类型只能用一次");
            }
            //7.在数据从表中创建一个消费记录
            TollDataModel toll;
            ALROREN.Park.Charge.CalcBase calc;
            ALROREN.Park.Charge.CalcResult rest;
            try
            {
                // A new record is inserted on every call that gets this far; no lookup for an
                // earlier record is made here.
                toll = new TollDataModel();
                toll.CardID = order.CardID;
                toll.CardNo = order.CardNo;
                toll.CardInId = order.CardInId;
                // No barcode is involved in a device discount, so the field is stored empty.
                toll.BarCode = "";
                toll.BusinessID = tolldev.BusinessID;
                toll.DiscountID = discountId;
                toll.RecordType = recordType;
                //消费时间比订单进入时间晚若干秒，有利于计算程序定位优惠记录（有的计算模块是根据消费的时间判断在此之前的优惠总次数，小于上限结果才算有效）
                toll.TollDateTime = order.InDate.AddSeconds(10);
                // Ties the record to the device that granted the discount; the coupon handler does
                // not set this field.
                toll.TollDevID = tolldev.TollDevID;
                toll.WorkStationNo = order.WorkStationNo;
                toll.OperId = operId;
                tollService.InsertTollData(toll);

                //8.重新计价，并拼接返回的json信息
                calc = factory.CreateCalculator();
                rest = calc.ReCalc(order);
                // Same acceptance rule as for coupons: a failed result with Status 12 and at least
                // one bill discount is still returned with Code 200.
                if (!rest.Success && !(rest.Status == 12
                    && rest.BillDiscounts != null
                    && rest.BillDiscounts.Count > 0
                    ))
                {
                    throw new Exception(rest.Message);
                }
                resJson.Data = rest.ToJObject(appCur);
                resJson.Status = true;
                resJson.Code = 200;
            }
            catch (Exception ex)
            {
                // The toll record inserted above remains even when recalculation fails and this
                // branch returns Code 500.
                resJson.Code = 500;
                resJson.Message = ex.Message;
            }

            return resJson;
        }
    }
}
