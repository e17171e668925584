/*
 * Registers a face-recognition record for a person, creating the user record first when none
 * matches. The request's required fields are validated and copied into a FaceEnrollModel. Three
 * optional grant blocks are read with the same rules: access, gate and elevator. The person is
 * looked up by user number, then ID card, then mobile number. An existing face record either
 * blocks the request or, in one status, is replaced. User creation and face insertion share one
 * factory transaction: it is committed when the packet status ends true and rolled back otherwise.
 * After a commit, a background thread can push the new face to the modules whose grant block asked
 * for delivery.
 */
using System;
using System.Linq;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Pub.User;
using Newtonsoft.Json.Linq;
using ALROREN.Pub.Face;
using System.Threading;
using TordeNia.Common;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 增加人脸识别
    /// </summary>
    public class FaceEnrollAddHandler : HandlerBase
    {
        /// <summary>
        /// 构造人脸识别注册处理类
        /// </summary>
        /// <param name="config">配置</param>
        public FaceEnrollAddHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {

        }
        /// <summary>
        /// Every parameter problem throws out of Handle before any service is touched. Once lookups
        /// succeed, outcomes are reported through the returned packet with Code 200 or 500.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {


            if (req.Data == null)
            {
                throw new Exception("参数为空或者无效值");
            }
            FaceEnrollModel faceModel = new FaceEnrollModel();

            #region 接收请求参数
            //校验必填内容
            //用户姓名
            if (req.Data["userName"] == null || string.IsNullOrWhiteSpace(req.Data["userName"].ToString()))
            {
                throw new Exception("用户名参数为空或者无效值");
            }
            faceModel.UserName = req.Data["userName"].ToString();
            //用户编号,可以为空，若不传则通过身份证或者手机号判断，都不传则创建一个新用户
            if (req.Data["userNo"] != null && !string.IsNullOrWhiteSpace(req.Data["userNo"].ToString()))
            {
                faceModel.UserNo = req.Data["userNo"].ToString();
            }
            //手机号码
            if (req.Data["mobileNo"] == null || string.IsNullOrWhiteSpace(req.Data["mobileNo"].ToString()))
            {
                throw new Exception("用户手机号参数为空或者无效值");
            }

            faceModel.MobileNo = req.Data["mobileNo"].ToString();
            //性别

            short s_Int = 0;

            // The same short variable is reused for gender, certificationType and status, each
            // parsed and copied into the model before the next parse overwrites it.
            if (req.Data["gender"] == null || string.IsNullOrWhiteSpace(req.Data["gender"].ToString()) || !short.TryParse(req.Data["gender"].ToString(), out s_Int))
            {
                throw new Exception("用户性别参数为空或者无效值");
            }
            // Only 0, 1 and 2 are accepted; for example 3 or -1 fail here after parsing
            // successfully.
            if (s_Int > 2 || s_Int < 0)
            {
                throw new Exception("用户性别参数无效值");
            }
            faceModel.Gender = s_Int;


            //身份证号码可以为空
            faceModel.IDCard = req.Data["idCard"] == null ? "" : req.Data["idCard"].ToString();
            DateTime d_Time;
            // Parsed with DateTime.TryParse under the current culture, so it accepts any form that
            // parser understands, not only the one named in the message.
            if (req.Data["registerTime"] == null || string.IsNullOrWhiteSpace(req.Data["registerTime"].ToString()) || !DateTime.TryParse(req.Data["registerTime"].ToString(), out d_Time))
            {
                throw new Exception("注册时间参数为空或者无效值,时间格式yyyy-MM-dd HH:mm:ss");
            }
            faceModel.RegisterTime = d_Time;
            //卡号
            faceModel.CardID = req.Data["cardID"] == null ? "" : req.Data["cardID"].ToString();
            //卡类型
            faceModel.CardType = req.Data["cardType"] == null || string.IsNullOrWhiteSpace(req.Data["cardType"].ToString()) ? (short?)null : Convert.ToInt16(req.Data["cardType"].ToString());
            // Must parse as a short, but unlike gender its range is not checked.
            if (req.Data["certificationType"] == null || string.IsNullOrWhiteSpace(req.Data["certificationType"].ToString()) || !short.TryParse(req.Data["certificationType"].ToString(), out s_Int))
            {
                throw new Exception("认证类型参数为空或者无效值");
            }
            faceModel.CertificationType = s_Int;
            //人脸照片数据
            if (req.Data["faceImgData"] == null || string.IsNullOrWhiteSpace(req.Data["faceImgData"].ToString()))
            {
                throw new Exception("人脸图片数据参数为空或者无效值");
            }
            faceModel.FaceImgData = req.Data["faceImgData"].ToString();
            //人脸特征值,为特征模式时才传人脸特征值,可以为空
            faceModel.FaceFeature = req.Data["faceFeature"] == null ? "" : req.Data["faceFeature"].ToString();

            // Any short value is accepted here. The stored status of an existing face record is
            // what the replacement logic below inspects.
            if (req.Data["status"] == null || string.IsNullOrWhiteSpace(req.Data["status"].ToString()) || !short.TryParse(req.Data["status"].ToString(), out s_Int))
            {
                throw new Exception("状态参数为空或者无效值");
            }
            faceModel.Status = s_Int;
            //备注
            faceModel.Remark = req.Data["remark"] == null ? "" : req.Data["remark"].ToString();
            #endregion

            #region 权限授权
            // The explicit cast means an "access" value that is present but is not a JSON object
            // throws rather than being skipped.
            JObject access = (JObject)req.Data["access"];
            if (access != null)
            {
                faceModel.Access = new PubFaceGrantModel();
                bool allGrant = true;
                //访问权限类型必填 0部分授权1所有权限
                if (access["allGrant"] == null || string.IsNullOrWhiteSpace(access["allGrant"].ToString()) || !bool.TryParse(access["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的门禁授权参数参数为空或者无效值,值需bool类型");
                }
                faceModel.Access.AllGrant = allGrant;
                //启用日期
                DateTime fAccessTime;
                if (access["startTime"] == null || string.IsNullOrWhiteSpace(access["startTime"].ToString()) || !DateTime.TryParse(access["startTime"].ToString(), out fAccessTime))
                {
                    throw new Exception("启用日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Access.StartTime = fAccessTime;
                //截至日期
                DateTime fAccessDate;
                if (access["expiryTime"] == null || string.IsNullOrWhiteSpace(access["expiryTime"].ToString()) || !DateTime.TryParse(access["expiryTime"].ToString(), out fAccessDate))
                {
                    throw new Exception("截止日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                // Expiry times at or before 1970-01-01 00:00:01 are stored as null; for example
                // "1970-01-01 00:00:00" gives null, while "2030-01-01 00:00:00" is kept as is.
                faceModel.Access.ExpiryTime = fAccessDate <= new DateTime(1970, 1, 1, 0, 0, 1) ? (DateTime?)null : fAccessDate;

                int accessDate = 171;
                // TryParse always assigns its out value, so the initial 171 never survives: a
                // valid number replaces it and an invalid one throws.
                if (access["moduleType"] == null || string.IsNullOrWhiteSpace(access["moduleType"].ToString()) || !int.TryParse(access["moduleType"].ToString(), out accessDate))
                {
                    throw new Exception("授权模块标识的门禁授权参数参数为空或者无效值");
                }
                // Kept as the raw string; only the exact value "1" later triggers delivery to
                // devices.
                if (access["isDeliverToFace"] != null && access["isDeliverToFace"].ToString() != "")
                {
                    faceModel.Access.IsDeliverToFace = access["isDeliverToFace"].ToString();
                }
                faceModel.Access.ModuleType = accessDate.ToString();
                //门禁授权内容
                int accessID = 0;
                // The full string is stored, but only its first comma-separated item becomes the
                // grant ID. For "12,15,20" the ID is 12, and "x,15" throws.
                if (access["grantStr"] != null && !string.IsNullOrWhiteSpace(access["grantStr"].ToString()))
                {
                    faceModel.Access.GrantStr = access["grantStr"].ToString();
                    if (faceModel.Access.GrantStr.Contains(","))
                    {
                        string[] accessAll = faceModel.Access.GrantStr.Split(',');
                        if (!int.TryParse(accessAll[0], out accessID))
                            throw new Exception("门禁授权参数的ID值为空或者无效值");
                    }
                    else
                    {
                        if (!int.TryParse(access["grantStr"].ToString(), out accessID))
                            throw new Exception("门禁授权参数的ID值为空或者无效值");
                    }
                }
                // Stays 0 when grantStr is absent or blank.
                faceModel.Access.GrantID = accessID;
            }
            #endregion

            #region 闸机授权
            // Validated like the access block, except that grantStr is never read and GrantID is
            // always 0.
            JObject gate = (JObject)req.Data["gate"];
            if (gate != null)
            {
                faceModel.Gate = new PubFaceGrantModel();
                bool allGrant = true;
                //访问权限类型必填 0部分授权1所有权限
                if (gate["allGrant"] == null || string.IsNullOrWhiteSpace(gate["allGrant"].ToString()) || !bool.TryParse(gate["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的门禁授权参数参数为空或者无效值,值需bool类型");
                }
                faceModel.Gate.AllGrant = allGrant;
                //启用日期
                DateTime fAccessTime;
                if (gate["startTime"] == null || string.IsNullOrWhiteSpace(gate["startTime"].ToString()) || !DateTime.TryParse(gate["startTime"].ToString(), out fAccessTime))
                {
                    throw new Exception("启用日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Gate.StartTime = fAccessTime;
                //截至日期
                DateTime fAccessDate;
                if (gate["expiryTime"] == null || string.IsNullOrWhiteSpace(gate["expiryTime"].ToString()) || !DateTime.TryParse(gate["expiryTime"].ToString(), out fAccessDate))
                {
                    throw new Exception("截止日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Gate.ExpiryTime = fAccessDate <= new DateTime(1970, 1, 1, 0, 0, 1) ? (DateTime?)null : fAccessDate;

                int accessDate = 171;
                if (gate["moduleType"] == null || string.IsNullOrWhiteSpace(gate["moduleType"].ToString()) || !int.TryParse(gate["moduleType"].ToString(), out accessDate))
                {
                    throw new Exception("授权模块标识的门禁授权参数参数为空或者无效值");
                }
                if (gate["isDeliverToFace"] != null && gate["isDeliverToFace"].ToString() != "")
                {
                    faceModel.Gate.IsDeliverToFace = gate["isDeliverToFace"].ToString();
                }
                faceModel.Gate.ModuleType = accessDate.ToString();
                faceModel.Gate.GrantID = 0;

            }
            #endregion
            #region 梯控授权
            // Same rules as the access block, including taking the grant ID from the first
            // comma-separated item of grantStr.
            JObject elev = (JObject)req.Data["elev"];
            if (elev != null)
            {
                faceModel.Elev = new PubFaceGrantModel();
                bool allGrant = true;
                //访问权限类型必填 0部分授权1所有权限
                if (elev["allGrant"] == null || string.IsNullOrWhiteSpace(elev["allGrant"].ToString()) || !bool.TryParse(elev["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的梯控授权参数参数为空或者无效值,值需bool类型");
                }
                faceModel.Elev.AllGrant = allGrant;
                //启用日期
                DateTime fAccessTime;
                if (elev["startTime"] == null || string.IsNullOrWhiteSpace(elev["startTime"].ToString()) || !DateTime.TryParse(elev["startTime"].ToString(), out fAccessTime))
                {
                    throw new Exception("启用日期的梯控授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Elev.StartTime = fAccessTime;
                //截至日期
                DateTime fAccessDate;
                if (elev["expiryTime"] == null || string.IsNullOrWhiteSpace(elev["expiryTime"].ToString()) || !DateTime.TryParse(elev["expiryTime"].ToString(), out fAccessDate))
                {
                    throw new Exception("截止日期的梯控授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Elev.ExpiryTime = fAccessDate <= new DateTime(1970, 1, 1, 0, 0, 1) ? (DateTime?)null : fAccessDate;

                int accessDate = 171;
                if (elev["moduleType"] == null || string.IsNullOrWhiteSpace(elev["moduleType"].ToString()) || !int.TryParse(elev["moduleType"].ToString(), out accessDate))
                {
                    throw new Exception("授权模块标识的梯控授权参数参数为空或者无效值");
                }
                if (elev["isDeliverToFace"] != null && elev["isDeliverToFace"].ToString() != "")
                {
                    faceModel.Elev.IsDeliverToFace = elev["isDeliverToFace"].ToString();
                }
                faceModel.Elev.ModuleType = accessDate.ToString();
                //梯控授权内容
                int accessID = 0;
                if (elev["grantStr"] != null && !string.IsNullOrWhiteSpace(elev["grantStr"].ToString()))
                {
                    faceModel.Elev.GrantStr = elev["grantStr"].ToString();
                    if (faceModel.Elev.GrantStr.Contains(","))
                    {
                        string[] accessAll = faceModel.Elev.GrantStr.Split(',');
                        if (!int.TryParse(accessAll[0], out accessID))
                            throw new Exception("梯控授权参数的ID值为空或者无效值");
                    }
                    else
                    {
                        if (!int.TryParse(elev["grantStr"].ToString(), out accessID))
                            throw new Exception("梯控授权参数的ID值为空或者无效值");
                    }
                }
                faceModel.Elev.GrantID = accessID;


            }
            #endregion
            // The packet starts as a failure with empty uuid and userNo, so any path that does not
            // explicitly succeed reports 500.
            ResJsonPacket packet = new ResJsonPacket();


            packet.Code = 500;
            packet.Status = false;
            packet.Data = new JObject();
            packet.Data["uuid"] = "";
            packet.Data["userNo"] = "";
            string faceDesc = "";

            PubFactory pubFactory = new PubFactory();
            IUserService userService = pubFactory.GetService<IUserService>();
            IFaceService faceService = pubFactory.GetService<IFaceService>();

            //查找是否已有相同的用户名的记录，优先使用用户编号查找，若不存在则使用身份证查找，再不存在则使用手机号查找
            UserModel userInfo = string.IsNullOrWhiteSpace(faceModel.UserNo) ? null : userService.GetUser(faceModel.UserNo);
            // Falls back to the ID card only when no user number was given or it matched nothing.
            // The mobile lookup below runs last and is always attempted, because the mobile number
            // is required.
            if (userInfo == null)
            {
                userInfo = string.IsNullOrWhiteSpace(faceModel.IDCard) ? null : userService.GetUserByIDCard(faceModel.IDCard);
            }
            if (userInfo == null)
            {
                userInfo = userService.GetUserByMobile(faceModel.MobileNo);
            }

            // A face record is only looked for when a matching user was found; a brand-new user
            // can have none.
            FaceEnrollModel tempFaceModel = userInfo != null ? faceService.GetFaceEnroll(userInfo.UserNo) : null;

            // An existing face record is refused when its stored name differs from the user's
            // first name, or when the requested name differs from it. The response returns the
            // existing uuid and userNo, and no transaction has been opened yet.
            if ((tempFaceModel != null && (tempFaceModel.UserName != userInfo.FstName || faceModel.UserName != tempFaceModel.UserName)))
            {
                packet.Code = 500;
                packet.Status = false;
                packet.Data["uuid"] = tempFaceModel.UUID;
                packet.Data["userNo"] = tempFaceModel.UserNo;
                packet.Message = "身份证号或者手机号已被使用";
                return packet;
            }
            //开启事务操作
            pubFactory.BeginTransaction();
            // The transaction has just been opened. Everything in this try, user creation
            // included, is committed or rolled back together by the Status check below.
            try
            {
                // The user number comes from the request, or is an empty string when none was
                // sent; AddUser is expected to fill it in, because it is copied back into the face
                // model right after.
                if (userInfo == null)//用户信息为空则新增用户信息
                {
                    userInfo = new UserModel();
                    userInfo.UserNo = string.IsNullOrWhiteSpace(faceModel.UserNo) ? "" : faceModel.UserNo;
                    userInfo.FstName = faceModel.UserName;
                    // Gender was validated above, so Value is always present here.
                    userInfo.Gender = faceModel.Gender.Value;
                    userInfo.IdentityNo = faceModel.IDCard;
                    userInfo.IdentityType = "1";
                    userInfo.IdentityTypeID = 1;//默认身份证
                    userInfo.Mobile = faceModel.MobileNo;
                    userInfo.Remark = "APP应用接口调用增加人脸识别用户";
                    userInfo.Status = 1;
                    userInfo.CreateDate = DateTime.Now;
                    userService.AddUser(userInfo);
                }

                // Links the face record to whichever user was found or created.
                faceModel.UserNo = userInfo.UserNo;
                // A record with status 6 is deleted and a new one added in the same transaction,
                // so a failed add also undoes the delete.
                if (tempFaceModel != null && tempFaceModel.Status == 6)
                {
                    //如果人脸识别的状态为废除状态,则设置为原来的数据
                    faceService.DeleteFace(tempFaceModel.UUID);
                    bool isAdd = faceService.AddFace(faceModel, out faceDesc);
                    packet.Status = isAdd;
                    packet.Data["uuid"] = faceModel.UUID;
                    packet.Data["userNo"] = faceModel.UserNo;
                }
                else if (tempFaceModel != null)
                {
                    // Any other existing face record is left untouched. Status stays false, so the
                    // transaction is rolled back and the new user path is not reached, because
                    // userInfo already existed.
                    packet.Code = 500;
                    packet.Status = false;
                    packet.Data["uuid"] = tempFaceModel.UUID;
                    packet.Data["userNo"] = tempFaceModel.UserNo;
                    packet.Message = "已存在人脸数据";
                }
                else
                {
                    // AddFace's return value alone decides commit or rollback; faceDesc is filled
                    // but not used in the response.
                    bool isAdd = faceService.AddFace(faceModel, out faceDesc);
                    packet.Status = isAdd;
                    packet.Data["uuid"] = faceModel.UUID;
                    packet.Data["userNo"] = faceModel.UserNo;

                }
            }
            catch (Exception ex)
            {
                // Exceptions from AddUser, DeleteFace or AddFace land here and lead to a rollback
                // below.
                packet.Code = 500;
                packet.Status = false;
                packet.Message = ex.Message;
            }
            // Commit happens only on success, and Code becomes 200 only after the commit call
            // returns.
            if (packet.Status)
            {
                pubFactory.CommitTransaction();
                packet.Code = 200;
                // Delivery is scheduled only after a commit and only when at least one grant block
                // set isDeliverToFace to "1".
                if (
          (faceModel.Access != null && faceModel.Access.IsDeliverToFace == "1") ||
          (faceModel.Gate != null && faceModel.Gate.IsDeliverToFace == "1") ||
          (faceModel.Elev != null && faceModel.Elev.IsDeliverToFace == "1"))
                {
                    // The delegate captures faceModel and reads its UUID and UserNo when the
                    // thread runs, after the commit.
                    ThreadStart start = new ThreadStart(delegate
                    {
                        FaceCallbackModel faceCall = new FaceCallbackModel()
                        {
                            uuId = faceModel.UUID,
                            userNo = faceModel.UserNo
                        };

                        // The module list is built in a fixed order: gate 150, then access 171,
                        // then elevator 177. For example, gate and elevator together give
                        // "150,177", and all three give "150,171,177".
                        if (faceModel.Gate != null && faceModel.Gate.IsDeliverToFace == "1")
                        {
                            faceCall.moduleType = "150";
                        }

                        if (faceModel.Access != null && faceModel.Access.IsDeliverToFace == "1")
                        {
                            if (!string.IsNullOrWhiteSpace(faceCall.moduleType))
                            {
                                faceCall.moduleType += "," + 171;
                            }
                            else
                            {
                                faceCall.moduleType = "171";
                            }
                        }

                        if (faceModel.Elev != null && faceModel.Elev.IsDeliverToFace == "1")
                        {
                            if (!string.IsNullOrWhiteSpace(faceCall.moduleType))
                            {
                                faceCall.moduleType += "," + "177";
                            }
                            else
                            {
                                faceCall.moduleType = "177";
                            }
                        }

                        // The last argument is always an empty string in this handler.
                        FaceDownloadUtil.DownLoadFace(faceCall.uuId, faceCall.userNo, faceCall.moduleType,"");
                    }
                    );
                    // As a background thread it does not keep the process alive, and the response
                    // is returned without waiting for the download.
                    Thread th = new Thread(start);
                    th.IsBackground = true;
                    th.Start();
                }


            }
            else
            {
                pubFactory.RollbackTransaction();
            }
            return packet;


        }
    }
}
