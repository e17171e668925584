/*
 * Looks up the monthly rent for a plate number through the park's monthly-card charger. It returns
 * Status 1 with the amount and fixed status and unit fields on success, or Status 0 with the
 * exception message on failure.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Park.MCardCharge;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class ZaltavoGetCarRateInfoHandler : HandlerBase
    {
        #region ==========构造==========

        public ZaltavoGetCarRateInfoHandler(ServiceItemElement config)
            : base(config)
        {
        }

        #endregion


        #region ==========方法==========

        public override JsonPacket Handle(JsonPacket req)
        {
            // The request fields are read before the try block. A missing smallarea_number,
            // plate_number, parking_place or identify_type therefore throws out of Handle instead
            // of producing a Status 0 packet.
            var reqTest = new ZaltavoReqBaseJsonPacket();
            reqTest.ParkNo = req.Data["smallarea_number"].ToString();
            reqTest.PlateNo = req.Data["plate_number"].ToString();
            JObject objTem = new JObject();
            objTem["parking_place"] = req.Data["parking_place"].ToString();
            objTem["identify_type"] = req.Data["identify_type"].ToObject<int>();
            reqTest.Data = objTem;

            var resRet = new ZaltavoResStuJsonPacket();
            resRet.Status = 0;

            InfoResult canShu = null;

            // The plate number is the credential, with credential type 1 and cash payment.
            ChargeParameter chargeParam = new ChargeParameter();
            chargeParam.Credential = reqTest.PlateNo;
            chargeParam.CredentialType = 1;
            chargeParam.PayType = ALROREN.Center.WSModel.PayType.CashCharge;

            try
            {
                // Status is set to 1 before the lookup. The catch resets it to 0, so a failure
                // never returns 1.
                resRet.Status = 1;
                resRet.Msg = "成功";
                canShu = new ParkFactory(Conn).CreateMCardCharger().GetCardInfo(chargeParam);
                // An unsuccessful lookup is turned into an exception so that its Message becomes
                // the packet's Msg.
                if (!canShu.Success) throw new Exception(canShu.Message);
                var d = new JObject();
                d["currency_amount"] = canShu.MonthlyRent;
                // car_status and duration_unit are fixed values. Only currency_amount comes from
                // the lookup.
                d["car_status"] = "A";
                d["duration_unit"] = "M";

                resRet.Data = d;
            }
            catch (Exception ex)
            {
                resRet.Status = 0;
                resRet.Msg = ex.Message;
            }

            return resRet;
        }

        #endregion
    }
}
