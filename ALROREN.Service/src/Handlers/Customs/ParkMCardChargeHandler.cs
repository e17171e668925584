/*
 * Renews a monthly card. It builds a ChargeParameter from the request: credential, a month count
 * or an explicit expiry date, pay type, order number, third-party payment data and group settings.
 * The month count is checked against the configured maximum. A linked order must not be timed out
 * or already paid. The card charger then runs, and after a successful charge the linked order is
 * submitted with the charge's pay time. Parsing errors before the try reach the caller; errors
 * inside it become code 500 with flag 0 and the message in memo.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using ALROREN.Park.MCardCharge;
using System.Globalization;

namespace ALROREN.Service.Handlers.Customs {
    /// <summary>
    /// 月卡续费
    /// </summary>
    public class ParkMCardChargeHandler : HandlerBase {

        public ParkMCardChargeHandler(ServiceItemElement config)
            : base(config) {
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req) {
            ChargeParameter p = new ChargeParameter();
            // credential and credentialtype are required; a missing key throws outside the try.
            p.Credential = req.Data["credential"].ToString();
            p.CredentialType = req.Data["credentialtype"].ToObject<int>();

            string thirdPayId = null;
            DateTime thirdPayTime = DateTime.Now;

            if (req.Data["number"] != null && req.Data["number"].ToString() != "") {
                p.Number = req.Data["number"].ToObject<int>();
                ALROREN.Pub.PubFactory factory = new ALROREN.Pub.PubFactory();
                ALROREN.Pub.SysInfoSet.ISysInfoSetService sysInfoSetService = factory.GetService<ALROREN.Pub.SysInfoSet.ISysInfoSetService>();

                // A maximum of 0 or less means no limit; with a maximum of 12, a request for 13
                // months throws.
                int maxMonths = sysInfoSetService.GetMaxMCardChargeMonths();
                if (maxMonths > 0 && p.Number > maxMonths) {
                    throw new Exception(string.Format("缴费月数最大为{0}", maxMonths));
                }
            }

            // When no month count is given, or the count is 0, expirydate is required and is moved
            // to 23:59:59 of that day.
            if (p.Number == 0) {
                if (req.Data["expirydate"] != null && req.Data["expirydate"].ToString() != "") {
                    p.ExpiryDate = DateTime.ParseExact(req.Data["expirydate"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    p.ExpiryDate = new DateTime(p.ExpiryDate.Year, p.ExpiryDate.Month, p.ExpiryDate.Day, 23, 59, 59);
                } else {
                    throw new Exception("缴费月数和过期时间必须指定一个");
                }
            } else {
                if (req.Data["expirydate"] != null && req.Data["expirydate"].ToString() != "") {
                    p.ExpiryDate = DateTime.ParseExact(req.Data["expirydate"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    p.ExpiryDate = new DateTime(p.ExpiryDate.Year, p.ExpiryDate.Month, p.ExpiryDate.Day, 23, 59, 59);
                    // With both a count and an expiry date, the previous expiry is the expiry
                    // moved back Number natural months. AddNaturalMonths returns midnight, so the
                    // time is reset to 23:59:59.
                    p.PreExpiryDate = AddNaturalMonths(p.ExpiryDate, -p.Number).AddHours(23).AddMinutes(59).AddSeconds(59);
                }
            }

            if (req.Data["paytype"] == null) {
                // A missing paytype is stored as the out-of-range value -1.
                p.PayType = (ALROREN.Center.WSModel.PayType)(-1);
            } else {
                p.PayType = (ALROREN.Center.WSModel.PayType)req.Data["paytype"].ToObject<int>();
            }

            if (req.Data["orderNo"] != null) {
                p.OrderNo = req.Data["orderNo"].ToString();
            }

            if (req.Data["thirdPayId"] != null) {
                thirdPayId = req.Data["thirdPayId"].ToString();
            }

            if (req.Data["thirdPayTime"] != null && req.Data["thirdPayTime"].ToString() != "") {
                // thirdPayTime must match "yyyy-MM-dd HH:mm:ss" exactly; when it is absent, the
                // current time set above is kept.
                if (!DateTime.TryParseExact(req.Data["thirdPayTime"].ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out thirdPayTime)) {
                    throw new Exception("非法的第三方支付时间格式。");
                }
            }

            if (req.Data["isGroupCharge"] != null && req.Data["isGroupCharge"].ToString() != "")
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and throws
                // FormatException on other text.
                p.IsGroupCharge = Convert.ToBoolean(req.Data["isGroupCharge"].ToString());
            }
            if (req.Data["groupID"] != null && req.Data["groupID"].ToString() != "")
            {
                p.GroupID = req.Data["groupID"].ToObject<int>();
            }

            ChargeResult result = null;
            ResJsonPacket res = new ResJsonPacket();
            // The response starts as a success (flag 1, code 200); the catch block below turns it
            // into a failure.
            res.Data = new Newtonsoft.Json.Linq.JObject();
            res.Data["flag"] = 1;
            res.Data["memo"] = string.Empty;

            res.Code = 200;
            res.Status = true;

            try {
                ALROREN.Park.ParkFactory factory = new ALROREN.Park.ParkFactory(Conn);
                ALROREN.Center.WSModel.OrderModel order = null;
                // Order checks run only when orderNo is given. The 510 and 520 CenterExceptions
                // are caught by the catch below, so the response code is still 500.
                if (!string.IsNullOrEmpty(p.OrderNo)) {
                    ALROREN.Park.Order.IOrderService orderService = factory.GetService<ALROREN.Park.Order.IOrderService>();
                    order = orderService.GetOrder(p.OrderNo);
                    if (order == null) {
                        throw new Exception("订单不存在");
                    }

                    if (order.Status == ALROREN.Center.WSModel.OrderStatus.超时) {
                        throw new CenterException(510, "订单已超时或取消");
                    }

                    if (order.Status == ALROREN.Center.WSModel.OrderStatus.已支付) {
                        throw new CenterException(520, "订单已支付");
                    }
                }

                ICharger charger = factory.CreateMCardCharger();
                result = charger.Charge(p);
                // A null result or an unsuccessful result both become an exception, so the order
                // below is submitted only after a successful charge.
                if (result == null) throw new Exception("充值失败");
                if (!result.Success) throw new Exception(result.Message);

                if (order != null) {
                    ALROREN.Park.Order.IOrderService orderService = factory.GetService<ALROREN.Park.Order.IOrderService>();
                    // The order's Receivable and Amount are passed as doubles, together with the
                    // third-party id and time and the charge's PayDateTime.
                    int i = orderService.SubmitOrder(p.PayType, p.OrderNo, (double)order.Receivable, (double)order.Amount, null, null, thirdPayId, thirdPayTime, result.PayDateTime);
                }

                res.Data["months"] = result.Months.ToString();
                res.Data["days"] = result.Days.ToString();
                // receivable is formatted with two decimal places.
                res.Data["receivable"] = result.Receivable.ToString("F2");
            } catch (Exception ex) {
                res.Data["flag"] = 0;
                res.Data["memo"] = ex.Message;

                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;

                ALROREN.Center.Comm.Logger.GetRoot().Error(string.Format("月卡缴费失败：{0}", p.Credential), ex);
            }

            return res;
        } // func: Handle

        /// <summary>
        /// Moves a date by num calendar months and drops its time of day. An input on its month's
        /// last day maps to the target month's last day. Any other day keeps its day number,
        /// clamped to the target month's length.
        /// </summary>
        protected DateTime AddNaturalMonths(DateTime sDate, int num) {
            int oldYear = sDate.Year;//老的年份
            int oldMonth = sDate.Month;//老的月份
            int oldDay = sDate.Day;

            int newYear = 0;//新的年份
            int newMonth = 0;//新的月份
            int newDay = 0;

            DateTime daScope = new DateTime(oldYear, oldMonth, 1);
            daScope = daScope.AddMonths(1);
            daScope = daScope.AddDays(-1);
            // rq is true when the input day is the last day of its month.
            bool rq = daScope.Day == oldDay;

            //计算月数
            newYear = oldYear;
            newMonth = oldMonth + num;
            newDay = oldDay;
            // Brings the month back into 1 to 12. Example: month 2 with num -3 gives -1, which
            // becomes month 11 of the previous year.
            while (newMonth > 12) {//月数大于12
                newYear = newYear + 1;//年数加一
                newMonth = newMonth - 12;//月份减去12
            }
            while (newMonth <= 0) {//月份小于等于0
                newYear = newYear - 1;//年数减一
                newMonth = newMonth + 12;//月份加上12
            }

            if (rq) {
                DateTime d = new DateTime(newYear, newMonth, 1);
                d = d.AddMonths(1);
                d = d.AddDays(-1);
                return d;
            } else {
                DateTime d = new DateTime(newYear, newMonth, 1);
                // Adds newDay-1 days to the 1st. If that passes the month end, as day 30 does in
                // February, the loop steps back to the month's last day.
                d = d.AddDays(newDay - 1);
                while (d.Month != newMonth) {
                    d = d.AddDays(-1);
                }
                return d;
            }
        }

    } // class: ParkMCardChargeHandler

}   // namespace: ALROREN.Service.Handlers.Customs
