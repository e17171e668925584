/*
 * Forwards a vehicle entry request to an external HTTP service. The five fields licensePlate,
 * inTime, devId, devName and inPic must all be non-empty. The picture value is converted to Base64
 * through FileUtil, and the data is posted as JSON to the URL in the MidevelReginAddress app
 * setting. The service's rtnCode and rtnName are copied into the reply.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs.Midevel
{
    /// <summary>
    /// 海信非预约车辆入场请求处理器
    /// </summary>
    public class MidevelReginHandler : HandlerBase
    {
        public MidevelReginHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        public override JsonPacket Handle(JsonPacket req)
        {

            // A missing Data object throws, instead of returning a 500 packet as the field checks
            // below do.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            ResJsonPacket res = new ResJsonPacket();
            string licensePlate = "";
            string inTime = "";
            string devId = "";
            string devName = "";
            string inPic = "";
            string url = "";

            //车牌号
            if (req.Data["licensePlate"] != null && req.Data["licensePlate"].ToString() != "")
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }
            else
            {
                // Fields are checked in order, and the first empty one returns its own 500
                // message.
                return new ResJsonPacket(false, 500, "车牌号不能为空");
            }
            //识别时间
            if (req.Data["inTime"] != null && req.Data["inTime"].ToString() != "")
            {
                inTime = req.Data["inTime"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "识别时间不能为空");
            }
            //车道编号
            if (req.Data["devId"] != null && req.Data["devId"].ToString() != "")
            {
                devId = req.Data["devId"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "车道编号不能为空");
            }
            //车道名称
            if (req.Data["devName"] != null && req.Data["devName"].ToString() != "")
            {
                devName = req.Data["devName"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "车道名称不能为空");
            }
            //入场图片
            if (req.Data["inPic"] != null && req.Data["inPic"].ToString() != "")
            {
                inPic = req.Data["inPic"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "入场图片不能为空");
            }

            // The address is checked only after the fields, so an incomplete request is reported
            // before a missing address.
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["MidevelReginAddress"]))
            {
                return new ResJsonPacket(false, 500, "非预约车辆请求入场请求地址为空");
            }
            url = ConfigurationManager.AppSettings["MidevelReginAddress"];
            try
            {
                MidevelReginReqData midevelReginReqData = new MidevelReginReqData
                {
                    licensePlate = licensePlate,
                    inTime = inTime,
                    devId = devId,
                    devName = devName,
                    inPic = FileUtil.ImageToBase64String(inPic)
                };
                string RequestMessage = JsonConvert.SerializeObject(midevelReginReqData);
                // The post passes a timeout value of 3000. A failed post, an unreadable reply or a
                // non-numeric rtnCode all end in the catch with Code 500.
                string requestContent = HttpHelper.CreatePostHttpResponse2(url, RequestMessage, 3000);
                MidevelReginResData reginResData = JsonConvert.DeserializeObject<MidevelReginResData>(requestContent);
                Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                json["rtnCode"] = reginResData.rtnCode;
                json["rtnName"] = reginResData.rtnName;
                res.Message = reginResData.rtnName;
                // Status is true only when rtnCode converts to 0. Code is not set on this path,
                // and rtnName becomes the message either way.
                res.Status = Convert.ToInt32(reginResData.rtnCode) == 0;
                res.Data = json;
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
    }

}
