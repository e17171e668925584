/*
 * Answers a request for a merchant's fixed QR code. It checks the request fields, asks the park
 * web service from WSProxyFactory for the code, and wraps the reply in a ResJsonPacket. A missing
 * Data gives a 500 packet. A blank businessID, or a tollDevID or discountID that is not numeric,
 * throws out of Handle. Once the service call starts, every error becomes a 500 packet with the
 * exception message, including a missing or non-numeric CatAreaID setting.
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



namespace ALROREN.Service.Handlers.Customs
{
    public class CatBusinessFixedQrcodeGetHandler : HandlerBase
    {
        public CatBusinessFixedQrcodeGetHandler(ServiceItemElement config)
            : base(config) { }

        public override JsonPacket Handle(JsonPacket req)
        {
            var resObj = new ResJsonPacket();
            var businessCdoe = "";
            int tollDevID = 0;
            int discountID = 0;

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            if (req.Data["businessID"] == null || req.Data["businessID"].ToString() == "")
            {
                throw new Exception("商家编号为空");
            }
            businessCdoe = req.Data["businessID"].ToString();

            // Absent or empty values keep the default 0, so only text that is present but not an
            // integer throws: "12" gives 12, "" gives 0 and "abc" throws.
            if (req.Data["tollDevID"] != null && req.Data["tollDevID"].ToString() != "" && !int.TryParse(req.Data["tollDevID"].ToString(), out tollDevID))
            {
                throw new Exception("消费设备号（消费点编号）为空");
            }
            if (req.Data["discountID"] != null && req.Data["discountID"].ToString() != "" && !int.TryParse(req.Data["discountID"].ToString(), out discountID))
            {
                throw new Exception("优惠编号为空");
            }

            try
            {
                int carAreaId = int.Parse(ConfigurationManager.AppSettings["CatAreaID"].ToString());
                var ParkingService = WSProxyFactory.GetCAToneParkWebService();


                var parkRes = ParkingService.GetBusinessFixedQrcode(carAreaId, businessCdoe, tollDevID, discountID);
                // On success the service returns the QR code text in ErrMsg, which becomes
                // data.qrcode; otherwise ErrMsg is passed on as the error message.
                if (parkRes.ErrCode == 0)
                {
                    var obj = new JObject();
                    obj["qrcode"] = parkRes.ErrMsg;
                    resObj.Data = obj;

                    resObj.Code = 200;
                    resObj.Status = true;
                }
                else
                {
                    resObj.Code = 500;
                    resObj.Status = false;
                    resObj.Message = parkRes.ErrMsg;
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
    }
}
