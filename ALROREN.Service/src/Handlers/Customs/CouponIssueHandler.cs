/*
 * Validates a coupon-issue request and asks the coupon service to issue the coupons. Business ID,
 * discount ID and issue count are required. Expiry date, header, remark, discount name and usage
 * count are optional. Bad input throws straight out of Handle. Failures in the issue call or in
 * the later currency lookup are caught and returned as an error code and message in the response
 * packet. On success the result is serialised together with the configured tariff currency
 * setting.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Coupon;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;

namespace ALROREN.Service.Handlers.Customs
{
    public class CouponIssueHandler:HandlerBase
    {
        /// <summary>
        /// 构造优惠券发行处理类
        /// </summary>
        /// <param name="config">配置</param>
        public CouponIssueHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {

        }
        /// <summary>
        /// Validation errors are thrown rather than packed into the response, so the caller's error
        /// handling sees them; only the service-call stage below reports errors through the packet.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            //参数
            int businessID = 0;
            int  discountID = 0;
            string header = null;
            string remark = null;
            string discountName = null;
            // Used as the expiry when the request omits expireDate or sends it empty.
            DateTime expireDate = new DateTime(2049, 12, 31, 23, 59, 59);
            int issueNum = 0;
            int usageCount = 1;


            #region 参数解析

            // The key must be present and non-empty before parsing, so an empty value gets the
            // "empty" message rather than the "invalid" one.
            if (req.Data["businessID"] == null || req.Data["businessID"].ToString() == "")
            {
                throw new Exception("商家编号为空");
            }

            if (!int.TryParse(req.Data["businessID"].ToString(), out businessID))
            {
                throw new Exception("商家编号无效");
            }

            if (req.Data["discountID"] == null || req.Data["discountID"].ToString() == "")
            {
                throw new Exception("优惠编号为空");
            }

            if (!int.TryParse(req.Data["discountID"].ToString(), out discountID))
            {
                throw new Exception("优惠编号无效");
            }

            // A supplied expiry must match "yyyy-MM-dd HH:mm:ss" exactly, for example "2025-06-30
            // 18:00:00"; "2025-06-30" alone is rejected.
            if (req.Data["expireDate"] != null && req.Data["expireDate"].ToString() != "" 
                && !DateTime.TryParseExact(req.Data["expireDate"].ToString(), "yyyy-MM-dd HH:mm:ss",
            new System.Globalization.CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out expireDate))
            {
                throw new Exception("有效期限格式无效");
            }

            if (req.Data["issueNum"] == null || req.Data["issueNum"].ToString() == "")
            {
                throw new Exception("发行数量为空");
            }

            if (!int.TryParse(req.Data["issueNum"].ToString(), out issueNum))
            {
                throw new Exception("无效的发行数量");
            }

            // Zero or negative counts are rejected even though they parse; usageCount below gets
            // no such range check.
            if (issueNum < 1)
            {
                throw new Exception("无效的发行数量");
            }

            if (req.Data["header"] != null && req.Data["header"].ToString() != "")
            {
                header = req.Data["header"].ToString();
            }

            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                remark = req.Data["remark"].ToString();
            }

            if (req.Data["discountName"] != null && req.Data["discountName"].ToString() != "")
            {
                discountName = req.Data["discountName"].ToString();
            }

            // When usageCount is absent or empty the default of 1 stays; a present but non-numeric
            // value throws.
            if (req.Data["usageCount"] != null && req.Data["usageCount"].ToString() != ""
                && !int.TryParse(req.Data["usageCount"].ToString(), out usageCount))
            {
                throw new Exception("无效的可使用次数");
            }
            #endregion

            // The factories and services are created outside the try, so a failure while obtaining
            // them propagates instead of becoming a 500 response.
            ResJsonPacket packet = new ResJsonPacket();
            ParkFactory parkFactory = new ParkFactory();
            ICouponService couponService = parkFactory.GetService<ICouponService>();
            PubFactory pFactory = new PubFactory();
            ISysInfoSetService sysInfoSetService = pFactory.GetService<ISysInfoSetService>();
            try
            {
                CouponIssueResult result = couponService.IssueCoupon(businessID, discountID, header, remark, discountName, 
                    expireDate, issueNum, usageCount);

              // Read after a successful issue; the value is only passed to ToJObject to shape the
              // result.
              string tariffCurName = sysInfoSetService.GetItemValue("Parking", "TariffCur");

              packet.Data = result.ToJObject(tariffCurName);
              packet.Status = true;
                packet.Code = 200;
            }
            catch (CenterException cex)
            {
                // Status is never set on these paths, so it keeps whatever default ResJsonPacket
                // gives it; only Code and Message describe the failure.
                packet.Code = cex.Code;
                packet.Message = cex.Message;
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
