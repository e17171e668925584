/*
 * Applies a barcode coupon to a parking order and returns the recalculated charge. Handle checks
 * the request fields, then loads the coupon and refuses it if it is used up, not in status 0 or
 * expired. It then loads the order and applies the system rules on entry day, coupons per card and
 * one use per discount type. Next it writes a toll record linking the coupon to the order's card
 * and re-runs the fee calculator on the order.
 */
using System;

using Newtonsoft.Json.Linq;
using ALROREN.Park.Order;

using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.TollData;
using ALROREN.Park;
using ALROREN.Center.Comm;
using ALROREN.Pub;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 添加优惠券折扣
    /// </summary>
    public class CouponAdd4OrderHandler: HandlerBase
    {
        public CouponAdd4OrderHandler(ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// Validation failures up to the try block are thrown out of Handle to the caller; only
        /// errors while writing the record or recalculating become a Code 500 packet.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            //1.纠正参数类型
            string orderNo = null;
            string barcode = null;
            int recordType = -1;//优惠记录类型，0-停车场上行接口消费 1-即缴，2-场外扫码 3-自助机，4-工商银行移动支付，5-外部商户发放优惠
            // Optional: an absent operId leaves 0, and a non-numeric one is rejected.
            int operId = 0;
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
            if (req.Data["barcode"] == null || req.Data["barcode"].ToString() == "")
            {
                throw new Exception("条码号为空");
            }
            barcode = req.Data["barcode"].ToString();

            // A missing or empty recordType is accepted and keeps the -1 default; only a present,
            // non-numeric value fails.
            if (req.Data["recordType"] != null && req.Data["recordType"].ToString() != "" && !int.TryParse(req.Data["recordType"].ToString(), out recordType))
            {
                throw new Exception("优惠记录类型为空或无效");
            }
            //2.业务操作
            ResJsonPacket resJson = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysService = pubFactory.GetService<ISysInfoSetService>();

            ParkFactory factory = new ParkFactory();
            IOrderService orderService = factory.GetService<IOrderService>();
            ITollDataService tollService = factory.GetService<ITollDataService>();

            orderService.SystemType = factory.SystemType;

            // Currency setting, used only when the result is turned into JSON at the end.
            string appCur = sysService.GetItemValue("Parking", "TariffCur");
            ALROREN.Park.Order.CouponInfoModel couponInfoModel = orderService.GetCouponInfoByBarCode(barcode);
            if (couponInfoModel == null)
            {
                throw new Exception("优惠券条码不存在");
            }
            //判断该优惠券是否已经使用
            int usageCount = tollService.GetCouponUsagedNumByBarCode(barcode);
            // UsageCount 0 means single use, and a positive UsageCount is the limit. With
            // UsageCount 3 and 3 recorded uses the coupon is refused; with UsageCount 0, one
            // recorded use already refuses it.
            if ((couponInfoModel.UsageCount > 0 && usageCount >= couponInfoModel.UsageCount) || (couponInfoModel.UsageCount == 0 && usageCount >= 1))
            {
                throw new Exception(string.Format("该券已被使用{0}次,不能再次使用", usageCount));
            }
            if (couponInfoModel.Status != 0)
            {
                throw new Exception("该券已被注销或停用，不能再使用");
            }
            // An empty expiry date means the coupon never expires.
            if (!DateUtil.IsEmpty(couponInfoModel.ExpiryDate) && couponInfoModel.ExpiryDate < DateTime.Now)
            {
                throw new Exception(string.Format("该券已于{0}过期", DateUtil.Format(couponInfoModel.ExpiryDate)));
            }
            ALROREN.Center.WSModel.OrderModel order = orderService.GetOrder(orderNo);

            // Only a cancelled order is refused here; other statuses go on to the discount checks.
            if (order == null || order.Status == ALROREN.Center.WSModel.OrderStatus.Cancelled)
            {
                throw new Exception("订单不存在或因超时而被取消");
            }
            // Compares only the date parts, so a car that entered late yesterday is refused even
            // minutes after midnight.
            if (sysService.OnlyDiscountForCarOnEnterDay() && order.InDate.Date != DateTime.Now.Date)
            {
                throw new Exception("只允许对当天入场的车辆发放优惠");
            }

            //参数说明：是否存在指定的条码记录
            TollDataModel td = tollService.GetTollDataByBarCode(barcode);

            //首先获取系统设置最大优惠券使用个数
            int sysCouponsNum = tollService.GetSysCouponsNumberParam();

            //第二张优惠券使用的优惠卷张数验证
            if (sysCouponsNum > 0)
            {
                //判断当前卡已经使用了几次优惠券
                int carUseConponsNum = tollService.GetCarCouponsNumber(order.CardID);
                // A system value of 0 or less turns this cap off; with a cap of 2, a card that
                // already has 2 coupons is refused.
                if (carUseConponsNum >= sysCouponsNum)
                {
                    throw new Exception(string.Format("优惠券只能使用{0}张！carUseConponsNum={1}sysConponsNumber={2} ", sysCouponsNum, carUseConponsNum, sysCouponsNum));
                }
            }

            //判断当前卡已经使用了该类型的优惠券的张数，如果大于零则不能继续使用
            if (sysService.IsSamDiscountUseOnce() && tollService.GetDiscountTypeNumber(order.CardID, couponInfoModel.BusinessId, couponInfoModel.CouponType) > 0)
            {
                // Applies only when the one-use-per-type setting is on, and counts by the coupon's
                // business and coupon type.
                throw new Exception("同一折扣类型只能用一次");
            }

            ALROREN.Park.Charge.CalcBase calc;
            ALROREN.Park.Charge.CalcResult rest;
            try
            {
                // A record is written only when the barcode has none yet or its record belongs to
                // another card. If the barcode is already recorded for this card, the insert is
                // skipped and the order is only recalculated.
                if (td == null || td.CardID != order.CardID)
                {
                    td = new TollDataModel();
                    td.CardID = order.CardID;
                    td.CardNo = order.CardNo;
                    td.CardInId = order.CardInId;
                    td.BarCode = barcode;
                    td.BusinessID = couponInfoModel.BusinessId;
                    td.DiscountID = couponInfoModel.CouponType;
                    td.RecordType = recordType;
                    td.TollDateTime = DateTime.Now;
                    td.LicensePlate = order.LicensePlate;
                    td.WorkStationNo = order.WorkStationNo;
                    td.OperId = operId;

                    // The insert comes before recalculation and is not undone here if the
                    // calculation fails.
                    tollService.InsertTollData(td);
                }

                //重新计价，并拼接返回的json信息
                calc = factory.CreateCalculator();
                rest = calc.ReCalc(order);
                // A failed result still counts as success when its Status is 12 and it carries at
                // least one bill discount; any other failure throws with the calculator's message.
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
                // Status is not set in this branch, so a failure is marked by Code 500 and the
                // message.
                resJson.Code = 500;
                resJson.Message = ex.Message;
            }

            return resJson;
        }
    }
}
