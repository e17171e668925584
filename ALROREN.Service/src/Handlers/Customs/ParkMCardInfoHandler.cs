/*
 * Looks up a month card by credential and returns its holder, rent, plate, expiry and group
 * details. It can also report whether the car is in the park and the expiry after paying for a
 * number of months. Lookup failures and the zero-charge rule throw, and Dispatch turns them into
 * an error packet.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkMCardInfoHandler : HandlerBase
    {
        public ParkMCardInfoHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            Park.Parameter parameter = new Park.Parameter();
            parameter.Credential = req.Data["credential"].ToString();
            parameter.CredentialType = req.Data["credentialtype"].ToObject<int>();
            int thenum = 0;
            int flag = 0;
            Park.MCardCharge.InfoResult result = null;
            // number is optional: an empty or missing value leaves thenum at 0, while a
            // non-numeric one makes int.Parse throw.
            if (req.Data["number"] != null && req.Data["number"].ToString() != "")
            {
                thenum = int.Parse(req.Data["number"].ToString());
            }

            // The factory is built on this handler's connection and is disposed once the card info
            // is read.
            using (Park.ParkFactory factory = new Park.ParkFactory(base.Conn))
            {
                Park.MCardCharge.ICharger charger = factory.CreateMCardCharger();
                result = charger.GetCardInfo(parameter);
            }

            if (result == null)
                throw new Exception("未找到卡片信息");
            if (!result.Success)
                throw new Exception(result.Message);

            if (req.Data["isGetInParkInfo"] != null && req.Data["isGetInParkInfo"].ToString() == "1")
            {
                Park.Car.ICarService carService = new Park.ParkFactory().GetService<Park.Car.ICarService>();
                // flag is 0 when the caller did not ask, 1 when the plate is in the park and 2
                // when it is not.
                flag = carService.HasInPark(result.LicensePlate) ? 1 : 2;
            }

            if (ALROREN.Center.Comm.ConfigUtil.Get("monthcard.notallowcharge") == "true")
            {
                Park.Tariff.ITariffService service = new Park.ParkFactory().GetService<Park.Tariff.ITariffService>();
                Park.Tariff.MonthTariffModel model = service.MonthTariffQuery(result.TariffID);
                // When no tariff model is found, model?.Charge is null and the comparison is
                // false. Only a tariff found with charge 0 blocks the renewal.
                if (model?.Charge == 0)
                {
                    throw new Exception("月卡收费车型收费金额为0，不允许自助延期");
                }
            }

            Center.Comm.Packets.ResJsonPacket resPacket = new Center.Comm.Packets.ResJsonPacket();
            resPacket.Data = new JObject();
            resPacket.Data["name"] = result.Name;
            // Fewer than one month counts as one: rent 100 with number 3 gives 300, and with
            // number absent gives 100.
            resPacket.Data["monthlyrent"] = result.MonthlyRent * (thenum < 1 ? 1 : thenum);
            resPacket.Data["carno"] = result.LicensePlate;
            resPacket.Data["expirydate"] = result.ExpiryDate.ToString("yyyy-MM-dd HH:mm:ss");
            resPacket.Data["tariffid"] = result.TariffID.ToString();
            resPacket.Data["UserNo"] = result.UserNo;
            resPacket.Data["groupID"] = result.GroupID.ToString();
            resPacket.Data["groupCardNum"] = result.GroupCardNum.ToString();
            resPacket.Data["berth"] = result.Berth.ToString();
            resPacket.Data["chargeBy"] = result.ChargeBy.ToString();
            resPacket.Data["isInPark"] = flag.ToString();
            if (thenum >= 1)
            {
                // newexpirydate appears only when at least one month was requested. It adds that
                // many natural months to the current expiry.
                resPacket.Data["newexpirydate"] = Center.Comm.DateUtil.AddNaturalMonths(result.ExpiryDate, thenum).ToString("yyyy-MM-dd HH:mm:ss");
            }
            resPacket.Code = 200;
            resPacket.Status = true;
            return resPacket;
        }
    }
}
