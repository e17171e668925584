/*
 * Moves a parking identity from an old licence plate to a new one across the card store and the
 * car records. Checks run first and throw, so nothing changes if either plate is in the park, if
 * the old plate has neither a live plate card nor a car record, or if the new plate already has a
 * live card. The updates then run inside transactions opened on both factories. Both are committed
 * together when every update succeeds, and both are rolled back together when any update throws.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.Card;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 临保车牌更换处理器
    /// </summary>
    public class ParkLpChangeHandler : HandlerBase
    {
        public ParkLpChangeHandler(ServiceItemElement config) : base(config)
        {

        }
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            //解析参数
            string old = null;
            string newl = null;
            if (req.Data["old"] == null || req.Data["old"].ToString() == "")
            {
                throw new Exception("旧车牌为空");
            }
            else
            {
                old = req.Data["old"].ToString();
            }

            if (req.Data["new"] == null || req.Data["new"].ToString() == "")
            {
                throw new Exception("新车牌为空");
            }
            else
            {
                newl = req.Data["new"].ToString();
            }

            //执行处理
            ResJsonPacket resPacket = new ResJsonPacket();
            ParkFactory factory = new ParkFactory();
            ICarService carService = factory.GetService<ICarService>();
            PubFactory pubFactory = new PubFactory();
            ICardService cardService = pubFactory.GetService<ICardService>();

            // Either plate being in the park blocks the change, not only the old one.
            if (carService.HasInPark(old) || carService.HasInPark(newl))
            {
                throw new Exception("车已在场内，不能更换");
            }

            CardModel oldCard = cardService.GetCardInfoByNumNo(old);
            CarModel oldCar = carService.GetCarByLicensePlate(old);
            // The old plate counts as existing if it has a car record, or a card that is not
            // destroyed and whose material is licence plate. For example, a destroyed plate card
            // together with a car record still passes.
            if ((oldCard == null || oldCard.Status == (int)CardStatus.Destroyed || oldCard.CardMaterialID != (int)CommonCardMaterial.LicensePlate) && oldCar == null)
            {
                throw new Exception("车不存在");
            }

            //验证
            CardModel newCard = cardService.GetCardInfoByNumNo(newl);
            // A destroyed card on the new plate does not block the change.
            if (newCard != null && newCard.Status != (int)CardStatus.Destroyed)
            {
                throw new Exception("新车牌卡已被注册，不能更换");
            }

            CarModel newCar = carService.GetCarByLicensePlate(newl);

            // Transactions begin only after all checks, so the exceptions thrown above need no
            // rollback.
            factory.BeginTransaction();
            pubFactory.BeginTransaction();
            try
            {
                //更新卡片
                if (oldCard != null && oldCard.CardMaterialID == (int)CommonCardMaterial.LicensePlate)//只更新车牌卡
                {
                    cardService.UpdateLicensePlate(oldCard.CardNo, newl);
                }

                //处理有车辆档案的情况
                if (oldCar != null && newCar != null)//新车已有档案
                {
                    // If the old car record lacks either plate field (for example LicensePlate set
                    // and LicensePlate2 empty), the whole record is deleted. If both fields are
                    // filled, only the old plate is cleared and the other plate is kept.
                    if (string.IsNullOrEmpty(oldCar.LicensePlate) || string.IsNullOrEmpty(oldCar.LicensePlate2))//只使用一个车牌，则删除原车辆档案
                    {
                        carService.DeleteCar(old);
                    }
                    else//清理旧车牌
                    {
                        carService.ClearLicensePlate(old);
                    }

                    if (string.IsNullOrEmpty(newCar.CardNo))//新车档案没有绑定卡片
                    {
                        // The card number given to the new car comes from oldCard whenever oldCard
                        // is non-null, even if that card failed the status or material test above.
                        // Otherwise it comes from the old car record.
                        carService.UpdateCardNoByLicensePlate(newCar.LicensePlate, oldCard != null ? oldCard.CardNo : oldCar.CardNo);
                    }
                    else
                    {
                        carService.UpdateCardNo(newCar.CardNo, oldCard != null ? oldCard.CardNo : oldCar.CardNo);
                    }

                }
                else if (oldCar != null)//新车无档案，则更换档案上的车牌
                {
                    // Here the new plate has no record, so the old record is renamed. The old
                    // card's number is attached only when that record had no card of its own. When
                    // oldCar is null, only the card update above runs.
                    if (string.IsNullOrEmpty(oldCar.CardNo) && oldCard != null)
                    {
                        carService.ChangeCar(old, newl, oldCard.CardNo);
                    }
                    else
                    {
                        carService.ChangeCar(old, newl);
                    }
                }

                resPacket.Code = (int)RestCode.SUCCESS;
                resPacket.Status = true;
            }
            catch (Exception ex)
            {
                resPacket.Code = (int)RestCode.ERROR;
                resPacket.Message = ex.Message;
            }

            //数据库事务
            if (resPacket.Status)
            {
                factory.CommitTransaction();
                pubFactory.CommitTransaction();
            }
            else
            {
                factory.RollbackTransaction();
                pubFactory.RollbackTransaction();
            }

            return resPacket;
        }
    }
}
