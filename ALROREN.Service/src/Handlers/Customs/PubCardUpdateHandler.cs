/*
 * Finds a card by plate or card number and applies optional changes from the request to its group
 * and to its owner's user record. Handle resolves the card, lets GetCardInfo (through
 * GetParkCardInfo) validate a group id from the "Park" object, and lets GetUserModel copy Mobile
 * and HomeAddr. It then saves the user if anything was copied, and pushes the group assignment if
 * the card has a positive GroupID. The three helpers are protected virtual, so a subclass can
 * change what is read from the request. Missing parameters throw before the try; later errors
 * become an InternalServerError response.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Pub;
using ALROREN.Pub.Card;
using ALROREN.Pub.User;

namespace ALROREN.Service.Handlers.Customs
{
    public class PubCardUpdateHandler : HandlerBase
    {

        public PubCardUpdateHandler(ServiceItemElement config) : base(config) { }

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
            string identityType = "";
            string identity = "";
            if (req.Data["CredentialType"] != null && req.Data["CredentialType"].ToString()!="")
            {
                identityType = req.Data["CredentialType"].ToString();
            }
            else
            {
                throw new Exception("未输入凭证类型");
            }
            if (req.Data["Credential"] != null && req.Data["Credential"].ToString() != "")
            {
                identity = req.Data["Credential"].ToString();
            }
            else
            {
                throw new Exception("未输入凭证");
            }
            ResJsonPacket resp = new ResJsonPacket();
            try
            {
                PubFactory pubFactory = new PubFactory();
                IUserService userService = pubFactory.GetService<IUserService>();
                ICardService cardService = pubFactory.GetService<ICardService>();
                CardModel cardModel = null;
                // CredentialType "1" searches by licence plate and "2" by card number; any other
                // value, such as "3", throws and is reported as a 500.
                switch(identityType)
                {
                    case "1"://车牌号
                    {
                        cardModel = cardService.GetCardInfoByLicensePlate(identity);
                        break;
                    }
                    case "2"://卡号
                    {
                        cardModel = cardService.GetCardInfoByNumNo(identity);
                        break;
                    }
                    default:
                    {
                        throw new Exception("凭证类型参数输入无效");
                    }
                }
                if (cardModel == null)
                {
                    throw new Exception("不存在该车牌对应的卡");
                }

                // Runs before the user update, so an invalid group id stops the request before any
                // write is made.
                GetCardInfo(req, cardModel);
                cardModel.ParkCardInfo.CardNo = cardModel.CardNo;

                UserModel userModel = userService.GetUser(cardModel.UserNo);
                
                // Returns true when at least one user field was present in the request; only then
                // are UpdateDate set and UpdateUser called.
                bool bCard = GetUserModel(req, userModel);
                
                if (bCard)
                {
                    userModel.UpdateDate = DateTime.Now;
                    userService.UpdateUser(userModel);                 
                }

                // GroupID is the request's value when "Park" was given, otherwise the value
                // already on the card. So a card with an existing positive group has its
                // assignment rewritten even without "Park". A GroupID of 0 passes validation in
                // GetCardInfo but leads to no group call.
                if (cardModel.ParkCardInfo.GroupID > 0 )
                {
                    ParkUserGroupMModel parkUserGroup = cardService.GetUserGroupModel(cardModel.ParkCardInfo.GroupID);
                    // The GroupTypeId is read from the stored group and sent with the card number;
                    // a result of 0 is treated as failure.
                    int result = cardService.UpdateUserGroupId(cardModel.CardNo, cardModel.ParkCardInfo.GroupID, parkUserGroup.GroupTypeId);
                    if (result == 0)
                    {
                        throw new Exception("卡修改失败");
                    }

                }
                
                resp.Data = new Newtonsoft.Json.Linq.JObject();
                resp.Data["CardNo"] = cardModel.CardNo;
                resp.Data["UserNo"] = cardModel.UserNo;
                resp.Code = (int) Center.Comm.Packets.HttpStatusCode.Ok;
                resp.Status = true;
            }
            catch (System.Exception oEx)
            {
                resp.Code = (int) Center.Comm.Packets.HttpStatusCode.InternalServerError;
                resp.Status = false;
                resp.Message = oEx.Message;
            }            
            return resp;
        }

        /// <summary>
        /// Applies the GroupID from the request's "Park" object to the card model. A GroupID of 0,
        /// or one for which ExistsGroupId is true, is accepted; any other value throws. When "Park"
        /// is absent or empty, the model is left unchanged.
        /// </summary>
        protected virtual void GetCardInfo(JsonPacket req, CardModel model)
        {
 
            PubFactory pubFactory = new PubFactory();
            ICardService cardService = pubFactory.GetService<ICardService>();

            if (req.Data["Park"] != null && req.Data["Park"].ToString() != "")
            {
                ParkCardModel parkCardModel = GetParkCardInfo(req.Data["Park"]);
                if (parkCardModel.GroupID == 0 || cardService.ExistsGroupId(parkCardModel.GroupID))
                {
                    model.ParkCardInfo.GroupID = parkCardModel.GroupID;
                }
                else
                {
                    throw new Exception("该组号不存在");
                }
            }
        }

        /// <summary>
        /// Copies Mobile and HomeAddr onto the user model when their keys exist, even when the
        /// value is an empty string, and reports whether either was copied.
        /// </summary>
        protected virtual bool GetUserModel(JsonPacket req, UserModel model)
        {
            bool bUser = false;

            if (req.Data["Mobile"] != null)
            {
                model.Mobile = req.Data["Mobile"].ToString();
                bUser = true;
            }

            if (req.Data["HomeAddr"] != null)
            {
                model.HomeAddr = req.Data["HomeAddr"].ToString();
                bUser = true;
            }

            return bUser;
        }

        protected virtual ParkCardModel GetParkCardInfo(Newtonsoft.Json.Linq.JToken req)
        {
            if (req == null)
                return null;

            ParkCardModel cardModel = new ParkCardModel();
            int iGroup = 0;
            // A missing GroupID key leaves iGroup at 0, which GetCardInfo accepts and writes; a
            // present but non-numeric value throws.
            if (req["GroupID"] != null && !int.TryParse(req["GroupID"].ToString(),out iGroup))
            {
                throw new Exception("组号参数输入无效");
            }
            cardModel.GroupID = iGroup;

            return cardModel;
        }
        #endregion
    }
}
