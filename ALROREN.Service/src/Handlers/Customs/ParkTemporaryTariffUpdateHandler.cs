/*
 * Updates one temporary-vehicle tariff from a request, validating every field before touching the
 * database and then writing the change inside a ParkFactory transaction. Validation failures
 * return a 500 packet at once, before any transaction begins, while non-numeric ids or bad dates
 * given to Convert throw out of Handle. The update commits only when the tariff id already exists
 * and TemporaryTariffUpdate reports a result above zero; every other outcome rolls back.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Tariff;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkTemporaryTariffUpdateHandler : HandlerBase
    {
        public ParkTemporaryTariffUpdateHandler(ServiceItemElement config)
            : base(config)
        {

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket ret = new ResJsonPacket();
            //判断参数是否为空
            if (req.Data == null)
            {
                throw new Exception("请求参数为空");
            }
            int timeNumber = 0;
            int stayOver = 0;
            int maxCharge = 0;
            bool isGenerated = false;
            //赋值临时车收费规则对象属性
            TemporaryTariffModel temporaryTariff = new TemporaryTariffModel();
            //条件判断过程
            if (req.Data["tariffId"] != null && req.Data["tariffId"].ToString() != "")
            {
                // Convert.ToInt32 throws on non-numeric text such as "abc", and that exception is
                // not turned into a packet.
                temporaryTariff.TariffID = Convert.ToInt32(req.Data["tariffId"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "临时车收费规则编号不能为空");
            }
            if (req.Data["areaNo"] != null && req.Data["areaNo"].ToString() != "")
            {
                temporaryTariff.AreaNo = req.Data["areaNo"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "分区编号不能为空");
            }
            if (req.Data["carTypeId"] != null && req.Data["carTypeId"].ToString() != "")
            {
                temporaryTariff.CarType = Convert.ToInt32(req.Data["carTypeId"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "收费车型编号不能为空");
            }
            if (req.Data["chargeMode"] != null && req.Data["chargeMode"].ToString() != "")
            {
                temporaryTariff.ChargeMode = Convert.ToInt32(req.Data["chargeMode"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "收费模式不能为空");
            }
            if (req.Data["midnight"] != null && req.Data["midnight"].ToString() != "")
            {
                // midnight is parsed with Convert.ToDateTime, so an unparsable value throws rather
                // than returning a 500 packet.
                temporaryTariff.Midnight = Convert.ToDateTime(req.Data["midnight"].ToString());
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
            // stayOver, maxCharge and generated are optional: when absent they keep 0 or false,
            // but when present they must parse, so an empty string is rejected.
            if (req.Data["stayOver"] != null && !int.TryParse(req.Data["stayOver"].ToString(), out stayOver))
            {
                return new ResJsonPacket(false, 500, "过夜费输入参数无效");
            }
            else
            {
                temporaryTariff.StayOver = stayOver;
            }
            if (req.Data["maxCharge"] != null && !int.TryParse(req.Data["maxCharge"].ToString(), out maxCharge))
            {
                return new ResJsonPacket(false, 500, "每天最高收费输入参数无效");
            }
            else
            {
                temporaryTariff.MaxCharge = maxCharge;
            }
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                temporaryTariff.Remark = req.Data["remark"].ToString();
            }
            if (req.Data["generated"] != null && !bool.TryParse(req.Data["generated"].ToString(), out isGenerated))
            {
                return new ResJsonPacket(false, 500, "是否生成明细表输入参数无效");
            }
            else
            {
                temporaryTariff.Generated = isGenerated;
            }
            if (req.Data["chargePeriod"] == null || req.Data["chargePeriod"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "时间点参数不能为空");
            }
            // chargePeriod arrives as JSON text for a list of ParkChargePeriod, and timeNumber
            // must equal its length; for example, timeNumber 3 with two periods is rejected.
            List<ParkChargePeriod> entity = JsonConvert.DeserializeObject<List<ALROREN.Park.Tariff.ParkChargePeriod>>(req.Data["chargePeriod"].ToString());
            temporaryTariff.ChargePeriod = entity;
            if (timeNumber != entity.Count)
            {
                return new ResJsonPacket(false, 500, "时段数与时段详情必须对应");
            }
            ParkFactory parkFactory = new ParkFactory();
            // Every validation return happens above this point, so none of them leaves a
            // transaction open.
            parkFactory.BeginTransaction();
            try
            {
                ITariffService tariffService = parkFactory.GetService<ITariffService>();
                //判断主键是否在数据库系存在
                if (!tariffService.IsExistsTemporaryTariff(temporaryTariff.TariffID))
                {
                    // This return skips the commit and rollback below, so the begun
                    // transaction is rolled back here first.
                    parkFactory.RollbackTransaction();
                    return new ResJsonPacket(false, 500, "该临时车收费规则编号在车场系统内不存在");
                }
                // A result above zero counts as success; zero or a negative value rolls back and
                // returns a new failure packet, bypassing the commit logic below.
                int result = tariffService.TemporaryTariffUpdate(temporaryTariff);
                if (result > 0)
                {
                    ret.Code = 200;
                    ret.Status = true;
                    ret.Message = "临时车收费规则修改成功";
                }
                else
                {
                    ret.Status = false;
                    parkFactory.RollbackTransaction();
                    return new ResJsonPacket(false, 500, "数据库更新临时车收费规则失败");

                }
            }
            catch (Exception ex)
            {
                // An exception leaves Status false, which routes to the rollback below instead of
                // the commit.
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }

            // Commit or rollback depends only on Status, which is true only after a successful
            // update.
            if (ret.Status)
            {
                parkFactory.CommitTransaction();
            }
            else
            {
                parkFactory.RollbackTransaction();
            }
          
            return ret;

        }
    }
}
