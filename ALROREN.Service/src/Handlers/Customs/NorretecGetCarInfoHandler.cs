/*
 * Looks up a monthly-card vehicle by plate through the park's monthly-card charger and maps the
 * result into a flat string response. The charger is created from a ParkFactory opened on the
 * handler's connection, and the factory is disposed after the lookup. Errors inside the try are
 * reported through ErrorCode and ErrorMsg rather than thrown.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.MCardCharge;
using ALROREN.Park.Tariff;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class NorretecGetCarInfoHandler: HandlerBase
    {
        public NorretecGetCarInfoHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ChargeParameter para = new ChargeParameter();
            // plateNo is read before the try, so a missing key or payload throws out of Handle
            // instead of setting ErrorCode.
            para.Credential = req.Data["plateNo"].ToString();
            para.CredentialType = 1;
            // A missing paytype maps to PayType.Unknown; otherwise its integer value is cast to
            // the enum.
            if (req.Data["paytype"] == null)
            {
                para.PayType = ALROREN.Center.WSModel.PayType.Unknown;
            }
            else
            {
                para.PayType = (ALROREN.Center.WSModel.PayType)req.Data["paytype"].ToObject<int>();
            }
            InfoResult entity = null;
            NorretecResJsonPacket ret = new NorretecResJsonPacket();
            ret.Data = new JObject();
            ret.ErrorCode = "0";
            try
            {
                using (ParkFactory factory = new ParkFactory(this.Conn))
                {
                    ICharger charger = factory.CreateMCardCharger();
                    entity = charger.GetCardInfo(para);
                    ret.Data["carOwner"] = entity.Name;
                    ret.Data["ownerTel"] = entity.Mobile;
                    ret.Data["address"] = entity.HomeAddr;
                    // Rent is sent as text scaled by 100, so a rent of 150 becomes 15000.
                    ret.Data["monthlyFee"] = (entity.MonthlyRent * 100).ToString();
                    ret.Data["expireDate"] = entity.ExpiryDate.ToString("yyyy-MM-dd");
                    // Here and for lockStatus, only "0" maps to false; any other value, including
                    // null, maps to true.
                    if (entity.InPark == "0")
                    {
                        ret.Data["currentPos"] = "false";
                    }
                    else
                    {
                        ret.Data["currentPos"] = "true";
                    }
                    if (entity.LockStatus == "0")
                    {
                        ret.Data["lockStatus"] = "false";
                    }
                    else
                    {
                        ret.Data["lockStatus"] = "true";
                    }
                }
                if (entity == null)
                {
                    ret.ErrorCode = "-1";
                    ret.ErrorMsg = "未找到月卡资料";
                    throw new Exception("查询失败");
                }
                else
                {
                    ret.ErrorMsg = "查询成功";
                    if (!entity.Success)
                        throw new Exception(entity.Message);
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the two thrown above, ends with ErrorCode 1 and the
                // exception text, replacing any code or message set earlier.
                ret.ErrorCode = "1";
                ret.ErrorMsg = ex.Message;
            }
            return ret;
        }
    }
}
