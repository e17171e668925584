/*
 * Changes the licence plate on the record of a car that is currently in the park. It checks the
 * global AllowChangeLPWhenCarIn switch and the old and new plates, then confirms the old plate is
 * inside and the new one is not. It looks up a card and an operator name for the new record, then
 * calls UpdateParkInRecord inside transactions opened on both the park and pub factories. Checks
 * and lookups run before the transactions and throw to the caller; only the update itself is
 * caught and turned into a 500 response.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park.Car;
using ALROREN.Pub.Card;
using ALROREN.Pub.User;
using ALROREN.Pub;
using ALROREN.Park;
namespace ALROREN.Service.Handlers.Customs
{
    public class ParkLpFixHandler : HandlerBase
    {
        public ParkLpFixHandler(ServiceItemElement config) : base(config) { }

        #region Override Handle Method

        /// <summary>
        /// 处理业务请求
        /// </summary>
        /// <param name="req">请求上下文</param>
        /// <returns>返回</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            if (!PubFactory.AllowChangeLPWhenCarIn)
                throw new Exception("不允许修改场内车车牌");

            string lpOld = null;
            string lpNew = null;
            int iOperId = 0;
            string operName = "";
            string wsNo = "";

            if (req.Data["old"] == null || req.Data["old"].ToString() == "")
            {
                throw new Exception("旧车牌为空");
            }
            lpOld = req.Data["old"].ToString();

            if (req.Data["new"] == null || req.Data["new"].ToString() == "")
            {
                throw new Exception("新车牌为空");
            }
            lpNew = req.Data["new"].ToString();
            // operId is optional: when absent it stays 0 and no operator name is looked up, but a
            // value that does not parse is rejected.
            if (req.Data["operId"] != null && req.Data["operId"].ToString() != "")
            {
                if (!int.TryParse(req.Data["operId"].ToString(), out iOperId))
                {
                    throw new Exception("操作员ID无效");
                }
            }
            if (req.Data["wsNo"] != null && req.Data["wsNo"].ToString() != "")
            {
                wsNo = req.Data["wsNo"].ToString();
            }

            ResJsonPacket resp = new ResJsonPacket();
            ParkFactory parkFactory = new ParkFactory();
            ICarService carService = parkFactory.GetService<ICarService>();
            PubFactory pubFactory = new PubFactory();
            ICardService cardService = pubFactory.GetService<ICardService>();
            IUserService userService = pubFactory.GetService<IUserService>();
            
            CarInModel carInModel = carService.GetCurrCarInByLicensePlate(lpOld);
            if (carInModel == null)
            {
                throw new Exception("此车牌不在场内");
            }
            if (carService.HasInPark(lpNew))
            {
                throw new Exception("此车牌已在场内");
            }
            // The card is looked up using the new plate as a card number and may be null; it is
            // passed to UpdateParkInRecord as is.
            CardModel cardModel = cardService.GetCardInfoByNumNo(lpNew);
            if (iOperId > 0)
            {
                operName = userService.GetOperName(iOperId);
            }
            // Both transactions are opened before the update and closed together below: commit on
            // both when Status is true, rollback on both otherwise, with the park factory first in
            // each case.
            parkFactory.BeginTransaction();
            pubFactory.BeginTransaction();
            try
            {
                carService.UpdateParkInRecord(carInModel, cardModel , lpNew, iOperId, operName, wsNo);
                resp.Code = 200;
                resp.Status = true;
            }catch(Exception ex)
            {
                resp.Code = 500;
                resp.Message = ex.Message;
            }
            
            // Status is set true only after UpdateParkInRecord returns, so an exception from it
            // always leads to the rollback branch.
            if(resp.Status)
            {
                parkFactory.CommitTransaction();
                pubFactory.CommitTransaction();
            }
            else
            {
                parkFactory.RollbackTransaction();
                pubFactory.RollbackTransaction();
            }

            return resp;
        }

        #endregion
    }
}
