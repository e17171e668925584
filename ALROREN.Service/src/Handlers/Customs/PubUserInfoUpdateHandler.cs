/*
 * Updates an existing user from request fields and can bind a plate's card to that user, inside
 * one transaction. It also supplies the shared field parser that the add handler reuses. Handle
 * requires UserNo, loads the stored user, overlays the request values through GetUserModel, then
 * calls UpdateUser and, when a LicensePlate is present, BindUser. The transaction is committed
 * only when Code is 200 at the end. A zero update count, a failed bind or an exception sets Code
 * to 500 and causes a rollback.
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
    /// <summary>
    /// PubUserInfoAddHandler derives from this class, overrides Handle and reuses GetUserModel.
    /// </summary>
    public class PubUserInfoUpdateHandler : HandlerBase
    {
        public PubUserInfoUpdateHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        { }
        public override JsonPacket Handle(JsonPacket req)
        { 
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            string userNo = null;
            string licensePlate = null;

            // UserNo must be present and non-empty because it selects the user to load.
            if (req.Data["UserNo"] == null || req.Data["UserNo"].ToString() == "")
            {
                throw new Exception("用户编号为空");
            }
            else
            {
                userNo = req.Data["UserNo"].ToString();
            }

            // An empty LicensePlate stays an empty string and is skipped later by IsNullOrEmpty,
            // so no binding happens.
            if (req.Data["LicensePlate"] != null)
            {
                licensePlate = req.Data["LicensePlate"].ToString();
            }

            ResJsonPacket packet = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            IUserService userService = pubFactory.GetService<IUserService>();
            ICardService cardService = pubFactory.GetService<ICardService>();

            // The stored user is loaded first so that fields absent from the request keep their
            // current values. GetUserModel overwrites only what the request supplies, apart from
            // FstName and Gender, which it always requires.
            UserModel model = userService.GetUser(userNo);
            GetUserModel(req, model);
            // Parsing and checking above run before the transaction begins, so their exceptions
            // leave Handle with no transaction open.
            pubFactory.BeginTransaction();
            try
            {
                int count = userService.UpdateUser(model);
                // Zero affected rows is taken to mean the user no longer exists.
                if (count > 0)
                {
                    packet.Code = 200;
                    packet.Status = true;
                    if (!string.IsNullOrEmpty(licensePlate))
                    {
                        //绑定卡
                        count = cardService.BindUser(model.UserNo, licensePlate);
                        // A failed bind sets Code back to 500, so the user update is rolled back
                        // as well.
                        if (count <= 0)
                        {
                            packet.Code = 500;
                            packet.Status = false;
                            packet.Message = "更新失败：车牌已不存在";
                        }
                    }
                    
                }
                else
                {
                    packet.Code = 500;
                    packet.Message = "更新失败：用户已不存在";
                }

            }
            catch (Exception ex)
            {
                // Status is not set here; the commit decision below depends on Code alone.
                packet.Code = 500;
                packet.Message = ex.Message;
            }

            // Code decides the commit. The only path that sets Code to 200 also sets Status true,
            // and each failure path sets Code to 500.
            if (packet.Code == 200)
            {
                pubFactory.CommitTransaction();
            }
            else
            {
                pubFactory.RollbackTransaction();
            }
            return packet;
        }
        /// <summary>
        /// Copies request fields onto the given model and throws with a field-specific message on
        /// bad input. A missing optional key leaves the model unchanged. SndName is the only
        /// optional field copied even when its value is an empty string.
        /// </summary>
        protected virtual void GetUserModel(JsonPacket req, UserModel model)
        {
            // UserNo is optional here because the add path may not carry one, while the update
            // Handle has already required it.
            if (req.Data["UserNo"] != null)
            {
                model.UserNo = req.Data["UserNo"].ToString();
            }
            // FstName is mandatory, but only a missing key is rejected, so an empty value is
            // accepted.
            if (req.Data["FstName"] == null)
            {
                throw new Exception("参数FstName值为空");
            }
            model.FstName = req.Data["FstName"].ToString();
            if (req.Data["SndName"] != null)
            {
                model.SndName = req.Data["SndName"].ToString();
            }

            if (req.Data["Gender"] == null)
            {
                throw new Exception("参数Gender值为空");
            }
            string gender = req.Data["Gender"].ToString();
            // Only the strings 1 and 2 are accepted; anything else, including 0 or a blank value,
            // throws.
            if(gender == "1" || gender == "2")
            {
                model.Gender = int.Parse(gender);
            }
            else
            { 
                throw new Exception("参数Gender值无效");
            }
           

            // From here on, a missing key or an empty string leaves the model's current value in
            // place, so a client cannot clear an optional field through this path.
            if (req.Data["Birthday"] != null)
            {
                if (req.Data["Birthday"].ToString() != "")
                {
                    try
                    {
                        // Birthday goes through Json.NET conversion, and any token it cannot turn
                        // into a DateTime is reported as an invalid Birthday.
                        model.Birthday = req.Data["Birthday"].ToObject<DateTime>();
                    }
                    catch (Exception)
                    {
                        throw new Exception("参数Birthday值无效");
                    }
                }
            }
            if (req.Data["IdentityTypeID"] != null)
            {
                if(req.Data["IdentityTypeID"].ToString() != "")
                {
                    try
                    {
                        // int.Parse throws for a non-numeric or out-of-range value such as
                        // 99999999999, and the catch replaces that error with a field-specific
                        // message.
                        model.IdentityTypeID = int.Parse(req.Data["IdentityTypeID"].ToString());
                    }
                    catch (Exception)
                    {
                        throw new Exception("参数IdentityTypeID值无效");
                    }
                }
            }
            if (req.Data["IdentityNo"] != null)
            {
                if (req.Data["IdentityNo"].ToString() != "")
                {
                    // IdentityNo needs a nonzero IdentityTypeID on the model. On an update that ID
                    // can come from this request, parsed just above, or from the stored user.
                    if (model.IdentityTypeID == 0)
                    {
                        throw new Exception("未设置证件类型");
                    }
                    model.IdentityNo = req.Data["IdentityNo"].ToString();
                }
            }
            if (req.Data["CompanyName"] != null)
            {
                if (req.Data["CompanyName"].ToString() != "")
                {
                    model.CompanyName = req.Data["CompanyName"].ToString();
                }
            }
            if (req.Data["OfficePhone"] != null)
            {
                if (req.Data["OfficePhone"].ToString() != "")
                {
                    model.OfficePhone = req.Data["OfficePhone"].ToString();
                }
            }
            if (req.Data["CompanyAddr"] != null)
            {
                if (req.Data["CompanyAddr"].ToString() != "")
                {
                    model.CompanyAddr = req.Data["CompanyAddr"].ToString();
                }
            }
            if (req.Data["CompanyPCode"] != null)
            {
                if (req.Data["CompanyPCode"].ToString() != "")
                {
                    model.CompanyPCode = req.Data["CompanyPCode"].ToString();
                }
            }
            // DeptID, DutyID, PositionID and RoomID below follow the same integer parsing and
            // error wrapping as IdentityTypeID.
            if (req.Data["DeptID"] != null)
            {
                if (req.Data["DeptID"].ToString() != "")
                {
                    try
                    {
                        model.DeptID = int.Parse(req.Data["DeptID"].ToString());
                    }
                    catch (Exception)
                    {
                        throw new Exception("参数DeptID值无效");
                    }
                }
            }
            if (req.Data["DutyID"] != null)
            {
                if (req.Data["DutyID"].ToString() != "")
                {
                    try
                    {
                        model.DutyID = int.Parse(req.Data["DutyID"].ToString());
                    }
                    catch (Exception)
                    {
                        throw new Exception("参数DutyID值无效");
                    }
                }
            }
            if (req.Data["PositionID"] != null)
            {
                if (req.Data["PositionID"].ToString() != "")
                {
                    try
                    {
                        model.PositionID = int.Parse(req.Data["PositionID"].ToString());
                    }
                    catch (Exception)
                    {
                        throw new Exception("参数PositionID值无效");
                    }
                }
            }
            if (req.Data["HomePhone"] != null)
            {
                if (req.Data["HomePhone"].ToString() != "")
                {
                    model.HomePhone = req.Data["HomePhone"].ToString();
                }
            }
            if (req.Data["Mobile"] != null)
            {
                if (req.Data["Mobile"].ToString() != "")
                {
                    model.Mobile = req.Data["Mobile"].ToString();
                }
            }
            if (req.Data["HomeAddr"] != null)
            {
                if (req.Data["HomeAddr"].ToString() != "")
                {
                    model.HomeAddr = req.Data["HomeAddr"].ToString();
                }
            }
            if (req.Data["HomePCode"] != null)
            {
                if (req.Data["HomePCode"].ToString() != "")
                {
                    model.HomePCode = req.Data["HomePCode"].ToString();
                }
            }
            if (req.Data["RoomID"] != null)
            {
                if(req.Data["RoomID"].ToString() != ""){
                    try
                    {
                        model.RoomID = int.Parse(req.Data["RoomID"].ToString());
                    }
                    catch (Exception)
                    {
                        throw new Exception("参数RoomID值无效");
                    }
                }
            }
            if (req.Data["Email"] != null)
            {
                if (req.Data["Email"].ToString() != "")
                {
                    model.Email = req.Data["Email"].ToString();
                }
            }
            if (req.Data["SOSName"] != null)
            {
                if (req.Data["SOSName"].ToString() != "")
                {
                    model.SOSName = req.Data["SOSName"].ToString();
                }
            }
            if (req.Data["SOSPhone"] != null)
            {
                if (req.Data["SOSPhone"].ToString() != "")
                {
                    model.SOSPhone = req.Data["SOSPhone"].ToString();
                }
            }
            if (req.Data["SOSAddr"] != null)
            {
                if (req.Data["SOSAddr"].ToString() != "")
                {
                    model.SOSAddr = req.Data["SOSAddr"].ToString();
                }
            }
        }
    } 
}
