/*
 * Updates an existing face-recognition user from a JSON request. The request is first validated
 * field by field into a FaceEnrollModel, with optional access, gate and elevator grant sections. A
 * failed check throws instead of returning a packet. The stored user is then looked up by user
 * number, then ID card, then mobile. A face enrollment must already exist for that user. The user
 * record and the face data are updated inside one transaction, which is committed only when the
 * face update reports success. After a commit, a background thread may push the face to devices.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Pub.Face;
using ALROREN.Pub.User;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace ALROREN.Service.Handlers.Customs
{
    public class FaceEnrollUpdateHandler : HandlerBase
    {
        public FaceEnrollUpdateHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Every required-field failure in this method throws, so validation errors reach the
            // caller of Handle as exceptions, not as a ResJsonPacket.
            if (req.Data == null) 
            {
                throw new Exception("参数为空或者无效值");
            }
            //////////////////////////////////////////////////////////////////////
            //基本数据
            //////////////////////////////////////////////////////////////////////
            var faceModel = new FaceEnrollModel();
            // Required strings are rejected only when they are missing or empty. A whitespace-only
            // value passes, because this check uses IsNullOrEmpty.
            if (req.Data["uuid"] == null || string.IsNullOrEmpty(req.Data["uuid"].ToString()))
            {
                throw new Exception("uuid参数为空或者无效值");
            }
            faceModel.UUID = req.Data["uuid"].ToString();

            if (req.Data["userNo"] == null || string.IsNullOrEmpty(req.Data["userNo"].ToString()))
            {
                throw new Exception("用户编号参数为空或者无效值");
            }
            faceModel.UserNo = req.Data["userNo"].ToString();

            if (req.Data["userName"] == null || string.IsNullOrEmpty(req.Data["userName"].ToString()))
            {
                throw new Exception("用户名参数为空或者无效值");
            }
            faceModel.UserName = req.Data["userName"].ToString();
 
            if (req.Data["mobileNo"] == null || string.IsNullOrEmpty(req.Data["mobileNo"].ToString()))
            {
                throw new Exception("用户手机号参数为空或者无效值");
            }
            faceModel.MobileNo = req.Data["mobileNo"].ToString();

            //性别：0-未知，1-男，2-女;
            short createGender = 0;
            // Gender must parse as Int16 and must then lie between 0 and 2. For example, "3"
            // parses but fails the range check, and "x" fails the parse.
            if (req.Data["gender"] == null || string.IsNullOrEmpty(req.Data["gender"].ToString()) || !Int16.TryParse(req.Data["gender"].ToString(), out createGender))
            {
                throw new Exception("用户性别参数为空或者无效值");
            }

            if (createGender > 2 || createGender < 0)
            {
                throw new Exception("用户性别参数无效值");
            }
            faceModel.Gender = createGender;

            DateTime registerTime;
            // DateTime.TryParse uses the current culture, so any form that culture accepts is
            // allowed, not only the format named in the message.
            if (req.Data["registerTime"] == null || string.IsNullOrEmpty(req.Data["registerTime"].ToString()) || !DateTime.TryParse(req.Data["registerTime"].ToString(),out registerTime))
            {
                throw new Exception("注册时间参数为空或者无效值,时间格式yyyy-MM-dd HH:mm:ss");
            }
            faceModel.RegisterTime =registerTime;

            // Absent optional strings become empty strings. Whether the idCard key is present also
            // decides later whether the user's identity number is overwritten.
            faceModel.IDCard = req.Data["idCard"] == null ? "" : req.Data["idCard"].ToString();
            faceModel.CardID = req.Data["cardID"] == null ? "" : req.Data["cardID"].ToString();
            // cardType is optional: missing or empty gives null. Any other value goes through
            // Convert.ToInt16, which throws on non-numeric text or on values outside Int16, such
            // as "40000".
            faceModel.CardType = req.Data["cardType"] == null || string.IsNullOrEmpty(req.Data["cardType"].ToString())?null:(short?)Convert.ToInt16(req.Data["cardType"].ToString());
            short cType = 0;
            // certificationType is required and must parse as Int16. No range check is applied to
            // it.
            if (req.Data["certificationType"] == null || string.IsNullOrEmpty(req.Data["certificationType"].ToString()) || !Int16.TryParse(req.Data["certificationType"].ToString(), out cType))
            {
                throw new Exception("认证类型参数为空或者无效值");
            }
            faceModel.CertificationType = cType;
            if (req.Data["faceImgData"] == null|| string.IsNullOrEmpty(req.Data["faceImgData"].ToString()))
            {
                throw new Exception("人脸图片数据参数为空或者无效值");
            }
            faceModel.FaceImgData = req.Data["faceImgData"].ToString();
            faceModel.FaceFeature = req.Data["faceFeature"] == null ? "" : req.Data["faceFeature"].ToString();

            //状态：1-有效，0-无效
            short status = 1;
            // The initial 1 does not survive a bad value: TryParse overwrites it, and a failed
            // parse throws. Any Int16 is accepted here, not only 0 or 1.
            if (req.Data["status"] == null || string.IsNullOrEmpty(req.Data["status"].ToString()) || !Int16.TryParse(req.Data["status"].ToString(), out status))
            {
                throw new Exception("状态参数为空或者无效值");
            }
            faceModel.Status = status;
            faceModel.Remark = req.Data["remark"] == null ? "" : req.Data["remark"].ToString();

            //////////////////////////////////////////////////////////////////////
            //门禁权限数据
            //////////////////////////////////////////////////////////////////////
            var access = (JObject)req.Data["access"];
            if (access != null)
            {
                faceModel.Access=new PubFaceGrantModel();
                //是否有所有的权限
                bool allGrant = true;
                // allGrant must be text that Boolean.TryParse accepts ("true" or "false",
                // case-insensitive). A JSON boolean passes because its ToString gives "True" or
                // "False".
                if (access["allGrant"] == null || string.IsNullOrWhiteSpace(access["allGrant"].ToString()) || !Boolean.TryParse(access["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的门禁授权参数参数为空或者无效值,值需bool类型");
                }
                faceModel.Access.AllGrant = allGrant;

                //开始日期
                DateTime accessStartTime;
                if (access["startTime"] == null || string.IsNullOrWhiteSpace(access["startTime"].ToString()) || !DateTime.TryParse(access["startTime"].ToString(), out accessStartTime))
                {
                    throw new Exception("启用日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Access.StartTime = accessStartTime;

                //过期日期
                DateTime accessExpiryTime;
                if (access["expiryTime"] == null || string.IsNullOrWhiteSpace(access["expiryTime"].ToString()) || !DateTime.TryParse(access["expiryTime"].ToString(), out accessExpiryTime))
                {
                    throw new Exception("截止日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                // An expiry not later than 1970-01-01 00:00:01 is stored as null. A sender can
                // therefore pass 1970-01-01 00:00:00 to store no expiry.
                faceModel.Access.ExpiryTime = accessExpiryTime > new DateTime(1970, 1, 1, 0, 0, 1) ? accessExpiryTime : (DateTime?)null;

                //授权模块标识
                int moduleType = 171;
                // The starting value 171 never reaches the model. TryParse replaces it, and a
                // failed parse throws, so moduleType is effectively required.
                if (access["moduleType"] == null || string.IsNullOrWhiteSpace(access["moduleType"].ToString()) || !int.TryParse(access["moduleType"].ToString(), out moduleType))
                {
                    throw new Exception("授权模块标识的门禁授权参数参数为空或者无效值");
                }
                // IsDeliverToFace is copied only when it is non-empty. After the commit, only the
                // value "1" triggers the background push.
                if (access["isDeliverToFace"] != null && access["isDeliverToFace"].ToString() != "")
                {
                    faceModel.Access.IsDeliverToFace = access["isDeliverToFace"].ToString();
                }
                faceModel.Access.ModuleType = moduleType.ToString();

                //授权标识ID
                int fgId =0;
                // grantStr is optional, and without it GrantID stays 0. With commas, only the
                // first item must be an integer and becomes GrantID, while GrantStr keeps the
                // whole text. For example, "12,34,56" gives GrantID 12, and ",5" throws because
                // its first item is empty.
                if (access["grantStr"] != null && !string.IsNullOrWhiteSpace(access["grantStr"].ToString()))
                {
                    faceModel.Access.GrantStr = access["grantStr"].ToString();
                    if (faceModel.Access.GrantStr.Contains(","))
                    {
                        string[] grantStrArr = faceModel.Access.GrantStr.Split(',');
                        if (!int.TryParse(grantStrArr[0], out fgId))
                        {
                            throw new Exception("门禁授权参数的ID值为空或者无效值");
                        }
                    }
                    else
                    {
                        if (!int.TryParse(access["grantStr"].ToString(), out fgId))
                        {
                            throw new Exception("门禁授权参数的ID值为空或者无效值");
                        }
                    }
                
                   
                }
                faceModel.Access.GrantID = fgId;
            }

            //////////////////////////////////////////////////////////////////////
            //共用区授权数据
            //////////////////////////////////////////////////////////////////////
            var gate = (JObject)req.Data["gate"];
            // The gate section is read like the access section, but grantStr is not read, and
            // GrantID is set to 0.
            if (gate != null)
            {
                faceModel.Gate=new PubFaceGrantModel();
               
                //是否有所有的权限
                bool allGrant = true;
                if (gate["allGrant"] == null || string.IsNullOrWhiteSpace(gate["allGrant"].ToString()) || !Boolean.TryParse(gate["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的门禁授权参数参数为空或者无效值,值需bool类型");
                }
                faceModel.Gate.AllGrant = allGrant;

                //开始日期
                DateTime gateStartTime;
                if (gate["startTime"] == null || string.IsNullOrWhiteSpace(gate["startTime"].ToString()) || !DateTime.TryParse(gate["startTime"].ToString(), out gateStartTime))
                {
                    throw new Exception("启用日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Gate.StartTime = gateStartTime;

                //过期日期
                DateTime gateExpiryTime;
                if (gate["expiryTime"] == null || string.IsNullOrWhiteSpace(gate["expiryTime"].ToString()) || !DateTime.TryParse(gate["expiryTime"].ToString(), out gateExpiryTime))
                {
                    throw new Exception("截止日期的门禁授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Gate.ExpiryTime = gateExpiryTime > new DateTime(1970, 1, 1, 0, 0, 1) ? gateExpiryTime : (DateTime?)null;

                //授权模块标识
                int moduleType = 171;
                if (gate["moduleType"] == null || string.IsNullOrWhiteSpace(gate["moduleType"].ToString()) || !int.TryParse(gate["moduleType"].ToString(), out moduleType))
                {
                    throw new Exception("授权模块标识的门禁授权参数参数为空或者无效值");
                }
                if (gate["isDeliverToFace"] != null && gate["isDeliverToFace"].ToString() != "")
                {
                    faceModel.Gate.IsDeliverToFace = gate["isDeliverToFace"].ToString();
                }
                faceModel.Gate.ModuleType = moduleType.ToString();

                //授权标识取出至各个模块自行改写
                faceModel.Gate.GrantID = 0;
            }

            //////////////////////////////////////////////////////////////////////
            //梯控授权数据
            //////////////////////////////////////////////////////////////////////
            var elev = (JObject)req.Data["elev"];
            // The elevator section repeats the access rules, including the grantStr handling, with
            // elevator-specific error messages.
            if (elev != null)
            {
                faceModel.Elev=new PubFaceGrantModel();

                //是否有所有的权限
                bool allGrant = true;
                if (elev["allGrant"] == null || string.IsNullOrWhiteSpace(elev["allGrant"].ToString()) || !Boolean.TryParse(elev["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的梯控授权参数参数为空或者无效值,值需bool类型");
                }
                faceModel.Elev.AllGrant = allGrant;

                //开始日期
                DateTime eelevStartTime;
                if (elev["startTime"] == null || string.IsNullOrWhiteSpace(elev["startTime"].ToString()) || !DateTime.TryParse(elev["startTime"].ToString(), out eelevStartTime))
                {
                    throw new Exception("启用日期的梯控授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Elev.StartTime = eelevStartTime;

                //过期日期
                DateTime elevExpiryTime;
                if (elev["expiryTime"] == null || string.IsNullOrWhiteSpace(elev["expiryTime"].ToString()) || !DateTime.TryParse(elev["expiryTime"].ToString(), out elevExpiryTime))
                {
                    throw new Exception("截止日期的梯控授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceModel.Elev.ExpiryTime = elevExpiryTime > new DateTime(1970, 1, 1, 0, 0, 1) ? elevExpiryTime : (DateTime?)null;

                //授权模块标识
                int moduleType = 171;
                if (elev["moduleType"] == null || string.IsNullOrWhiteSpace(elev["moduleType"].ToString()) || !int.TryParse(elev["moduleType"].ToString(), out moduleType))
                {
                    throw new Exception("授权模块标识的梯控授权参数参数为空或者无效值");
                }
                if (elev["isDeliverToFace"] != null && elev["isDeliverToFace"].ToString() != "")
                {
                    faceModel.Elev.IsDeliverToFace = elev["isDeliverToFace"].ToString();
                }
                faceModel.Elev.ModuleType = moduleType.ToString();

                //授权标识
                int fgId = 0;
                if (elev["grantStr"] != null && !string.IsNullOrWhiteSpace(elev["grantStr"].ToString()))
                {
                    faceModel.Elev.GrantStr = elev["grantStr"].ToString();
                    if (faceModel.Elev.GrantStr.Contains(","))
                    {
                        string[] grantStrArr = faceModel.Elev.GrantStr.Split(',');
                        if (!int.TryParse(grantStrArr[0], out fgId))
                        {
                            throw new Exception("梯控授权参数的ID值为空或者无效值");
                        }
                    }
                    else
                    {
                        if (!int.TryParse(elev["grantStr"].ToString(), out fgId))
                        {
                            throw new Exception("梯控授权参数的ID值为空或者无效值");
                        }
                    }
                }
                faceModel.Elev.GrantID = fgId;
            }

            //////////////////////////////////////////////////////////////////////
            //保存数据
            //////////////////////////////////////////////////////////////////////
            var res = new ResJsonPacket { Code = 500, Status = false };
            res.Data = new JObject();
            res.Data["uuid"] = faceModel.UUID;
            res.Data["userNo"] = faceModel.UserNo;
            var uuid = faceModel.UUID;

            var factory = new PubFactory();
            var userService = factory.GetService<IUserService>();
            var faceService = factory.GetService<IFaceService>();

            //根据用户编号获取
            var sysnUser = string.IsNullOrWhiteSpace(faceModel.UserNo) ? null : userService.GetUser(faceModel.UserNo);
            if (sysnUser == null)
            {
                //根据身份证获取
                sysnUser = string.IsNullOrWhiteSpace(faceModel.IDCard) ? null : userService.GetUserByIDCard(faceModel.IDCard);
            }
            var sysnUserModel = sysnUser;
            //根据手机号获取
            if (sysnUserModel == null)
            {
                sysnUserModel = userService.GetUserByMobile(faceModel.MobileNo);
            }
            // If no user is found, the method returns here, before any transaction is opened.
            if (sysnUserModel == null)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = string.Format("手机号为{0}或身份证号为{1}的用户不存在.", faceModel.MobileNo, faceModel.IDCard);
                return res;
            }

            //修改用户信息
            var faceEnrollModel = sysnUserModel != null ? faceService.GetFaceEnroll(sysnUserModel.UserNo) : null;
            if (faceEnrollModel == null)
            {
                res.Code = 500;
                res.Status = false;
                res.Data["uuid"] = faceModel.UUID;
                res.Data["userNo"] = faceModel.UserNo;
                res.Message = "身份证号或者手机号绑定的人脸数据不存在";
                return res;
            }
            // From here on the stored user number replaces the request's. For example, request
            // "A1" matched by mobile to user "B2" returns "B2" and pushes "B2".
            faceModel.UserNo = faceEnrollModel.UserNo;

            // The transaction covers both updates. Whether it is committed or rolled back is
            // decided after the try block, from res.Status.
            factory.BeginTransaction();
            try
            {
                sysnUserModel.FstName = faceModel.UserName;
                sysnUserModel.Gender =faceModel.Gender.Value;
                // The identity number is overwritten only when the idCard key is present. A
                // present but empty value writes an empty string.
                if (req.Data["idCard"] != null)
                {
                    sysnUserModel.IdentityNo = faceModel.IDCard;
                }
                sysnUserModel.IdentityType = "1";
                sysnUserModel.IdentityTypeID = 1;
                sysnUserModel.Mobile = faceModel.MobileNo;
                sysnUserModel.Remark = "APP应用接口调用修改人脸识别用户";
                sysnUserModel.Status = 1;
                sysnUserModel.UpdateDate = DateTime.Now;
                userService.UpdateUser(sysnUserModel);
        
                bool ret = faceService.UpdateFace(faceModel, ref uuid);

                // Only the face update's result sets Status. The user update is committed or
                // rolled back together with it.
                res.Status = ret;
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                // An exception leaves Status false, so the transaction is rolled back below and
                // the exception message is returned.
                res.Message = ex.Message;
            }

            res.Data["uuid"] = faceModel.UUID;
            res.Data["userNo"] = faceModel.UserNo;
            // The commit and the 200 code happen only on this path. Every failure after the
            // transaction began leads to RollbackTransaction.
            if (res.Status)
            {
                factory.CommitTransaction();
                res.Code = 200;
                //修改人脸识别，如果下发到人脸设备里
                if ((faceModel.Access != null && faceModel.Access.IsDeliverToFace == "1") || (faceModel.Gate != null && faceModel.Gate.IsDeliverToFace == "1") || (faceModel.Elev != null && faceModel.Elev.IsDeliverToFace == "1"))
                {
                    // A background thread lets the response return without waiting for the device
                    // download. Because the thread is a background thread, it does not keep the
                    // process alive.
                    Thread threadDownload = new Thread(new ThreadStart(delegate()
                    {
                        FaceCallbackModel faceCallback = new FaceCallbackModel();
                        faceCallback.uuId = faceModel.UUID;
                        faceCallback.userNo = faceModel.UserNo;
                        faceCallback.action = "修改人脸数据";
                        // The module code is picked by checking gate (150), then access (171),
                        // then elevator (177), and a later match overwrites an earlier one. For
                        // example, access and gate both set to "1" give "171". Only one download
                        // call is made.
                        if (faceModel.Gate != null)
                        {
                            if (faceModel.Gate.IsDeliverToFace == "1")
                            {
                                faceCallback.moduleType = "150";
                            }
                        }
                        if (faceModel.Access != null)
                        {
                            if (faceModel.Access.IsDeliverToFace == "1")
                            {
                                faceCallback.moduleType = "171";
                            }
                        }
                        if (faceModel.Elev != null)
                        {
                            if (faceModel.Elev.IsDeliverToFace == "1")
                            {
                                faceCallback.moduleType = "177";
                            }
                        }
                     
                        var packRes = FaceDownloadUtil.DownLoadFace(faceCallback.uuId, faceCallback.userNo, faceCallback.moduleType, "");
                    }));
                    threadDownload.IsBackground = true;//设置为后台线程
                    threadDownload.Start();
                }
            }
            else
            {
                factory.RollbackTransaction();
            }
            return res;
        }

    }
}
