/*
 * Registers a visitor for a host. It validates the request, resolves the host, picks which image
 * goes out as the face and identity photos, and then takes one of two paths. One path submits an
 * approval order to the park web service. The other registers the guest directly through the shake
 * web service, which returns a QR code and an order number. With credentialType 2 the host is
 * found by user search; when a guest card number is also given, CloneCardRight copies the host's
 * card, park-card and access-card rights onto that card for the visit window before either path
 * runs. Configuration decides whether approval is used, unless the request's needApprove overrides
 * it.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using ALROREN.Pub;
using ALROREN.Pub.User;
using ALROREN.Pub.Card;
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy;
using tordenia.os.Util;

namespace ALROREN.Service.Handlers.Customs {
    public class GuestOrderAddHandler : HandlerBase {
        public GuestOrderAddHandler(Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            #region 校验参数

            // credentialType 1 treats credential as the host's mobile number. credentialType 2
            // treats credential, guestedName and guestedDept as search terms for a host user.
            int credentialType;
            string guestedName = null;
            int guestedDeptId = 0;
            int guestedCompanyId = 0;
            int guestedCellId = 0;
            string guestName;
            int guestGender = 0;
            int identityType = 0;
            string identityNo = null;
            string guestMobilePhone = null;
            string guestWorkUnit = null;
            string licensePlate = null;
            string reason = null;
            DateTime useStart;
            DateTime useExpiry;
            string cardNo = null;
            string guestedNo = null;
            string guestedMobile = null;
            // The default comes from configuration. A non-empty needApprove in the request
            // replaces it, where "1" means true and any other value means false.
            bool visitorApprove = ConfigUtil.NeedApproveOnRegisterGuest;
            //识别正面照片（用于保存访客识别信息的记录）
            string identityPhoto = null;
            //人脸图像数据Base64编码。有三种情形：数据对象中的该字段有值，则使用该字段的值；数据对象
            //中该字段无值，图像数据将保存在识别正面照片字段中；数据对象中该字段无值，且身份证照片字
            //段无值（访客机未采集到人脸或身份证信息），则使用默认图像
            string photo = null;
            // Any failure reading or parsing the value, including an absent key, is reported with
            // the same message.
            try {
                credentialType = int.Parse(req.Data["credentialType"].ToString());
            } catch (Exception) {
                throw new Exception("参数credentialType值为空或无效");
            }
            if (credentialType < 1 || credentialType > 2) {
                throw new Exception("参数credentialType值无效");
            }

            string credential = req.Data["credential"].ToString();
            if (credentialType == 1 && string.IsNullOrEmpty(credential)) {
                throw new Exception("参数credential值为空");
            }
            if (req.Data["guestedName"] != null && req.Data["guestedName"].ToString() != "") {
                guestedName = req.Data["guestedName"].ToString();
            }
            // Type 2 needs at least one of credential or guestedName to search by. Type 1 already
            // required credential above.
            if (credentialType == 2 && string.IsNullOrEmpty(credential) && string.IsNullOrEmpty(guestedName)) {
                throw new Exception("受访者手机号、姓名都为空");
            }
            // Department, company and cell are optional: an absent or empty value leaves 0, but a
            // present non-numeric value is rejected.
            if (req.Data["guestedDept"] != null && req.Data["guestedDept"].ToString() != "" &&
                !int.TryParse(req.Data["guestedDept"].ToString(), out guestedDeptId))
            {
                throw new Exception("受访者部门编号无效");
            }
            if (req.Data["guestedCompany"] != null && req.Data["guestedCompany"].ToString() != "" &&
                !int.TryParse(req.Data["guestedCompany"].ToString(), out guestedCompanyId))
            {
                throw new Exception("受访公司编号无效");
            }
            if (req.Data["guestedCell"] != null && req.Data["guestedCell"].ToString() != "" &&
                !int.TryParse(req.Data["guestedCell"].ToString(), out guestedCellId))
            {
                throw new Exception("受访单元编号无效");
            }

            guestName = req.Data["guestName"].ToString();
            if (string.IsNullOrEmpty(guestName)) {
                throw new Exception("参数guestName值为空");
            }
            if (req.Data["guestGender"] != null && req.Data["guestGender"].ToString() != "") {
                try {
                    guestGender = int.Parse(req.Data["guestGender"].ToString());
                } catch (Exception) {
                    throw new Exception("参数guestGender值无效");
                }
            }
            // identityNo is required only when identityType is supplied. Without a type, both keep
            // their defaults.
            if (req.Data["identityType"] != null && req.Data["identityType"].ToString() != "") {
                try {
                    identityType = int.Parse(req.Data["identityType"].ToString());
                } catch (Exception) {
                    throw new Exception("参数identityType值无效");
                }
                if (req.Data["identityNo"] != null && req.Data["identityNo"].ToString() != "") {
                    identityNo = req.Data["identityNo"].ToString();
                } else {
                    throw new Exception("参数identityNo值为空");
                }
            }
            // These optional texts are taken as sent, so an empty string is kept rather than
            // turned into null.
            if (req.Data["guestMobile"] != null) {
                guestMobilePhone = req.Data["guestMobile"].ToString();
            }
            if (req.Data["companyName"] != null) {
                guestWorkUnit = req.Data["companyName"].ToString();
            }
            if (req.Data["licensePlate"] != null) {
                licensePlate = req.Data["licensePlate"].ToString();
            }
            if (req.Data["applyCausation"] != null) {
                reason = req.Data["applyCausation"].ToString();
            }
            try {
                useStart = DateTime.Parse(req.Data["usefulDate"].ToString());
            } catch (Exception) {
                throw new Exception("参数usefulDate值无效");
            }
            try {
                useExpiry = DateTime.Parse(req.Data["invaliDate"].ToString());
            } catch (Exception) {
                throw new Exception("参数invaliDate值无效");
            }
            // When a positive retention time is configured, the expiry must equal the start plus
            // exactly that many hours. With a retention of 4, a start of 09:00 demands an expiry
            // of 13:00, and 13:01 is rejected.
            if (ReadDbSet.VisitorRetentionTime > 0 && useStart.AddHours(ReadDbSet.VisitorRetentionTime) != useExpiry) {
                throw new Exception("截止日期必须等于启用日期+访客滞留时间");
            }
            if (req.Data["guestCardNo"] != null && req.Data["guestCardNo"].ToString() != "") {
                cardNo = req.Data["guestCardNo"].ToString();
            }
            if (req.Data["identityPhoto"] != null && req.Data["identityPhoto"].ToString() != "") {
                identityPhoto = req.Data["identityPhoto"].ToString();
            }
            // When guest faces are enabled, facePhoto is taken if sent. If identityPhoto is also
            // present and DownloadPictureTypeOnRegisterGuest is 0, the identity photo replaces the
            // face photo. If only identityPhoto is present, it becomes the face photo. When faces
            // are disabled, photo stays null.
            if (!PubFactory.DisableGuestFace) {
                if (req.Data["facePhoto"] != null && req.Data["facePhoto"].ToString() != "") {
                    photo = req.Data["facePhoto"].ToString();
                }
                if (!string.IsNullOrEmpty(identityPhoto) && !string.IsNullOrEmpty(photo)) {
                    if (ConfigUtil.DownloadPictureTypeOnRegisterGuest == 0) {
                        photo = identityPhoto;
                    }
                } else if (!string.IsNullOrEmpty(identityPhoto)) {
                    photo = identityPhoto;
                }
            }
            // Replaces the identity photo with whichever face image was chosen. If faces are
            // disabled, photo is null and nothing changes.
            if (ConfigUtil.FaceAsIdentityPhotoOnRegisterGuest && !string.IsNullOrEmpty(photo)) {
                identityPhoto = photo;
            }
            if (req.Data["needApprove"] != null && req.Data["needApprove"].ToString() != "") {
                visitorApprove = req.Data["needApprove"].ToString() == "1";
            }

            #endregion

            ResJsonPacket response = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            IUserService userService = pubFactory.GetService<IUserService>();
            if (credentialType == 2) {
                // Exactly one matching user is required: none gives code 530, and more than one
                // gives 531.
                List<UserModel> users = userService.GetUserList(credential, guestedName, guestedDeptId);
                if (users == null || users.Count == 0) {
                    throw new CenterException(530, "受访者不存在");
                } else if (users.Count > 1) {
                    throw new CenterException(531, "受访者不唯一，请重新选定条件");
                }
                // From here on, credential holds the host's UserNo, which is what RegisterGuest3
                // receives for type 2. The host's mobile is taken from the user record.
                credential = users[0].UserNo;
                guestedMobile = users[0].Mobile;
                // Card cloning runs before the approval choice, so the card records are already
                // updated whichever branch follows. guestedNo is set to the visitor card number
                // that the clone returns.
                if (!string.IsNullOrEmpty(cardNo)) {
                    guestedNo = CloneCardRight(credential, cardNo, useStart, useExpiry);
                }
            } else {
                // For type 1 the credential itself is the host's mobile, so no user lookup happens
                // and no card is cloned.
                guestedMobile = credential;
            }

            if (visitorApprove) {
                // The approval path needs both phones. The host's phone comes from the user record
                // or the credential; the visitor's comes from guestMobile.
                if (string.IsNullOrEmpty(guestMobilePhone)) {
                    throw new CenterException(534, "访客手机为空");
                } else if (string.IsNullOrEmpty(guestedMobile)) {
                    throw new CenterException(535, "受访者手机为空");
                }

                ALROREN.Center.WSModel.VisitorOrderModel order = new ALROREN.Center.WSModel.VisitorOrderModel();
                order.AreaID = ConfigUtil.CatAreaID;
                order.VisitorName = guestName;
                order.VisitorSex = guestGender;
                order.VisitorIdentityType = identityType;
                order.VisitorIdentityNo = identityNo;
                order.VisitorPhone = guestMobilePhone;
                order.VisitorFacePhoto = photo;
                order.VisitorIdentityPhoto = identityPhoto;
                order.VisitorWorkUnit = guestWorkUnit;
                // The visit reason fills both Aim and Remark.
                order.Aim = reason;
                order.Remark = reason;
                order.UsefulDate = useStart;
                order.ExpireDate = useExpiry;
                order.VisitedName = guestedName;
                order.VisitedCompanyID = guestedCompanyId;
                order.VisitedCellID = guestedCellId;
                order.VisitedPhone = guestedMobile;
                // VisitByCar and LicensePlate are set only when a plate was sent.
                if (!string.IsNullOrEmpty(licensePlate)) {
                    order.VisitByCar = true;
                    order.LicensePlate = licensePlate;
                }
                CAToneParkWebService parkService = WSProxyFactory.GetCAToneParkWebService();
                ALROREN.Center.WSModel.ResResult result = parkService.AddVisitorOrder(order);
                // A null result is thrown to the caller. A service error code of 200 is reported
                // as 500, so that it is not mistaken for the direct path's success code of 200.
                // ErrCode 0 means the order was accepted; it is reported as 533 with Status true,
                // which tells the client to await approval.
                if (result == null) {
                    throw new Exception("转发审批失败");
                } else if (result.ErrCode != 0) {
                    if (result.ErrCode == 200) {
                        response.Code = 500;
                    } else {
                        response.Code = result.ErrCode; ;
                    }
                    response.Message = result.ErrMsg;
                    tordenia.os.Util.Logger.GetRoot().Error(string.Format("转发审批时出现错误：{0}", result.ErrMsg));
                } else {
                    response.Code = 533;
                    response.Status = true;
                    response.Message = "访客预约信息已提交，请等待审批。审批结果将发送至您的手机";
                }
            } else {
                ALROREN.Center.WSProxy.ShakeWebService.ShakeSoapClient shakeWSService = WSProxyFactory.GetShakeWebService();
                string s = shakeWSService.RegisterGuest3(credentialType, credential, guestedNo, guestName,
                    guestGender, identityType, identityNo, guestMobilePhone, guestWorkUnit, licensePlate,
                    reason, useStart, useExpiry, photo, guestedCellId, guestedCompanyId, identityPhoto);
                // The reply is JSON with Result, Data and Desc fields. Result "1" means success,
                // with Data holding the QR code and Desc the order number. On failure, Desc
                // carries the message.
                JObject result = JObject.Parse(s);
                string errCod = result["Result"].ToString();
                if (errCod == "1") {
                    response.Code = 200;
                    response.Status = true;
                    response.Data = new JObject();
                    response.Data["qrcode"] = result["Data"].ToString();
                    response.Data["orderNo"] = result["Desc"].ToString();
                } else {
                    // Failure codes "0" and "200" become 500. Any other Result is parsed as the
                    // response code, so a non-numeric Result throws here.
                    if (errCod == "0" || errCod == "200") {
                        response.Code = 500;
                    } else {
                        response.Code = int.Parse(errCod); ;
                    }
                    response.Status = false;
                    response.Message = result["Desc"].ToString();
                }
            }
            photo = null;
            identityPhoto = null;
            return response;
        }

        /// <summary>
        /// Copies the host's rights onto a visitor card for startDate through expiryDate and
        /// returns that card's CardNo. The visitor card is found by its number text, and the host's
        /// card is the first card listed for guestedUserNo. Base card rights are always copied and
        /// saved. Park-card and access-card rights are copied only when the host has that record:
        /// the visitor's record is updated if it exists, and a new one is added otherwise.
        /// </summary>
        private string CloneCardRight(string guestedUserNo, string guestNumNo,
            DateTime startDate, DateTime expiryDate) {
            PubFactory pubFactory = new PubFactory();
            ICardService cardService = pubFactory.GetService<ICardService>();
            CardModel visitorCard = cardService.GetCardInfoByNumNo(guestNumNo);
            if (visitorCard == null) {
                throw new Exception("访客卡未发行");
            }
            // The visitor card's nested park and access records are cleared before its update.
            // Those records are read and written separately below.
            visitorCard.ParkCardInfo = null;
            visitorCard.AcssCardInfo = null;
            ParkCardModel visitorParkCard = cardService.GetParkCardInfo(visitorCard.CardNo);
            AcssCardModel visitorAcssCard = cardService.GetAcssCardInfo(visitorCard.CardNo);

            List<CardModel> guestedCards = cardService.GetCardInfosByUserNo(guestedUserNo);
            if(guestedCards == null || guestedCards.Count == 0) {
                throw new Exception("受访者未发行卡，无法为卡复制克隆");
            }
            // If the host has several cards, only the first in the returned order is used.
            CardModel guestedCard = guestedCards[0];
            ParkCardModel guestedParkCard = cardService.GetParkCardInfo(guestedCard.CardNo);
            AcssCardModel guestedAcssCard = cardService.GetAcssCardInfo(guestedCard.CardNo);

            guestedCard.CopyRightTo(visitorCard, startDate, expiryDate);
            cardService.UpdateCardInfo(visitorCard);
            if (guestedParkCard != null) {
                if (visitorParkCard == null) {
                    // With no visitor park card, the host's park-card object itself is reused. Its
                    // CardNo is switched to the visitor card, rights are copied onto it, and it is
                    // added as a new record. The host's in-memory object is changed, but no update
                    // is written for the host.
                    visitorParkCard = guestedParkCard;
                    visitorParkCard.CardNo = visitorCard.CardNo;
                    guestedParkCard.CopyRightTo(visitorParkCard, startDate, expiryDate);
                    cardService.AddParkCardInfo(visitorParkCard);
                } else {
                    guestedParkCard.CopyRightTo(visitorParkCard, startDate, expiryDate);
                    cardService.UpdateParkCardInfo(visitorParkCard);
                }
            }
            if (guestedAcssCard != null) {
                if (visitorAcssCard == null) {
                    // This is the same reuse as for the park card: the host's access-card object
                    // becomes the visitor's new record.
                    visitorAcssCard = guestedAcssCard;
                    visitorAcssCard.CardNo = visitorCard.CardNo;
                    guestedAcssCard.CopyRightTo(visitorAcssCard, startDate, expiryDate);
                    cardService.AddAcssCardInfo(visitorAcssCard);
                } else {
                    guestedAcssCard.CopyRightTo(visitorAcssCard, startDate, expiryDate);
                    cardService.UpdateAcssCardInfo(visitorAcssCard);
                }
            }
            return visitorCard.CardNo;
        }
    }
}
