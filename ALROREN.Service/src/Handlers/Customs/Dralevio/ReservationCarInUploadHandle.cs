/*
 * Sends a reserved vehicle's entry (plate number and entry time) to an external HTTPS endpoint and
 * maps its reply into a ResJsonPacket. The constructor reads the host, user name, password and
 * method name from appSettings once into _DralevioConfig. Handle checks that all four settings are
 * set and that the request carries carNo and inTime, then builds and posts a signed JSON body. The
 * signature is recomputed on every call from those settings and the current day.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using tordenia.os.Util;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs.Dralevio
{
    /// <summary>
    /// 预约车辆进场通知接口
    /// 
    /// 1.请求方式为POST，请求数据为json格式
    /// 2.接口协议为HTTP协议
    /// </summary>
    class ReservationCarInUploadHandle : HandlerBase
    {
        /// <summary>
        /// Holds the four connection settings that Handle reads on every request; Handle rejects
        /// the request if any of them is blank.
        /// </summary>
        private readonly DralevioConfig _DralevioConfig = new DralevioConfig();

        public ReservationCarInUploadHandle(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
            try
            {
                // Each key is copied only when it exists and is not whitespace, so a blank entry
                // never overwrites the field.
                if (ConfigurationManager.AppSettings["dralevio.ip"] != null && !string.
                    IsNullOrWhiteSpace(ConfigurationManager.AppSettings["dralevio.ip"].ToString()))
                {
                    _DralevioConfig.IpAddr = ConfigurationManager.AppSettings["dralevio.ip"].ToString();
                }
                if (ConfigurationManager.AppSettings["dralevio.username"] != null && !string.
                    IsNullOrWhiteSpace(ConfigurationManager.AppSettings["dralevio.username"].ToString()))
                {
                    _DralevioConfig.UserName = ConfigurationManager.AppSettings["dralevio.username"].ToString();
                }
                if (ConfigurationManager.AppSettings["dralevio.password"] != null && !string.
                    IsNullOrWhiteSpace(ConfigurationManager.AppSettings["dralevio.password"].ToString()))
                {
                    _DralevioConfig.PassWord = ConfigurationManager.AppSettings["dralevio.password"].ToString();
                }
                if (ConfigurationManager.AppSettings["dralevio.methodname"] != null && !string.
                    IsNullOrWhiteSpace(ConfigurationManager.AppSettings["dralevio.methodname"].ToString()))
                {
                    _DralevioConfig.MethodName = ConfigurationManager.AppSettings["dralevio.methodname"].ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Configuration checks run before request checks, so a missing setting is reported
            // even for a well-formed request; each failure returns Code 500 with Status false
            // rather than throwing.
            if (string.IsNullOrWhiteSpace(_DralevioConfig.IpAddr))
            {
                return new ResJsonPacket(false, 500, "请求IP未配置");
            }
            if (string.IsNullOrWhiteSpace(_DralevioConfig.UserName))
            {
                return new ResJsonPacket(false, 500, "请求用户名未配置");
            }
            if (string.IsNullOrWhiteSpace(_DralevioConfig.PassWord))
            {
                return new ResJsonPacket(false, 500, "请求密码未配置");
            }
            if (string.IsNullOrWhiteSpace(_DralevioConfig.MethodName))
            {
                return new ResJsonPacket(false, 500, "接口名称未配置");
            }
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            // Only presence is checked: any JSON value, including an empty string, passes and is
            // sent as its ToString text.
            if (req.Data["carNo"] == null)
            {
                return new ResJsonPacket(false, 500, "车牌号参数缺失");
            }
            if (req.Data["inTime"] == null)
            {
                return new ResJsonPacket(false, 500, "进场时间参数缺失");
            }

            ResJsonPacket resJsonPacket = new ResJsonPacket();
            resJsonPacket.Code = 200;
            resJsonPacket.Status = true;
            try
            {
                string url = "https://" + _DralevioConfig.IpAddr + "/BM/" + _DralevioConfig.MethodName;

                string username = _DralevioConfig.UserName;
                // The token input is user name + password + method name + the current local date
                // as yyyyMMdd, so the same settings yield a different token each day.
                string token = _DralevioConfig.UserName + _DralevioConfig.PassWord + _DralevioConfig.MethodName + DateTime.Now.ToString("yyyyMMdd");
                token = SecurityUtil.MD5Encrypt32(token);
                string carNo = req.Data["carNo"].ToString();
                string method = _DralevioConfig.MethodName;
                string inTime = req.Data["inTime"].ToString();

                ReservationCarReqData reservationCarReqData = new ReservationCarReqData();
                reservationCarReqData.username = username;
                reservationCarReqData.token = token;
                reservationCarReqData.carNo = carNo;
                reservationCarReqData.method = method;
                reservationCarReqData.inTime = inTime;

                string strPostData = Newtonsoft.Json.JsonConvert.SerializeObject(reservationCarReqData);
                // Any exception raised while posting with the timeout argument of 3000 is caught
                // below and reported as Code 500.
                string strres = Center.Comm.HttpHelper.CreatePostHttpResponse2(url, strPostData,3000);

                // An empty reply deserializes to null, so reading resmsg then throws and ends in
                // the catch as Code 500.
                ReservationCarResData carRes = Newtonsoft.Json.JsonConvert.DeserializeObject<ReservationCarResData>(strres);
             

                resJsonPacket.Message = carRes.resmsg;
                // Only the exact rescode "FAIL" marks failure, and even then Code stays 200; any
                // other value, including a missing one, leaves Status true.
                if (carRes.rescode == "FAIL")
                {
                    resJsonPacket.Status = false;
                }
            }
            catch (Exception ex)
            {
                // Errors from hashing, posting or parsing become Code 500 and Status false, with
                // the exception text as Message.
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;

            }
            return resJsonPacket;
        }


    }
}
