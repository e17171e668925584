/*
 * Adds a temporary-vehicle tariff with its charge periods and returns the new tariffId. Request
 * fields are validated and copied into a TemporaryTariffModel in order: area, vehicle type, charge
 * mode, midnight point and period count are required, while stay-over fee, daily maximum, remark
 * and the generated flag are optional. The insert runs inside a ParkFactory transaction that is
 * committed only when the reply reports success and rolled back otherwise.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using TordeNia.CardSystem.Server;
using ALROREN.Pub;
using ALROREN.Park;
using ALROREN.Park.Tariff;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkTemporaryTariffAddHandler : HandlerBase
    {
        public ParkTemporaryTariffAddHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();

            if (req.Data == null)
            {
                throw new Exception("请求参数为空");
            }

            int timeNumber = 0;
            int stayOver = 0;
            int maxCharge = 0;
            bool generated = false;
            TemporaryTariffModel t = new TemporaryTariffModel();
            if (req.Data["areaNo"] != null && req.Data["areaNo"].ToString() != "")
            {
                t.AreaNo = req.Data["areaNo"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "分区编号不能为空");
            }
            if (req.Data["carTypeId"] != null && req.Data["carTypeId"].ToString() != "")
            {
                // Required numbers use Convert, so non-numeric text throws a FormatException out
                // of Handle rather than returning a 500 packet.
                t.CarType = Convert.ToInt32(req.Data["carTypeId"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "收费车型编号不能为空");
            }
            if (req.Data["chargeMode"] != null && req.Data["chargeMode"].ToString() != "")
            {
                t.ChargeMode = Convert.ToInt32(req.Data["chargeMode"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "收费模式不能为空");
            }
            //以下参数收费模式为1（过夜收费）时使用
            if (req.Data["midnight"] != null && req.Data["midnight"].ToString() != "")
            {
                t.Midnight = Convert.ToDateTime(req.Data["midnight"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "过夜点不能为空");
            }
            if (req.Data["timeNumber"] != null && req.Data["timeNumber"].ToString() != "")
            {
                timeNumber = Convert.ToInt32(req.Data["timeNumber"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "时段数不能为空");
            }
            // Optional numbers work like this: an absent key keeps the default 0, present but
            // unparsable text such as "abc" returns 500, and a valid value is stored. The same
            // pattern covers maxCharge, and generated, where absent means false.
            if (req.Data["stayOver"] != null && !Int32.TryParse(req.Data["stayOver"].ToString(), out stayOver) )
            {
                return new ResJsonPacket(false, 500, "过夜费输入参数无效");
            }
            else
            {
                t.StayOver = stayOver;
            }
            //以下参数收费模式为2（时长计费）时使用
            if (req.Data["maxCharge"] != null && !Int32.TryParse(req.Data["maxCharge"].ToString(), out maxCharge))
            {
                return new ResJsonPacket(false, 500, "每天最高收费输入参数无效");
            }
            else
            {
                t.MaxCharge = maxCharge;
            }
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                t.Remark = req.Data["remark"].ToString();
            }
            if (req.Data["generated"] != null && !bool.TryParse(req.Data["generated"].ToString(), out generated))
            {
                return new ResJsonPacket(false, 500, "是否生成明细表输入参数无效");
            }
            else
            {
                t.Generated = generated;
            }

            //以下为时间点设置部分
            if (req.Data["chargePeriod"] == null || req.Data["chargePeriod"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "时间点参数不能为空");
            }

            // chargePeriod is a JSON array of periods, deserialized from the token's text;
            // malformed JSON throws out of Handle.
            List<ParkChargePeriod> chargePeriod = JsonConvert.DeserializeObject<List<ParkChargePeriod>>(req.Data["chargePeriod"].ToString());
            t.ChargePeriod = chargePeriod;

            // timeNumber must equal the number of periods: timeNumber 3 with a two-element
            // chargePeriod is rejected before anything is written.
            if (timeNumber != chargePeriod.Count)
            {
                return new ResJsonPacket(false, 500, "时段数与时段详情必须对应");
            }

            //开启事务
            ParkFactory pf = new ParkFactory();
            // Every validation return comes before this point, so none of them leaves a
            // transaction open.
            pf.BeginTransaction();

            try
            {
                ITariffService iTarif = pf.GetService<ITariffService>();

                int tariffId = iTarif.TemporaryTariffAdd(t);

                if (tariffId > 0)
                {
                    JObject data = new JObject();
                    data["tariffId"] = tariffId;
                    resp.Data = data;

                    resp.Code = 200;
                    resp.Status = true;
                    resp.Message = "临时车收费规则新增成功";
                }
                else
                {
                    resp.Status = false;
                    resp.Code = 500;
                    resp.Message = "数据库插入新增临时车收费规则失败";
                }
            }
            catch (Exception exp)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = exp.Message;
            }


            //提交或回滚事务
            if (resp.Status)
            {
                // Commit depends only on resp.Status, so a zero tariffId or any exception caught
                // above rolls the insert back.
                pf.CommitTransaction();
            }
            else
            {
                pf.RollbackTransaction();
            }

            return resp;
        }
    }
}
