/*
 * Takes a vehicle-entry request, validates its JSON fields, and, when the CatUploadInOutData app
 * setting is "true", uploads the entry to the central web service and maps the service result onto
 * a response packet. Next, if the central result carries a payNoPsw flag, it syncs the car's
 * no-password payment status through ICarService. If the response still reports success,
 * AfterHandle forwards the entry to extra targets chosen by ReadDbSet.CustomerCode,
 * ReadDbSet.PartnerCode and the pay channel read in the constructor. Every helper writes into the
 * same ResJsonPacket, so a later step can overwrite the Code, Status or Message set by an earlier
 * one. The request fields checked by Handle (areaId, cardInId and inDate format) are the only
 * guarantees the helpers can rely on.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Configuration;
using Newtonsoft.Json.Linq;

using ALROREN.Center;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy;

using tordenia.os.Util;

using ALROREN.Pub;
using ALROREN.Elev;
using ALROREN.Park;
using ALROREN.Park.Car;
using tordenia.os;
using ALROREN.Acss;
using TordeNia.CardSystem.Server;
using tordenia.os.Custom.Yg;
using TordeNia.Common.Data;
using System.Data;
using tordenia.os.Custom.Sztttf;
using Logger = tordenia.os.Util.Logger;
using DateUtil = tordenia.os.Util.DateUtil;
using HttpHelper = ALROREN.Center.Comm.HttpHelper;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// Request handler for entry records; all per-request state lives in locals and the shared
    /// response, and the only instance state is the pay channel.
    /// </summary>
    public class CatUploadInDataHandler : HandlerBase
    {
        /// <summary>
        /// Pay channel read once from the "pay.unified.type" config key; AfterHandle only acts on
        /// the value "5", and null or any other value does nothing.
        /// </summary>
        private string _payChannel = null;
        public CatUploadInDataHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
            // Read only at construction, so a changed config value takes effect only for a new
            // handler instance.
            _payChannel = tordenia.os.Util.Config.Get("pay.unified.type");
        }

        /// <summary>
        /// 上传入场记录到CAT
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            // T0 receives the parsed areaId, T1 the parsed cardInId and T3 the parsed userId; they
            // are positional arguments to UploadInData4.
            int T0 = 0;
            int T1 = 0;
            int T3 = 0;
            // Checks run in order and the first failing one returns a 500 with its message, so a
            // request missing both areaId and inDate reports only the areaId problem.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            else if (req.Data["areaId"] == null || !int.TryParse(req.Data["areaId"].ToString(), out T0))
            {
                // areaId must parse as an int; a value such as "12a" or a number beyond int range
                // fails here.
                return new ResJsonPacket(false, 500, "车场分区编号为空或非整型数字");
            }
            else if (req.Data["cardInId"] == null || !int.TryParse(req.Data["cardInId"].ToString(), out T1))
            {
                return new ResJsonPacket(false, 500, "入场序号为空或非整型数字");
            }
            else if ((req.Data["cardNo"] == null || string.IsNullOrEmpty(req.Data["cardNo"].ToString())) && (req.Data["licensePlate"] == null || string.IsNullOrEmpty(req.Data["licensePlate"].ToString())) && (req.Data["username"] == null || string.IsNullOrEmpty((req.Data["username"]).ToString())))
            {
                // Passes if any one of cardNo, licensePlate or username is non-empty; for example
                // a request with only username set is accepted, while all three null or empty is
                // rejected.
                return new ResJsonPacket(false, 500, "卡号和车牌、姓名必须输入一个");
            }
            else if (req.Data["inDate"] == null || string.IsNullOrEmpty(req.Data["inDate"].ToString()))
            {
                return new ResJsonPacket(false, 500, "入场日期为空");
            }
            DateTime T5;
            // inDate must match "yyyy-MM-dd HH:mm:ss" exactly, so a single-digit month or hour, or
            // a value without seconds, is rejected here; later helpers parse the same field again
            // and rely on this check.
            if (!DateTime.TryParseExact(req.Data["inDate"].ToString(), "yyyy-MM-dd HH:mm:ss", new CultureInfo("zh-CN", true), DateTimeStyles.None, out T5))
            {
                return new ResJsonPacket(false, 500, "非法的入场日期格式");
            }
            // userId is optional; when it is missing, empty or not an int, T3 stays 0 because
            // int.TryParse writes 0 on failure.
            if (req.Data["userId"] != null)
            {
                string userId = req.Data["userId"].ToString();
                if (userId != "")
                    int.TryParse(userId, out T3);
            }

            //最终要返回的数据
            ResJsonPacket response = new ResJsonPacket();
            // Starts as success; if the central upload is switched off the response stays 200/true
            // with no Data, and AfterHandle still runs.
            response.Code = 200;
            response.Status = true;

            // Defaults to 0, and int.TryParse also yields 0 for a non-numeric value, so a bad
            // sourceType is treated as 0 by the sourceType checks in AfterHandle.
            int sourceType = 0;
            //入场来源类型
            if (req.Data["sourceType"] != null)
            {
                int.TryParse(req.Data["sourceType"].ToString(), out sourceType);
            }

            // These optional text fields become empty strings when absent, unlike cardNo,
            // licensePlate and bookingNo, which are passed to the service as null.
            string username = string.Empty;
            if (req.Data["username"] != null)
            {
                username = req.Data["username"].ToString();
            }
            string mobile = string.Empty;
            if (req.Data["mobile"] != null)
            {
                mobile = req.Data["mobile"].ToString();
            }
            string gatename = string.Empty;
            if (req.Data["gatename"] != null)
            {
                gatename = req.Data["gatename"].ToString();
            }
            string userno = string.Empty;
            if (req.Data["userno"] != null)
            {
                userno = req.Data["userno"].ToString();
            }
            string gateno = string.Empty;
            if (req.Data["gateno"] != null)
            {
                gateno = req.Data["gateno"].ToString();
            }
            string openmode = string.Empty;
            if (req.Data["openmode"] != null)
            {
                openmode = req.Data["openmode"].ToString();
            }
            string openmodename = string.Empty;
            if (req.Data["openmodename"] != null)
            {
                openmodename = req.Data["openmodename"].ToString();
            }
            string plateColor = string.Empty;
            if (req.Data["plateColor"] != null)
            {
                plateColor = req.Data["plateColor"].ToString();
            }
            try
            {
                // Only the exact, case-sensitive value "true" enables the central upload; any
                // other value or a missing key skips the whole try body.
                if (ConfigurationManager.AppSettings["CatUploadInOutData"] != null && ConfigurationManager.AppSettings["CatUploadInOutData"] == "true")
                {
                    CAToneParkWebService client = WSProxyFactory.GetCAToneParkWebService();
                    // The default charge-free time from ReadDbSet is passed along with the request
                    // fields; argument order matters because the call is positional.
                    ALROREN.Center.WSModel.ResResult res = client.UploadInData4(T0, T1, req.Data["cardNo"] == null ? null : req.Data["cardNo"].ToString(), req.Data["licensePlate"] == null ? null : req.Data["licensePlate"].ToString(), T5, req.Data["bookingNo"] == null ? null : req.Data["bookingNo"].ToString(), T3, sourceType, username, mobile, gatename, userno, gateno, openmode, openmodename, plateColor,ReadDbSet.DefaultChargeFreeTime);
                    // A null result is turned into an exception so the catch below reports it as a
                    // 500 with that message.
                    if (res == null)
                    {
                        throw new Exception("上传失败");
                    }
                    // ErrCode 0 means success. A service ErrCode of 200 is remapped to 500 because
                    // 200 in this response means success; any other non-zero code is passed
                    // through unchanged.
                    if (res.ErrCode != 0)
                    {
                        if (res.ErrCode == 200)
                        {
                            response.Code = 500;
                        }
                        else
                        {
                            response.Code = res.ErrCode;
                        }
                        response.Status = false;
                        response.Message = res.ErrMsg;
                        Logger.GetRoot().Error(string.Format("上传入场记录到中心平台时出现错误：{0}", res.ErrMsg));
                    }                    
                    else
                    {
                        // On success ErrMsg carries JSON object text that becomes response.Data;
                        // text that is not a JSON object makes JObject.Parse throw, and the catch
                        // then turns the response into a 500.
                        if (!string.IsNullOrEmpty(res.ErrMsg))
                        {
                            response.Data = JObject.Parse(res.ErrMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from creating the proxy, the call or the parse ends here; Data
                // keeps whatever was assigned before the failure.
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
            }

            //保存无感支付状态
            if (response.Data != null && response.Data["payNoPsw"] != null)
            {
                // Runs only when the central result included payNoPsw; any failure here is logged
                // as a warning and leaves the response unchanged.
                try
                {
                    //保存无感支付状态(默认不支持)
                    string licensePlate = req.Data["licensePlate"].ToString();
                    // Both flags map "1" to 0 and anything else to 1. followCarInStatus defaults
                    // to "1", so a missing payNoPswStatus becomes 0; for example payNoPsw "1" with
                    // payNoPswStatus "0" calls SyncNopswPayCarStatus(true, plate, 1, 0, "", 1),
                    // with the follow status first.
                    string payNoPswInitStatus = response.Data["payNoPsw"].ToString();
                    string followCarInStatus = "1";
                    if (response.Data["payNoPswStatus"] != null)
                    {
                        //保存无感支付状态(默认不支持)
                        followCarInStatus = response.Data["payNoPswStatus"].ToString();
                    }
                    ParkFactory pf = new ParkFactory();
                    ICarService carService = pf.GetService<ICarService>();
                    carService.SyncNopswPayCarStatus(true, licensePlate, followCarInStatus == "1" ? 0 : 1, payNoPswInitStatus == "1" ? 0 : 1, "", 1);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Warn("保存无感支付车辆信息时出现错误", ex);
                }
            }

            //上传入场记录到其他服务商
            if (response.Status)//状态成功才上传
            {
                // Skipped when the central upload failed; the outcome of the pay-status sync above
                // does not affect this check.
                AfterHandle(req, response, sourceType);
            }
            return response;
        }

        /// <summary>
        /// 上传入场记录到其他服务商
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        /// <param name="sourceType"></param>
        private void AfterHandle(JsonPacket req, ResJsonPacket ret, int sourceType)
        {
            // Three independent switches run in sequence and none of them checks ret.Status first,
            // so a partner or pay-channel step still runs after a customer step has marked the
            // response as failed, and may overwrite its Code or Message. Codes with no matching
            // case do nothing.
            switch (ReadDbSet.CustomerCode)
            {
                case "telnevia":
                    //开启预约，检查是否已经交费
                    if (ReadDbSet.EnabledAfterPay)
                    {
                        // Runs only when the after-pay setting is on; otherwise this customer case
                        // makes no call.
                        TelneViaCheckCarRule(req, ret);
                    }
                    break;
                case "szgdj":
                    SzgdjUploadInData(req, ret);
                    break;
                case "bjgdt":
                    BjgdtUploadInData(req, ret);
                    break;
                case "changting":
                    // Only sourceType 0 is pushed here; other source types skip this customer's
                    // upload.
                    if (sourceType == 0)//车辆入场
                    {
                        ChangtingUploadInData(req, ret);
                    }
                    break;
                case "jjrr":
                    // Only sourceType 2 is pushed for this customer.
                    if (sourceType == 2)//车辆预约入场
                    {
                        JjrrUploadInData(req, ret);
                    }
                    break;
                case "zuolin":
                    //左邻右舍
                    if (sourceType == 0)//车辆入场
                    {
                        ZuolinUploadInData(req, ret);
                    }
                    break;
                case "2.5park":
                    // Pushed for every sourceType.
                    ZallelinUploadInData(req, ret);
                    break;
                case "yg":
                    //AI无人停车场
                    if (sourceType == 0)
                    {
                        YgUploadInData(req, ret);
                    }
                    break;
            }
            // Partner pushes are decided separately from CustomerCode, so one request can trigger
            // both a customer push and a partner push.
            switch (ReadDbSet.PartnerCode)
            {
                case "Aibee":
                    UploadAibee(req, ret);
                    break;
            }
            // The pay channel comes from the value cached in the constructor, not from ReadDbSet.
            switch (_payChannel)
            {
                case "5":
                    //停停付-入场车辆通知
                    SztttfUpdateCarRule(req, ret);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 开启预约时，检查是否已经交费
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private void TelneViaCheckCarRule(JsonPacket req, ResJsonPacket ret)
        {
            // This helper has no try/catch of its own, unlike the other push helpers.
            ALROREN.Pub.TelneVia.TelneViaService service = ObjectFactory.GetService<ALROREN.Pub.TelneVia.TelneViaService>();
            // inDate is parsed again, here with the invariant culture, and sent as a timestamp
            // string; the format was already checked in Handle.
            ALROREN.Pub.TelneVia.CheckCarRuleRes res = service.CheckCarRule(req.Data["licensePlate"].ToString(), DateUtil.GetTimestamp(DateTime.ParseExact(req.Data["inDate"].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)).ToString(), "1");
            // A result code of 1 marks the response as successful and adds afterPay to Data. Data
            // is created if the central upload left it null, so afterPay is always written in this
            // branch.
            if (res.Code == 1)
            {
                if (!ret.Status)
                {
                    // Code 520 marks a response that had failed earlier but is now reported as
                    // successful by this check.
                    ret.Code = 520;
                }
                else
                {
                    ret.Code = 200;
                }

                ret.Status = true;
                if (ret.Data == null)
                {
                    JObject data = new JObject();
                    ret.Data = data;
                }
                ret.Data["afterPay"] = res.AfterPay;
            }
            else
            {
                // Otherwise Code becomes 521 if the response had been succeeding, or 500 if not.
                // Status is left as it was, so a successful response ends with Code 521, Status
                // true and the check's message.
                if (ret.Status)
                {
                    ret.Code = 521;
                }
                else
                {
                    ret.Code = 500;
                }
                ret.Message = res.Msg;
            }
        }

        /// <summary>
        /// 上传入场车辆信息
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void SzgdjUploadInData(JsonPacket req, ResJsonPacket ret)
        {
            // Default parking-type label, replaced below when the car's park card has one of two
            // specific type IDs.
            string parkingType = "临时停放";
            ParkFactory pf = new ParkFactory();
            PubFactory pf2 = new PubFactory();
            ICarService s = pf.GetService<ICarService>();
            ALROREN.Pub.Card.ICardService cs = pf2.GetService<ALROREN.Pub.Card.ICardService>();
            // areaId is sent as its raw string, not the int parsed in Handle.
            string areaCode = req.Data["areaId"].ToString();
            try
            {
                // The record is looked up by licence plate rather than by cardInId, so the values
                // sent come from the stored current entry, not from the request.
                CarInModel model = s.GetCurrCarInByLicensePlate(req.Data["licensePlate"].ToString());
                if (model == null)
                {
                    throw new Exception("入场记录不存在");
                }
                ALROREN.Pub.Card.CardModel card = cs.GetCardInfoByLicensePlate(model.LicensePlate);
                if (card != null && card.ParkCardInfo != null)
                {
                    // Card type IDs 26 and 27 switch the label to the other parking type; any
                    // other card, or no card at all, keeps the default.
                    if ((card.ParkCardInfo.ParkCardTypeID == 26) || (card.ParkCardInfo.ParkCardTypeID == 27))
                        parkingType = "长期停放";
                }
                // A photo URL is required for this push; an empty one throws, and the catch turns
                // it into Code 521.
                string imgUrl = CarUtil.GetCarPostionImgUrl(model.InPhoto);
                if (string.IsNullOrEmpty(imgUrl))
                {
                    throw new Exception(string.Format("未找到入场记录的相片:{0}", model.SeqNo));
                }
                tordenia.os.Custom.Szgdj.SzgdjService service = ObjectFactory.GetService<tordenia.os.Custom.Szgdj.SzgdjService>();
                // The final argument 0 is passed alongside the stored plate, photo URL, parking
                // type and entry time.
                ResResult res = service.UploadParkInOut(areaCode, model.LicensePlate, imgUrl, parkingType, model.InDate, 0);
                if (res.Success)
                {
                    // On success only the message changes; Code and Status stay as they were.
                    ret.Message = "上传入场记录成功";
                }
                else
                {
                    // Failures follow the same pattern as the other pushes: Code 521, Status false
                    // and the service's error message.
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                // Any lookup or service exception is logged and reported in the same 521 form.
                Logger.GetRoot().Error("上传入场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        private static void UploadAibee(JsonPacket req, ResJsonPacket ret)
        {
            // The plate is read outside the try, so only the lookup and the service call are
            // covered by the catch.
            string licensePlate = req.Data["licensePlate"].ToString();
            try
            {
                ParkFactory pf = new ParkFactory();
                ICarService s = pf.GetService<ICarService>();
                CarInModel model = s.GetCurrCarInByLicensePlate(licensePlate);
                if (model == null)
                {
                    throw new Exception("入场记录不存在");
                }
                // Unlike SzgdjUploadInData, an empty photo URL is not rejected here and is sent as
                // is.
                string imgUrl = CarUtil.GetCarPostionImgUrl(model.InPhoto);
                tordenia.os.Custom.Aibee.AibeeService service = ObjectFactory.GetService<tordenia.os.Custom.Aibee.AibeeService>();
                // The final argument 0 is passed with the plate, photo URL and stored entry time.
                ResResult res = service.UploadParkInOut(licensePlate, imgUrl, model.InDate, 0);
                if (res.Success)
                {
                    ret.Message = "推送入场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("推送入场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        private static void BjgdtUploadInData(JsonPacket req, ResJsonPacket ret)
        {
            // A missing sourceType ends in 521, as the other failures of this push do.
            int sourceType = -1;
            // sourceType is read again from the request, and int.TryParse writes 0 on failure, so
            // a non-numeric value such as "abc" falls into the vehicle-entry branch.
            try
            {
                if (req.Data["sourceType"] != null)
                {
                    int.TryParse(req.Data["sourceType"].ToString(), out sourceType);
                }
                else
                {
                    throw new Exception("源类型无效");
                }
                JObject record = new JObject();
                ResResult res = new ResResult();
                // sourceType 0 builds the record from the current parking entry: plate, photo URL
                // and entry time.
                if (0 == sourceType)
                {
                    //车辆入场
                    ParkFactory pf = new ParkFactory();
                    ICarService s = pf.GetService<ICarService>();
                    string licensePlate = string.Empty;
                    if (req.Data["licensePlate"] != null)
                    {
                        //线下入场的
                        licensePlate = req.Data["licensePlate"].ToString();
                    }
                    else
                    {
                        throw new Exception("车牌号为空");
                    }
                    CarInModel model = s.GetCurrCarInByLicensePlate(licensePlate);
                    if (model == null)
                    {
                        throw new Exception("入场记录不存在");
                    }
                    string imgUrl = CarUtil.GetCarPostionImgUrl(model.InPhoto);
                    //构建记录
                    record["licensePlate"] = req.Data["licensePlate"].ToString();
                    record["imgPath"] = imgUrl;
                    // The entry time is stored in the JObject as a DateTime value, while the card
                    // branch stores its time as a string.
                    record["time"] = model.InDate;

                }
                else if (1 == sourceType)
                {
                    //刷卡
                    PubFactory pf = new PubFactory();
                    ALROREN.Pub.Card.ICardService s = pf.GetService<ALROREN.Pub.Card.ICardService>();
                    // The card branch needs a non-empty cardNo; without one it throws and ends in
                    // 521.
                    if (req.Data["cardNo"] == null || string.IsNullOrEmpty(req.Data["cardNo"].ToString()))
                    {
                        throw new Exception("刷卡信息卡号不存在");
                    }
                    #region dbsql
                    // The query takes the newest access-control IO record for the card (top 1
                    // ordered by IOTime descending), joined with card, door, open-mode name and
                    // user data. The card number passes through TSqlBuilder.GetValue4SqlServer
                    // before it is placed inside the quoted '{0}' slots.
                    string dbsql = string.Format(@"select top 1 
	                                B.CardNo,B.CardID,B.NumNo
	                                ,A.ControllerNo
	                                ,A.DoorNo
	                                ,E.DoorName as RoomName
	                                ,E.IOFlag
	                                ,D.ItemName IOTypeName
	                                ,A.IODateTime IOTime  
	                                ,u.FstName as Name, u.Mobile
                                from Acss_IORecord A
                                left join Pub_CardInfo B on A.CardID=B.CardID
                                inner join Acss_CardInfo C on B.CardNo=C.CardNo 
                                left join (select ItemID,ItemName from Sys_TypeList where SysType='AcssOpenMode') D on A.OpenMode=D.ItemID
                                left join Acss_DoorSet E on A.ControllerNo=E.ControllerNo and A.DoorNo=E.DoorNo 
                                left join Pub_HR_User u on u.UserNo=b.UserNo
                                WHERE  ('{0}'= '' or B.CardNo='{0}') 
                                order by IOTime desc;"
                                , ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(req.Data["cardNo"].ToString()));
                    #endregion

                    #region CardSafeServer_dbsql

                    // Queries the database named by the DBConnection app setting directly, instead
                    // of going through a service.
                    DbContext dbhelper = new DbContext(ConfigurationManager.AppSettings["DBConnection"]);
                    DataTable ot = dbhelper.QueryTable(dbsql);
                    #endregion
                    // Only the first row is used; an empty result throws and ends in 521.
                    if (ot != null && ot.Rows.Count > 0)
                    {
                        //构建记录
                        record["cardNo"] = ot.Rows[0]["CardNo"].ToString();
                        record["cardID"] = ot.Rows[0]["CardID"].ToString();
                        record["controllerNo"] = ot.Rows[0]["ControllerNo"].ToString();
                        record["doorNo"] = ot.Rows[0]["DoorNo"].ToString();
                        record["roomName"] = ot.Rows[0]["RoomName"].ToString();
                        record["ioTypeName"] = ot.Rows[0]["IOTypeName"].ToString();
                        record["time"] = ot.Rows[0]["IOTime"].ToString();
                        record["name"] = ot.Rows[0]["Name"].ToString();
                        record["mobile"] = ot.Rows[0]["Mobile"].ToString();
                    }
                    else
                    {
                        throw new Exception("入场记录不存在");
                    }
                }
                else
                {
                    // Any sourceType other than 0 or 1 is rejected and ends in 521.
                    throw new Exception("sourceType参数无效");
                }

                tordenia.os.Custom.Bjgdt.BjgdtService service = ObjectFactory.GetService<tordenia.os.Custom.Bjgdt.BjgdtService>();
                // The BjgdtService call receives the record, sourceType and a final 0; the record
                // has different fields depending on sourceType.
                res = service.UploadIoRecord(record, sourceType, 0);
                if (res.Success)
                {
                    ret.Message = "推送入场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("推送入场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// 上传入场车辆信息
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void ChangtingUploadInData(JsonPacket req, ResJsonPacket ret)
        {
            try
            {
                // The plate may be null here, because Handle accepts a request that supplies only
                // cardNo or username.
                string licensePlate = req.Data["licensePlate"] == null ? null : req.Data["licensePlate"].ToString();
                DateTime inDate;
                // The TryParse result is ignored; Handle already checked the same format and
                // culture, so inDate is set.
                DateTime.TryParseExact(req.Data["inDate"].ToString(), "yyyy-MM-dd HH:mm:ss", new CultureInfo("zh-CN", true), DateTimeStyles.None, out inDate);
                // Branch settings come from the custom config section named "c"; branch.No is sent
                // as the branch number.
                ALROREN.Center.Configurations.CenterSection section = ConfigurationManager.GetSection("c") as ALROREN.Center.Configurations.CenterSection;
                string branchNo = section.Branch.No;
                tordenia.os.Custom.Changting.ChangtingService service = ObjectFactory.GetService<tordenia.os.Custom.Changting.ChangtingService>();
                // The call receives only the plate, branch number and entry time; no lookup of the
                // stored record is made.
                ResResult res = service.UploadParkIn(licensePlate, branchNo, inDate);
                if (res.Success)
                {
                    ret.Message = "上传入场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("上传入场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// 上传入场车辆信息到园区平台
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void ZallelinUploadInData(JsonPacket req, ResJsonPacket ret)
        {

            // The car service comes from PubFactory here, while the other helpers get it from
            // ParkFactory.
            PubFactory pf = new PubFactory();
            ICarService s = pf.GetService<ICarService>();

            try
            {

                ALROREN.Park.IxveTra.IxveTraCarInRequest model = new ALROREN.Park.IxveTra.IxveTraCarInRequest();


                // cardInId is used as both the request id and the traffic id.
                model.ReqId = req.Data["cardInId"].ToString(); //请求id
                model.TrafficId = req.Data["cardInId"].ToString();// 交通序号
                model.PlateNo = req.Data["licensePlate"] != null ? req.Data["licensePlate"].ToString() : null; // 车牌号码
                // The entry time is sent as the raw request string, already checked against
                // "yyyy-MM-dd HH:mm:ss" in Handle.
                model.EntryTime = req.Data["inDate"].ToString(); // 时间
                // The plate color is looked up by the cardInId as an Int64; a blank result falls
                // back to the default label, and a non-blank one is fetched twice. Every field
                // must be set before Key is computed below, because the signature covers all model
                // properties, sorted, with the app secret appended and then MD5-hashed.
                model.PlateColor = string.IsNullOrWhiteSpace(s.GetPlateColor(Convert.ToInt64(model.ReqId)) )?"蓝": s.GetPlateColor(Convert.ToInt64(model.ReqId));// 颜色


                //签名
                model.Key = ALROREN.Park.IxveTra.IxveTraUtil.Md5Encrypt32(string.Format("{0}&{1}",
                   ALROREN.Park.IxveTra.IxveTraUtil.GetAsciiSort(ALROREN.Park.IxveTra.IxveTraUtil.ObjectToMap(model)), ALROREN.Park.IxveTra.IxveTraConfig.AppSercert));


                // Endpoint is the configured server address with "/PostCarInInfo" appended; both
                // the request and the response body are logged.
                string url = ALROREN.Park.IxveTra.IxveTraConfig.ServerAddress+  "/PostCarInInfo";
                string json = tordenia.os.Util.ObjectFactory.JsonSerialize(model);
                ALROREN.Center.Comm.Logger.GetRoot().Info(string.Format("园区平台进场上报请求参数：URL：{0} \r\n DATA：{1}", url, json));

                // The third argument, 10000, is passed to the POST helper together with the URL
                // and the serialized JSON.
                string response = HttpHelper.CreatePostHttpResponse2(url, json, 10000);

                // An empty or whitespace reply counts as failure. Code becomes 521 and Status
                // false, but Message is not set, so it keeps any earlier text.
                if (!string.IsNullOrWhiteSpace(response))
                {

                    ALROREN.Center.Comm.Logger.GetRoot().Info(string.Format("园区平台进场上报返回的参数DATA：{0}", response));
                    ALROREN.Park.IxveTra.IxveTraResponse res = tordenia.os.Util.ObjectFactory.JsonDeserialize<ALROREN.Park.IxveTra.IxveTraResponse>(response);
                    // Success needs both Code 200 and Data true in the reply; either one missing
                    // gives 521 without a message.
                    if (res.Code == 200 && res.Data)
                    {
                        ret.Message = "上传入场记录成功";
                    }
                    else
                    {
                        ret.Code = 521;
                        ret.Status = false;
                    }
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                }

            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("上传入场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// 推送预约入场记录
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void JjrrUploadInData(JsonPacket req, ResJsonPacket ret)
        {
            try
            {
                ResResult res = new ResResult();
                string username = null;
                string idNumber = null;
                // inDate is parsed with the invariant culture; the format was already checked in
                // Handle.
                DateTime inDate = DateTime.ParseExact(req.Data["inDate"].ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // videoCtrlNo is read before any null check, so a request without it throws, and
                // the catch turns that into 521.
                string videoCtrlNo = req.Data["videoCtrlNo"].ToString();
                // These early returns leave ret untouched, so Handle still reports success when
                // the channel, name or ID number is missing.
                if (string.IsNullOrEmpty(videoCtrlNo))
                {
                    //没有信息写入通道，不上传
                    return;
                }
                if (req.Data["username"] != null)
                {
                    username = req.Data["username"].ToString();
                }
                if (string.IsNullOrEmpty(username))
                {
                    //预约人姓名为空，不上传
                    return;
                }
                if (req.Data["idCard"] != null)
                {
                    idNumber = req.Data["idCard"].ToString();
                }
                if (string.IsNullOrEmpty(idNumber))
                {
                    //预约人身份证为空，不上传
                    return;
                }

                //通知车辆已入场
                tordenia.os.Custom.Jjrr.JjrrService service = ObjectFactory.GetService<tordenia.os.Custom.Jjrr.JjrrService>();
                // The JjrrService call receives the channel, name and ID number, then 1, the entry
                // time and 1.
                res = service.UploadRecords(videoCtrlNo, username, idNumber, 1, inDate, 1);

                // On success only the message is set; Code and Status stay unchanged.
                if (res.Success)
                {
                    ret.Message = "推送入场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("推送入场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// 左邻右舍，上传入场车辆信息
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void ZuolinUploadInData(JsonPacket req, ResJsonPacket ret)
        {
            // Branch settings from the "c" section supply the private key and partner ID;
            // everything up to the try runs unguarded.
            ALROREN.Center.Configurations.CenterSection section = ConfigurationManager.GetSection("c") as ALROREN.Center.Configurations.CenterSection;
            ParkFactory pf = new ParkFactory();
            PubFactory pf2 = new PubFactory();
            ICarService s = pf.GetService<ICarService>();
            ALROREN.Pub.Card.ICardService cs = pf2.GetService<ALROREN.Pub.Card.ICardService>();
            string appKey = tordenia.os.Util.Config.Get("system.appKey");
            string privateKey = section.Branch.PrivateKey;
            int merchantID = 0;
            string partnerID = section.Branch.No;
            // A new request serial is generated for each call.
            string requestID = ConfigUtil.GenerateRequestSn().ToString();//传入唯一编码
            string cardInID = req.Data["cardInId"].ToString();
            string carID = req.Data["licensePlate"].ToString();
            // carType starts at 1 and becomes 2 only for a car with no plate; cardType always
            // stays 1.
            int carType = 1;//1常规车辆卡，2临时车辆或未知
            int cardType = 1;//1常规车辆卡，2临时车辆或未知
            DateTime inDate = DateTime.ParseExact(req.Data["inDate"].ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // Becomes 2 only when the car's park card has type ID 26 or 27.
            int interiorCarType = 1;//系统结算记录类型（1临时卡记录2包期卡记录称重记录）
            string lanewayNo = "";

            //特殊处理
            if (string.IsNullOrEmpty(appKey))
            {
                // These config checks throw before the try, so a missing appKey or merchantID
                // propagates out of AfterHandle and Handle instead of becoming a 521 response.
                throw new Exception("需要配置左邻提供的应用Key");
            }
            if (string.IsNullOrEmpty(tordenia.os.Util.Config.Get("system.merchantID")))
            {
                throw new Exception("需要配置左邻提供的域空间id");
            }
            if (!int.TryParse(tordenia.os.Util.Config.Get("system.merchantID"), out merchantID))
            {
                throw new Exception("左邻提供的域空间id无效");
            }


            try
            {
                //构建要提交的记录
                CarInModel model = s.GetCurrCarInByLicensePlate(carID);
                // A missing entry record sets Code 522 but leaves Status true, and the method
                // returns without calling the service.
                if (model == null)
                {
                    //没有入场记录
                    ret.Code = 522;
                    ret.Message = "入场记录不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", carID, ret.Message));
                    return;
                }
                if (string.IsNullOrEmpty(model.InControllerName))
                {
                    // Code 523 also leaves Status true; the controller name is required because it
                    // is sent as the lane number.
                    ret.Code = 523;
                    ret.Message = "数据缺少，入场控制机不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", cardInID, ret.Message));
                    return;
                }
                if (model.PlateNil)
                {
                    //无牌车
                    carType = 2;
                }
                lanewayNo = model.InControllerName;
                ALROREN.Pub.Card.CardModel card = cs.GetCardInfoByLicensePlate(carID);
                if (card != null && card.ParkCardInfo != null)
                {
                    if ((card.ParkCardInfo.ParkCardTypeID == 26) || (card.ParkCardInfo.ParkCardTypeID == 27))
                        interiorCarType = 2;
                }

                tordenia.os.Custom.Zuolin.ZuolinService service = ObjectFactory.GetService<tordenia.os.Custom.Zuolin.ZuolinService>();
                // Every value is passed positionally, so the order must match the service
                // signature.
                ResResult res = service.UploadParkInOut(appKey, privateKey, merchantID, partnerID, requestID, cardInID, carID, carType, cardType, inDate, interiorCarType, lanewayNo);
                if (res.Success)
                {
                    ret.Message = "上传入场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                // The catch logs with the plate and reports 521 with the exception message.
                Logger.GetRoot().Error(string.Format("{0}:上传入场记录时出现错误", carID), ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// AI无人停车场，上传入场车辆信息
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void YgUploadInData(JsonPacket req, ResJsonPacket ret)
        {
            ParkFactory pf = new ParkFactory();
            ICarService s = pf.GetService<ICarService>();
            
            // cardInId is parsed with long.Parse inside the try, so a value that is not a number
            // is reported as 521.
            string carInID = req.Data["cardInId"].ToString();
            string carID = req.Data["licensePlate"].ToString();
            bool useOut = false;
            // plateColor defaults to an empty string when absent; it is mapped to a code later.
            string platecolor = req.Data["plateColor"] == null?"":req.Data["plateColor"].ToString();
            try
            {
                //构建要提交的记录
                CarInModel model = s.GetCurrCarIn(long.Parse(carInID));
                // If there is no current entry, the settled out-record with the same id is tried.
                // Its third-party business id becomes RecordFlag, and useOut records which table
                // receives the returned key later.
                if (model == null)
                {
                    //尝试查找已出场数据
                    model = s.GetCurrCarOut(long.Parse(carInID));//查询已结算的数据
                    if (model != null)
                    {
                        useOut = true;
                        model.RecordFlag = model.ThirdBusinessId;
                    }
                }
                // Codes 522, 523 and 524 mark records that are missing or incomplete; each leaves
                // Status true and returns without uploading.
                if (model == null)
                {
                    //没有入场记录
                    ret.Code = 522;
                    ret.Message = "入场记录不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", carID, ret.Message));
                    return;
                }
                if (string.IsNullOrEmpty(model.InControllerName))
                {
                    ret.Code = 523;
                    ret.Message = "数据缺少，入场控制机不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", carInID, ret.Message));
                    return;
                }
                if (string.IsNullOrEmpty(model.InWorkStationName))
                {
                    //没有入场道闸名称
                    ret.Code = 524;
                    ret.Message = "数据缺少，入场工作站不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", carInID, ret.Message));
                    return;
                }
                //获取工作站
                ALROREN.Park.WorkStation.IWorkStationService wsService = pf.GetService<ALROREN.Park.WorkStation.IWorkStationService>();
                // The workstation is loaded by InWorkStationNo; it is used only for its file
                // server when photo URLs are enabled.
                ALROREN.Park.WorkStation.WorkStationModel workStation = wsService.GetWorkStation(model.InWorkStationNo);

                YgParkInOutRequest request = new YgParkInOutRequest();
                request.JCStatus = 1;//入场
                request.ApiKeyId = null;//随机生成
                request.LicensePlate = carID;//车牌号码
                request.JCTime = model.InDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                request.JCGateCode = model.InWorkStationName;//入场道闸
                request.JCLaneCode = model.InControllerName;//入场控制机
                request.FrontPhoto = model.InPhoto;//相片
                request.TopPhoto = model.InCanvas_In;//车身相片
                // The raw request plate color is converted to the code the request expects; an
                // empty string is passed in when the field was absent.
                request.PlateColor = YgUtil.GetPlateColorCode(platecolor);

                if (!string.IsNullOrEmpty(model.RecordFlag))
                {
                    //记录业务ID不为空，说明这条记录是预约过来的。
                    //将预约ID作为jcapplycode提供给上位机。
                    request.ApplyCode = model.RecordFlag;
                }
                // Only the exact config value "true" replaces the stored photo paths with URLs.
                bool EnableUrlForPhotoAddress = "true".Equals(tordenia.os.Util.Config.Get("EnableUrlForPhotoAddress"));

                // When enabled, each non-empty photo path becomes a URL on the workstation's file
                // server; an empty result throws and ends in 521.
                if (EnableUrlForPhotoAddress && !string.IsNullOrEmpty(model.InPhoto))
                {
                    //服务端提供url地址            
                    request.FrontPhoto = CarUtil.GetCarPostionImgUrl(model.InPhoto, workStation.FileServer);
                    if (string.IsNullOrEmpty(request.FrontPhoto))
                    {
                        throw new Exception(string.Format("未找到入场记录的车头相片:{0},{1}", model.SeqNo, model.InPhoto));
                    }
                }
                if (EnableUrlForPhotoAddress && !string.IsNullOrEmpty(model.InCanvas_In))
                {
                    //服务端提供url地址            
                    request.TopPhoto = CarUtil.GetCarPostionImgUrl(model.InCanvas_In, workStation.FileServer);
                    if (string.IsNullOrEmpty(request.TopPhoto))
                    {
                        throw new Exception(string.Format("未找到入场记录的车身相片:{0},{1}", model.SeqNo, model.InCanvas_In));
                    }
                }

                //提交记录
                YgService service = ObjectFactory.GetService<YgService>();
                // The service result's Data2 may carry a response with the key assigned by the
                // remote side.
                ResResult res = service.UploadParkInOut(request);
                if (res.Success)
                {
                    ret.Message = "上传入场记录成功";
                    YgParkInOutResponse apyResponse = res.Data2 as YgParkInOutResponse;
                    // The returned ApiKeyId is saved to the out-record or the in-record, depending
                    // on where the record was found.
                    if (apyResponse != null && !string.IsNullOrEmpty(apyResponse.ApiKeyId))
                    {
                        try
                        {
                            //保存唯一主键到入场记录
                            if (useOut)
                            {
                                s.UpdateParkOutDataPlateOperLog(model.SeqNo, apyResponse.ApiKeyId);
                            }
                            else
                            {
                                s.UpdateParkInDataPlateOperLog(model.SeqNo, apyResponse.ApiKeyId);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.GetRoot().Error(string.Format("{0}:上传入场记录后，在保存数据主键时出现错误", carID), ex);
                            // Code 525 means the upload succeeded but saving the returned key
                            // failed; the response is still marked as failed.
                            ret.Code = 525;
                            ret.Status = false;
                            ret.Message = string.Format("无法保存数据主键：{0}", apyResponse.ApiKeyId);
                        }
                    }
                }
                else
                {
                    // Code 526 is used for a service-side failure, to tell it apart from local
                    // exceptions, which give 521.
                    ret.Code = 526;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("{0}:上传入场记录时出现错误", carID), ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// 更改停停付计费规则为上传入场记录的默认规则
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private void SztttfUpdateCarRule(JsonPacket req, ResJsonPacket ret)
        {
            // plateColor is optional and is passed raw to the sync call below, while the request
            // gets the converted color code.
            string plateColor = string.Empty;
            if (req.Data["plateColor"] != null)
            {
                plateColor = req.Data["plateColor"].ToString();
            }
            // The request uses the plate from the request, its color code and the configured park
            // code; a missing licensePlate makes ToString throw here.
            SztttfDeparturePayInfoRequest request = new SztttfDeparturePayInfoRequest();
            request.CarCode = req.Data["licensePlate"].ToString();
            request.CodeColor = SztttfUtil.GetPlateColor(plateColor);
            request.ParkCode = SztttfConfig.ParkCode;
            SztttfService service = ObjectFactory.GetService<SztttfService>();
            // The call takes the configured app key and secret together with the token from
            // ReadDbSet.
            ResResult res = service.GetDeparturePayInfo(SztttfConfig.AppKey, SztttfConfig.AppSecret, ReadDbSet.Token, request);
            // ErrCode 1 sets Code 521 and copies the message but leaves Status and Data unchanged.
            if (res.ErrCode == 1)
            {
                ret.Code = 521;
                ret.Message = res.ErrMsg;
            }
            else
            {
                if (ret.Data == null)
                {
                    JObject jRet = new JObject();
                    ret.Data = jRet;
                }
                // afterPay is written before the sync call, so a failing sync is only logged and
                // the afterPay value stays in the response.
                try
                {
                    int payNoPwdCode = 0;
                    ParkFactory pf = new ParkFactory();
                    ICarService s = pf.GetService<ICarService>();
                    // ErrCode 0 gives afterPay "1" with sync code 0; any other code except 1 gives
                    // afterPay "0" with sync code 1. For example, ErrCode 2 leads to
                    // SyncNopswPayCarStatus(true, plate, 1, 1, plateColor, 1).
                    if (res.ErrCode == 0)
                    {
                        ret.Data["afterPay"] = "1";
                    }
                    else
                    {
                        ret.Data["afterPay"] = "0";
                        payNoPwdCode = 1;
                    }
                    // The same code is passed for both status arguments, unlike Handle, which
                    // derives them from two separate flags.
                    s.SyncNopswPayCarStatus(true, request.CarCode, payNoPwdCode, payNoPwdCode, plateColor, 1);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Warn("苏州通停通付-保存无感支付车辆信息时出现错误", ex);
                }
            }

        }
    }
}
