/*
 * Handles a plate-recognition event at an exit by forwarding it to an external pre-exit service
 * over HTTP and reporting whether that service accepted it. Handle requires plate, color,
 * timestamp and exit to be present and non-empty. GetQrcode then serialises them into a
 * RallerenPreCarOutRequset, posts the JSON to the address configured under
 * RalleRen.PreCarOut.Address and deserialises the reply into RallerenPreCarOut. Transport and
 * parsing failures are logged and turned into a result with code 0 rather than thrown. Handle maps
 * a reply code of 200 to response code 0, any other code to 1 with the reply's message, and an
 * exception to 500.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using tordenia.os.Util;
using HttpHelper = tordenia.os.Util.HttpHelper;
using Logger = tordenia.os.Util.Logger;
using log4net;
using System;
using System.Net;

namespace ALROREN.Service.Handlers.Customs
{
    public class PlateRecognitionHandler : HandlerBase
    {

        private bool _isRalleren;
        private string _inQrUrl;
        private string _outQrUrl;
        private string _rallerenPlate;
        public PlateRecognitionHandler(Configurations.ServiceItemElement config) : base(config) { }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket response = new ResJsonPacket();

            // Each field must be a non-empty string. They are checked in this order, so the first
            // missing one decides the error message.
            string nplate = "";
            string color = "";
            string timestamp = "";
            string exit = "";

            if (req.Data == null)
            {
                // A null Data gives a 500 packet here rather than an exception.
                return new ResJsonPacket(false, 500,"参数为空");
            }

            if (req.Data["plate"] != null && (req.Data["plate"].ToString() != ""))
            {
                nplate = req.Data["plate"].ToString();
                
            }
            else
            {
                return new ResJsonPacket(false, 500, "车牌号码不能为空");
            }

            if (req.Data["color"] != null && (req.Data["color"].ToString() != ""))
            {
                color = req.Data["color"].ToString();

            }
            else
            {
                return new ResJsonPacket(false, 500, "车牌颜色不能为空");
            }
            if (req.Data["timestamp"] != null && (req.Data["timestamp"].ToString() != ""))
            {
                timestamp = req.Data["timestamp"].ToString();

            }
            else
            {
                return new ResJsonPacket(false, 500, "抓拍时间戳不能为空");
            }
            if (req.Data["exit"] != null && (req.Data["exit"].ToString() != ""))
            {
                exit = req.Data["exit"].ToString();

            }
            else
            {
                return new ResJsonPacket(false, 500, "出口控制器编号不能为空");
            }

            try
            {
                var re = GetQrcode(nplate, color, timestamp, exit);
                // Only the remote code 200 counts as success. The failure results built in
                // GetQrcode carry code 0, so they land in the else branch and pass their message
                // on.
                if (re.Code == 200)
                {
                    response.Code = 0;
                    response.Status = true;
                }
                else
                {
                    response.Code = 1;
                    response.Status = false;
                    response.Message = re.Msg;
                }

            }
            catch (Exception ex)
            {
                // Catches anything GetQrcode lets escape. Code 500 here is distinct from the 1
                // used for a reply that was received but not accepted.
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
            }

            return response;
        }




        /// <summary>
        /// Returns the deserialised reply, or a RallerenPreCarOut with code 0 and a fixed message
        /// when the request or the parsing fails. res also works as a flag: it stays null only when
        /// the POST succeeded, and only then does the second try read the response.
        /// </summary>
        private RallerenPreCarOut GetQrcode(string plate, string color, string timestamp,string exit)
        {
            RallerenPreCarOut res = null;
            
            HttpWebResponse response = null;

            var model = new RallerenPreCarOutRequset()
            {
                plate = plate,
                color = color,
                timestamp = timestamp,
                exit = exit
            };
            string sendStr = model.JsonSerializeWithFormat();

            try
            {
                // The address is read from configuration on each call, and the body is sent as
                // application/json with a timeout argument of 10000.
                response = HttpHelper.CreatePostHttpResponse(tordenia.os.Util.Config.Get("RalleRen.PreCarOut.Address"), sendStr, 10000, "application/json", null, null, null, null);
            }
            catch (WebException ex)
            {
                // WebException and any other exception get the same log entry and the same result;
                // neither is rethrown.
                Logger.GetRoot().Error("车辆预离场失败", ex);
                res= new RallerenPreCarOut(0, "车辆预离场失败");
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("车辆预离场失败", ex);
                res = new RallerenPreCarOut(0, "车辆预离场失败");
            }

            try
            {
                // Skipped when the POST failed, because response is then still null.
                if (res == null)
                {
                    string responseStr = response.GetResponseString();//返回值字符串
                    Logger.GetRoot().Debug("车辆预离场返回的数据：\r\n" + responseStr);
                    res = responseStr.JsonDeserialize<RallerenPreCarOut>();
                }
            }
            catch (Exception ex)
            {
                // A read or JSON error here also becomes code 0, so Handle reports it as a
                // rejected reply with code 1.
                Logger.GetRoot().Error("无法解析车辆预离场的结果", ex);
                res = new RallerenPreCarOut(0, "无法解析车辆预离场的结果");
            }
            return res;
        }
        

    }

    /// <summary>
    /// 车辆预出场请求
    /// </summary>
    public class RallerenPreCarOutRequset
    {
        /// <summary>
        /// 识别车牌
        /// </summary>
        private string _plate;
        /// <summary>
        /// 识别车牌
        /// </summary>
        public string plate
        {
            get { return _plate; }
            set { _plate = value; }
        }
        /// <summary>
        /// 车牌颜色
        /// </summary>
        private string _color;
        /// <summary>
        /// 车牌颜色
        /// </summary>
        public string color
        {
            get { return _color; }
            set { _color = value; }
        }
        /// <summary>
        /// 抓拍时间戳
        /// </summary>
        private string _timestamp;
        /// <summary>
        /// 抓拍时间戳
        /// </summary>
        public string timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }
        /// <summary>
        /// 出口控制器ID
        /// </summary>
        private string _exit;
        /// <summary>
        /// 出口控制器ID
        /// </summary>
        public string exit
        {
            get { return _exit; }
            set { _exit = value; }
        }
    }

    public class RallerenPreCarOut
    {
        /// <summary>
        /// 状态码
        /// </summary>
        private int _Code;
        /// <summary>
        /// 状态码
        /// </summary>
        public int Code
        {
            // Handle treats 200 from the remote service as success; failures built locally use 0.
            get { return _Code; }
            set { _Code = value; }
        }

        /// <summary>
        /// 返回信息
        /// </summary>
        private string _Msg;

        /// <summary>
        /// 返回信息
        /// </summary>
        public string Msg
        {
            get { return _Msg; }
            set { _Msg = value; }
        }
        /// <summary>
        /// JsonDeserialize in GetQrcode can create the reply through this empty constructor; the
        /// two-argument constructor builds the local failure results.
        /// </summary>
        public RallerenPreCarOut()
        {
            
        }

        public RallerenPreCarOut(int code, string msg)
        {
            Code = code;
            Msg = msg;

        }
    }
}
