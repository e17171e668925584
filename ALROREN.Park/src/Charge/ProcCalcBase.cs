/*
 * Handles pending parking charges: it loads a charge from a temporary calculation row or an
 * existing order, turns it into a stored order, and collects payment through the cloud park web
 * service or through another channel. The channel is picked by customer code, by configuration
 * keys or by the request's Source value. A payment accepted remotely is committed through
 * CommitLocalOrder, which runs the base Commit and then marks the order submitted. If that local
 * commit fails, the payment can be queued for automatic refund. Electronic-invoice requests and
 * result notices are checked against per-order invoice info before they are stored. Subclasses
 * supply the temp charge table name and the lookups for last charges and invoice info, and may
 * override the empty hooks.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Park.Car;
using ALROREN.Park.Ralleren;
using ALROREN.Park.Controller;
using ALROREN.Park.Invoice;
using ALROREN.Park.Order;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park.IxveTra;
using ALROREN.Park.TollData;
using TordeNia.Common.Data;
using tordenia.os.Custom.Sztttf;
using tordenia.os.Custom.Selrovik;
using tordenia.os.Util;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using Logger = ALROREN.Center.Comm.Logger;
using ResResult = ALROREN.Center.WSModel.ResResult;
using HttpHelper = ALROREN.Center.Comm.HttpHelper;
using DateUtil = ALROREN.Center.Comm.DateUtil;
using Config = tordenia.os.Util.Config;
using ObjectFactory = tordenia.os.Util.ObjectFactory;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 计费扩展过程调用
    /// </summary>
    public abstract class ProcCalcBase : CalcBase
    {
        /// <summary>
        /// Context given to the constructor; the raw SQL entry lookups and the clone stored
        /// procedure run against it, and BeforeCalc builds its factory on it.
        /// </summary>
        private DbContext _db;
        private string _calcName;

        /// <summary>
        /// Stores the context without checking it; a null context only fails later, when a SQL
        /// lookup or CloneTempChargeInfo runs.
        /// </summary>
        public ProcCalcBase(DbContext db)
        {
            _db = db;
        }

        /**
         *计费动态数据表 
         **/
        protected abstract string ChargeTempTable { get; }

        /// <summary>
        /// Exposes the same context to subclasses; BeforeCalc hands it to ParkFactory so the
        /// toll-data delete uses this database.
        /// </summary>
        protected DbContext Db
        {
            get { return _db; }
        }

        protected string CalcName
        {
            get { return _calcName; }
            set { _calcName = value; }
        }

        /// <summary>
        /// 是否检查最后一次收费记录
        /// </summary>
        public override CheckResult Check(CheckParameter p)
        {
            // A null last charge is a normal outcome, reported as Exist=false with Success still
            // true; only an exception makes Success false, carrying the exception message.
            CheckResult ret = new CheckResult();
            OrderModel order = null;
            ParkFactory pf = new ParkFactory();
            try
            {
                // GetLastChargeInfo is supplied by the subclass, so what counts as the last charge
                // is decided there.
                IOrderService iOrderService = pf.GetService<IOrderService>();
                order = GetLastChargeInfo(iOrderService, p);
                ret.Success = true;

                if (order == null)
                {
                    ret.Exist = false;
                }
                else
                {
                    // Copies receivable, amount, the order's OutDate as PayTime, the numeric
                    // PayType and the order number, so the caller can tell whether and how the
                    // last charge was paid.
                    ret.Exist = true;
                    ret.Receivable = order.Receivable;
                    ret.Amount = order.Amount;
                    ret.PayTime = order.OutDate;
                    ret.PayType = (int)order.PayType;
                    ret.OrderNo = order.OrderNo;
                }
                Logger.GetRoot().Info("检查最近的缴费记录: " + ret.Exist);
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Builds a payment QR code for one pending charge. The first matching branch wins:
        /// SpecifyRule 1, then the customer-code and configuration branches, then the cloud
        /// platform as fallback. CenterException codes such as 622, 702 and 700 are copied into
        /// ret.Status; other exceptions only set the message.
        /// </summary>
        public override GetUnifiedReceivablesQrcodeResult GetUnifiedReceivablesQrcode(
            GetUnifiedReceivablesQrcodeParameter p)
        {
            GetUnifiedReceivablesQrcodeResult ret = new GetUnifiedReceivablesQrcodeResult();
            OrderModel order = null;
            ParkFactory pf = new ParkFactory();
            try
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                ICarService carServer = pf.GetService<ICarService>();
                // A second factory is used only to create the controller service, which the
                // "ralleren" branch needs to turn a device id into a lane number.
                ParkFactory controllerFactory = new ParkFactory();
                IControllerService controllerService = controllerFactory.CreateControllerService();
                if (!string.IsNullOrEmpty(p.OrderNo))
                {
                    order = iOrderService.GetOrder(p.OrderNo);
                }
                else
                {
                    // Without an order number, the calculation row is cloned first and the clone's
                    // id is returned in ret.CalcId, so later payment calls should use that id. If
                    // the stored procedure yields nothing, the original id comes back unchanged.
                    p.CalcId = CloneTempChargeInfo(p.CalcId);
                    order = GetTempChargeInfo(iOrderService, p.CalcId);
                    ret.CalcId = p.CalcId;
                }

                if (order == null)
                {
                    throw new CenterException(622, "未找到计费记录");
                }
                else
                {
                    // The plate (BarCode) must be non-blank and the car service must still hold an
                    // entry for it, otherwise no QR code is produced and the CenterException code
                    // ends up in Status.
                    if (string.IsNullOrWhiteSpace(order.BarCode))
                    {
                        throw new CenterException(702, "车牌号为空");
                    }

                    //判断是否有入场缓存数据
                    if (!carServer.HasInPark(order.BarCode))
                    {
                        throw new CenterException(700, "未找到入场记录");
                    }
                }

                // SpecifyRule 1 overrides every customer-specific branch and always uses the cloud
                // platform, with DisabledChargeJump set on the order before it may be inserted.
                if (p.SpecifyRule == 1)
                {
                    order.DisabledChargeJump = true;
                    GetUnifiedReceivablesQrcodeFromCat(p, iOrderService, order, ret);
                }
                else if (ReadDbSet.CustomerCode.ToLower() == "belremex" &&
                    !string.IsNullOrEmpty(Config.Get("CatUnifiedReceivablesQrcodeUrl")))
                {
                    // Customer "belremex" with CatUnifiedReceivablesQrcodeUrl set: no order is
                    // created and nothing remote is called. The text is the configured value plus
                    // "&plate=" and the plate, e.g. X?a=1 with plate P1 gives X?a=1&plate=P1.
                    ret.Success = true;
                    ret.OrderNo = order.OrderNo;
                    ret.QRCode = Config.Get("CatUnifiedReceivablesQrcodeUrl") + "&plate=" + order.BarCode;
                }
                else if (ReadDbSet.CustomerCode.ToLower() == "ralleren")
                {
                    //获取设备编号
                    int deviceId = carServer.GetDeviceId(order.BarCode);
                    // Success and OrderNo are set before any QR lookup, so with
                    // PubFactory.IsRallerenYunyunEnable off the result reports success without a
                    // QRCode.
                    ret.Success = true;
                    ret.OrderNo = order.OrderNo;

                    if (PubFactory.IsRallerenYunyunEnable)
                    {
                        // The lane id is the ControllerNo of the device the car service links to
                        // the plate; type 2 is passed to the query as is.
                        RallerenQueryDynamicQrcodeRequset requestModel = new RallerenQueryDynamicQrcodeRequset
                        {
                            laneId = controllerService.GetController(deviceId).ControllerNo,
                            type = 2,
                        };
                        Logger.GetRoot().Info($"获取二维码 barcode：{order.BarCode},device={deviceId},laneId={requestModel.laneId}");
                        var result = GetUrl(requestModel);
                        if (result != null) ret.QRCode = result.data.url;
                    }
                }
                else if (!string.IsNullOrEmpty(Config.Get("CatUnifiedReceivablesQrcodeUrl")))
                {
                    // Generic branch for any customer with the URL key set. It works like the
                    // "belremex" branch but appends "&carno=". A "belremex" installation with the
                    // key set never reaches it, because the earlier branch matches first.
                    ret.Success = true;
                    ret.OrderNo = order.OrderNo;
                    ret.QRCode = Config.Get("CatUnifiedReceivablesQrcodeUrl") + "&carno=" + order.BarCode;
                }
                else if ("true".Equals(Config.Get("GetUnifiedReceivablesQrcodeFromOther")) && ReadDbSet.CustomerCode.ToLower() == "selrovik")
                { 
                    // The selrovik service needs a stored order number, so an unsaved calculation
                    // is inserted here first. int.Parse throws if the CatAreaID setting is missing
                    // or not numeric, which ends in the general catch.
                    if (string.IsNullOrEmpty(order.OrderNo))
                    {
                        order.PayRequestSource = 1;
                        order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());
                        InsertNewOrder(iOrderService, order, p.CalcId);
                    }
                    GetUnifiedReceivablesQrcodeBySelrovik(order, ret);
                }
                else
                {
                    // Fallback for every other case: the cloud platform creates the code,
                    // inserting the order first if needed.
                    GetUnifiedReceivablesQrcodeFromCat(p, iOrderService, order, ret);
                }
            }
            catch (CenterException ex)
            {
                ret.Success = false;
                ret.Status = ex.Code;
                ret.Message = ex.Message;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Charges a scanned payment code through the cloud platform. It loads the charge by order
        /// number or calc id, picks the channel from the code, stores a new order if needed and
        /// sends the code. On success it commits the order the cloud returns.
        /// </summary>
        public override MicroPayResult MicroPay(MicroPayParameter p)
        {
            MicroPayResult ret = new MicroPayResult();
            OrderModel order = null;
            ParkFactory pf = new ParkFactory();
            int type = 1;

            try
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                if (!string.IsNullOrEmpty(p.OrderNo))
                {
                    order = iOrderService.GetOrder(p.OrderNo);
                }
                else
                {
                    order = GetTempChargeInfo(iOrderService, p.CalcId);
                }

                if (order == null)
                {
                    throw new Exception("未找到计费记录");
                }

                int prefix = 0;
                // Only the first two characters decide the channel. A prefix from 25 to 30 selects
                // AlipayMicroPay with SourceFlag -3; anything else selects WxMicroPay with
                // SourceFlag -4, including a non-numeric prefix that TryParse leaves at 0. For
                // example, "28…" goes to AlipayMicroPay and "13…" to WxMicroPay. A code shorter
                // than two characters makes Substring throw into the outer catch.
                int.TryParse(p.PaymentCode.Substring(0, 2), out prefix);
                if (prefix >= 25 && prefix <= 30)
                {
                    type = 2;
                    order.PayType = PayType.AlipayMicroPay;
                    order.SourceFlag = -3;
                }
                else
                {
                    order.PayType = PayType.WxMicroPay;
                    order.SourceFlag = -4;
                }

                // 工作站编号
                if (!string.IsNullOrEmpty(p.WorkStationNo))
                {
                    // A supplied workstation number overrides the order's; otherwise the parameter
                    // takes the order's value. Either way p.WorkStationNo is reapplied later to
                    // the order object the cloud returns.
                    order.WorkStationNo = p.WorkStationNo;
                }
                else
                {
                    p.WorkStationNo = order.WorkStationNo;
                }

                order.PayRequestSource = 1;
                order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());

                // ResetAmount runs before the insert, so the stored order, the amount sent to the
                // cloud and ret.Amount all use the same, possibly replaced, amount.
                ResetAmount(order);
                if (string.IsNullOrEmpty(order.OrderNo))
                {
                    // A charge loaded by calc id has no order number yet; InsertNewOrder assigns
                    // one and links the temp row before the cloud is asked to charge it.
                    InsertNewOrder(iOrderService, order, p.CalcId);
                }

                CAToneParkWebService catPark = WSProxyFactory.GetCAToneParkWebService();
                ResResult resResult = null;
                Logger.GetRoot().Info(string.Format("正在从云平台凭付款码收款: {0},{1}", order.OrderNo, p.PaymentCode));

                if (order.PayType == PayType.WxMicroPay)
                {
                    resResult = catPark.WxMicroPay(order, p.PaymentCode);
                }
                else
                {
                    resResult = catPark.AlipayMicroPay(order, p.PaymentCode);
                }

                // These fields are filled from the local order before the cloud response replaces
                // it, so ret.Amount is the amount that was requested.
                ret.OrderNo = order.OrderNo;
                ret.Status = resResult.ErrCode;
                ret.Amount = order.Amount;
                if (resResult.ErrCode == 0)
                {
                    // On success the cloud returns the paid order, and that object is what gets
                    // committed locally. The workstation number is copied back onto it from the
                    // request.
                    order = resResult.Data as OrderModel;
                    order.WorkStationNo = p.WorkStationNo;

                    ret.PayType = order.PayType;
                    try
                    {
                        CommitLocalOrder(order);
                        ret.Success = true;
                    }
                    catch (CenterException ex)
                    {
                        Logger.GetRoot().Error(string.Format("从云平台凭付款码收款时提交本地订单【{0},{1}】失败：{2}",
                            order.LicensePlate,
                            order.OrderNo,
                            ex.Message));
                        ret.Message = ex.Message;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetRoot().Error(string.Format("从云平台凭付款码收款时提交本地订单【{0},{1}】失败：",
                            order.LicensePlate,
                            order.OrderNo), ex);
                        ret.Message = ex.Message;
                    }
                    finally
                    {
                        // If the cloud accepted the payment but the local commit did not, the
                        // order is marked NotifyFaild and queued for refund, provided
                        // ReadDbSet.AutoRefund is on. AutoRefundTime is now plus
                        // ConfigUtil.AutoRefundTime seconds; for example, 60 schedules the refund
                        // one minute ahead.
                        if (!ret.Success && ReadDbSet.AutoRefund)
                        {
                            UpdateNoticeResult(order.AreaID, order.OrderNo, order.PayType,
                                (int)NoticeResult.NotifyFaild);
                            int second = ConfigUtil.AutoRefundTime;

                            Logger.GetRoot().Warn(string.Format("【{0}】等待{1}秒后自动退款。",
                                order.OrderNo, second));
                            order.AutoRefundTime = DateTime.Now.AddSeconds(second);
                            AutoRefundManager.GetManager().Add(order);
                        }
                    }
                }
                else
                {
                    // A non-zero cloud error code leaves the local order uncommitted and passes
                    // the cloud's message back.
                    ret.Success = false;
                    ret.Message = resResult.ErrMsg;
                }
                Logger.GetRoot().Info(string.Format("从云平台凭付款码收款（{0},{1}）: {2}", order.OrderNo, p.PaymentCode,
                    ret.Success));
            }
            catch (Exception ex)
            {
                // Any earlier failure ends here with Success=false: a missing charge, a bad
                // CatAreaID, a short payment code or an error from the cloud call.
                ret.Success = false;
                ret.Message = ex.Message;
                Logger.GetRoot().Error("从云平台凭付款码收款时出现错误", ex);
            }
            return ret;
        }

        /// <summary>
        /// 无感支付
        /// </summary>
        public override UnifiedPayNoPswResult UnifiedPayNoPsw(UnifiedPayNoPswParameter p)
        {
            // message names the channel in logs and changes with p.Source; it starts as the cloud
            // label, so failures before the switch are still logged with one.
            string message = "云平台";
            UnifiedPayNoPswResult ret = new UnifiedPayNoPswResult();
            OrderModel order = null;
            ParkFactory pf = new ParkFactory();

            try
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                ICarService iCarService = pf.GetService<ICarService>();

                if (!string.IsNullOrEmpty(p.OrderNo))
                {
                    order = iOrderService.GetOrder(p.OrderNo);
                }
                else
                {
                    order = GetTempChargeInfo(iOrderService, p.CalcId);
                }

                if (order == null)
                {
                    throw new Exception("未找到计费记录。");
                }

                if (string.IsNullOrEmpty(order.LicensePlate))
                {
                    throw new Exception("车牌号为空，无法进行无感支付。");
                }

                //是否已签约开通无感预授权
                //判断用户签约情况
                int pickupStatus = iCarService.GetNopswPayCarPayStatus(order.LicensePlate); //无感产品拓展使用

                //-1表示无记录
                //0表示已签约可以扣款
                //1表示未签约不允许扣款
                //2表示用户关闭代扣

                if (pickupStatus == 1) throw new Exception("车辆不可代扣。");
                if (pickupStatus == 2) throw new Exception("本次停车已关闭无感支付。");
                // Status 1 and 2 are rejected for every source, but -1 (no record) is rejected
                // only for Source "2" and "5". Other sources go ahead without a signing record,
                // including the cloud default.
                if (pickupStatus == -1)
                {
                    //收费员无感支付功能时
                    if (p.Source == "2" || p.Source == "5") throw new Exception("未签约无感支付。");
                }

                // 工作站编号
                if (!string.IsNullOrEmpty(p.WorkStationNo))
                {
                    order.WorkStationNo = p.WorkStationNo;
                }
                else
                {
                    p.WorkStationNo = order.WorkStationNo;
                }

                // These fields are set before the insert, so a newly created order is stored as a
                // UnifiedPayNoPsw charge. Case "5" later switches PayType to Unionpay, and that
                // value is what CommitLocalOrder submits.
                order.SourceFlag = -3; // 无感默认使用-3
                order.PayType = PayType.UnifiedPayNoPsw;
                order.PayRequestSource = 1;
                order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());

                ResetAmount(order);
                if (string.IsNullOrEmpty(order.OrderNo))
                {
                    InsertNewOrder(iOrderService, order, p.CalcId);
                }

                CAToneParkWebService catPark = ALROREN.Center.WSProxy.WSProxyFactory.GetCAToneParkWebService();
                ResResult resResult = null;

                // Source selects the channel. "5" and "3" fill resResult and fall through to the
                // shared commit below. "4" and "2" return directly on success, without committing
                // the local order or scheduling a refund. Any other value uses the cloud platform.
                switch (p.Source)
                {
                    case "5":
                        //苏州通停通付调用
                        message = "苏州通停通付";
                        resResult = UnifiedPayNoPsw4Sztttf(p, order);
                        break;
                    case "4":
                        //cmpark无感支付
                        message = "ralleren";
                        resResult = new ResResult();
                        Logger.GetRoot().Info(
                            string.Format("正在从{0}统一无感支付: 【{1},{2}】", message, order.LicensePlate, order.OrderNo));
                        // Parking time is OutDate minus InDate in whole seconds, e.g. 1 h 30 min
                        // gives 5400.
                        TimeSpan parkingTime = order.OutDate - order.InDate;

                        // The entry time is sent as Unix seconds: UTC ticks since the Unix epoch
                        // divided by 10,000,000, so an InDate 100 seconds after the epoch gives
                        // 100. The fee goes in hundredths, 12.50 becoming 1250.
                        RallerenCarPayResponse response = this.CarPay(
                            order.LicensePlate,
                            (order.InDate.ToUniversalTime().Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) /
                            10000000L,
                            Convert.ToInt32(parkingTime.TotalSeconds),
                            Convert.ToInt32(order.Amount * 100));
                        if (response != null)
                        {
                            Logger.GetRoot().Info(
                                $"从{message}统一无感支付获取到的参数：{ObjectFactory.JsonSerialize(response)}");
                            if (response.code == 1 && response.data != null)
                            {
                                // Only code 1 with order_status 1 counts as paid and returns at
                                // once. Code 1 with any other status breaks out without setting
                                // ErrCode or ErrMsg.
                                if (response.data.order_status == 1)
                                {
                                    resResult.ErrCode = 0;
                                    ret.Success = true;
                                    ret.OrderNo = order.OrderNo;
                                    ret.Status = resResult.ErrCode;
                                    ret.Amount = order.Amount;
                                    ret.PayType = order.PayType;
                                    return ret;
                                }
                            }
                            else
                            {
                                // Any code other than 1 is a failure and carries the remote
                                // message.
                                resResult.ErrCode = 1;
                                resResult.ErrMsg = response.message;
                            }
                        }
                        else
                        {
                            resResult.ErrCode = 1;
                        }

                        break;
                    case "3":
                        //szcyy调用
                        message = "zallelin";
                        resResult = new ResResult();
                        Logger.GetRoot().Info(
                            string.Format("正在从{0}统一无感支付：【{1}，{2}】", message, order.LicensePlate, order.OrderNo));

                        PubFactory pub = new PubFactory();
                        ICarService pubCarService = pub.GetService<ICarService>();

                        IxveTraPayRequest request = new IxveTraPayRequest();
                        request.ReqId = order.OrderNo;
                        request.PlateNo = order.LicensePlate;
                        request.OrderNo = order.OrderNo;
                        request.Money = Convert.ToInt32(order.Amount * 100);
                        request.EntryTime = order.InDate.ToString("yyyy-MM-dd HH:mm:ss");

                        TimeSpan zallelinParkingTime = order.OutDate - order.InDate;
                        request.ElapsedTime = Convert.ToInt32(zallelinParkingTime.TotalSeconds);

                        // The plate colour comes from the public car service by CardInId; an empty
                        // or blank value is sent as "蓝".
                        string plateColor = pubCarService.GetPlateColor(order.CardInId);

                        request.PlateColor = string.IsNullOrWhiteSpace(plateColor) ? "蓝" : plateColor;

                        //MD5加密签名原文串
                        request.Key = IxveTraUtil.Md5Encrypt32(string.Format("{0}&{1}",
                            IxveTraUtil.GetAsciiSort(IxveTraUtil.ObjectToMap(request)),
                            IxveTraConfig.AppSercert));

                        // The Key above is computed after every other request field is set,
                        // because it signs the ASCII-sorted field map joined with "&" and
                        // IxveTraConfig.AppSercert. A field changed after signing would no longer
                        // match the signature.
                        string data = ObjectFactory.JsonSerialize(request);
                        string uri = IxveTraConfig.ServerAddress + "/PostPayment";
                        Logger.GetRoot().Info($"szcyy无感支付扣款请求参数：{uri} \r\n DATA:{data}");
                        // Posts the JSON to ServerAddress + "/PostPayment" with a timeout argument
                        // of 10000; an empty or blank reply counts as failure with no message.
                        string returnStr = HttpHelper.CreatePostHttpResponse2(uri, data, 10000);
                        if (!string.IsNullOrWhiteSpace(returnStr))
                        {
                            Logger.GetRoot().Info($"szcyy无感支付扣款返回参数：{returnStr}");
                            IxveTraResponse ixveTraResponse =
                                ObjectFactory.JsonDeserialize<IxveTraResponse>(returnStr);
                            //返回结果  200： 成功;400：失败;注意data > true:扣款成功 false：扣款失败
                            if (ixveTraResponse.Code == 200 && ixveTraResponse.Data == true)
                            {
                                // Success needs Code 200 and Data true together. The local order
                                // is placed in resResult.Data so that the shared commit below can
                                // use it.
                                resResult.ErrCode = 0;
                                resResult.Data = order;
                                ret.OrderNo = order.OrderNo;
                                ret.Status = resResult.ErrCode;
                                ret.Amount = order.Amount;
                                ret.PayType = order.PayType;
                            }
                            else
                            {
                                resResult.ErrCode = 1;
                                resResult.ErrMsg = ixveTraResponse.Message;
                            }
                        }
                        else
                        {
                            resResult.ErrCode = 1;
                        }

                        break;
                    case "2":
                        //kszh扣款
                        message = "lormetec";
                        resResult = new ResResult();
                        Logger.GetRoot().Info(
                            string.Format("正在从{0}统一无感支付: 【{1},{2}】", message, order.LicensePlate, order.OrderNo));
                        TimeSpan lormetecParkingTime = order.OutDate - order.InDate;
                        var lormetecResult = this.UnifiedPayNoPsw(order.LicensePlate, order.OrderNo,
                            Convert.ToInt32(order.Amount * 100), order.InDate.ToString("yyyy-MM-dd HH:mm:ss"),
                            Convert.ToInt32(lormetecParkingTime.TotalSeconds));

                        // The body is parsed as LormetecResResult: resCode "0" is success and
                        // returns at once, and any other code breaks out with resMsg as the error.
                        // A null IRestResponse from the helper makes the Content access throw into
                        // the outer catch.
                        LormetecResResult lormetecResResult =
                            JsonConvert.DeserializeObject<LormetecResResult>(lormetecResult.Content);
                        if (lormetecResResult != null)
                        {
                            Logger.GetRoot().Info(
                                string.Format("从{0}统一无感支付获取到的参数：{1}", message, lormetecResult.Content));
                            if (lormetecResResult.Code != "0")
                            {
                                resResult.ErrCode = 1;
                                resResult.ErrMsg = lormetecResResult.Msg;
                            }
                            else
                            {
                                if (lormetecResResult.Code == "0")
                                {
                                    resResult.ErrCode = 0;
                                    ret.Success = true;
                                    ret.OrderNo = order.OrderNo;
                                    ret.Status = resResult.ErrCode;
                                    ret.Amount = order.Amount;
                                    ret.PayType = order.PayType;
                                    return ret;
                                }
                            }
                        }
                        else
                        {
                            resResult.ErrCode = 1;
                        }

                        break;
                    default:
                        message = "云平台";
                        Logger.GetRoot().Info(
                            string.Format("正在从{0}统一无感支付: 【{1},{2}】", message, order.LicensePlate, order.OrderNo));
                        // On success the cloud returns the paid order in Data, which the shared
                        // path below commits.
                        resResult = catPark.UnifiedPayNoPsw(order);
                        break;
                }

                // Reached by the cloud default, by cases "5" and "3", and by the failure outcomes
                // of "4" and "2".
                ret.OrderNo = order.OrderNo;
                ret.Status = resResult.ErrCode;
                ret.Amount = order.Amount;

                if (resResult.ErrCode == 0)
                {
                    // resResult.Data holds the order to commit: the cloud's returned order, or the
                    // local order itself for cases "5" and "3".
                    order = resResult.Data as OrderModel;
                    order.WorkStationNo = p.WorkStationNo;

                    ret.PayType = order.PayType;

                    try
                    {
                        CommitLocalOrder(order);
                        ret.Success = true;
                    }
                    catch (CenterException ex)
                    {
                        Logger.GetRoot()
                            .Error(
                                string.Format("从{0}统一无感支付时提交本地订单【{1},{2}】失败：{3}", message, order.LicensePlate,
                                    order.OrderNo,
                                    ex.Message));
                        ret.Message = ex.Message;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetRoot()
                            .Error(
                                string.Format("从{0}统一无感支付时提交本地订单【{1},{2}】失败：", message, order.LicensePlate,
                                    order.OrderNo), ex);
                        ret.Message = ex.Message;
                    }
                    finally
                    {
                        // Automatic refund happens only when Source is empty or "0". Every other
                        // Source, including unknown values that used the cloud default, logs a
                        // failed commit without refunding.
                        if (!ret.Success && ReadDbSet.AutoRefund
                                         && (string.IsNullOrEmpty(p.Source) || string.Equals(p.Source, "0"))
                        ) //无感无短信功能时
                        {
                            UpdateNoticeResult(order.AreaID, order.OrderNo, order.PayType,
                                (int)NoticeResult.NotifyFaild);
                            int second = ConfigUtil.AutoRefundTime;

                            Logger.GetRoot().Warn(string.Format("【{0}】等待{1}秒后自动退款。",
                                order.OrderNo, second));
                            order.AutoRefundTime = DateTime.Now.AddSeconds(second);
                            AutoRefundManager.GetManager().Add(order);
                        }
                    }
                }
                else
                {
                    // Failed channel calls leave Success at its initial value and report only the
                    // channel's message.
                    ret.Message = resResult.ErrMsg;
                }

                Logger.GetRoot().Info(string.Format("从{0}统一无感支付的结果【{1},{2}】: {3}", message,
                    order.LicensePlate, order.OrderNo, ret.Success));
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
                Logger.GetRoot().ErrorFormat("从{0}统一无感支付时出现错误:{1}", message, ex);
            }

            return ret;
        }

        /// <summary>
        /// Records the notice result for an order and reports whether a row changed. Zero updated
        /// rows becomes a CenterException that is caught at once, so every failure is only logged
        /// and the method returns false rather than throwing.
        /// </summary>
        public bool UpdateNoticeResult(int areaId, string orderNo, PayType payType,
            int noticeResult)
        {
            bool ret = false;
            ParkFactory pf = new ParkFactory();
            try
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                int result = iOrderService.UpdateNoticeResult(areaId, orderNo, payType, noticeResult);
                if (result <= 0)
                {
                    throw new CenterException(830, "订单不存在");
                }
                else
                {
                    ret = true;
                }
            }
            catch (CenterException ex)
            {
                Logger.GetRoot()
                    .Error(string.Format("更新通知车场缴费结果【车场={0},订单={1},通知结果={2}】时出现错误: {3}", areaId, orderNo,
                        noticeResult, ex.Message));
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("更新通知车场缴费结果【车场={0},订单={1},通知结果={2}】时出现错误。", areaId, orderNo,
                    noticeResult), ex);
            }
            return ret;
        }

        /// <summary>
        /// Turns a temporary calculation into a new stored order and returns it as a CalcResult. It
        /// always takes a fresh number from GetNewOrderNo, whatever the loaded charge already held.
        /// </summary>
        public override CalcResult CreateOrder(long calcId, string wsNo, PayType payType)
        {
            CalcResult ret = new CalcResult();
            ParkFactory pf = new ParkFactory();

            try
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                OrderModel order = GetTempChargeInfo(iOrderService, calcId);
                if (order == null)
                {
                    throw new Exception("未找到计费记录");
                }

                if (!string.IsNullOrEmpty(wsNo))
                {
                    order.WorkStationNo = wsNo;
                }

                // default(PayType) means "keep the stored pay type", so this method cannot set the
                // pay type to the enum's default value.
                if (payType != default(PayType))
                {
                    order.PayType = payType;
                }

                ITollDataService tollDataService = pf.GetService<ITollDataService>();
                // Discount records and unused shopping bills for the card are attached to the
                // result before the order is saved.
                ret.BillDiscounts = tollDataService.GetTollDataListByCardId(order.CardID);
                IShoppingBillService shoppingBillService = pf.GetService<IShoppingBillService>();
                ret.ShoppingBills = GetShoppingBillList(shoppingBillService, order.WorkStationNo, order.CardID);

                order.PayRequestSource = 1;
                order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());
                ResetAmount(order);

                order.OrderNo = iOrderService.GetNewOrderNo();
                iOrderService.InsertOrder(order);

                // CalcID is set first so UpdateTempChargeInfo receives the id of the row being
                // linked to the new order, the same pattern InsertNewOrder uses.
                ret.CalcID = calcId;
                UpdateTempChargeInfo(iOrderService, order, ret);

                // ConvertToResult copies the order back and sets Success=true; SetCalcResult is
                // the last hook, letting a subclass adjust the finished result.
                ConvertToResult(order, ret);

                SetCalcResult(ret);
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Runs stored procedure spReinsertParkInChargeTemp for the given row and returns the
        /// AutoId of the first row it yields. If it yields nothing, the original id is returned and
        /// callers carry on with the old calculation.
        /// </summary>
        public override long CloneTempChargeInfo(long calcId)
        {
            SqlParameter[] sqlParms = new SqlParameter[]
            {
                new SqlParameter("@AutoId", calcId),
            };
            dynamic autoId = Db.Query("spReinsertParkInChargeTemp", sqlParms).FirstOrDefault();
            return autoId != null ? (long)autoId.AutoId : calcId;
        }

        /// <summary>
        /// Finds the calculation behind an existing order, clones it and builds a brand-new order
        /// from the clone. CreateOrder catches its own errors, so its failures come back in its
        /// result rather than through this catch.
        /// </summary>
        public override CalcResult CloneOrder(string orderNo, string wsNo, PayType payType)
        {
            CalcResult ret = new CalcResult();
            ParkFactory pf = new ParkFactory();
            try
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                OrderModel order = GetTempChargeInfo(iOrderService, orderNo);
                if (order == null)
                {
                    throw new Exception("订单号不存在");
                }

                long calcId = CloneTempChargeInfo(order.CalcId);

                ret = CreateOrder(calcId, wsNo, payType);
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Builds an invoicing link from the EInvoiceOpenAddress setting, using the order number,
        /// credential and amount; nothing remote is called.
        /// </summary>
        public override GetEInvoiceOpenQrcodeResult GetEInvoiceOpenQrcode(GetEInvoiceOpenQrcodeParameter p)
        {
            GetEInvoiceOpenQrcodeResult ret = new GetEInvoiceOpenQrcodeResult();
            try
            {
                if (string.IsNullOrEmpty(p.OrderNo))
                {
                    ret.Success = false;
                    ret.Message = "订单号为空";
                    return ret;
                }
                string address = Config.Get("EInvoiceOpenAddress");
                // "&" is used when the address has "?" after its first character, otherwise "?"
                // starts the query. For example, address A?t=1, order N1, credential P1 and amount
                // 5 give A?t=1&no=N1&carno=P1&amount=5. Values are inserted without URL encoding.
                string con = "?";
                if (!string.IsNullOrEmpty(address) && address.IndexOf("?") > 0)
                {
                    con = "&";
                }
                if (!string.IsNullOrEmpty(address))
                {
                    ret.Success = true;
                    ret.OrderNo = p.OrderNo;
                    ret.QRCode = string.Format("{0}{1}no={2}&carno={3}&amount={4}", address ,con, p.OrderNo, p.Credential, p.Amount);
                    return ret;
                }
                else
                {
                    ret.Success = false;
                    ret.Message = "请配置二维码开票地址";
                }
                // Only the unconfigured case reaches this log line, because success returns early.
                Logger.GetRoot().Info("从云平台获取统一收款码: " + ret.Success);
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// 开具电子发票
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket OpenEInvoice(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            // Requests are checked in order: missing data, then required fields, then the order
            // count, then each order, then the total. Every check that fails returns or throws
            // before the cloud is called.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            try
            {
                string[] licensePlates = null;
                string[] amounts = null;
                EInvoiceModel order = new EInvoiceModel();
                order.UserID = 0;
                order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());
                // orderNo and gfmc are required and must be non-empty; the other buyer fields are
                // optional and copied only when present.
                if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "订单号为空");
                }
                order.OrderNos = req.Data["orderNo"].ToString();
                if (req.Data["gfmc"] == null || req.Data["gfmc"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "发票抬头为空");
                }
                order.Gfmc = req.Data["gfmc"].ToString();
                if (req.Data["gfnsrsbh"] != null)
                {
                    order.Gfnsrsbh = req.Data["gfnsrsbh"].ToString();
                }
                if (req.Data["gfdzdh"] != null)
                {
                    order.Gfdzdh = req.Data["gfdzdh"].ToString();
                }
                if (req.Data["gfyhmczh"] != null)
                {
                    order.Gfyhmczh = req.Data["gfyhmczh"].ToString();
                }
                if (req.Data["email"] != null)
                {
                    order.Email = req.Data["email"].ToString();
                }
                if (req.Data["mobile"] != null)
                {
                    order.Phone = req.Data["mobile"].ToString();
                }
                // licensePlate and amount are comma lists matched to the order numbers by
                // position. A shorter or missing list leaves the remaining orders with their own
                // plate or amount.
                if (req.Data["licensePlate"] != null)
                {
                    licensePlates = req.Data["licensePlate"].ToString().Split(new char[] { ',' });
                }
                if (req.Data["amount"] != null)
                {
                    amounts = req.Data["amount"].ToString().Split(new char[] { ',' });
                }


                string[] orderNos = order.OrderNos.Split(new char[] { ',' });

                order.GoodsList = new EInvoiceGoodsModel[orderNos.Length];
                ParkFactory pf = new ParkFactory();
                IOrderService iOrderService = pf.GetService<IOrderService>();
                ISysInfoSetService pubParkService = pf.GetService<ISysInfoSetService>();
                int i = 0;
                ParkParamModel parkParam = pubParkService.GetParkParam();
                // The count limit is checked before any order lookup; for example, three order
                // numbers with MaxOrderQtyInEveryEInvoince 2 are rejected at once.
                if (orderNos.Length > parkParam.MaxOrderQtyInEveryEInvoince)
                {
                    return new ResJsonPacket(false, 500, "订单数量超出限制");
                }
                foreach (string no in orderNos)
                {
                    OrderInvoiceInfo orderInfo = GetOrderInvoiceInfo(iOrderService, order.AreaID, no);
                    if (orderInfo != null)
                    {
                        // Each order must be paid and have EInvoiceStatus 0, otherwise the whole
                        // request fails, naming the first order that breaks the rule.
                        if (orderInfo.Status != OrderStatus.Payed)
                        {
                            throw new Exception(string.Format("【{0}】订单状态为{1}，无法再开票", no, OrderService.GetOrderStatusName(orderInfo.Status)));
                        }
                        if (orderInfo.EInvoiceStatus != 0)
                        {
                            throw new Exception(string.Format("【{0}】订单状态为{1}，无法再开票", no, orderInfo.EInvoiceStatusName));
                        }
                        // With InvoiceOnlyForCurrentMonth set, both the month and the year of
                        // TradeTime must equal the current ones.
                        if (parkParam.InvoiceOnlyForCurrentMonth && !(orderInfo.TradeTime.Month == DateTime.Now.Month && orderInfo.TradeTime.Year == DateTime.Now.Year))
                        {
                            throw new Exception("只能开具当月的电子发票");
                        }
                        // An EinvoiceExpirationData of 0 or less means no deadline. Otherwise
                        // TradeTime plus that many days must not be earlier than now, so 30 allows
                        // invoicing up to exactly 30 days after the trade.
                        if (!(parkParam.EinvoiceExpirationData <= 0 || orderInfo.TradeTime.AddDays(parkParam.EinvoiceExpirationData).CompareTo(DateTime.Now) >= 0))
                        {
                            throw new Exception("电子发票超过开票的有效期，不能开票");
                        }
                        EInvoiceGoodsModel good = new EInvoiceGoodsModel();
                        if (licensePlates != null && licensePlates.Length > i)
                        {
                            good.Model = licensePlates[i];
                        }
                        else
                        {
                            good.Model = orderInfo.LicensePlate;
                        }

                        if (amounts != null && amounts.Length > i)
                        {
                            // A supplied amount must lie between 0 and the order's amount, so part
                            // of an order can be invoiced but never more. Convert.ToDecimal throws
                            // on non-numeric text, which ends in the catch below.
                            good.Amount = Convert.ToDecimal(amounts[i]);
                            if (good.Amount < 0 || good.Amount > orderInfo.Amount)
                            {
                                throw new Exception(string.Format("【{0}】开票金额超出订单金额", no));
                            }
                        }
                        else
                        {
                            good.Amount = orderInfo.Amount;
                        }
                        
                        good.InDate = orderInfo.InDate;
                        good.OutDate = orderInfo.OutDate;
                        good.OrderNo = no;
                        // Item amounts add up into order.Amount. For example, a supplied 5 for the
                        // first order plus a second order of 12 with no supplied amount gives 17,
                        // which is then checked against the limit.
                        order.Amount += good.Amount;
                        order.GoodsList[i] = good;
                    }
                    else
                    {
                        throw new Exception(string.Format("【{0}】订单不存在", no));
                    }

                    i++;

                }
                // A MaxEInvoinceOpenAmount of 0 or less disables the total check.
                if (parkParam.MaxEInvoinceOpenAmount > 0)
                {
                    if (order.Amount > (decimal)parkParam.MaxEInvoinceOpenAmount)
                    {
                        return new ResJsonPacket(false, 500, "开票金额超出限制");
                    }
                }
                
                // NoticeResult and NoticeTime are set on the request model; the model returned by
                // the cloud replaces it on success or on error 513.
                order.NoticeResult = (int)NoticeResult.NotifyEInvoiceResult;
                order.NoticeTime = DateTime.Now;
                Logger.GetRoot().Info(string.Format("正在开具电子发票【areaId={0},OrderNos={1},购方名称={2}】...", order.AreaID, order.OrderNos, order.Gfmc));
                CAToneParkWebService catPark = WSProxyFactory.GetCAToneParkWebService();
                ResResult resResult = catPark.OpenEInvoice(order);
                if (resResult.ErrCode == 0)
                {
                    // On success the returned model is stored with the factory's SystemType, and
                    // its id, code, number, URL and status go back in Data with code 200.
                    order = resResult.Data as EInvoiceModel;
                    Logger.GetRoot().Info(string.Format("开具电子发票【areaId={0},OrderNos={1},购方名称={2}】成功: {3},{4}", order.AreaID, order.OrderNos, order.Gfmc, order.EInvoiceCode, order.EInvoiceNumber));
                    IInvoiceService iInvoiceService = pf.GetService<IInvoiceService>();
                    iInvoiceService.SystemType = pf.SystemType;
                    iInvoiceService.AddEInvoice(order);
                    res.Data = new JObject();
                    res.Data["einvoiceID"] = order.EInvoiceID.ToString();
                    res.Data["einvoiceCode"] = order.EInvoiceCode;
                    res.Data["einvoiceNumber"] = order.EInvoiceNumber;
                    res.Data["url"] = order.URL;
                    res.Data["status"] = order.Status.ToString();
                    res.Code = 200;
                    res.Status = true;
                }
                else if(resResult.ErrCode == 513)
                {
                    // Error 513 is logged as a timeout. The returned model is still stored, and
                    // the caller gets code 300 with Status false.
                    order = resResult.Data as EInvoiceModel;
                    Logger.GetRoot().Error(string.Format("开具电子发票【areaId={0},OrderNos={1},购方名称={2}】超时: {3}", order.AreaID, order.OrderNos, order.Gfmc, resResult.ErrMsg));
                    IInvoiceService iInvoiceService = pf.GetService<IInvoiceService>();
                    iInvoiceService.AddEInvoice(order);
                    res.Code = 300;
                    res.Status = false;
                    res.Message = resResult.ErrMsg;
                }
                else
                {
                    // Any other error code stores nothing and maps to 500 with the cloud's
                    // message.
                    Logger.GetRoot().Error(string.Format("开具电子发票【areaId={0},OrderNos={1},购方名称={2}】失败: {3}", order.AreaID, order.OrderNos, order.Gfmc, resResult.ErrMsg));
                    res.Code = 500;
                    res.Status = false;
                    res.Message = resResult.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("开具电子发票时出现错误", ex);
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }

        /// <summary>
        /// 开具电子发票结果通知
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket NoticeEInvoiceOpenResult(JsonPacket req)
        {
            // Stores an invoice the caller reports as already issued, after checking the orders
            // and checking that its code and number are new. Unlike OpenEInvoice, it calls nothing
            // remote and skips the payment-status, month, deadline and amount checks.
            ResJsonPacket res = new ResJsonPacket();
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            try
            {
                string[] licensePlates = null;
                string[] amounts = null;
                EInvoiceModel order = new EInvoiceModel();
                order.UserID = 0;
                order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());
                // Defaults the request may override: status Successful, PlatformType -1 and
                // TaxType 1. The create and update times default to now.
                order.Status = (int)EInvoiceStatus.Successful;
                order.PlatformType = -1;
                order.TaxType = 1;
                if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "订单号为空");
                }
                order.OrderNos = req.Data["orderNo"].ToString();
                if (req.Data["gfmc"] == null || req.Data["gfmc"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "发票抬头为空");
                }
                order.Gfmc = req.Data["gfmc"].ToString();
                if (req.Data["gfnsrsbh"] != null)
                {
                    order.Gfnsrsbh = req.Data["gfnsrsbh"].ToString();
                }
                if (req.Data["gfdzdh"] != null)
                {
                    order.Gfdzdh = req.Data["gfdzdh"].ToString();
                }
                if (req.Data["gfyhmczh"] != null)
                {
                    order.Gfyhmczh = req.Data["gfyhmczh"].ToString();
                }
                if (req.Data["email"] != null)
                {
                    order.Email = req.Data["email"].ToString();
                }
                if (req.Data["mobile"] != null)
                {
                    order.Phone = req.Data["mobile"].ToString();
                }
                if (req.Data["licensePlate"] != null)
                {
                    licensePlates = req.Data["licensePlate"].ToString().Split(new char[] { ',' });
                }
                if (req.Data["amount"] != null)
                {
                    amounts = req.Data["amount"].ToString().Split(new char[] { ',' });
                }
                if (req.Data["remark"] != null)
                {
                    order.Remark = req.Data["remark"].ToString();
                }
                // createTime must match yyyy-MM-dd HH:mm:ss.fff exactly under the invariant
                // culture, milliseconds included; any other form is rejected as an illegal time.
                DateTime createTime = DateTime.Now;
                if (req.Data["createTime"] != null && req.Data["createTime"].ToString() != "")
                {
                    if(!DateTime.TryParseExact(req.Data["createTime"].ToString(), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out createTime))
                    {
                        return new ResJsonPacket(false, 500, "非法的开票时间");
                    }
                }
                order.CreateTime = createTime;
                order.UpdateTime = createTime;
                // einvoiceCode and einvoiceNumber are required because the pair is the key for the
                // duplicate check further down.
                if (req.Data["einvoiceCode"] == null || req.Data["einvoiceCode"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "发票代码为空");
                }
                order.EInvoiceCode = req.Data["einvoiceCode"].ToString();
                if (req.Data["einvoiceNumber"] == null || req.Data["einvoiceNumber"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "发票号码为空");
                }
                order.EInvoiceNumber = req.Data["einvoiceNumber"].ToString();
                if (req.Data["url"] != null)
                {
                    order.URL = req.Data["url"].ToString();
                }
                if (req.Data["platformType"] != null)
                {
                    // platformType, taxType and taxDiskType use int.Parse, so non-numeric text
                    // throws and is returned as 500 by the catch.
                    order.PlatformType = int.Parse(req.Data["platformType"].ToString());
                }
                if (req.Data["account"] != null)
                {
                    order.Account = req.Data["account"].ToString();
                }
                if (req.Data["xfnsrsbh"] != null)
                {
                    order.Xfnsrsbh = req.Data["xfnsrsbh"].ToString();
                }
                if (req.Data["xfmc"] != null)
                {
                    order.Xfmc = req.Data["xfmc"].ToString();
                }
                if (req.Data["einvoiceType"] != null)
                {
                    order.EInvoiceType = req.Data["einvoiceType"].ToString();
                }
                if (req.Data["taxType"] != null)
                {
                    order.TaxType = int.Parse(req.Data["taxType"].ToString());
                }
                if (req.Data["taxDiskType"] != null)
                {
                    order.TaxDiskType = int.Parse(req.Data["taxDiskType"].ToString());
                }

                string[] orderNos = order.OrderNos.Split(new char[] { ',' });

                order.GoodsList = new EInvoiceGoodsModel[orderNos.Length];

                ParkFactory pf = new ParkFactory();
                IOrderService iOrderService = pf.GetService<IOrderService>();

                int i = 0;
                foreach (string no in orderNos)
                {
                    OrderInvoiceInfo orderInfo = GetOrderInvoiceInfo(iOrderService, order.AreaID, no);
                    if (orderInfo != null)
                    {
                        // An order already at EInvoiceStatus Successful stops the request with
                        // 520, and a missing order stops it with 530. Amounts are taken as given,
                        // without OpenEInvoice's range check.
                        if (orderInfo.EInvoiceStatus == (int)EInvoiceStatus.Successful)
                        {
                            return new ResJsonPacket(false, 520, string.Format("【{0}】订单{1}，不需要再更新", no, orderInfo.EInvoiceStatusName));
                        }
                        EInvoiceGoodsModel good = new EInvoiceGoodsModel();
                        if (licensePlates != null && licensePlates.Length > i)
                        {
                            good.Model = licensePlates[i];
                        }
                        else
                        {
                            good.Model = orderInfo.LicensePlate;
                        }
                        if (amounts != null && amounts.Length > i)
                        {
                            good.Amount = Convert.ToDecimal(amounts[i]);
                        }
                        else
                        {
                            good.Amount = orderInfo.Amount;
                        }
                        order.Amount += good.Amount;
                        order.GoodsList[i] = good;
                    }
                    else
                    {
                        return new ResJsonPacket(false, 530, string.Format("【{0}】订单不存在", no));
                    }
                    i++;
                }
                IInvoiceService iInvoiceService = pf.GetService<IInvoiceService>();
                // The code and number pair must not exist yet: a lookup error returns 500 and an
                // existing record returns 510, so a repeated notice is not stored twice.
                ResResult resultData = iInvoiceService.GetEInvoice(order.EInvoiceCode, order.EInvoiceNumber);
                if (resultData.ErrCode != 0)
                {
                    return new ResJsonPacket(false, 500, resultData.ErrMsg);
                }
                if (resultData.Data != null)
                {
                    return new ResJsonPacket(false, 510, "电子发票已经存在");
                }
                Logger.GetRoot().Info(string.Format("正在通知车场电子发票开票结果【订单={0},购方名称={1},发票代码={2},发票号码={3}】...", order.OrderNos, order.Gfmc, order.EInvoiceCode, order.EInvoiceNumber));
                
                iInvoiceService.SystemType = pf.SystemType;
                iInvoiceService.AddEInvoice(order);
                res.Data = new JObject();
                res.Data["einvoiceID"] = order.EInvoiceID.ToString();
                res.Code = 200;
                res.Status = true;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("通知车场电子发票开票结果时出现错误", ex);
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }

        /// <summary>
        /// 检查开票结果
        /// </summary>
        /// <returns></returns>
        public override int CheckEInvoiceOpenResult(string orderNo)
        {
            int status = 0;
            int areaId = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());
            ParkFactory pf = new ParkFactory();
            IOrderService iOrderService = pf.GetService<IOrderService>();
            OrderInvoiceInfo orderInfo = GetOrderInvoiceInfo(iOrderService, areaId, orderNo);
            if (orderInfo != null)
            {
                if (orderInfo.Status != OrderStatus.Payed)
                {
                    status = 5;
                }
                else
                {
                    status = orderInfo.EInvoiceStatus;
                }
            }
            else
            {
                status = 4;
            }
            return status;
        }

        /// <summary>
        /// Commits the order locally first. Only after that, and only for PayRequestSource 1, is
        /// the charge reported to the cloud platform. A cloud rejection or exception is just logged
        /// and Success stays true; a local failure sets Success false and skips the cloud report.
        /// </summary>
        public override CommitResult Commit(OrderModel payOrder, string sign = null, string inTime = null)
        {
            CommitResult ret = new CommitResult();
            try
            {
                CommitLocalOrder(payOrder);

                if (payOrder.PayRequestSource == 1)
                {
                    try
                    {
                        CAToneParkWebService catPark = WSProxyFactory.GetCAToneParkWebService();
                        ResResult resResult = catPark.SubmitParkChargeInfo(
                            Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString()),
                            payOrder.PayType,
                            payOrder.OrderNo,
                            (double)payOrder.Receivable,
                            (double)payOrder.Amount,
                            sign,
                            inTime,
                            payOrder.ChargeStartTime,
                            payOrder.OutDate,
                            payOrder.TradeNo,
                            payOrder.TradeTime);
                        if (resResult.ErrCode == 0)
                        {
                            Logger.GetRoot().Info(string.Format("向云平台提交订单成功: {0}:{1}", payOrder.TradeNo,
                                payOrder.OrderNo));
                        }
                        else
                        {
                            Logger.GetRoot().Warn(string.Format("向云平台提交订单失败: {0}:{1}", payOrder.TradeNo,
                                    payOrder.OrderNo),
                                new Exception(resResult.ErrMsg));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetRoot().Warn(string.Format("向云平台提交订单失败: {0}:{1}", payOrder.TradeNo,
                                payOrder.OrderNo),
                            ex);
                    }
                }

                ret.Success = true;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
                Logger.GetRoot().Warn(string.Format("提交本地订单失败: {0}:{1}", payOrder.TradeNo,
                        payOrder.OrderNo),
                    ex);
            }
            return ret;
        }

        /// <summary>
        /// Finds the entry record for a credential and turns it into an IOContext. CredentialType 1
        /// searches by plate and 2 by card number. With isCommit the subclass's temp charge table
        /// is searched instead of the live entry table. No match throws CenterException 700; any
        /// other credential type throws NotSupportedException.
        /// </summary>
        protected override IOContext BuildIOContext(Parameter p, bool isCommit)
        {
            dynamic obj;
            switch (p.CredentialType)
            {
                case 1:
                    if (!isCommit)
                    {
                        obj = GetIOContextByLicensePlate(p.Credential);
                    }
                    else
                    {
                        obj = GetIoChargetempByLicensePlate(p.Credential);
                    }
                    break;
                case 2:
                    if (!isCommit)
                    {
                        obj = GetIOContextByNumNo(p.Credential);
                    }
                    else
                    {
                        obj = GetIoChargetempByNumNo(p.Credential);
                    }
                    break;
                default:
                    throw new NotSupportedException("不支持的缴费凭证类型");
            }

            if (obj == null)
                throw new CenterException(700, "未找到入场记录");

            IOContext ioContext = new IOContext
            {
                CardInId = obj.CardInId,
                Position = obj.AreaNo,
                OriginInTime = obj.InDateTime,
                LicensePlate = obj.LicensePlate,
                CalcEndTime = obj.CalcEndTime,
                CardId = obj.CardID,
                CardNo = obj.CardNo,
                NumNo = obj.NumNo,
                CardMaterial = obj.CardMaterial,
                PayType = p.PayType,
                OperID = p.OperID
            };

            // Default controller address by pay type. The two micro-pay types and the default case
            // get -3, and the listed counter and code payments get -1. CloudPay is also renamed to
            // Auto with -3.
            switch (ioContext.PayType)
            {
                case PayType.AlipayMicroPay:
                    ioContext.CtrlAddr = -3;
                    break;
                case PayType.WxMicroPay:
                    ioContext.CtrlAddr = -3;
                    break;
                case PayType.Cash:
                case PayType.WxPay:
                case PayType.ECard:
                case PayType.ZeroAccount:
                case PayType.UnifiedOrder:
                case PayType.WxQrcode:
                    ioContext.CtrlAddr = -1;
                    break;
                case PayType.CloudPay:
                case PayType.Auto:
                    ioContext.PayType = PayType.Auto;
                    ioContext.CtrlAddr = -3;
                    break;
                default:
                    ioContext.CtrlAddr = -3;
                    break;
            }

            // 控制机地址
            if (p.CtrlAddr != 0)
            {
                // A non-zero CtrlAddr from the caller always wins over the pay-type default.
                ioContext.CtrlAddr = p.CtrlAddr;
            }

            // The chosen address is written back to the parameter, so the caller sees what was
            // used; for example, PayType Cash with CtrlAddr 0 leaves p.CtrlAddr at -1.
            p.CtrlAddr = ioContext.CtrlAddr;
            // 时限卡服务卡特殊处理
            if (Convert.ToInt32(obj.ParkCardTypeID) == 20)
            {
                // Type 20 takes its car type from StoredLtdCarTypeID. Both columns come back as 0
                // through ISNULL when no Park_CardInfo row exists, so the conversion does not
                // fail.
                ioContext.CarType = Convert.ToInt32(obj.StoredLtdCarTypeID);
            }
            return ioContext;
        }

        /// <summary>
        /// Rebuilds an IOContext for an existing order from the live entry table. VoucherType 1
        /// searches by plate, and every other voucher type searches by BarCode as card number. The
        /// controller address is the order's SourceFlag, and CardInId is not filled.
        /// </summary>
        protected override IOContext BuildIOContext(OrderModel payOrder)
        {
            dynamic obj;

            switch (payOrder.VoucherType)
            {
                case 1:
                    obj = GetIOContextByLicensePlate(payOrder.LicensePlate);
                    break;
                default:
                    obj = GetIOContextByNumNo(payOrder.BarCode);
                    break;
            }

            if (obj == null)
            {
                throw new CenterException(700, "未找到入场记录");
            }

            IOContext ioContext = new IOContext
            {
                Position = obj.AreaNo,
                OriginInTime = obj.InDateTime,
                LicensePlate = obj.LicensePlate,
                CalcEndTime = obj.CalcEndTime,
                CardId = obj.CardID,
                CardNo = obj.CardNo,
                NumNo = obj.NumNo,
                CardMaterial = obj.CardMaterial,
                PayType = payOrder.PayType,
                CtrlAddr = payOrder.SourceFlag,
                OperID = payOrder.OperID
            };
            return ioContext;
        }

        /// <summary>
        /// When AppSettings WorkMode is "1", a positive amount is replaced by
        /// ConfigUtil.TestAmount, while zero or negative amounts stay. Any error reading settings
        /// is swallowed and leaves the amount as it was.
        /// </summary>
        protected void ResetAmount(CalcResult calcResult)
        {
            try
            {
                string workMode = System.Configuration.ConfigurationManager.AppSettings["WorkMode"];
                if (calcResult.Amount > 0 && workMode == "1")
                {
                    calcResult.Amount = ConfigUtil.TestAmount;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same rule as the CalcResult overload, applied to an order before it is stored or sent
        /// for payment.
        /// </summary>
        protected void ResetAmount(OrderModel order)
        {
            try
            {
                string workMode = System.Configuration.ConfigurationManager.AppSettings["WorkMode"];
                if (order.Amount > 0 && workMode == "1")
                {
                    order.Amount = ConfigUtil.TestAmount;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Always attaches discounts and unused shopping bills to the result, but creates and
        /// stores an order only when Aeceivable is above zero; for a free stay it returns null. A
        /// created order gets a new number and is linked to the temp calculation.
        /// </summary>
        protected OrderModel CreateOrder(CalcParameter reqParams, CalcResult calcResult)
        {
            OrderModel order = null;
            ParkFactory pf = new ParkFactory();

            ITollDataService tollDataService = pf.GetService<ITollDataService>();
            calcResult.BillDiscounts = tollDataService.GetTollDataListByCardId(calcResult.CardId);
            IShoppingBillService shoppingBillService = pf.GetService<IShoppingBillService>();
            calcResult.ShoppingBills = GetShoppingBillList(shoppingBillService, reqParams.WSNo, calcResult.CardId);

            if (order == null && calcResult.Aeceivable > 0)
            {
                order = ConvertToOrder(reqParams, calcResult);
                IOrderService iOrderService = pf.GetService<IOrderService>();
                order.OrderNo = iOrderService.GetNewOrderNo();
                iOrderService.InsertOrder(order);
                UpdateTempChargeInfo(iOrderService, order, calcResult);
            }

            return order;
        }

        /// <summary>
        /// Virtual lookup of unused shopping bills for a card at a workstation; subclasses can
        /// change which bills count as available.
        /// </summary>
        protected virtual List<ShoppingBillModel> GetShoppingBillList(IShoppingBillService shoppingBillService,
            string workStationNo, string cardId)
        {
            return shoppingBillService.GetUnusedShoppingBillListByCardId(workStationNo, cardId);
        }

        /// <summary>
        /// Overload keyed by order number instead of card and workstation; also virtual.
        /// </summary>
        protected virtual List<ShoppingBillModel> GetShoppingBillList(IShoppingBillService shoppingBillService, string orderNo)
        {
            return shoppingBillService.GetShoppingBillListWithoutLPByOrderNo(orderNo);
        }

        /// <summary>
        /// Copies a fresh calculation into an existing order and saves it. ChargeStartTime is
        /// CalcEndTime minus ParkTimeSpan, so an end of 10:30 with a 2 h span gives 08:30.
        /// InsertOrder is called with the order's existing number, and the temp row is then linked
        /// again.
        /// </summary>
        protected void UpdateOrder(OrderModel payOrder, CalcResult calcResult)
        {
            payOrder.Receivable = calcResult.Aeceivable;
            payOrder.ScoreMoney = calcResult.ScoreMoney;
            payOrder.ShoppingMoney = calcResult.ShoppingMoney;
            payOrder.DiscountMoney = calcResult.DiscountMoney;
            payOrder.Amount = calcResult.Amount;
            payOrder.OutDate = calcResult.CalcEndTime;
            payOrder.ChargeStartTime = calcResult.CalcEndTime - calcResult.ParkTimeSpan;

            ParkFactory pf = new ParkFactory();
            IOrderService iOrderService = pf.GetService<IOrderService>();
            iOrderService.InsertOrder(payOrder);
            UpdateTempChargeInfo(iOrderService, payOrder, calcResult);

            Logger.GetRoot().Debug(string.Format("recalc--res:OrderNo={0}, Aeceivable={1}, Amount={2}", payOrder.OrderNo,
                payOrder.Receivable, payOrder.Amount));
        }

        /// <summary>
        /// Empty hook run at the end of CreateOrder(calcId, ...), after the result is filled.
        /// </summary>
        protected virtual void SetCalcResult(CalcResult calcResult)
        {

        }

        /// <summary>
        /// Before a calculation, deletes the card's stored toll discount data unless
        /// ParkFactory.KeepTollData is set. The factory is built on this instance's context.
        /// </summary>
        protected virtual void BeforeCalc(CalcParameter p, IOContext context)
        {
            ParkFactory pf = new ParkFactory(Db);
            ITollDataService tollDataService = pf.GetService<ITollDataService>();
            if (!ParkFactory.KeepTollData)
            {
                tollDataService.DeleteTollDataByCardId(context.CardId);
            }
        }

        /// <summary>
        /// Empty hook; the base does nothing before a commit.
        /// </summary>
        protected virtual void BeforeCommit(CommitParameter p, IOContext context)
        {

        }

        /// <summary>
        /// Builds a WaitPay order from a calculation, with SourceFlag taken from the request's
        /// CtrlAddr. CredentialType 1 gives voucher 1 and material 4, with the plate in both
        /// BarCode and LicensePlate. Type 2 gives voucher 4 and material 1 with the card number.
        /// Anything else gives voucher 0 and material 7.
        /// </summary>
        private OrderModel ConvertToOrder(CalcParameter reqParams, CalcResult calcResult)
        {
            OrderModel order = new OrderModel();
            order.CardInId = calcResult.CardInId;
            order.Receivable = calcResult.Aeceivable;
            order.ScoreMoney = calcResult.ScoreMoney;
            order.ShoppingMoney = calcResult.ShoppingMoney;
            order.DiscountMoney = calcResult.DiscountMoney;
            order.Amount = calcResult.Amount;
            order.Status = OrderStatus.WaitPay;
            order.InDate = calcResult.InTime;
            order.OutDate = calcResult.CalcEndTime;
            order.ChargeStartTime = calcResult.CalcStartTime;
            order.ChargeSeqNo = calcResult.ChargeSeqNo;

            switch (reqParams.CredentialType)
            {
                case 1:
                    order.VoucherType = 1;
                    order.BarCode = calcResult.CarNo;
                    order.LicensePlate = calcResult.CarNo;
                    order.CardMaterial = 4;
                    break;
                case 2:
                    order.BarCode = calcResult.NumNo;
                    order.VoucherType = 4;
                    order.CardMaterial = 1;
                    break;
                default:
                    order.BarCode = calcResult.NumNo;
                    order.VoucherType = 0;
                    order.CardMaterial = 7;
                    break;
            }
            order.CardID = calcResult.CardId;
            order.CardNo = calcResult.CardNo;
            order.PayType = reqParams.PayType;
            order.SourceFlag = reqParams.CtrlAddr;
            order.WorkStationNo = reqParams.WSNo;
            order.OperID = reqParams.OperID;
            order.CarType = reqParams.CarType;
            return order;
        }

        /// <summary>
        /// Reverses ConvertToOrder's mapping and always sets Success to true. Voucher 1 becomes
        /// credential 1, with the bar code as both NumNo and CarNo. Voucher 4 becomes credential 2,
        /// and any other voucher credential 3, so credential 3 survives a round trip through
        /// voucher 0.
        /// </summary>
        private void ConvertToResult(OrderModel order, CalcResult calcResult)
        {
            calcResult.CardInId = order.CardInId;
            calcResult.Aeceivable = order.Receivable;
            calcResult.ScoreMoney = order.ScoreMoney;
            calcResult.ShoppingMoney = order.ShoppingMoney;
            calcResult.DiscountMoney = order.DiscountMoney;
            calcResult.Amount = order.Amount;
            calcResult.InTime = order.InDate;
            calcResult.CalcEndTime = order.OutDate;
            calcResult.CalcStartTime = order.ChargeStartTime;
            calcResult.ChargeSeqNo = order.ChargeSeqNo;

            switch (order.VoucherType)
            {
                case 1:
                    calcResult.NumNo = order.BarCode;
                    calcResult.CarNo = order.BarCode;
                    calcResult.CredentialType = 1;
                    break;
                case 4:
                    calcResult.NumNo = order.BarCode;
                    calcResult.CredentialType = 2;
                    break;
                default:
                    calcResult.NumNo = order.BarCode;
                    calcResult.CredentialType = 3;
                    break;
            }
            calcResult.CardId = order.CardID;
            calcResult.CardNo = order.CardNo;
            calcResult.OrderNo = order.OrderNo;
            calcResult.WSNo = order.WorkStationNo;
            calcResult.Success = true;
        }

        /// <summary>
        /// 通过车牌号获取入场记录
        /// </summary>
        private dynamic GetIOContextByLicensePlate(string licensePlate)
        {
            // Single quotes are doubled before the plate goes into the SQL literal. More than one
            // live entry with this plate throws; no match returns null.
            string sql = string.Format(SQL_TEMPLATE_QUERY_IOCONTEXT,
                string.Format("A.LicensePlate='{0}'", licensePlate.Replace("'", "''")));
            var data = _db.Query(sql);
            if (data != null && data.Count() > 1)
                throw new Exception("场内车车牌号重复");
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Searches the subclass's temp charge table, whose CardId column holds the plate and is
        /// returned as LicensePlate. TOP 1 with the newest InDateTime first yields the latest
        /// calculation.
        /// </summary>
        private dynamic GetIoChargetempByLicensePlate(string licensePlate)
        {
            string sql = string.Format(SQL_INCHARGETEMP_QUERY, ChargeTempTable,
                string.Format("A.CardId='{0}' ORDER BY InDateTime DESC",
                    licensePlate.Replace("'", "''")));
            var data = _db.Query(sql);
            if (data != null && data.Count() > 1)
                throw new Exception("场内车车牌号重复");
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Matches card numbers ending with the given text through LIKE '%…'; for example, 123
        /// matches both 00123 and 9123. More than one match throws, so a suffix shared by two cars
        /// in the park fails.
        /// </summary>
        private dynamic GetIOContextByNumNo(string numNo)
        {
            string sql = string.Format(SQL_TEMPLATE_QUERY_IOCONTEXT,
                string.Format("B.NumNo LIKE '%{0}'", numNo.Replace("'", "''")));
            var data = _db.Query(sql);
            if (data != null && data.Count() > 1)
                throw new Exception("场内车卡号重复");
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Suffix match as in GetIOContextByNumNo, but on the temp charge table with the newest row
        /// only.
        /// </summary>
        private dynamic GetIoChargetempByNumNo(string numNo)
        {
            string sql = string.Format(SQL_INCHARGETEMP_QUERY, ChargeTempTable,
                string.Format("B.NumNo LIKE '%{0}' ORDER BY InDateTime DESC",
                    numNo.Replace("'", "''")));
            var data = _db.Query(sql);
            if (data != null && data.Count() > 1)
                throw new Exception("场内车卡号重复");
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Drops the sub-second part, e.g. 10:15:30.750 becomes 10:15:30; the result's DateTimeKind
        /// is Unspecified whatever the input kind was.
        /// </summary>
        protected DateTime DeMiSecond(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// Maps calculation status codes to display text; a code without a case, such as 1, returns
        /// an empty string.
        /// </summary>
        protected virtual string ParseCalcStatus(int status)
        {
            switch (status)
            {
                case 0:
                    return "正常计费返回";
                case 2:
                    return "车道地址没有对应控制器信息存在";
                case 3:
                    return "出口车道如果免费";
                case 4:
                    return "月卡，没有进必停区域";
                case 5:
                    return "月卡有效期内";
                case 6:
                    return "月卡过期，但在延期时间内";
                case 7:
                    return "免费停车时长内";
                case 8:
                    return "收过费（有车牌识别或手工输车牌），如果收过费不重新收费";
                case 9:
                    return "收过费且在免费离场时间内";
                case 10:
                    return "没找到入场记录";
                case 11:
                    return "控制机地址重复";
                case 12:
                    return "收费为0";
                case 13:
                    return "入场时间非法";
                case 14:
                    return "入场时间大于当前时间";
                case 15:
                    return "进入费用全免区";
                case 16:
                    return "时限卡免费离场时间内（不收费)";
                case 17:
                    return "月卡过期，且不按临时卡计费";
                case 200:
                    return "卡正在处理,未取消";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Empty hook; the base leaves shopping money as calculated.
        /// </summary>
        protected virtual void ResetShoppingMoney(IShoppingBillService shoppingBillService, CalcResult calcResult)
        {

        }

        /// <summary>
        /// Commits a paid order to the local park system. It builds a CommitParameter from the
        /// order, runs the base Commit, and then marks the order submitted through the order
        /// service if it has a number. Every failure is thrown; the payment methods catch it and
        /// decide on automatic refunds.
        /// </summary>
        private void CommitLocalOrder(OrderModel payOrder)
        {
            Logger.GetRoot().Info(string.Format("正在提交本地订单: {0}", payOrder.OrderNo));
            ParkFactory pf = new ParkFactory();
            CommitParameter commitParameter = new CommitParameter();
            commitParameter.Credential = payOrder.BarCode;
            // VoucherType 1 commits as a plate credential and every other voucher as a card
            // number; BarCode fills the credential, NumNo and CarNo alike.
            commitParameter.CredentialType = payOrder.VoucherType == 1 ? 1 : 2;
            commitParameter.CalcEndTime = payOrder.OutDate;
            commitParameter.NumNo = payOrder.BarCode;
            commitParameter.CarNo = payOrder.BarCode;
            commitParameter.InTime = payOrder.InDate;
            commitParameter.Aeceivable = payOrder.Receivable;
            commitParameter.SourceFlag = payOrder.SourceFlag;
            commitParameter.PayAmount = payOrder.Amount;
            commitParameter.PayType = payOrder.PayType;
            commitParameter.OrderNo = payOrder.OrderNo;
            // An empty TradeTime is set to now here, so SubmitOrder always receives a trade time.
            if (DateUtil.IsEmpty(payOrder.TradeTime))
            {
                payOrder.TradeTime = DateTime.Now;
            }

            CommitResult commitResult = Commit(commitParameter);
            if (!commitResult.Success)
            {
                throw new Exception(commitResult.Message);
            }

            if (!string.IsNullOrEmpty(commitParameter.OrderNo))
            {
                IOrderService iOrderService = pf.GetService<IOrderService>();
                int result = iOrderService.SubmitOrder(commitParameter.PayType, commitParameter.OrderNo,
                    (double)payOrder.Receivable, (double)payOrder.Amount, null, commitParameter.CalcEndTime,
                    payOrder.TradeNo, payOrder.TradeTime, commitResult.PayDateTime);
                // A result of 0 means no order row was updated; the exception makes the caller
                // treat the payment as not committed.
                if (result == 0)
                {
                    Logger.GetRoot().Error("订单不存在");
                    throw new Exception("订单不存在");
                }
            }
        }

        /// <summary>
        /// Live-entry query over Park_InData joined with card, area and park-card info, with {0}
        /// taking the WHERE condition. Without a Pub_CardInfo row, the entry's CardNo serves as
        /// both NumNo and CardID. CalcEndTime is the database server's current time.
        /// </summary>
        private static readonly string SQL_TEMPLATE_QUERY_IOCONTEXT = "select A.CardNo,A.CardInId\r\n                ,A.CardMaterial\r\n                ,A.InDateTime\r\n                ,A.AreaID\r\n                ,A.CardInID\r\n                ,A.LicensePlate\r\n                ,(case when B.CardNo is null then A.CardNo else B.NumNo end) NumNo \r\n                ,(case when B.CardNo is null then a.CardNo else B.CardID end) CardID \r\n\t            ,C.AreaNo\r\n\t            ,isnull(D.ParkCardTypeID,0) as ParkCardTypeID,isnull(D.StoredLtdCarTypeID,0) as StoredLtdCarTypeID\r\n                ,GetDate() CalcEndTime\r\n                from Park_InData A\r\n                left join Pub_CardInfo B on A.CardNo=B.CardNo\r\n\t            left join Park_AreaParams C on A.AreaID=C.AreaID\r\n                left join Park_CardInfo D on A.CardNo=D.CardNo\r\n                Where {0}\r\n                ";

        /// <summary>
        /// Same shape for the temp charge table named by {0}, with the condition in {1} and at most
        /// one row. CardMaterial defaults to 4, and the table's CardId column is returned as
        /// LicensePlate.
        /// </summary>
        private static readonly string SQL_INCHARGETEMP_QUERY = "select TOP 1 A.CardNo,A.CardInId\r\n                ,ISNULL(B.CardMaterial,4) CardMaterial\r\n                ,A.InDateTime\r\n                ,A.AreaID\r\n                ,A.CardInID\r\n                ,A.CardId LicensePlate\r\n                ,(case when B.CardNo is null then A.CardNo else B.NumNo end) NumNo \r\n                ,(case when B.CardNo is null then a.CardNo else B.CardID end) CardID \r\n\t            ,C.AreaNo\r\n\t            ,isnull(D.ParkCardTypeID,0) as ParkCardTypeID,isnull(D.StoredLtdCarTypeID,0) as StoredLtdCarTypeID\r\n                ,GetDate() CalcEndTime\r\n                from {0} A\r\n                left join Pub_CardInfo B on A.CardNo=B.CardNo\r\n\t            left join Park_AreaParams C on A.AreaID=C.AreaID\r\n                left join Park_CardInfo D on A.CardNo=D.CardNo\r\n                Where {1}\r\n                ";
        /// <summary>
        /// Static, so a single lock object is shared by every instance and subclass.
        /// </summary>
        protected static object _dbLock = new object();

        /// <summary>
        /// Gets a token, then requests the dynamic QR code with it. A missing token, a code other
        /// than 1, a blank token value or a null reply each yield a failure object, so callers
        /// never get null.
        /// </summary>
        private RallerenQueryDynamicQrcode GetUrl(RallerenQueryDynamicQrcodeRequset model)
        {
            RallerenQueryDynamicQrcode result = new RallerenQueryDynamicQrcode();
            //获取token
            Ralleren.RallerenToken token = RallerenUtil.GetToken();
            if (token == null)
            {
                return new RallerenQueryDynamicQrcode(false, "token获取失败");
            }

            if (token.code != 1 || string.IsNullOrWhiteSpace(token.data.Token)) return new RallerenQueryDynamicQrcode(false, "token获取失败");
            model.token = token.data.Token;
            result = RallerenUtil.GetQueryDynamicQrcode(model);
            if (result == null) return new RallerenQueryDynamicQrcode(false, "URL获取失败");

            return result;
        }

        /// <summary>
        /// Posts plate, entry timestamp, duration and fee as a form to the RalleRen.CarPay.Address
        /// setting, with the plate URL-encoded as UTF-8 and a timeout argument of 10000. A token or
        /// transport failure yields a failure response, and the parse step is skipped because
        /// response is no longer null. An unreadable or unparsable body also yields a failure
        /// response.
        /// </summary>
        private RallerenCarPayResponse CarPay(string plate, long timestamp, int duration, int fee)
        {
            RallerenCarPayResponse response = null;
            HttpWebResponse getResp = null;

            string carPayUrl = Config.Get("RalleRen.CarPay.Address");
            Ralleren.RallerenToken token = RallerenUtil.GetToken();
            if (token == null)
            {
                return new RallerenCarPayResponse(false, "token获取失败");
            }

            if (token.code != 1 || string.IsNullOrWhiteSpace(token.data.Token)) return new RallerenCarPayResponse(false, "token获取失败");
            string data =
                $"token={token.data.Token}&plate={ALROREN.Center.Comm.HttpHelper.UrlEncode(plate, Encoding.UTF8)}&timestamp={timestamp}&duration={duration}&fee={fee}";
            Logger.GetRoot().Info($"CMpark车辆缴费查询：url：【{carPayUrl}】\r\n data【{data}】");
            try
            {
                getResp = ALROREN.Center.Comm.HttpHelper.CreatePostHttpResponse(carPayUrl, data, 10000,
                    "application/x-www-form-urlencoded", null, null, null, null);
            }
            catch (System.Net.WebException ex)
            {
                Logger.GetRoot().Error("车辆缴费查询失败", ex);
                response = new RallerenCarPayResponse(false, "车辆缴费查询失败");
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("车辆缴费查询失败", ex);
                response = new RallerenCarPayResponse(false, "车辆缴费查询失败");
            }

            try
            {
                if (response == null)
                {
                    var respStr = ALROREN.Center.Comm.HttpHelper.GetResponseString(getResp);
                    Logger.GetRoot().Debug("车辆缴费查询返回的数据：\r\n" + respStr);
                    response = ObjectFactory.JsonDeserialize<RallerenCarPayResponse>(respStr);
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("无法解析车辆缴费查询的结果", ex);
                response = new RallerenCarPayResponse(false, "无法解析车辆缴费查询的结果");
            }

            return response;
        }

        /// <summary>
        /// kszh扣款
        /// </summary>
        private IRestResponse UnifiedPayNoPsw(string plateNo, string orderNo, int money, string entryTime,
            int elapsedTime)
        {
            try
            {
                // Posts plateNo, orderNo, money in hundredths, entryTime and elapsedTime in
                // seconds as form fields to the lormetec.payunified.url setting. Any exception is
                // logged and null is returned instead of a response.
                string url = Config.Get("lormetec.payunified.url");
                Logger.GetRoot().Info($"无感支付请求地址：{url}");
                var client = new RestClient(url);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddParameter("plateNo", plateNo);
                request.AddParameter("orderNo", orderNo);
                request.AddParameter("money", money);
                request.AddParameter("entryTime", entryTime);
                request.AddParameter("elapsedTime", elapsedTime);
                return client.Execute(request);
            }
            catch (Exception e)
            {
                tordenia.os.Util.Logger.GetRoot().ErrorFormat("kszh代扣请求异常[{0}]。", e);
                return null;
            }
        }

        /// <summary>
        /// 苏州通停通付无感支付
        /// </summary>
        /// <param name="p">请求参数</param>
        /// <param name="order">停车记录订单</param>
        private ResResult UnifiedPayNoPsw4Sztttf(UnifiedPayNoPswParameter p, OrderModel order)
        {
            // PayType is switched to Unionpay first; the change stays on the order the caller
            // later commits.
            order.PayType = PayType.Unionpay;

            PubFactory pf = new PubFactory();
            ResResult resResult = new ResResult();
            ICarService pubCarService = pf.GetService<ICarService>();
            Logger.GetRoot().Info(string.Format("正在从苏州通停通付统一无感支付：【{0}，{1}】", order.LicensePlate, order.OrderNo));
            // The entry is looked up among current entries first and then among current exits; if
            // neither has it, CenterException 700 is thrown.
            CarInModel carInModel = pubCarService.GetCurrCarIn(order.CardInId);
            if (carInModel == null)
            {
                carInModel = pubCarService.GetCurrCarOut(order.CardInId);
            }

            if (carInModel == null)
            {
                throw new CenterException(700, "未找到入场记录");
            }

            SztttfPaymentRequest req = new SztttfPaymentRequest();
            req.CarNum = order.LicensePlate;
            req.PlateColor = SztttfUtil.GetPlateColor(carInModel.PlateColor);
            req.ParkCode = SztttfConfig.ParkCode;
            req.ParkName = SztttfConfig.ParkName;
            req.InTime = DateUtil.Format(order.InDate);
            req.OutTime = DateUtil.Format(order.OutDate);
            req.InWayId = carInModel.InControllerNo;
            // The exit lane comes from the record when it has one, otherwise from the request's
            // ControllerNo.
            req.OutWayId = !string.IsNullOrEmpty(carInModel.OutControllerNo)
                ? carInModel.OutControllerNo
                : p.ControllerNo;
            req.OutWayName = null;
            req.OutTicket = carInModel.SeqNo.ToString();
            req.OutDoorType = "自动";
            req.OutOperator = null;
            req.OutPayCategory = "通停通付";
            // Money fields are in hundredths: order and pay money from Amount, origin money from
            // Receivable. For example, Amount 8.00 and Receivable 10.00 give 800 and 1000.
            req.OrderMoney = Convert.ToInt32(order.Amount * 100);
            req.PayMoney = Convert.ToInt32(order.Amount * 100);
            req.OriginMoney = Convert.ToInt32(order.Receivable * 100);
            req.PayTime = DateUtil.Format(order.CDateTime);
            req.PayState = 0;
            req.BillWay = 101;
            req.UploadTime = DateUtil.Format(DateTime.Now);
            req.ParkBillId = order.OrderNo;
            req.ParkBillTime = DateUtil.Format(order.CDateTime);

            SztttfService sztttfService = ObjectFactory.GetService<SztttfService>();
            tordenia.os.Util.ResResult applyPaymentResult =
                sztttfService.ApplyPayment(SztttfConfig.AppKey, SztttfConfig.AppSecret, ReadDbSet.Token, req);

            // On success the order itself becomes resResult.Data for the caller's commit, and the
            // entry detail is marked as sent. A failure while marking is only logged, so the
            // payment still counts as successful.
            if (applyPaymentResult.ErrCode == 0)
            {
                resResult.ErrCode = 0;
                resResult.Data = order;
                try
                {
                    pubCarService.UpdateCarInDetailHasSend(order.CardInId, 1);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot()
                        .Warn($"苏州通停通付-更新缴费记录为已上传时出现错误：{order.OrderNo}", ex);
                }
            }
            else
            {
                resResult.ErrCode = applyPaymentResult.ErrCode;
                resResult.ErrMsg = applyPaymentResult.ErrMsg;
            }

            return resResult;
        }

        /// <summary>
        /// 更新临时计费信息
        /// </summary>
        protected abstract void UpdateTempChargeInfo(IOrderService iOrderService, OrderModel payOrder,
            CalcResult calcResult);

        /// <summary>
        /// Supplies the latest charge for Check; returning null means no earlier charge exists.
        /// </summary>
        protected abstract OrderModel GetLastChargeInfo(IOrderService iOrderService, CheckParameter p);

        /// <summary>
        /// Supplies per-order payment and invoice state for the invoice methods; null is treated as
        /// a missing order.
        /// </summary>
        protected abstract OrderInvoiceInfo GetOrderInvoiceInfo(IOrderService iOrderService, int areaId, string orderNo);

        public class ZallelinResResult
        {
            /// <summary>
            /// 返回码
            ///0 表示成功，非0表示有异常
            /// </summary>
            [JsonProperty("ErrCode")]
            public int ErrCode { get; set; }
        }

        /// <summary>
        /// Reply body of the lormetec endpoint: resCode is a string, and UnifiedPayNoPsw treats
        /// only "0" as success.
        /// </summary>
        public class LormetecResResult
        {
            [JsonProperty("resCode")]
            public string Code { get; set; }
            [JsonProperty("resMsg")]
            public string Msg { get; set; }
        }

        /// <summary>
        /// Requests a pay code for the order, sending the amount in hundredths through an int cast
        /// that drops fractions, e.g. 12.345 becomes 1234. ResultCode 1 is success: ResultMsg
        /// becomes the QR code, and ResultAttach the trade number. That number is saved as the
        /// order's other number, and the order is handed to GzzyyOrderHandler.
        /// </summary>
        private void GetUnifiedReceivablesQrcodeBySelrovik(OrderModel order, GetUnifiedReceivablesQrcodeResult ret)
        {
            try
            {
                var selrovikService = ObjectFactory.GetService<SelrovikService>();
                SelrovikPostResponse selrovikPostResponse = selrovikService.ScanToWxPayRepost(SelrovikConfig.AccessKey,
                    SelrovikConfig.AtmCode, order.LicensePlate, order.LicensePlate, 
                    SelrovikConfig.HisMeassage, (int)(order.Amount * 100), order.OrderNo);

                // A non-numeric ResultCode makes Convert.ToInt32 throw, which the catch turns into
                // a failure result.
                ret.Status = Convert.ToInt32(selrovikPostResponse.ResultCode);
                ret.OrderNo = order.OrderNo;

                // PayType and PayRequestSource are set on the in-memory order for every reply,
                // before the status check.
                order.PayType = PayType.WxMicroPay;
                order.PayRequestSource = 1;
                if (ret.Status == 1)
                {
                    ret.Success = true;
                    ret.Message = "调用微信代收费成功";
                    ret.QRCode = selrovikPostResponse.ResultMsg;
                    order.TradeNo = selrovikPostResponse.ResultAttach;

                    ParkFactory pf = new ParkFactory();
                    IOrderService iOrderService = pf.GetService<IOrderService>();
                    iOrderService.UpdateOtherOrderNo(order.OrderNo, order.TradeNo);

                    GzzyyOrderHandler.AddOrder(order);
                }
                else
                {
                    ret.Success=false;
                    ret.Message = "调用微信代收费失败";
                    tordenia.os.Util.Logger.GetRoot().Error("调用gzzyy平台微信代收费失败。");
                }
            }
            catch (Exception e)
            {
                tordenia.os.Util.Logger.GetRoot().Error("调用gzzyy平台微信代收费失败:", e);
                ret.Success = false;
                ret.Message = e.Message;
            }
        }

        /// <summary>
        /// 为尚无订单号的计费生成新订单，并把计费记录关联到该订单
        /// </summary>
        private void InsertNewOrder(IOrderService iOrderService, OrderModel order, long calcId)
        {
            order.OrderNo = iOrderService.GetNewOrderNo();
            iOrderService.InsertOrder(order);
            // Only CalcID is filled, so UpdateTempChargeInfo gets the calc id and the new order
            // but no amounts.
            CalcResult calcResult = new CalcResult();
            calcResult.CalcID = calcId;
            UpdateTempChargeInfo(iOrderService, order, calcResult);
        }

        /// <summary>
        /// Prepares the order for the cloud platform with source 1, the request's SourceFlag and
        /// workstation, the CatAreaID area and the reset amount. It inserts the order if it has no
        /// number, then asks for the unified receivables code.
        /// </summary>
        private void GetUnifiedReceivablesQrcodeFromCat(GetUnifiedReceivablesQrcodeParameter p,
            IOrderService iOrderService, OrderModel order, GetUnifiedReceivablesQrcodeResult ret)
        {
            order.PayRequestSource = 1;
            order.SourceFlag = p.SourceFlag;
            order.WorkStationNo = p.WorkStationNo;
            order.AreaID = int.Parse(System.Configuration.ConfigurationManager.AppSettings["CatAreaID"].ToString());

            ResetAmount(order);
            if (string.IsNullOrEmpty(order.OrderNo))
            {
                InsertNewOrder(iOrderService, order, p.CalcId);
            }

            Logger.GetRoot().Info("正在从云平台获取统一收款码: " + order.OrderNo);

            CAToneParkWebService catPark = WSProxyFactory.GetCAToneParkWebService();

            ResResult resResult = catPark.GetUnifiedReceivablesQrcode(order);
            if (resResult.ErrCode == 0)
            {
                ret.Success = true;
                ret.OrderNo = order.OrderNo;
                // On success the code text comes back in ErrMsg, not in Data.
                ret.QRCode = resResult.ErrMsg;
            }
            else
            {
                ret.Success = false;
                ret.Message = resResult.ErrMsg;
            }

            Logger.GetRoot().Info("从云平台获取统一收款码: " + ret.Success);
        }
    }
}
