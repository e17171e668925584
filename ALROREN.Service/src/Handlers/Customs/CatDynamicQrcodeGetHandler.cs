/*
 * Returns a dynamic entry or exit QR code for a lane device, taken either from the Ralleren cloud
 * service or from the park web service. Each constructor reads the app settings to set the source
 * flag. Handle picks the source for each request from that flag plus
 * PubFactory.IsRallerenYunyunEnable. On the Ralleren path, the device ID is mapped to the
 * controller's ControllerNo, and GetUrl gets a token and queries the URL. The URL is copied into a
 * ResResult, so both paths end in the same ErrCode/ErrMsg check that builds the reply.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Center.WSProxy;
using Newtonsoft.Json.Linq;
using ALROREN.Center.WSModel;
using System.Configuration;
using ALROREN.Park.Controller;
using ALROREN.Park.Charge;
using ALROREN.Pub;

namespace ALROREN.Service.Handlers.Customs
{
    public class CatDynamicQrcodeGetHandler : HandlerBase
    {
        private bool _isRalleren;
        private string _inQrUrl;
        private string _outQrUrl;
        private string _rallerenPlate;
        /// <summary>
        /// Static, so it is shared by every handler instance and created only by the first
        /// constructor that finds it null.
        /// </summary>
        private static RallerenTokenResult _rallerenToken;

        public CatDynamicQrcodeGetHandler(ServiceItemElement config)
            : base(config) {
                // A missing setting makes ToString throw on null, and the catch turns the Ralleren
                // path off. The plate is read first, so a missing ralleren.park.plate turns it off
                // even when qr.dynamic.type is "1".
                try
                {
                    if (_rallerenToken == null)
                    {
                        _rallerenToken = new RallerenTokenResult();
                        _rallerenToken.Data = new TokenData();
                    }
                    _rallerenPlate = ConfigurationManager.AppSettings["ralleren.park.plate"].ToString();
                    _isRalleren = ConfigurationManager.AppSettings["qr.dynamic.type"].ToString() == "1";
                }
                catch (Exception)
                {
                    _isRalleren = false;
                }

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            var model = new GetUnifiedReceivablesQrcodeParameter();
            var resObj = new ResJsonPacket();
            var type = 1;
            int deviceId = 0;

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            // This parsing sits outside the try, so a non-numeric deviceId or type throws a
            // FormatException out of Handle instead of becoming a 500 packet.
            if (req.Data["deviceId"] != null && req.Data["deviceId"].ToString() != "")
            {
                deviceId = int.Parse(req.Data["deviceId"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "设备ID不能为空");
            }
            // Without a type, the request is treated as type 1, the entry code.
            if (req.Data["type"] != null && req.Data["type"].ToString() != "")
            {
                type = int.Parse(req.Data["type"].ToString());
            }

            try
            {
                ResResult dynamicRes = null;
                int carAreaId = int.Parse(ConfigurationManager.AppSettings["CatAreaID"].ToString());
                Center.Comm.Logger.GetRoot().Debug("正在从车安通获取动态二维码: " + deviceId);
                // Both services are created before the switch on every request, even when the
                // chosen path uses only one of them.
                var ParkingService = WSProxyFactory.GetCAToneParkWebService();
                ParkFactory cFactory = new ParkFactory();
                IControllerService controllerService = cFactory.CreateControllerService();
                dynamicRes = new ResResult();
                // Type 1 asks for the entry code and type 2 for the exit code. Any other value
                // throws, and the catch below turns it into a 500 packet with that message.
                switch (type)
                {
                    case 1:
                        if (_isRalleren && ALROREN.Pub.PubFactory.IsRallerenYunyunEnable){
                            var controller2 = controllerService.GetController(deviceId);
                            var model2 = new ALROREN.Park.Ralleren.RallerenQueryDynamicQrcodeRequset()
                            {
                                laneId = controller2.ControllerNo,
                                type = 1
                            };

                            // Only a non-empty data.url counts as success. Anything else throws
                            // the generic message below, which the catch turns into a 500 packet.
                            var _cmreQr2 = GetUrl(model2);
                            if (_cmreQr2 != null && _cmreQr2.data != null && !string.IsNullOrEmpty(_cmreQr2.data.url)){
                                dynamicRes.ErrCode = 0;
                                dynamicRes.ErrMsg = _cmreQr2.data.url;
                            }
                            else
                            {
                                throw new Exception("动态二维码获取失败");
                            }
                        }
                        else
                        {
                            // The web service result is used as is: ErrMsg holds the code on
                            // success or the error text otherwise.
                            dynamicRes = ParkingService.GetDynamicInQrcode(carAreaId, deviceId);
                        }
                        break;
                    case 2:
                        if (_isRalleren && ALROREN.Pub.PubFactory.IsRallerenYunyunEnable){
                            // This branch passes the variable type, which is always 2 here, so the
                            // Ralleren query carries the same type code as the web service's exit
                            // call.
                            var controller = controllerService.GetController(deviceId);
                            var model2 = new ALROREN.Park.Ralleren.RallerenQueryDynamicQrcodeRequset()
                            {
                                laneId = controller.ControllerNo,
                                type = type
                            };

                            var _cmreQr = GetUrl(model2);
                            if (_cmreQr != null && _cmreQr.data != null && !string.IsNullOrEmpty(_cmreQr.data.url)){
                                dynamicRes.ErrCode = 0;
                                dynamicRes.ErrMsg = _cmreQr.data.url;
                            }
                            else
                            {
                                throw new Exception("动态二维码获取失败");
                            }
                        }
                        else{
                            dynamicRes = ParkingService.GetDynamicOutQrcode(carAreaId, deviceId);
                        }
                        break;
                    default:
                        throw new Exception("不支持的二维码类型");
                }

                Center.Comm.Logger.GetRoot().Debug("从车安通获取动态二维码: " + dynamicRes.ErrMsg);

                if (dynamicRes.ErrCode == 0)
                {
                    var obj = new JObject();
                    obj["qrcode"] = dynamicRes.ErrMsg;
                    resObj.Data = obj;

                    resObj.Code = 200;
                    resObj.Status = true;
                }
                else
                {
                    resObj.Code = 500;
                    resObj.Status = false;
                    resObj.Message = dynamicRes.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                resObj.Code = 500;
                resObj.Status = false;
                resObj.Message = ex.Message;
            }

            return resObj;
        }

        /// <summary>
        /// Fetches a fresh token through RallerenUtil on every call instead of using the static
        /// token. A null token, a code other than 1 or a blank token gives a failure object with a
        /// message, and so does a null query result.
        /// </summary>
        private Park.Ralleren.RallerenQueryDynamicQrcode GetUrl(Park.Ralleren.RallerenQueryDynamicQrcodeRequset model) {
            var dResult = new Park.Ralleren.RallerenQueryDynamicQrcode();
            var tResult = Park.Ralleren.RallerenUtil.GetToken();
            if (tResult == null)
            {
                return new Park.Ralleren.RallerenQueryDynamicQrcode(false, "token获取失败");
            }
            if ((tResult.code != 1)||string.IsNullOrWhiteSpace(tResult.data.Token))
            {
                return new Park.Ralleren.RallerenQueryDynamicQrcode(false, "token获取失败");
            }

            // The token is written into the request object passed in, so the caller's model is
            // changed by this call.
            model.token = tResult.data.Token;
            dResult = Park.Ralleren.RallerenUtil.GetQueryDynamicQrcode(model);
            if(dResult == null)
            {
                return new Park.Ralleren.RallerenQueryDynamicQrcode(false, "URL获取失败");
            }
            return dResult;
        }
    }
}
