/*
 * Looks up where a car with a given plate is parked and returns the record as a one-item list,
 * tagged with the park's number and name. The park number defaults to the configured branch and
 * can be overridden by the request. The plate is required. The position comes from the database
 * named by the DB1 app setting. When a position is found, its entry time is filled in from the
 * current entry record, read through a park factory built with no argument. Lookup failures are
 * logged and reported through ResCode 1 rather than thrown.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Pub;
using tordenia.os.Util;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs
{
    public class AlvebexGetCarLocInfoListHandler : HandlerBase
    {
        public AlvebexGetCarLocInfoListHandler(Service.Configurations.ServiceItemElement config)
            : base(config)
        {

        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ///获取配置文件中的信息
            Center.Configurations.CenterSection section = ConfigurationManager.GetSection("c") as Center.Configurations.CenterSection;
            // The configured branch number is the default. A non-empty parkId in the request
            // replaces it, and a parkId that does not parse as an integer is rejected.
            int parkId = int.Parse(section.Branch.No);
            string strPlateNo = null;
            if (req.Data["parkId"] != null && req.Data["parkId"].ToString() != ""
                && !int.TryParse(req.Data["parkId"].ToString(), out parkId))
            {
                throw new Exception("无效的车场ID");
            }
            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                strPlateNo = req.Data["plateNo"].ToString();
            }
            else
            {
                throw new Exception("车牌号为空");
            }
            AlvebexGetCarLocInfoListResJsonPacket response = new AlvebexGetCarLocInfoListResJsonPacket();
            response.ParkId = parkId;
            response.ParkName = section.Branch.Name;
            try
            {
                ///1>. 获取车辆车位信息
                ParkFactory locParkFactory = new ParkFactory(ConfigurationManager.AppSettings["DB1"]);
                ICarService carService = locParkFactory.GetService<ICarService>();
                CarPositionInfo conditionCarPositionInfo = new CarPositionInfo();
                conditionCarPositionInfo.LicensePlate = strPlateNo;
                CarPositionInfo carPositionInfo = carService.GetCarPositionInfo(conditionCarPositionInfo);
                // Entry time is looked up only when the position record carries a plate. The
                // search uses that record's plate rather than the request text.
                if (carPositionInfo != null && !string.IsNullOrEmpty(carPositionInfo.LicensePlate))
                {
                    ///根据车牌查询进场时间
                    ParkFactory parkFactory = new ParkFactory();
                    ICarService carService2 = parkFactory.GetService<ICarService>();
                    CarInModel carInModel = carService2.GetCurrCarInByLicensePlate(carPositionInfo.LicensePlate);
                    if (carInModel != null)
                    {
                        carPositionInfo.EnterDate = carInModel.InDate;
                    }
                }
                ///2>. 响应数据
                if (carPositionInfo != null)
                {
                    response.CarPositionInfos = new List<CarPositionInfo>();
                    response.CarPositionInfos.Add(carPositionInfo);
                }
            }
            catch (Exception e)
            {
                // Validation errors above are thrown before this try and reach the caller. Only
                // lookup failures land here, and the response still carries ParkId and ParkName.
                response.ResCode = 1;
                response.ResMsg = e.Message;
                tordenia.os.Util.Logger.GetRoot().Error("车辆停放位置查询时出现错误", e);
            }
            return response;
        }
    }
}
