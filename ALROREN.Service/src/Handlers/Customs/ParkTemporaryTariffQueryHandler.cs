/*
 * Returns one temporary-car tariff rule and its charge periods as a JSON object. Handle requires a
 * non-null Data with a tariffId, asks the tariff service for that rule and copies its fields. The
 * midnight and period times are formatted as yyyy-MM-dd HH:mm:ss. A missing rule gives a 500
 * packet with its own message, and any exception inside the try block gives 500 with the exception
 * text.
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
    /// 查询临时车收费规则
    /// </summary>
    public class ParkTemporaryTariffQueryHandler : HandlerBase
    {
        public ParkTemporaryTariffQueryHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            JObject joData = new JObject();
            ResJsonPacket json = new ResJsonPacket();
            int tariffId = 0;
            JArray ja = new JArray();
            // Checked first because the tariffId lookup below indexes into Data.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "请求参数不能为空");
            }
            #region  输入参数校验
            if (req.Data["tariffId"] != null && req.Data["tariffId"].ToString() != "")
            {
                // Convert.ToInt32 runs outside the try block, so a non-numeric tariffId throws out
                // of Handle instead of returning a packet.
                tariffId = Convert.ToInt32(req.Data["tariffId"].ToString());

            }
            else
            {
                return new ResJsonPacket(false, 500, "临时车收费规则编号不能为空"); 
            }		
            #endregion

            try
            {
                // A new ParkFactory is created for each request to obtain the tariff service.
                ParkFactory fac = new ParkFactory();
                ITariffService tariffServcie = fac.GetService<ITariffService>();
                var tariffInfo = tariffServcie.TemporaryTariffQuery(tariffId);

                        if (tariffInfo != null)
                        {
                            joData["tariffId"] = tariffInfo.TariffID;
                            joData["areaNo"] = tariffInfo.AreaNo;
                            joData["carTypeId"] = tariffInfo.CarType;
                            joData["chargeMode"] = tariffInfo.ChargeMode;
                            // HH is the 24-hour clock, so half past two in the afternoon is
                            // written 14:30:00.
                            joData["midnight"] = tariffInfo.Midnight.ToString("yyyy-MM-dd HH:mm:ss");
                            joData["stayOver"] = tariffInfo.StayOver;
                            joData["maxCharge"] = tariffInfo.MaxCharge;
                            joData["remark"] = tariffInfo.Remark;
                            joData["generated"] = tariffInfo.Generated;
                                                        
                            // When ChargePeriod is null or empty the loop is skipped, and
                            // chargePeriod is still written as an empty array.
                            if (tariffInfo.ChargePeriod != null && tariffInfo.ChargePeriod.Count > 0)
                            {
                                foreach (var itemPeriod in tariffInfo.ChargePeriod)
                                {
                                    // Each period becomes one object in the ja array, in the order
                                    // the service returns them, and the numeric fields are copied
                                    // without conversion.
                                    JObject joPeriod = new JObject();
                                    joPeriod["periodName"] = itemPeriod.PeriodName;
                                    joPeriod["stTime"] = itemPeriod.StTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    joPeriod["endTime"] = itemPeriod.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    joPeriod["freeMinutes"] = itemPeriod.FreeMinutes;
                                    joPeriod["maxCharge"] = itemPeriod.MaxCharge;
                                    joPeriod["fixCharge"] = itemPeriod.FixCharge;
                                    joPeriod["fstSectTime"] = itemPeriod.FstSectTime;
                                    joPeriod["fstSectCharge"] = itemPeriod.FstSectCharge;
                                    joPeriod["sectTime"] = itemPeriod.SectTime;
                                    joPeriod["sectCharge"] = itemPeriod.SectCharge;
                                    joPeriod["remark"] = itemPeriod.Remark;
                                    ja.Add(joPeriod);
                                }
                            }
                            joData["chargePeriod"] = ja;
                            json.Data = joData;
                            json.Status = true;
                            json.Code = 200;
                        }
                        else
                        {
                            // This returns a new packet and bypasses json, so no Data is attached.
                            return new ResJsonPacket(false, 500, "临时车收费规则为空");
                        }              
            }
            catch (Exception ex)
            {
                json.Code = 500;
                json.Status = false;
                json.Message = ex.Message;
            }

            return json;
        }
    }
}
