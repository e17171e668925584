/*
 * Creates a parking booking from a request's plate, start and end time. After non-empty checks,
 * the booking service rejects a plate that has an unused booking at that start, is already parked,
 * or is a monthly car; otherwise AddOrder's result becomes the Data of a code-200 reply.
 */
namespace ALROREN.Service.Handlers.Customs
{
    using System;
    using ALROREN.Service.Configurations;
    using ALROREN.Center.Comm.Packets;
    using ALROREN.Park;
    using ALROREN.Park.BookingOrder;

    /// <summary>
    /// 订单创建处理器
    /// </summary>
    public class ParkBookingCreateHandler : HandlerBase
    {
        public ParkBookingCreateHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// Every rejection is thrown, not returned as a failure packet, so it reaches whoever calls
        /// Handle.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data["licenseplate"] == null || req.Data["licenseplate"].ToString() == "")
            {
                throw new Exception("车牌号码为空");
            }
            string licenseplate = req.Data["licenseplate"].ToString();

            if (req.Data["starttime"] == null || req.Data["starttime"].ToString() == "")
            {
                throw new Exception("开始时间为空");
            }
            string starttime = req.Data["starttime"].ToString();

            if (req.Data["endtime"] == null || req.Data["endtime"].ToString() == "")
            {
                throw new Exception("结束时间为空");
            }
            string endtime = req.Data["endtime"].ToString();

            ResJsonPacket response = new ResJsonPacket();
            response.Code = 200;
            response.Status = true;
            // The factory is disposed when the block ends, also when a check throws.
            using (ParkFactory pf = new ParkFactory())
            {
                IBookingOrderService bookService = pf.GetService<IBookingOrderService>();
                if (bookService.ExistsBookingOrder(licenseplate, starttime))
                {
                    throw new Exception("该车辆已存在未使用的预约");
                }
                if (bookService.BookingCarInPark(licenseplate))
                {
                    throw new Exception("该车辆已在场内");
                }
                if (bookService.BookingCarIsMonthlyCar(licenseplate))
                {
                    throw new Exception("该车辆为月租车，无需预约");
                }
                // Times are converted only here, so an unparsable start or end throws
                // FormatException after the checks; ExistsBookingOrder got starttime as raw text.
                response.Data = bookService.AddOrder(licenseplate, Convert.ToDateTime(starttime), Convert.ToDateTime(endtime));
            }
            return response;
        }
    }
}
