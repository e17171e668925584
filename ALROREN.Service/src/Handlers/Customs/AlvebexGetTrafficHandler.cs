/*
 * Answers a parking traffic query. It reads optional parkId, startTime and endTime from the
 * request, asks the car service for entry and exit counts over that time range, and returns them
 * as inNum and outNum. Failures are logged and reported through the response code and message
 * instead of being thrown.
 */
using tordenia.os.Util;
using ALROREN.Center.Comm;
using DateUtil = ALROREN.Center.Comm.DateUtil;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 停车流量查询处理器
    /// </summary>
    public class AlvebexGetTrafficHandler : HandlerBase
    {
        public AlvebexGetTrafficHandler(ServiceItemElement config) : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            string parkId = null;
            DateTime startTime = DateTime.MinValue;
            DateTime endTime = DateTime.MinValue;

            if (req.Data["parkId"] != null && req.Data["parkId"].ToString() != "")
            {
                parkId = req.Data["parkId"].ToString();
            }
            if (req.Data["startTime"] != null && req.Data["startTime"].ToString() != "")
            {
                // A missing or empty startTime or endTime leaves DateTime.MinValue, and that value
                // goes to GetTraffic unchanged. A present value is converted by DateUtil.FromLong
                // from the field's string form.
                startTime = DateUtil.FromLong(req.Data["startTime"].ToString());
            }
            if (req.Data["endTime"] != null && req.Data["endTime"].ToString() != "")
            {
                endTime = DateUtil.FromLong(req.Data["endTime"].ToString());
            }

            AlvebexResJsonPacket res = new AlvebexResJsonPacket();
            try
            {
                ParkFactory factory = new ParkFactory();
                ICarService carSrv = factory.GetService<ICarService>();
                // Only the time range is passed to the car service.
                TrafficModel tjModel = carSrv.GetTraffic(startTime, endTime);
                res.Data = new JObject();
                res.Data["inNum"] = tjModel.InNum;
                res.Data["outNum"] = tjModel.OutNum;
            }
            catch (Exception ex)
            {
                // Data stays unset on failure, because it is assigned only after GetTraffic
                // returns.
                res.ResCode = (int)ResultCode.ERR_SYS;
                res.ResMsg = ex.Message;
                tordenia.os.Util.Logger.GetRoot().Error("停车流量查询时出现错误", ex);
            }


            return res;
        }
    }
}
