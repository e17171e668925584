/*
 * Two more request handlers. NorretecMonthlyCardPaymentHandler charges a monthly card for a plate
 * number through a charger from a ParkFactory built on the handler's connection. It then looks up
 * the card's expiry and returns it in a packet where ErrorCode "0" means success and "1" means
 * failure. AlvebexGetFreeSpaceNumHandler asks the car service for one lot's remaining-space info
 * and fills a missing area from the center configuration section.
 */
using Newtonsoft.Json.Linq;
using System;
using g = System.Collections.Generic;

namespace ALROREN.Service.Handlers.Customs
{
    public class NorretecMonthlyCardPaymentHandler : HandlerBase
    {
        public NorretecMonthlyCardPaymentHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }
        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            Park.MCardCharge.ChargeParameter param = new Park.MCardCharge.ChargeParameter();
            // plateNo and payMos are read before the try block, so a missing key throws out of
            // Handle instead of producing ErrorCode "1".
            param.Credential = req.Data["plateNo"].ToString();
            param.CredentialType = 1;
            param.Number = req.Data["payMos"].ToObject<int>();
            if (req.Data["paytype"] == null)
            {
                param.PayType = Center.WSModel.PayType.unknown;
            }
            else
            {
                // Any integer is cast to PayType without a range check, and a missing paytype
                // falls back to unknown.
                param.PayType = (Center.WSModel.PayType)req.Data["paytype"].ToObject<int>();
            }
            Park.MCardCharge.ChargeResult chargeResult = null;
            Center.Comm.Packets.NorretecResJsonPacket resPacket = new Center.Comm.Packets.NorretecResJsonPacket();
            resPacket.Data = new JObject();
            resPacket.Data["plateNo"] = req.Data["plateNo"].ToString();
            resPacket.ErrorCode = "0";
            try
            {
                using (Park.ParkFactory factory = new Park.ParkFactory(base.Conn))
                {
                    Park.MCardCharge.ICharger charger = factory.CreateMCardCharger();
                    chargeResult = charger.Charge(param);
                  
                    // A failed expiry lookup is only logged. The packet then has no expireDate,
                    // but the charge result still decides ErrorCode.
                    try
                    {
                        Park.MCardCharge.InfoResult result = charger.GetCardInfo(param);
                        if (result != null && result.Success)
                        {
                            resPacket.Data["expireDate"] = result.ExpiryDate.ToString("yyyy-MM-dd");
                        }
                    }
                    catch (Exception infoEx)
                    {
                        tordenia.os.Util.Logger.GetRoot().Error("查询月卡有效期时出现错误", infoEx);
                    }
                }

                // The charge result is checked after the factory is disposed. A null or
                // unsuccessful result becomes an exception, so the catch below sets ErrorCode "1"
                // with that message.
                if (chargeResult == null)
                    throw new Exception("充值失败");
                if (!chargeResult.Success)
                {
                    throw new Exception(chargeResult.Message);
                }
            }
            catch (Exception ex)
            {
                resPacket.ErrorCode = "1"; //未知错误
                resPacket.ErrorMsg = ex.Message;
            }
            return resPacket;
        }
    }

    public class AlvebexGetFreeSpaceNumHandler : HandlerBase
    {
        public AlvebexGetFreeSpaceNumHandler(Configurations.ServiceItemElement config)
            : base(config)
        {

        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            // A missing or empty parkId sends -1 as the lot id to the car service, while
            // non-numeric text throws before the try block.
            int parkLotId = -1;
            if (req.Data["parkId"] != null && req.Data["parkId"].ToString() != "")
            {
                if (!int.TryParse(req.Data["parkId"].ToString(), out parkLotId))
                {
                    throw new Exception("无效的车场ID");
                }
            }

            AlvebexGetFreeSpaceNumResJsonPacket resPacket = new AlvebexGetFreeSpaceNumResJsonPacket();
            try
            {
                Park.ParkFactory factory = new Park.ParkFactory();
                Park.Car.ICarService carService = factory.GetService<Park.Car.ICarService>();
                Park.Car.ParkLotSurplusInfo info = carService.GetParkLotSurplusInfo(parkLotId);
                // When the service returns no area number, the branch number and name from the "c"
                // configuration section are used instead. A non-numeric branch number makes
                // int.Parse throw into the catch below.
                if (String.IsNullOrEmpty(info.AreaNo))
                {
                    Center.Configurations.CenterSection section = System.Configuration.ConfigurationManager.GetSection("c") as Center.Configurations.CenterSection;
                    info.AreaId = int.Parse(section.Branch.No);
                    info.AreaNo = section.Branch.Name;
                }
                // On success the response carries a one-element list holding this lot's info.
                resPacket.ParkLotSurplusInfos = new g::List<Park.Car.ParkLotSurplusInfo>();
                resPacket.ParkLotSurplusInfos.Add(info);
            }
            catch (Exception ex)
            {
                resPacket.ResCode = 1;
                resPacket.ResMsg = ex.Message;
                tordenia.os.Util.Logger.GetRoot().Error("停车流量查询时出现错误", ex);
            }

            return resPacket;
        }
    }

}
