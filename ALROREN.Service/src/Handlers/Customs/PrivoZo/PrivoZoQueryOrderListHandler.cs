/*
 * Lists parking payment records for a time window as a JSON array. Handle requires
 * chargeTimeStart, lets chargeTimeEnd default to the current time and checks the span. It then
 * asks IOrderService from ParkFactory for the orders. Each OrderModel becomes a flat JSON object
 * with formatted dates and a duration text from GetParktime. An empty result is reported as an
 * error rather than as an empty array.
 */
using System;
using System.Collections.Generic;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Center.WSProxy;
using Newtonsoft.Json.Linq;
using ALROREN.Center.WSModel;
using System.Configuration;



namespace ALROREN.Service.Handlers.Customs.PrivoZo
{
    public class PrivoZoQueryOrderListHandler : HandlerBase
    {
        public PrivoZoQueryOrderListHandler(ServiceItemElement config)
            : base(config) { }

        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            var resObj = new ResJsonPacket();

            // Both start as now; only the end keeps this default, since a missing start returns
            // early.
            var chargeTimeStart = DateTime.Now;
            var chargeTimeEnd = DateTime.Now;
            IList<OrderModel> orderList = new List<OrderModel>();
            var orderArr = new JArray();

            ParkFactory factory = new ParkFactory();
            var orderService = factory.GetService<IOrderService>();

            // DateUtil.FromLong runs before the try, so any exception from it leaves Handle
            // instead of becoming a 500 packet.
            if (req.Data["chargeTimeStart"] != null && req.Data["chargeTimeStart"].ToString() != "")
            {
                chargeTimeStart = Center.Comm.DateUtil.FromLong(req.Data["chargeTimeStart"].ToString());
            }
            else 
            {
                return new ResJsonPacket(false, 500, "开始时间不能为空");
            }
            if (req.Data["chargeTimeEnd"] != null && req.Data["chargeTimeEnd"].ToString() != "")
            {
                chargeTimeEnd = Center.Comm.DateUtil.FromLong(req.Data["chargeTimeEnd"].ToString());
            }
            
            try
            {
                var dateSpan = chargeTimeEnd - chargeTimeStart;
                // Days counts whole days truncated toward zero. For example, 30 days 23 hours
                // gives 30 and passes, 31 days gives 31 and is refused, and minus 1 day 2 hours
                // gives -1 and is refused by the next check.
                if (dateSpan.Days > 30)
                    return new ResJsonPacket(false, 500, "只能查询30天内的车辆缴费记录");
                if(dateSpan.Days < 0)
                    return new ResJsonPacket(false, 500, "结束时间必须大于开始时间");

                orderList = orderService.GetOrderList(chargeTimeStart, chargeTimeEnd);
                //缴费记录字段说明:
                //     serial_numner       缴费交易流水号      
                //     source_channel      数据来源渠道
                //     parkname            停车场名称
                //     paytype             缴费方式
                //     numno               车牌号码
                //     createDate          缴费时间
                //     entertime           入场时间
                //     calcendtime         停车计算缴费截止时间
                //     exittime            出场时间
                //     parktime            停车时长
                //     parkcost            停车费用(元)
                //     amount              实际支付金额
                //     flag                缴费状况
                //     scoreDiscount       优惠金额
                if (orderList != null && orderList.Count > 0){
                    foreach (var item in orderList){
                        var obj = new JObject();
                        obj["serial_numner"] = Convert.ToString(item.OrderNo);
                        obj["source_channel"] = Convert.ToString(item.SourceFlag);
                        // The park name comes from the parkname app setting, so every row gets the
                        // same value.
                        obj["parkname"] = ConfigurationManager.AppSettings["parkname"];
                        // PayType is compared by its text form. An empty text or "Undefined"
                        // becomes "", and anything else is written as its integer value, so this
                        // field is either a string or a number.
                        if (string.IsNullOrEmpty(Convert.ToString(item.PayType)) || Convert.ToString(item.PayType) == "Undefined")
                            obj["paytype"] = "";
                        else 
                            obj["paytype"] = Convert.ToInt32(item.PayType);
                        obj["numno"] = item.LicensePlate;
                        obj["createDate"] = item.CDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        obj["entertime"] = item.InDate.ToString("yyyy-MM-dd HH:mm:ss");
                        obj["calcendtime"] = item.ChargeStartTime.ToString("yyyy-MM-dd HH:mm:ss");
                        obj["exittime"] = item.OutDate.ToString("yyyy-MM-dd HH:mm:ss");
                        // Called with InDate as the second argument, so the duration runs from
                        // entry to exit.
                        obj["parktime"] = GetParktime(item.OutDate, item.InDate);
                        obj["parkcost"] = item.Receivable;
                        obj["amount"] = item.Amount;
                        obj["flag"] = Convert.ToInt32(item.Status);
                        obj["scoreDiscount"] = item.DiscountMoney;

                        orderArr.Add(obj);
                    }
                }
                else{
                    return new ResJsonPacket(false, 500, "获取车辆缴费列表为空");
                }

                resObj.Data = orderArr;
                resObj.Code = 200;
                resObj.Status = true;
            }
            catch (Exception ex)
            {
                resObj.Code = 500;
                resObj.Status = false;
                resObj.Message = ex.Message;
            }

            return resObj;
        }
        /// <summary>
        /// 获取停车时长
        /// </summary>
        /// <param name="outDate">出场时间</param>
        /// <param name="chargeStartTime">计费开始时间</param>
        /// <returns></returns>
        private string GetParktime(DateTime outDate, DateTime chargeStartTime)
        {
            // Seconds are dropped, so 1 day 2 hours 30 minutes 45 seconds gives "1天2小时30分钟". An
            // outDate earlier than the start gives negative parts.
            var dateSpan = outDate - chargeStartTime;
            var result = dateSpan.Days + "天" + dateSpan.Hours + "小时" + dateSpan.Minutes + "分钟";
            return result;
        }
    }
}
