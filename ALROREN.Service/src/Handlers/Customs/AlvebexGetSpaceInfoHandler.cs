/*
 * Answers a parking-space status query. It takes the park ID from the request, or from the
 * configured branch number when the request has none, and takes an optional floor name. The car
 * service then returns the status list. Service errors are caught, logged and reported in the
 * response code and message.
 */
using ALROREN.Center.Comm.Packets;
using System;
using System.Configuration;
using ALROREN.Center.Configurations;
using ALROREN.Park.Car;
using ALROREN.Park;
using TordeNia.Common.Data;
using tordenia.os.Util;

namespace ALROREN.Service.Handlers.Customs
{
    //车位状态查询
    public class AlvebexGetSpaceInfoHandler : HandlerBase
    {
        public AlvebexGetSpaceInfoHandler(Configurations.ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            CenterSection centerSettings = ConfigurationManager.GetSection("c") as CenterSection;
            // The branch number must be numeric or int.Parse throws. It is the default used when
            // the request has no parkId.
            int parkId = int.Parse(centerSettings.Branch.No);
            String floorName = null;

            if (req.Data["parkId"] != null && req.Data["parkId"].ToString() != "")
            {
                // A non-numeric parkId throws here, outside the try block, so the caller gets the
                // exception instead of ResCode 1.
                if (!int.TryParse(req.Data["parkId"].ToString(), out parkId))
                {
                    //查询对象不是int的情况
                    throw new Exception("无效的车场ID");
                }
            }

            if (req.Data["floorName"] != null && req.Data["floorName"].ToString() != "")
            {
                // An empty floorName stays null in the query object.
                floorName = req.Data["floorName"].ToString();
            }

            Packages.AlvebexGetSpaceInfoResJsonPacket jp = new Packages.AlvebexGetSpaceInfoResJsonPacket();
            jp.ParkId = parkId;
            jp.ParkName = centerSettings.Branch.Name;

            try
            {
                //初始化
                ParkFactory park = new ParkFactory(ConfigurationManager.AppSettings["DB1"]);
                var service = park.GetService<ICarService>();
                ParkLotStatusInfo info = new ParkLotStatusInfo();
                info.FloorName = floorName;
                jp.ParkLotStatusInfos = service.GetParkLotStatusInfos(info);
            }
            catch (Exception ex)
            {
                // ResCode 1 marks failure. The response still carries ParkId and ParkName but no
                // status list.
                jp.ResCode = 1;
                jp.ResMsg = ex.Message;
                Logger.GetRoot().Error("车位状态查询时出现错误", ex);
            }
            return jp;
        }
    }
}
