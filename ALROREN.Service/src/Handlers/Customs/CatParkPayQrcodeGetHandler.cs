/*
 * Returns a parking payment QR code in a JSON packet. A configured CatParkPayUrl short-circuits
 * everything and is returned as it is. Otherwise the optional request fields noticeAfterScan,
 * noticeDeviceID and licensePlate are checked, and the code for the area in the CatAreaID app
 * setting is fetched through the park web service proxy. The extra parameters are then appended to
 * that code. Failures end with Code 500, Status false and a message.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using tordenia.os.Util;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 停车支付二维码获取处理器
    /// </summary>
    public class CatParkPayQrcodeGetHandler : HandlerBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config"></param>
        public CatParkPayQrcodeGetHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            //实例化返回对象
            var ret = new ResJsonPacket();
            // The packet starts as a failure, so any path that does not reach a success branch
            // reports 500.
            ret.Code = 500;
            ret.Status = false;

            string noticeAfterScan = null;
            string noticeDeviceID = null;
            string licensePlate = null;

            // When CatParkPayUrl is set, the request parameters are ignored and no remote call is
            // made.
            if (!string.IsNullOrEmpty(tordenia.os.Util.Config.Get("CatParkPayUrl")))
            {
                var jsonData = new JObject();
                jsonData["qrcode"] = tordenia.os.Util.Config.Get("CatParkPayUrl");
                ret.Data = jsonData;
                ret.Code = 200;//标识200的OK状态码
                ret.Status = true;
                return ret;
            }

            //扫码后是否需要通知车场值参数
            if (req.Data != null && req.Data["noticeAfterScan"] != null && req.Data["noticeAfterScan"].ToString() != "")
            {
                noticeAfterScan = req.Data["noticeAfterScan"].ToString();
                //0或1
                if (noticeAfterScan != "0" && noticeAfterScan != "1")
                    return new ResJsonPacket(false, 500, "是否需要在扫码后通知车场值无效(0或1)");
            }

            //通知设备ID参数
            if (req.Data != null && "1".Equals(noticeAfterScan))
            {
                // A device ID is required only when noticeAfterScan is "1", because it is written
                // into the code as the nid parameter.
                if (req.Data["noticeDeviceID"] == null || req.Data["noticeDeviceID"].ToString() == "")
                    return new ResJsonPacket(false, 500, "当需要在扫码后通知车场时，通知设备ID不能为空");
                noticeDeviceID = req.Data["noticeDeviceID"].ToString();
            }

            //车牌号
            if (req.Data != null && req.Data["licensePlate"] != null)
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }

            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                // int.Parse throws when CatAreaID is missing or not numeric, and the catch below
                // turns that into the 500 message.
                var areaId = int.Parse(appSettings["CatAreaID"].ToString());//车场ID

                //去车安通获取
                var caToneSvc = WSProxyFactory.GetCAToneParkWebService();
                ALROREN.Center.Comm.Logger.GetRoot().Debug(string.Format("正在从车安通获取车场【{0}】停车缴费二维码...", areaId));
                ALROREN.Center.WSModel.ResResult svcRet = caToneSvc.GetParkPayQrcode(areaId);
                ALROREN.Center.Comm.Logger.GetRoot().Info(string.Format("从车安通获取车场【{0}】停车缴费二维码: {1}", areaId, svcRet.ErrMsg));
                // ErrCode 0 means ErrMsg carries the QR code content itself. Any other code means
                // ErrMsg is the error text.
                if (svcRet.ErrCode == 0)
                {
                    string qrcodeContent = svcRet.ErrMsg;

                    //返回二维码前，增加必要的扩展参数
                    if ("1".Equals(noticeAfterScan))
                    {
                        // Parameters are appended with '&' in a fixed order, the notice flags
                        // first and then the plate. For example, content C, device 9 and plate A1
                        // give "C&nt=1&nid=9&lp=A1".
                        qrcodeContent = string.Format("{0}&nt=1&nid={1}", qrcodeContent, noticeDeviceID);
                    }
                    if (!string.IsNullOrEmpty(licensePlate))
                    {
                        qrcodeContent = string.Format("{0}&lp={1}", qrcodeContent, licensePlate);
                    }

                    var jsonData = new JObject();
                    jsonData["qrcode"] = qrcodeContent;
                    ret.Data = jsonData;
                    ret.Code = 200;//标识200的OK状态码
                    ret.Status = true;
                }
                else
                {
                    ret.Message = svcRet.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                ret.Message = ex.Message;
            }

            return ret;
        }

    }
}
