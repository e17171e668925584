/*
 * Handles a charging-completion report: it checks the request fields and copies them into a
 * charging model, then reads parking settings to decide whether the charging session earns a
 * parking discount. If it does, the configured discount goes to one plate or to each plate in a
 * comma-separated list. DiscountCar finds the car's current entry record, updates the discount
 * balance through the coupon service and writes a toll record. Handle then logs a charging record
 * for each car that succeeded. Field errors return a 500 packet at once, while failures inside the
 * try block become the response's code and message.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.ElcCharging;
using ALROREN.Service.Configurations;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Park.Car;
using ALROREN.Center.Comm;
using ALROREN.Pub.Card;
using ALROREN.Park.TollData;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.DiscountSet;
using ALROREN.Park.Coupon;
using ALROREN.Park.Order;
using ALROREN.Park;
namespace ALROREN.Service.Handlers.Customs
{
    public class ElcChargingHandler : HandlerBase
    {
        public ElcChargingHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            JsonPacket response = new ResJsonPacket();
            response.Code = 200;
            response.Status = true;
            ElcChargingModel model = new ElcChargingModel();
            long time = 0;
            float power = 0;
            float elecMoney = 0;
            float serviceMoney = 0;
            // A null Data throws instead of returning a packet, so the caller of Handle gets an
            // exception rather than a 500 response.
            if(req.Data==null)
            {
                throw new Exception("请求参数为空");
            }
            if (req.Data["orderNo"] != null && req.Data["orderNo"].ToString() != "")
            {
                model.OrderNo = req.Data["orderNo"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "充电订单号不能为空");
            }
            if (req.Data["startTime"] != null && req.Data["startTime"].ToString() != "")
            {
                // Convert.ToDateTime throws FormatException for text it cannot parse, and since
                // this runs before the try block, that exception leaves Handle.
                model.StartTime = Convert.ToDateTime(req.Data["startTime"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "充电开始时间不能为空");
            }
            if (req.Data["endTime"] != null && req.Data["endTime"].ToString() != "")
            {
                model.EndTime = Convert.ToDateTime(req.Data["endTime"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "充电结束时间不能为空");
            }
            // A missing charingTime is accepted and leaves time at 0; only a value that is present
            // but not a long is rejected.
            if (req.Data["charingTime"] != null && !long.TryParse(req.Data["charingTime"].ToString(), out time))
            {
                return new ResJsonPacket(false, 500, "充电时间输入参数无效");
            }
            if (req.Data["stationId"] != null && req.Data["stationId"].ToString() != "")
            {
                model.StationId = req.Data["stationId"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "电站ID不能为空");
            }
            if (req.Data["stationNo"] != null && req.Data["stationNo"].ToString() != "")
            {
                model.StationNo = req.Data["stationNo"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "电站编码不能为空");
            }
            if (req.Data["stationName"] != null && req.Data["stationName"].ToString() != "")
            {
                model.StationName = req.Data["stationName"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "电站名称不能为空");
            }
            // Power, elecMoney and serviceMoney follow the same rule: missing keeps 0, present but
            // not a float returns 500.
            if (req.Data["power"] != null && !float.TryParse(req.Data["power"].ToString(), out power))
            {
                return new ResJsonPacket(false, 500, "充电量输入参数无效");
            }
            if (req.Data["elecMoney"] != null && !float.TryParse(req.Data["elecMoney"].ToString(), out elecMoney))
            {
                return new ResJsonPacket(false, 500, "电费输入参数无效");
            }
            if (req.Data["serviceMoney"] != null && !float.TryParse(req.Data["serviceMoney"].ToString(), out serviceMoney))
            {
                return new ResJsonPacket(false, 500, "服务费输入参数无效");
            }
            if (req.Data["parkOverTime"] != null && req.Data["parkOverTime"].ToString() != "")
            {
                model.ParkOverTime = req.Data["parkOverTime"].ToString();
            }
            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                model.PlateNo = req.Data["plateNo"].ToString();
            }
            if (req.Data["carNums"] != null && req.Data["carNums"].ToString() != "")
            {
                model.CarNums = req.Data["carNums"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            // One of plateNo or carNums must hold a value; a carNums of only commas splits to an
            // empty array and also fails here, outside the try, so the CenterException leaves
            // Handle.
            if(string.IsNullOrEmpty(model.PlateNo)&&(model.CarNums==null||model.CarNums.Length==0)) { throw new CenterException(701, "车牌号或车牌号集合为空"); }
            ParkFactory parkFact = new ParkFactory();
            PubFactory pubFact = new PubFactory();
            try
            {
                ISysInfoSetService curService = pubFact.GetService<ISysInfoSetService>();
                IDiscountSetService curSetService = parkFact.GetService<IDiscountSetService>();
                IElcChargingService curElcService = parkFact.GetService<IElcChargingService>();
                model.CharingTime = time;
                model.ElecMoney = elecMoney;
                model.Power = power;
                model.ServiceMoney = serviceMoney;
                string enableCharingDiscount = curService.GetItemValue("Parking", "EnableChargingDiscount");
                // Only the exact value "1" turns the discount on; any other value, including
                // empty, ends in the CenterException catch below with code 500.
                if (string.IsNullOrEmpty(enableCharingDiscount) || enableCharingDiscount != "1")
                {
                    throw new CenterException(500, "充电优惠未启用");
                }
                string discountTime = curService.GetItemValue("Parking", "ChargeingOverTime");
                string discountType = curService.GetItemValue("Parking", "DiscountType");//优惠内容优惠券类型
                string businsessID = curService.GetItemValue("Parking", "ElcBusinesss");
                // A missing or non-numeric setting makes Convert.ToInt32 throw, which the general
                // catch turns into code 500 with the exception's message.
                int discountId = Convert.ToInt32(businsessID);
                DiscountSetModel curModel = curSetService.GetDiscountSet(discountId, Convert.ToInt32(discountType));//优惠券
                model.DiscountName = curModel.DiscountName;
                if (string.IsNullOrEmpty(discountTime) || string.IsNullOrEmpty(discountType))
                {
                    throw new CenterException(500, "优惠条件为空");
                }
                // The session length in minutes must be strictly greater than ChargeingOverTime:
                // with a setting of 30, a 10:00 to 10:30 session gives 30 and is rejected, while
                // 10:00 to 10:31 qualifies; an end before the start gives a negative span and is
                // rejected too.
                TimeSpan ts = new TimeSpan(model.EndTime.Ticks - model.StartTime.Ticks);
                if (ts.TotalMinutes <= Convert.ToInt32(discountTime))
                {
                    throw new CenterException(500, "充电时长未满足优惠条件");
                }
                // When a single plate is given, carNums is ignored.
                if (string.IsNullOrEmpty(model.PlateNo))
                {
                    JsonPacket okRes = null;
                    JsonPacket failRes = null;
                    string failed = "";
                    foreach (string carNumber in model.CarNums)
                    {
                        // PlateNo is overwritten for each car so that the inserted log carries
                        // that car's plate.
                        model.PlateNo = carNumber;
                        JsonPacket carRes;
                        try
                        {
                            carRes = DiscountCar(carNumber, curModel);
                        }
                        catch (CenterException ce)
                        {
                            carRes = new ResJsonPacket(false, ce.Code, ce.Message);
                        }
                        if (carRes.Status)
                        {
                            okRes = carRes;
                            curElcService.InsertElcChargingLog(model);
                        }
                        else
                        {
                            failRes = carRes;
                            failed += carNumber + ":" + carRes.Message + ";";
                        }
                    }
                    // Any success wins: the last successful packet is returned, or the last
                    // failure if none succeeded. For plates A,B,C where only B fails, the result
                    // is C's success packet with Message "B:reason;". The check at the top
                    // guarantees at least one plate, so response is not null here.
                    response = okRes ?? failRes;
                    // The failure list replaces the message only when successes and failures are
                    // mixed.
                    if (okRes != null && failRes != null)
                        response.Message = failed;
                }
                else
                {
                    response = DiscountCar(model.PlateNo, curModel);
                    if (response.Status)
                        curElcService.InsertElcChargingLog(model);
                }
            }
            catch (CenterException e)
            {
                // Whatever packet response holds at this point, the initial one or one already
                // assigned in the loop, is marked failed with the exception's code and message.
                response.Code = e.Code;
                response.Status = false;
                response.Message = e.Message;
            }
            catch (Exception e)
            {
                response.Code = 500;
                response.Status = false;
                response.Message = e.Message;
            }
            return response;
        }
        //为车辆施加优惠券
        public ResJsonPacket DiscountCar(string carNumber, DiscountSetModel discountType)
        {
            // Status is set true only after the toll record is written; the catch below sets code
            // 500 and a message but leaves Status as the constructor set it.
            ResJsonPacket response = new ResJsonPacket();
            ParkFactory fact = new ParkFactory();
            IOrderService orderService = fact.GetService<IOrderService>();
            ICarService carService = fact.GetService<ICarService>();
            ICardService cardService = fact.GetService<ICardService>();
            ITollDataService tollDataService = fact.GetService<ITollDataService>();//停车缴费数据

            orderService.SystemType = fact.SystemType;
            //确定车辆在场内
            CarInModel model = (CarInModel)carService.GetCurrCarInByLicensePlate(carNumber);
            // The 700 error is thrown, not returned, so Handle's loop or its outer catch decides
            // how it is reported.
            if (model == null)
            {
                throw new CenterException(700, "车不在场内");
            }

            //是否有固定卡，如果有则获取固定卡卡号
            CardModel curCard = cardService.GetCardInfoByLicensePlate(carNumber);
            // The fixed card's id is preferred; otherwise the entry record's card number is used,
            // so CardID and CardNo differ only for cars with a fixed card.
            string cardID = (curCard != null) ? curCard.CardID : model.CardNo;
            try
            {
                IBusinessSetService curService = fact.GetService<IBusinessSetService>();
                BusinessSetModel businessModel = curService.GetBusinessSet(discountType.BusinessID);//获取优惠券类型
                ICouponService couponService = fact.GetService<ICouponService>();
                // The balance update runs before the toll record is written; an exception from
                // either one is logged and returned as code 500 instead of thrown.
                couponService.UpdateDiscountBalance(businessModel, discountType);//优惠
                TollDataModel curModel = new TollDataModel();
                curModel.CardID = cardID;
                curModel.CardNo = model.CardNo;
                // CardInId ties the toll record to the car's current entry record through its
                // SeqNo.
                curModel.CardInId = model.SeqNo;
                curModel.BusinessID = discountType.BusinessID;
                curModel.DiscountID = discountType.DiscountID;
                curModel.TollDateTime = DateTime.Now;
                curModel.LicensePlate = carNumber;
                tollDataService.InsertTollData(curModel);
                response.Code = 200;
                response.Status = true;
            }
            catch (Exception ex)
            {
                response.Code = 500;
                response.Message = ex.Message;
                Logger.GetRoot().Error("为车辆添加优惠券时出现错误。", ex);
            }
            return response;
        }
    }
}
