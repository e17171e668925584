/*
 * Creates a user from the request fields and, when a LicensePlate is given, binds that plate's
 * card to the new user, all inside one transaction. Field parsing and checking come from
 * GetUserModel in PubUserInfoUpdateHandler, so additions follow the same required fields and
 * format rules as updates. The transaction is committed, and the new UserNo returned, only when
 * packet.Status is still true after the add and the bind. Otherwise it is rolled back.
 */
using System;

using System.Data.SqlClient;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
using ALROREN.Pub.Card;
using ALROREN.Pub.User;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class PubUserInfoAddHandler : PubUserInfoUpdateHandler
    {
        public PubUserInfoAddHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        { }
        public override JsonPacket Handle(JsonPacket req)
        {

            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            UserModel model = new UserModel();

            // Field checks run before the transaction is opened, so a bad request throws out of
            // Handle with no transaction to roll back.
            GetUserModel(req, model);
            
            string licensePlate = null;
            ResJsonPacket packet = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            IUserService userService = pubFactory.GetService<IUserService>();
            ICardService cardService = pubFactory.GetService<ICardService>();

            pubFactory.BeginTransaction();

            // An empty LicensePlate value is later skipped by IsNullOrEmpty, so no binding is
            // tried.
            if (req.Data["LicensePlate"] != null)
            {
                licensePlate = req.Data["LicensePlate"].ToString();
            }
            
            try
            {
                userService.AddUser(model);
                packet.Status = true;
                if (!string.IsNullOrEmpty(licensePlate))
                {
                    //绑定卡
                    int count = cardService.BindUser(model.UserNo, licensePlate);
                    // A bind count of zero or less marks the packet as failed, and the rollback
                    // below then undoes the user insert as well.
                    if (count <= 0)
                    {
                        packet.Code = 500;
                        packet.Status = false;
                        packet.Message = "添加失败：车牌已不存在";
                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                packet.Code = 500;
                packet.Status = false;
                packet.Message = ex.Message;
            }
            // Status alone decides between commit and rollback, and the catch sets it false for
            // any exception thrown by AddUser or BindUser.
            if (packet.Status)
            {
                pubFactory.CommitTransaction();
                packet.Code = 200;
                packet.Data = new JObject();
                packet.Data["UserNo"] = model.UserNo;
            }
            else
            {
                pubFactory.RollbackTransaction();
            }
            return packet;
        }
    }
}
