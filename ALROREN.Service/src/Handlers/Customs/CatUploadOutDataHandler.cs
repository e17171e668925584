/*
 * Handles a vehicle-exit request. It checks the packet fields, and when the CatUploadInOutData app
 * setting is "true" it uploads an OutInfo record through the web-service proxy. After a successful
 * upload it deletes the plate through DeleteNopswPayCar. If the shared ResJsonPacket still reports
 * success, AfterHandle forwards the exit to the platform chosen by ReadDbSet.CustomerCode and, for
 * the Aibee partner code, to Aibee as well. Every helper writes its outcome into that one
 * ResJsonPacket, so later steps can overwrite Code, Status and Message set by earlier ones.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Park.Car;
using ALROREN.Park.Order;
using ALROREN.Park.WorkStation;
using ALROREN.Pub.Card;
using tordenia.os.Custom.Aibee;
using tordenia.os.Custom.Tellelia;
using tordenia.os.Custom.Changting;
using tordenia.os.Custom.Norvolia;
using tordenia.os.Custom.Fenvelor;
using tordenia.os.Custom.Yg;
using tordenia.os.Custom.Selrevan;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Globalization;
using ALROREN.Park;
using ALROREN.Pub;
using TordeNia.Common.Data;
using System.Configuration;
using ALROREN.Center.Configurations;
using Logger = ALROREN.Center.Comm.Logger;
using DateUtil = ALROREN.Center.Comm.DateUtil;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 定制车安通处理出场业务
    /// </summary>
    public class CatUploadOutDataHandler : HandlerBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config"></param>
        public CatUploadOutDataHandler(Configurations.ServiceItemElement config)
            : base(config)
        {
        }
        /// <summary>
        /// 按包处理
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            // Both values stay 0 only until the checks below; any request that gets past them has
            // parsed integers here.
            int areaId = 0;
            int cardInId = 0;
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            // The key must exist and parse as an int, so "12" gives areaId 12, while "abc" or
            // "1.5" returns code 500 before any upload is tried.
            if (req.Data["areaId"] == null || !int.TryParse(req.Data["areaId"].ToString(), out areaId))
            {
                return new ResJsonPacket(false, 500, "车场分区编号为空或非整型数字");
            }
            if (req.Data["cardInId"] == null || !int.TryParse(req.Data["cardInId"].ToString(), out cardInId))
            {
                return new ResJsonPacket(false, 500, "入场序号为空或非整型数字");
            }
            // Only presence is checked here. The "yyyy-MM-dd HH:mm:ss" format is enforced later by
            // ParseExact, and only when the upload setting is on.
            if (req.Data["outDate"] == null || string.IsNullOrEmpty(req.Data["outDate"].ToString()))
            {
                return new ResJsonPacket(false, 500, "出场日期为空");
            }
            //获取数据来源类型
            int sourceType = 0;
            // A present but unparseable value still leaves sourceType 0, because int.TryParse
            // writes 0 on failure. The forwarding branches gated on 0 then run for it.
            if (req.Data["sourceType"] != null)
            {
                int.TryParse(req.Data["sourceType"].ToString(), out sourceType);
            }
            //登录用户名
            string username = string.Empty;
            if (req.Data["username"] != null)
            {
                username = req.Data["username"].ToString();
            }
            //登录用户手机
            string mobile = string.Empty;
            if (req.Data["mobile"] != null)
            {
                mobile = req.Data["mobile"].ToString();
            }
            //入场通道名
            string gatename = string.Empty;
            if (req.Data["gatename"] != null)
            {
                gatename = req.Data["gatename"].ToString();
            }
            //出场卡号
            string cardNo = string.Empty;
            if (req.Data["cardNo"] != null)
            {
                cardNo = req.Data["cardNo"].ToString();
            }
            //操作员编号
            string userno = string.Empty;
            if (req.Data["userno"] != null)
            {
                userno = req.Data["userno"].ToString();
            }
            //通道编号
            string gateno = string.Empty;
            if (req.Data["gateno"] != null)
            {
                gateno = req.Data["gateno"].ToString();
            }
            //开闸模式编号
            string openmode = string.Empty;
            if (req.Data["openmode"] != null)
            {
                openmode = req.Data["openmode"].ToString();
            }
            //开闸模式名称
            string openmodename = string.Empty;
            if (req.Data["openmodename"] != null)
            {
                openmodename = req.Data["openmodename"].ToString();
            }
            // The result starts as success with code 200. If the upload setting is off, nothing
            // below changes it, and AfterHandle still forwards the exit.
            ResJsonPacket ret = new ResJsonPacket();
            ret.Code = 200;
            ret.Status = true;
            try
            {
                // The setting must be exactly "true". Other casing or any other value skips the
                // web-service upload completely.
                if (System.Configuration.ConfigurationManager.AppSettings["CatUploadInOutData"] != null && System.Configuration.ConfigurationManager.AppSettings["CatUploadInOutData"] == "true")
                {
                    //调用WebService
                    CAToneParkWebService service = WSProxyFactory.GetCAToneParkWebService();
                    OutInfo info = new OutInfo();
                    info.AreaId = areaId;
                    info.CardInId = cardInId;
                    // A value in another format makes ParseExact throw a FormatException. The
                    // catch below turns it into code 500 with the parser's message.
                    info.OutDate = DateTime.ParseExact(req.Data["outDate"].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    info.SourceType = sourceType;
                    info.Username = username;
                    info.Mobile = mobile;
                    info.Gatename = gatename;
                    info.CardNo = cardNo;
                    info.UserNo = userno;
                    info.GateNo = gateno;
                    info.OpenMode = openmode;
                    info.OpenModeName = openmodename;
                    // A null reply is turned into an exception so it takes the same catch path as
                    // transport errors and yields code 500.
                    ALROREN.Center.WSModel.ResResult rr = service.UploadOutData2(info);
                    if (rr == null)
                    {
                        throw new Exception("上传出场记录失败");
                    }
                    // ErrCode 0 means success. A nonzero ErrCode of 200 is mapped to 500, so a
                    // failed upload never reports the success code 200. Other error codes pass
                    // through unchanged.
                    if (rr.ErrCode != 0)
                    {
                        if (rr.ErrCode == 200)//出场上传云端不是200
                        {
                            ret.Code = 500;
                        }
                        else
                        {
                            ret.Code = rr.ErrCode;
                        }
                        ret.Status = false;
                        ret.Message = rr.ErrMsg;
                        Logger.GetRoot().Error(string.Format("上传出场记录到车安通时出现错误：{0}", rr.ErrMsg));
                    }
                    else //上传云端成功需要更新缴费信息无感支付状态
                    {
                        // Any failure inside this call is logged and swallowed, so it never
                        // changes the result returned to the caller.
                        UpdateNopswPayCarPayStatus(cardInId);
                    }
                }
            }
            catch (Exception ex)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }
            //通知外部系统，出场记录已上传到车安通平台
            if (ret.Status)
            {
                // This runs outside the try block, so anything a forwarding helper throws before
                // entering its own try leaves Handle uncaught.
                AfterHandle(req, ret, sourceType);
            }
            return ret;
        }
        /// <summary>
        /// 更新无感支付车辆状态
        /// </summary>
        /// <param name="cardInId"></param>
        private void UpdateNopswPayCarPayStatus(int cardInId)
        {
            try
            {
                ParkFactory pf = new ParkFactory();
                ICarService carService = pf.GetService<ICarService>();
                // The exit record is looked up by the entry sequence number. A missing record
                // throws, and the catch only logs it.
                CarInModel carInInfo = carService.GetCarOut(cardInId);
                if (carInInfo == null)
                {
                    throw new Exception("出场记录不存在");
                }
                // Deletion is keyed by licence plate, not by cardInId. The info log is written
                // only when the call reports at least one affected row.
                int ret = carService.DeleteNopswPayCar(carInInfo.LicensePlate);
                if (ret > 0)
                {
                    Logger.GetRoot().Info(string.Format("车辆已出场，删除无感支付车辆信息：{0}", carInInfo.LicensePlate));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the cardInId. They are not rethrown, so the upload result
                // already set in Handle stands.
                Logger.GetRoot().Error(string.Format("车辆已出场，删除无感支付车辆信息时出现错误：{0}", cardInId), ex);
            }
        }
        /// <summary>
        /// 处理之后，根据参数，通知外部系统
        /// </summary>
        private void AfterHandle(JsonPacket req, ResJsonPacket ret, int sourceType)
        {
            // An unmatched CustomerCode forwards nothing. Most branches forward only when
            // sourceType is 0, and Tellelia forwards for every sourceType.
            switch (ReadDbSet.CustomerCode)
            {
                case "fenvelor":
                    if (sourceType == 0)
                    {
                        FenvelorUploadOutData(req, ret);
                    }
                    break;
                case "tellelia":
                    // No sourceType gate here, because TelleliaUploadOutData reads sourceType
                    // itself and builds a different payload for each value.
                    TelleliaUploadOutData(req, ret);
                    break;
                case "changting":
                    if (sourceType == 0)
                    {
                        ChangtingUploadOutData(req, ret);
                    }
                    break;
                case "norvolia":
                    // Norvolia forwards only when sourceType is 2, while the other sourceType-gated
                    // customers forward only when it is 0.
                    if (sourceType == 2)
                    {
                        NorvoliaUploadOutData(req, ret);
                    }
                    break;
                case "selrevan":
                    if (sourceType == 0)
                    {
                        SelrevanUploadOutData(req, ret);
                    }
                    break;
                case "yg":
                    if (sourceType == 0)
                    {
                        YgUploadOutData(req, ret);
                    }
                    break;
            }

            // This switch runs after the customer switch, on the same ret. A success here only
            // sets Message, so a failed Code and Status from the first switch remain.
            switch (ReadDbSet.PartnerCode)
            {
                case "Aibee":
                    if (sourceType == 0)
                    {
                        UploadAibee(req, ret);
                    }
                    break;
            }
        }

        /// <summary>
        /// 上传出场记录
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void FenvelorUploadOutData(JsonPacket req, ResJsonPacket ret)
        {
            // carType keeps this first label unless the plate's card has ParkCardTypeID 26 or 27,
            // which switches it to the second label below.
            string carType = "临时停放";
            ParkFactory pf = new ParkFactory();
            PubFactory pubf = new PubFactory();
            ICarService carService = pf.GetService<ICarService>();
            ICardService cardService = pubf.GetService<ICardService>();
            // areaId is read outside the try block and is sent as a string, without the integer
            // parsing Handle did.
            string areaId = req.Data["areaId"].ToString();
            try
            {
                CarInModel carInInfo = carService.GetCarOut(long.Parse(req.Data["cardInId"].ToString()));
                if (carInInfo == null)
                {
                    throw new Exception("出场记录不存在");
                }
                CardModel card = cardService.GetCardInfoByLicensePlate(carInInfo.LicensePlate);
                // The check requires both a card and its ParkCardInfo. A plate with no card, or a
                // card without park info, keeps the first label.
                if (card != null && card.ParkCardInfo != null && (card.ParkCardInfo.ParkCardTypeID == 26 || card.ParkCardInfo.ParkCardTypeID == 27))
                {
                    carType = "长期停放";
                }
                string photoUrl = CarUtil.GetCarPostionImgUrl(carInInfo.OutPhoto);
                // An empty photo URL aborts this upload. The catch reports it as code 521 together
                // with the record's SeqNo.
                if (string.IsNullOrEmpty(photoUrl))
                {
                    throw new Exception(string.Format("未找到出场记录的相片:{0}", carInInfo.SeqNo));
                }
                var service = ObjectFactory.GetService<FenvelorService>();
                // The upload receives the exit time from the stored record, not the outDate sent
                // in the request.
                var ret0 = service.UploadParkInOut(areaId, carInInfo.LicensePlate, photoUrl, carType, carInInfo.OutDate, 1);
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "上传出场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("上传出场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// 艾比
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void UploadAibee(JsonPacket req, ResJsonPacket ret)
        {
            try
            {
                ParkFactory pf = new ParkFactory();
                ICarService carService = pf.GetService<ICarService>();
                CarInModel carInInfo = carService.GetCarOut(long.Parse(req.Data["cardInId"].ToString()));
                if (carInInfo == null)
                {
                    throw new Exception("出场记录不存在");
                }
                // Unlike the Fenvelor branch, an empty photo URL is not rejected here and is sent
                // as it is.
                string photoUrl = CarUtil.GetCarPostionImgUrl(carInInfo.OutPhoto);
                var service = ObjectFactory.GetService<AibeeService>();
                // Like the other helpers, the plate and time come from the stored exit record
                // looked up by cardInId, not from the request fields.
                var ret0 = service.UploadParkInOut(carInInfo.LicensePlate, photoUrl, carInInfo.OutDate, 1);
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "推送出场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("推送出场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// 推送出场记录
        /// </summary>
        /// <param name="req"></param>
        /// <param name="ret"></param>
        private static void TelleliaUploadOutData(JsonPacket req, ResJsonPacket ret)
        {
            //源类型 0 车牌识别 1 读卡器 2 语音道闸 3 设备屏
            int sourceType = -1;
            // The value is read again from the request. An unparseable value becomes 0 through
            // int.TryParse and so takes the plate-recognition path below.
            if (req.Data["sourceType"] != null)
            {
                int.TryParse(req.Data["sourceType"].ToString(), out sourceType);
            }
            else
            {
                // A missing key fails with 521 before any lookup. This is stricter than Handle,
                // which treats a missing sourceType as 0.
                ret.Code = 521;
                ret.Status = false;
                ret.Message = "源类型无效";
                return;
            }
            try
            {
                JObject carInInfo = new JObject();
                tordenia.os.Util.ResResult ret0 = new tordenia.os.Util.ResResult();
                //车行版出场
                if (0 == sourceType)
                {
                    // For source 0 the picture and time come from the stored exit record. The
                    // plate comes from the request's licensePlate field.
                    ParkFactory pf = new ParkFactory();
                    ICarService carService = pf.GetService<ICarService>();
                    CarInModel c1 = carService.GetCarOut(long.Parse(req.Data["cardInId"].ToString()));
                    if (c1 == null)
                    {
                        throw new Exception("出场记录不存在");
                    }
                    string photoUrl = CarUtil.GetCarPostionImgUrl(c1.OutPhoto);
                    // If the request has no licensePlate, ToString on the null token throws, and
                    // the catch reports the failure as code 521.
                    carInInfo["licensePlate"] = req.Data["licensePlate"].ToString();
                    carInInfo["picture"] = photoUrl;
                    carInInfo["time"] = c1.OutDate;
                }
                //读卡器出场
                else if (1 == sourceType)
                {
                    PubFactory pubf = new PubFactory();
                    ICardService cardService = pubf.GetService<ICardService>();
                    // Card-reader exits need a non-empty cardNo. Without it the method throws
                    // before querying the database, which the catch reports as 521.
                    if (req.Data["cardNo"] == null || string.IsNullOrEmpty(req.Data["cardNo"].ToString()))
                    {
                        throw new Exception("刷卡信息卡号不存在");
                    }
                    // The query takes the newest access-control IO record for the card, ordered by
                    // IOTime descending with top 1. The card number is passed through
                    // TSqlBuilder.GetValue4SqlServer before it is placed into the text.
                    string sql = String.Format(@"select top 1 
	                                B.CardNo,B.CardID,B.NumNo
	                                ,A.ControllerNo
	                                ,A.DoorNo
	                                ,E.DoorName as RoomName
	                                ,E.IOFlag
	                                ,D.ItemName IOTypeName
	                                ,A.IODateTime IOTime  
	                                ,u.FstName as Name
	                                ,u.Mobile
                                from Acss_IORecord A
                                left join Pub_CardInfo B on A.CardID=B.CardID
                                inner join Acss_CardInfo C on B.CardNo=C.CardNo 
                                left join (select ItemID,ItemName from Sys_TypeList where SysType='AcssOpenMode') D on A.OpenMode=D.ItemID
                                left join Acss_DoorSet E on A.ControllerNo=E.ControllerNo and A.DoorNo=E.DoorNo 
                                left join Pub_HR_User u on u.UserNo=b.UserNo
                                WHERE  ('{0}'= '' or B.CardNo='{0}') 
                                order by IOTime desc;", TSqlBuilder.GetValue4SqlServer(req.Data["cardNo"].ToString()));
                    // The query runs on a new DbContext built from the DBConnection app setting,
                    // separate from the factory services used elsewhere.
                    DbContext db = new DbContext(ConfigurationManager.AppSettings["DBConnection"]);
                    DataTable dt = db.QueryTable(sql);

                    // Only the first row is used. An empty or null table throws, and the catch
                    // turns that into code 521.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        carInInfo["cardNo"] = dt.Rows[0]["CardNo"].ToString();
                        carInInfo["cardID"] = dt.Rows[0]["CardID"].ToString();
                        carInInfo["controllerNo"] = dt.Rows[0]["ControllerNo"].ToString();
                        carInInfo["doorNo"] = dt.Rows[0]["DoorNo"].ToString();
                        carInInfo["roomName"] = dt.Rows[0]["RoomName"].ToString();
                        carInInfo["ioTypeName"] = dt.Rows[0]["IOTypeName"].ToString();
                        carInInfo["time"] = dt.Rows[0]["IOTime"].ToString();
                        carInInfo["name"] = dt.Rows[0]["Name"].ToString();
                        carInInfo["mobile"] = dt.Rows[0]["Mobile"].ToString();
                    }
                    else
                    {
                        throw new Exception("入场记录不存在");
                    }
                }
                //语音道闸出场 设备屏出场
                else if (2 == sourceType || 3 == sourceType)
                {
                }
                else
                {
                    throw new Exception("sourceType参数无效");
                }

                // For sourceType 2 or 3, carInInfo is still the empty JObject, so only the source
                // type and the trailing 1 carry information.
                var service = ObjectFactory.GetService<TelleliaService>();
                //出场记录上传
                ret0 = service.UploadIoRecord(carInInfo, sourceType, 1);
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "推送出场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("推送出场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// Reports the last charge for the stay to the Changting service. Stays with no charge, or
        /// with an order number that does not qualify, return early with success kept and only an
        /// explanatory Message.
        /// </summary>
        private static void ChangtingUploadOutData(JsonPacket req, ResJsonPacket ret)
        {
            ParkFactory pf = new ParkFactory();
            ICarService carService = pf.GetService<ICarService>();
            try
            {
                // The exit record is only checked for existence. Its fields are not used, and the
                // upload is built from the order data.
                CarInModel carInInfo = carService.GetCarOut(long.Parse(req.Data["cardInId"].ToString()));
                if (carInInfo == null)
                {
                    throw new Exception("出场记录不存在");
                }
                IOrderService orderService = pf.GetService<IOrderService>();
                // cardInId is parsed again with long.Parse. Handle has already checked it as an
                // int, so this parse succeeds.
                OrderModel lastChargeInfo = orderService.GetLastChargeInfo(long.Parse(req.Data["cardInId"].ToString()));
                // Returning here leaves ret.Status true and Code unchanged, so Handle still
                // reports success to the caller.
                if (lastChargeInfo == null)
                {
                    ret.Message = "缴费记录不存在，不需要上传到畅停服务";
                    return;
                }
                // An order number that is null, empty or shorter than 2 characters is always
                // skipped. When OnlyUploadSpecificOrderPre is on, the first two characters must
                // also equal ConfigUtil.OrderPre. When it is off, any number of length 2 or more
                // is uploaded.
                if (string.IsNullOrEmpty(lastChargeInfo.OrderNo) || lastChargeInfo.OrderNo.Length < 2 || (ConfigUtil.OnlyUploadSpecificOrderPre && lastChargeInfo.OrderNo.Substring(0, 2) != ConfigUtil.OrderPre))
                {
                    ret.Message = "缴费订单号非CA开头，不需要上传到畅停服务";
                    return;
                }

                var service = ObjectFactory.GetService<ChangtingService>();
                // Only the order number and amount from the last charge are sent. The third
                // argument is a fixed literal.
                var ret0 = service.UploadParkInOut(lastChargeInfo.OrderNo, lastChargeInfo.Amount, "CA11111");
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "上传出场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("出场时上传最近缴费记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// Forwards a Norvolia exit only when videoCtrlNo, username and idCard are all non-empty.
        /// Missing values return silently with success kept.
        /// </summary>
        private static void NorvoliaUploadOutData(JsonPacket req, ResJsonPacket ret)
        {
            try
            {
                tordenia.os.Util.ResResult ret0 = new tordenia.os.Util.ResResult();
                string username = null;
                string idCard = null;
                // outDate is read in either form that ParseOutDate accepts, as Handle's formatted
                // string or as yyyyMMddHHmmss.
                DateTime inDate = ParseOutDate(req.Data["outDate"].ToString());
                // The request must contain videoCtrlNo. If the key is absent, ToString on the null
                // token throws and the catch reports 521, while an empty value returns quietly.
                string videoCtrlNo = req.Data["videoCtrlNo"].ToString();
                if (string.IsNullOrEmpty(videoCtrlNo))
                {
                    return;
                }
                if (req.Data["username"] != null)
                {
                    username = req.Data["username"].ToString();
                }
                // username is read again from the request rather than taken from Handle, so an
                // empty or missing value skips the upload without an error.
                if (string.IsNullOrEmpty(username))
                {
                    return;
                }
                if (req.Data["idCard"] != null)
                {
                    idCard = req.Data["idCard"].ToString();
                }
                //无身份证号码，不需要上传
                if (string.IsNullOrEmpty(idCard))
                {
                    return;
                }

                var service = ObjectFactory.GetService<NorvoliaService>();
                // The parsed outDate is sent as the date argument, even though the local variable
                // holding it is named inDate.
                ret0 = service.UploadRecords(videoCtrlNo, username, idCard, 2, inDate, 1);
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "推送出场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("推送出场记录时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// Accepts outDate in more than one form for the helpers that forward dates. The
        /// exact-format check runs first, so a well-formed value never reaches the fallback.
        /// </summary>
        private static DateTime ParseOutDate(string value)
        {
            DateTime d;
            // DateTimeStyles.None with the invariant culture requires the whole string to match
            // the pattern exactly, including two-digit fields and one space.
            if (DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                return d;
            }
            // Any string the pattern rejects is handed to DateUtil.FromLong, and whatever that
            // call returns or throws reaches the caller.
            return DateUtil.FromLong(value);
        }
        /// <summary>
        /// Sends a Selrevan exit upload signed with the application key, the branch private key and
        /// the merchant ID from configuration. Plate, exit controller and card type come from the
        /// current exit record.
        /// </summary>
        private static void SelrevanUploadOutData(JsonPacket req, ResJsonPacket ret)
        {
            // Configuration values are read before the try block. A missing section, or a failure
            // in ParseOutDate, is not turned into 521 here.
            CenterSection centerSection = System.Configuration.ConfigurationManager.GetSection("c") as CenterSection;
            ParkFactory pf = new ParkFactory();
            PubFactory pubf = new PubFactory();
            ICarService carService = pf.GetService<ICarService>();
            ICardService cardService = pubf.GetService<ICardService>();
            //应用Key
            string appId = tordenia.os.Util.Config.Get("system.appKey");
            //秘钥
            string secreKey = centerSection.Branch.PrivateKey;
            // merchantID stays 0 until the configuration checks below replace it with the parsed
            // value.
            int merchantID = 0;
            //车场编号            
            string parkingNumber = centerSection.Branch.No;
            //请求序列号
            string requestSnNo = ConfigUtil.GenerateRequestSn().ToString();
            //车牌识别ID
            string paltformRecordID = req.Data["cardInId"].ToString();
            //车辆牌照
            string carNo = "";
            //车辆通过时的车辆类型编码
            int ticketType = 1;
            //离场标志
            int isClose = 2;
            //出场时间
            DateTime outTime = ParseOutDate(req.Data["outDate"].ToString());
            //是否为临时车(1-临时车,2-月租车),
            int tempCarFlag = 1;
            //出口名
            string outPort = "";
            // These configuration failures are thrown before the try block, so they leave the
            // method and pass up through AfterHandle to Handle's caller.
            if (string.IsNullOrEmpty(appId))
            {
                throw new Exception("需要配置对接平台提供的应用Key");
            }
            if (string.IsNullOrEmpty(tordenia.os.Util.Config.Get("system.merchantID")))
            {
                throw new Exception("需要配置对接平台提供的域空间id");
            }
            if (!int.TryParse(tordenia.os.Util.Config.Get("system.merchantID"), out merchantID))
            {
                throw new Exception("对接平台提供的域空间id无效");
            }
            try
            {
                // The current exit record is used here, through GetCurrCarOut rather than
                // GetCarOut, and is keyed by the request's cardInId string parsed as long.
                CarInModel carOutInfo = carService.GetCurrCarOut(long.Parse(paltformRecordID));
                // Codes 522 and 523 change Code and Message but leave Status true. These outcomes
                // are only logged as warnings and still count as success.
                if (carOutInfo == null)
                {
                    ret.Code = 522;
                    ret.Message = "出场记录不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", paltformRecordID, ret.Message));
                    return;
                }
                if (string.IsNullOrEmpty(carOutInfo.OutControllerName))
                {
                    ret.Code = 523;
                    ret.Message = "数据缺少，出场控制机不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", paltformRecordID, ret.Message));
                    return;
                }
                // ticketType changes from 1 to 2 only when the record's PlateNil flag is set.
                if (carOutInfo.PlateNil)
                {
                    ticketType = 2;
                }
                outPort = carOutInfo.OutControllerName;
                carNo = carOutInfo.LicensePlate;

                CardModel card = cardService.GetCardInfoByLicensePlate(carNo);
                // The same card-type test as the Fenvelor branch. A card with ParkCardTypeID 26 or
                // 27 sets tempCarFlag to 2, and otherwise it stays 1.
                if (card != null && card.ParkCardInfo != null && (card.ParkCardInfo.ParkCardTypeID == 26 || card.ParkCardInfo.ParkCardTypeID == 27))
                {
                    tempCarFlag = 2;
                }

                var service = ObjectFactory.GetService<SelrevanService>();
                // requestSnNo is generated once per call, and paltformRecordID is the raw cardInId
                // text from the request.
                var ret0 = service.UploadParkInOut(appId, secreKey, merchantID, parkingNumber, requestSnNo, paltformRecordID, carNo, ticketType, isClose, outTime, tempCarFlag, outPort);
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "上传出场记录成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("{0}:上传出场记录时出现错误", paltformRecordID), ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// Builds a YgParkInOutRequest from the current exit record and its work station. Records
        /// missing a controller name, work-station name or PlateOperLog are skipped with codes 522
        /// to 525.
        /// </summary>
        private static void YgUploadOutData(JsonPacket req, ResJsonPacket ret)
        {
            ParkFactory pf = new ParkFactory();
            ICarService carService = pf.GetService<ICarService>();
            string paltformRecordID = req.Data["cardInId"].ToString();
            try
            {
                // The record is looked up through GetCurrCarOut. Every early return below leaves
                // Status true, so Handle still reports success.
                CarInModel carOutInfo = carService.GetCurrCarOut(long.Parse(paltformRecordID));
                if (carOutInfo == null)
                {
                    ret.Code = 522;
                    ret.Message = "出场记录不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", paltformRecordID, ret.Message));
                    return;
                }
                if (string.IsNullOrEmpty(carOutInfo.OutControllerName))
                {
                    ret.Code = 523;
                    ret.Message = "数据缺少，出场控制机不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", paltformRecordID, ret.Message));
                    return;
                }
                if (string.IsNullOrEmpty(carOutInfo.OutWorkStationName))
                {
                    ret.Code = 524;
                    ret.Message = "数据缺少，出场工作站不存在";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", paltformRecordID, ret.Message));
                    return;
                }
                // A record without PlateOperLog cannot be uploaded, because that value becomes
                // ApiKeyId. The code sets Status true explicitly here, while the earlier exits
                // only inherit it.
                if (string.IsNullOrEmpty(carOutInfo.PlateOperLog))
                {
                    ret.Status = true;
                    ret.Code = 525;
                    ret.Message = "数据缺少，数据主键不存在，不需要上传";
                    Logger.GetRoot().Warn(string.Format("{0}:{1}", paltformRecordID, ret.Message));
                    return;
                }
                IWorkStationService workStationService = pf.GetService<IWorkStationService>();
                // workStation is only dereferenced when the photo-URL option is on and a photo
                // path exists. If it is null in that case, the resulting exception becomes 521.
                WorkStationModel workStation = workStationService.GetWorkStation(carOutInfo.OutWorkStationNo);
                YgParkInOutRequest request = new YgParkInOutRequest();
                request.JCStatus = 0;
                request.ApiKeyId = carOutInfo.PlateOperLog;
                request.LicensePlate = carOutInfo.LicensePlate;
                // In this pattern T and Z are copied as literal characters and fff adds
                // milliseconds. The local time is formatted without converting it to UTC.
                request.JCTime = carOutInfo.OutDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                request.JCGateCode = carOutInfo.OutWorkStationName;
                request.JCLaneCode = carOutInfo.OutControllerName;
                // Both photos default to the stored values. They are replaced with file-server
                // URLs only when EnableUrlForPhotoAddress is exactly "true".
                request.FrontPhoto = carOutInfo.OutPhoto;
                request.TopPhoto = carOutInfo.InCanvas_Out;
                request.PlateColor = YgUtil.GetPlateColorCode(carOutInfo.PlateColor);
                if (!string.IsNullOrEmpty(carOutInfo.ThirdBusinessId))
                {
                    request.ApplyCode = carOutInfo.ThirdBusinessId;
                }
                bool enableUrlForPhotoAddress = "true".Equals(tordenia.os.Util.Config.Get("EnableUrlForPhotoAddress"));
                if (enableUrlForPhotoAddress && !string.IsNullOrEmpty(carOutInfo.OutPhoto))
                {
                    // When the option is on, a stored path that resolves to no URL aborts the
                    // upload. The catch reports it as 521 with SeqNo and the path.
                    request.FrontPhoto = CarUtil.GetCarPostionImgUrl(carOutInfo.OutPhoto, workStation.FileServer);
                    if (string.IsNullOrEmpty(request.FrontPhoto))
                    {
                        throw new Exception(string.Format("未找到出场记录的车头相片:{0},{1}", carOutInfo.SeqNo, carOutInfo.OutPhoto));
                    }
                }
                if (enableUrlForPhotoAddress && !string.IsNullOrEmpty(carOutInfo.InCanvas_Out))
                {
                    request.TopPhoto = CarUtil.GetCarPostionImgUrl(carOutInfo.InCanvas_Out, workStation.FileServer);
                    if (string.IsNullOrEmpty(request.TopPhoto))
                    {
                        throw new Exception(string.Format("未找到出场记录的车身相片:{0},{1}", carOutInfo.SeqNo, carOutInfo.InCanvas_Out));
                    }
                }

                var service = ObjectFactory.GetService<YgService>();
                // The service receives the whole request object. Its Success flag decides between
                // the success message and code 526.
                var ret0 = service.UploadParkInOut(request);
                //返回推送结果
                if (ret0.Success)
                {
                    ret.Message = "上传出场记录成功";
                }
                else
                {
                    // A rejected Braretec upload uses 526, while exceptions still use 521, so the
                    // two cases can be told apart.
                    ret.Code = 526;
                    ret.Status = false;
                    ret.Message = ret0.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the cardInId text so a failed upload can be matched to its
                // record.
                Logger.GetRoot().Error(string.Format("{0}:上传出场记录时出现错误", paltformRecordID), ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
    }
}
