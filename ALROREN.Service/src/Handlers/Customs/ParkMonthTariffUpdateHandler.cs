/*
 * Updates a monthly-card tariff from request fields after checking that its car type exists, that
 * the tariff exists and that no monthly card is bound to it. The tariff id and name are required.
 * Car type, charge and remark are optional and keep the model's defaults when absent. Validation
 * failures return 500 packets, while null Data or unparsable numbers throw.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Park.Tariff;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
        /// <summary>
        /// 月卡收费规则定义-修改处理器
        /// </summary>
        public class ParkMonthTariffUpdateHandler : HandlerBase
        {
            public ParkMonthTariffUpdateHandler(ServiceItemElement config)
                : base(config)
            {
            }

            public override JsonPacket Handle(JsonPacket req)
            {
                ResJsonPacket res = new ResJsonPacket();
                if (req.Data == null)
                {
                    throw new Exception("请求参数为空");
                }
                MonthTariffModel model = new MonthTariffModel();

                if (req.Data["tariffId"] != null && req.Data["tariffId"].ToString() != "")
                {
                    // Convert.ToInt32 throws on non-numeric text such as "abc", and because this
                    // runs before the try block, that exception leaves Handle.
                    model.TariffID = Convert.ToInt32(req.Data["tariffId"].ToString());
                }
                else
                {
                    return new ResJsonPacket(false, 500, "月卡收费规则编号不能为空");
                }

                if (req.Data["tariffName"] != null && req.Data["tariffName"].ToString() != "")
                {
                    model.TariffName = req.Data["tariffName"].ToString();
                }
                else
                {
                    return new ResJsonPacket(false, 500, "月卡收费规则名称不能为空");
                }

                if (req.Data["carTypeId"] != null && req.Data["carTypeId"].ToString() != "")
                {
                    // If carTypeId is absent, CarTypeID keeps the model's default and the car-type
                    // lookup below is made with that value.
                    model.CarTypeID = Convert.ToInt32(req.Data["carTypeId"].ToString());
                }

                if (req.Data["charge"] != null && req.Data["charge"].ToString() != "")
                {
                    // charge must be a whole number; text such as "12.5" throws instead of being
                    // rounded.
                    model.Charge = Convert.ToInt32(req.Data["charge"].ToString());
                }

                if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
                {
                    model.Remark = req.Data["remark"].ToString();
                }


                try
                {
                    ParkFactory fac = new ParkFactory();
                    var service = fac.GetService<ICarService>();
                    ITariffService tariffService = fac.GetService<ITariffService>();
                    // Checks run in this order: car type, tariff existence, then card binding. The
                    // first failure returns its message and the later checks are skipped.
                    CarTypeModel carType = service.GetCartype(model.CarTypeID);
                    if (carType == null)
                        return new ResJsonPacket(false, 500, "对应收费车型编号不存在");


                    if (!tariffService.IsExistsMonthTariff(model.TariffID))
                    {
                        return new ResJsonPacket(false, 500, "月卡收费规则编号不存在");
                    }

                    // A tariff already bound to a monthly card is refused, so only rules that no
                    // card uses can be updated.
                    if (tariffService.IsBindMothCard(model.TariffID))
                    {
                        return new ResJsonPacket(false, 500, "该月卡收费规则已绑定月卡，不允许修改！");
                    }

                    // Only a positive count from UpdateMonthTariff sets success; otherwise res is
                    // returned as it was constructed.
                    if (tariffService.UpdateMonthTariff(model) > 0)
                    {
                        res.Code = 200;
                        res.Status = true;
                        res.Message = "月卡收费规则修改成功";
                    }


                }
                catch (Exception ex)
                {
                    res.Code = 500;
                    res.Status = false;
                    res.Message = ex.Message;
                }
                return res;
            }
        }
}
