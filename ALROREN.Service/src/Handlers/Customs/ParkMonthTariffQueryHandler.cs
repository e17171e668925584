/*
 * Returns monthly-card tariff rules from the tariff service as JSON. An absent tariffId, or one
 * equal to 0, lists every rule as an array; a positive one returns that single rule as an object.
 * Both shapes carry the same five fields, and an empty result gives a 500 packet with its own
 * message.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using Newtonsoft.Json.Linq;
using ALROREN.Park.Tariff;
using ALROREN.Park;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 查询月卡收费规则
    /// </summary>
    public class ParkMonthTariffQueryHandler : HandlerBase
    {
        public ParkMonthTariffQueryHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket json = new ResJsonPacket();
            JArray ja = new JArray();
            int tariffId = 0;
            #region  输入参数校验
            // tariffId is optional, but a value that is present and not an integer is rejected.
            if (req.Data["tariffId"] != null && !int.TryParse(req.Data["tariffId"].ToString(), out tariffId))
            {
                return new ResJsonPacket(false, 500, "月卡收费规则编号输入参数无效");
            }

            #endregion

            try
            {
                ParkFactory fac = new ParkFactory();
                ITariffService tariffServcie = fac.GetService<ITariffService>();
                // A negative tariffId matches neither this branch nor the positive one below, so
                // the default ResJsonPacket is returned unchanged.
                if (tariffId == 0)
                {
                    var itemList = tariffServcie.MonthTariffQuery();
                        // A null or empty list returns a fresh 500 packet directly instead of
                        // filling json.
                        if (itemList!=null && itemList.Count > 0)
                        {
                            foreach (var itemRow in itemList)
                            {
                                JObject jo = new JObject();
                                jo["tariffId"] = itemRow.TariffID;
                                jo["tariffName"] = itemRow.TariffName;
                                jo["carTypeId"] = itemRow.CarTypeID;
                                jo["charge"] = itemRow.Charge;
                                jo["remark"] = itemRow.Remark;
                                ja.Add(jo);
                            }
                            json.Data = ja;
                            json.Status = true;
                            json.Code = 200;
                        }
                        else
                        {
                            return new ResJsonPacket(false, 500, "查询月卡收费规则为空");
                        }

                }
                if (tariffId > 0)
                {
                    var itemRow = tariffServcie.MonthTariffQuery(tariffId);
                        if (itemRow != null)
                        {
                            JObject jo = new JObject();
                            jo["tariffId"] = itemRow.TariffID;
                            jo["tariffName"] = itemRow.TariffName;
                            jo["carTypeId"] = itemRow.CarTypeID;
                            jo["charge"] = itemRow.Charge;
                            jo["remark"] = itemRow.Remark;
                            // A single rule is returned as a JObject, not as a one-element array,
                            // so callers see a different Data shape than they do for the full
                            // list.
                            json.Data = jo;
                            json.Status = true;
                            json.Code = 200;
                        }
                        else
                        {
                            return new ResJsonPacket(false, 500, "查询月卡收费规则为空");
                        }

                }
                
            }
            catch (Exception ex)
            {
                // Exceptions from the factory or the service become a 500 packet with the
                // exception message.
                json.Code = 500;
                json.Status = false;
                json.Message = ex.Message;
            }

            return json;
        }
    }
}
