/*
 * Adds a monthly-card tariff rule for an existing car type. Request fields are validated first.
 * The car service then confirms that the referenced car type exists, and the tariff service
 * inserts a MonthTariffModel. A positive tariff id is returned as tariffId with code 200. A
 * missing car type or a failed insert returns a 500 packet, and exceptions during the lookup or
 * insert are caught into the response; no transaction wraps these calls.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using ALROREN.Park.Car;
using Newtonsoft.Json.Linq;
using ALROREN.Park.Tariff;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkMonthTariffAddHandler : HandlerBase
    {
        /// <summary>
        /// 新增月卡收费规则
        /// </summary>
        /// <param name="config"></param>
        public ParkMonthTariffAddHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 新增月卡收费规则
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket response = new ResJsonPacket();
            string tariffName;
            // carTypeId and charge stay 0 when their keys are absent, so a request without
            // carTypeId is looked up as id 0 and fails unless a car type with that id exists.
            int carTypeId = 0;
            int charge = 0;
            string remark = null;
            #region 参数验证

            //1、参数验证
            if (req.Data == null)
            {
                // Thrown before the try block, so it reaches the caller rather than becoming a 500
                // response.
                throw new Exception("请求参数为空");
            }

            if (req.Data["tariffName"] != null && req.Data["tariffName"].ToString() != "")
            {
                tariffName = req.Data["tariffName"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "月卡收费规则名称不能为空");
            }

            if (req.Data["carTypeId"] != null)
            {
                if (!int.TryParse(req.Data["carTypeId"].ToString(), out carTypeId))
                {
                    return new ResJsonPacket(false, 500, "对应收费车型编号输入参数无效");
                }
            }
            if (req.Data["charge"] != null)
            {
                // charge is parsed as an int, so a decimal amount such as 99.5 is rejected as
                // invalid.
                if (!int.TryParse(req.Data["charge"].ToString(), out charge))
                {
                    return new ResJsonPacket(false, 500, "每月缴费金额输入参数无效");
                }
            }
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                remark = req.Data["remark"].ToString();
            }

            #endregion

            ParkFactory factory = new ParkFactory();
            try
            {
                ICarService carsrv = factory.GetService<ICarService>();
                ITariffService isrv = factory.GetService<ITariffService>();
                //2、判断对应收费车型编号是否存在
                CarTypeModel cartype = carsrv.GetCartype(carTypeId);
                // The car type must exist before the rule is inserted; returning here skips the
                // insert entirely.
                if (cartype == null)
                {
                    return new ResJsonPacket(false, 500, "对应收费车型编号不存在");
                }
                MonthTariffModel model = new MonthTariffModel
                {
                    TariffName = tariffName,
                    CarTypeID = carTypeId,
                    Charge = charge,
                    Remark = remark
                };
                //3、插入月卡收费规则
                int tariffId = isrv.AddMonthTariff(model);

                //4、生成响应报文
                if (tariffId > 0)
                {
                    // Only a positive id counts as success; zero or a negative id falls to the
                    // failure packet.
                    JObject data = new JObject();
                    data["tariffId"] = tariffId;

                    response.Data = data;
                    response.Code = 200;
                    response.Status = true;
                    response.Message = "月卡收费规则新增成功";
                }
                else
                {
                    response.Status = false;
                    return new ResJsonPacket(false, 500, "月卡收费规则新增失败，数据库插入失败");
                }
            }
            catch (Exception ex)
            {
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
            }

            return response;
        }
    }
}
