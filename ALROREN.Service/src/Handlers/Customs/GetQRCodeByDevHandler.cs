/*
 * Requests a dynamic QR code for one device door from the shake web service and returns the code
 * text together with a base64 image of it. Both ControllerNo and DoorNo are required, and remote
 * or parse errors are not caught, so they throw out of Handle.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.ShakeWebService;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class GetQRCodeByDevHandler : HandlerBase
    {
        public GetQRCodeByDevHandler(ServiceItemElement config) : base(config)
        { }
        public override JsonPacket Handle(JsonPacket req)
        {
            string deviceNo = null;
            string doorNo = null;
            //设备号
            if (req.Data["ControllerNo"] != null && req.Data["ControllerNo"].ToString() != "")
            {
                deviceNo = req.Data["ControllerNo"].ToString();
            }
            else
            {
                throw new Exception("设备号不能为空");
            }
            //门号
            if (req.Data["DoorNo"] != null && req.Data["DoorNo"].ToString() != "")
            {
                doorNo = req.Data["DoorNo"].ToString();
            }
            else
            {
                throw new Exception("门号不能为空");
            }


            ResJsonPacket ret = new ResJsonPacket();
            ShakeSoapClient webService = WSProxyFactory.GetShakeWebService();
            // Device and door form a single key joined by a hyphen; for example, controller 12 and
            // door 1 give "12-1".
            string res = webService.GetDynamicQRCodeByDev(deviceNo+"-"+doorNo);
            JObject obj = JObject.Parse(res);
            // Result "1" is the only success value; any other value makes Desc the error message.
            if (obj["Result"].ToString() == "1")
            {
                ret.Code = 200;
                ret.Status = true;
                ret.Data = new JObject();
                ret.Data["qrcode"] = obj["Data"].ToString();
                // The image is rendered by QRCodeUtil from the same Data text.
                ret.Data["qrcodeimg"] = QRCodeUtil.GetBase64QRCodeImg(obj["Data"].ToString());
                ret.Data["desc"] = obj["Desc"].ToString();
            }
            else
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = obj["Desc"].ToString();
            }

            return ret;
        }
    }
}
