/*
 * Answers whether a vehicle may pass a lane by relaying the event to a remote pass-validation
 * service. Handle validates deviceID, carNo, passTime and inOutFlag, builds a reply that defaults
 * to failure with passFlag "0", and dispatches on the configured customer code. Only one code has
 * a validation routine, which signs and posts the event over HTTP and copies the verdict into the
 * same reply object; other codes get the default failure reply with a message.
 */
using System;
using System.Text;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Handlers.Customs.Pass
{
    /// <summary>
    /// Cat自识别特殊请求处理程序
    /// </summary>
    public class CatPassValidateHandler : HandlerBase
    {
        public CatPassValidateHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            //参数判断
            if (req.Data == null) { throw new Exception("参数为空或者无效值"); }
            string deviceID = "";
            string carNo = "";
            DateTime passTime;
            short inOutFlag = 0;

            if (req.Data["deviceID"] == null || string.IsNullOrEmpty(req.Data["deviceID"].ToString())) { throw new Exception("车辆的通道控制器ID参数为空或者无效值"); }
            deviceID = req.Data["deviceID"].ToString();
            if (req.Data["carNo"] == null || string.IsNullOrEmpty(req.Data["carNo"].ToString())) { throw new Exception("车牌号码参数为空或者无效值"); }
            carNo = req.Data["carNo"].ToString();
            if (req.Data["passTime"] == null || string.IsNullOrEmpty(req.Data["passTime"].ToString()) || !DateTime.TryParse(req.Data["passTime"].ToString(), out passTime)) { throw new Exception("通行时间参数为空或者无效值,时间格式yyyy-MM-dd HH:mm:ss"); }
            // inOutFlag must parse as a short of 1 or 2, so "3" or "0" throws; input errors in
            // Handle throw rather than return a packet.
            if (req.Data["inOutFlag"] == null || string.IsNullOrEmpty(req.Data["inOutFlag"].ToString()) || !short.TryParse(req.Data["inOutFlag"].ToString(), out inOutFlag) || inOutFlag < 1 || inOutFlag > 2) { throw new Exception("进出场标识参数为空或者无效值,进出场标识:1进场；2出场"); }

            //初始化响应数据
            ResJsonPacket resp = new ResJsonPacket();
            // The defaults describe a refusal, so any path that does not overwrite them reports
            // code 500 and passFlag "0" for the plate.
            resp.Code = 500;
            resp.Status = false;
            resp.Data = new Newtonsoft.Json.Linq.JObject();
            resp.Data["carNo"] = carNo;
            resp.Data["passFlag"] = "0";

            //根据客户编码处理不同的验证逻辑
            switch (ALROREN.Center.Comm.ReadDbSet.CustomerCode.ToLower())
            {
                // The match is case-insensitive because the customer code is lower-cased first.
                case "renvolix":
                    RenvolixValidateProcess(deviceID, carNo, passTime, inOutFlag, ref resp);
                    break;
                default:
                    resp.Message = "接口业务不支持此客户编码";
                    break;
            }

          
            return resp;
        }

        /// <summary>
        /// 特殊的出入口验证控制统一方法
        /// </summary>
        /// <param name="deviceID">出入口ID</param>
        /// <param name="carNo">车牌号码</param>
        /// <param name="passTime">通行时间</param>
        /// <param name="inOutFlag">1进场；2出场</param>
        /// <param name="ret">验证返回结果</param>
        private void RenvolixValidateProcess(string deviceID, string carNo, DateTime passTime, short inOutFlag, ref ResJsonPacket ret)
        {
            try
            {
                string WorkMode = System.Configuration.ConfigurationManager.AppSettings["WorkMode"];
                ALROREN.Center.Configurations.CenterSection csec = System.Configuration.ConfigurationManager.GetSection("c") as ALROREN.Center.Configurations.CenterSection;

                ReqJsonPacket req = new ReqJsonPacket();
                req.From = CatHyPassConfig.From;
                req.BranchNo = CatHyPassConfig.BranchNo;
                byte[] nonceBytes = new byte[4];
                using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    rng.GetBytes(nonceBytes);
                }
                // Four random bytes, read as an unsigned int and reduced modulo 99, give a nonce
                // from 0 to 98, sent as decimal text.
                req.Nonce = (BitConverter.ToUInt32(nonceBytes, 0) % 99).ToString();
                req.Data = new Newtonsoft.Json.Linq.JObject();
                req.Data["deviceID"] = deviceID;
                req.Data["carNo"] = carNo;
                // Seconds are counted from 1970-01-01 08:00 on passTime's own clock, so passTime
                // is treated as eight hours ahead of UTC. The format rounds to whole seconds, so
                // 08:01:00.6 on that day gives "61".
                req.Data["passTime"] = (passTime - new DateTime(1970, 1, 1, 8, 0, 0)).TotalSeconds.ToString("###########");
                req.Data["flag"] = inOutFlag.ToString();
                // Signing comes after every field, Data included, is set, so it sees the final
                // values.
                req.Signs(CatHyPassConfig.PrivateKey);
                DefaultHttpCommunicate http = new DefaultHttpCommunicate(CatHyPassConfig.CenterUrl);
                string httpReqData = JsonConvert.SerializeObject(req, Newtonsoft.Json.Formatting.None);
                // Timeout is multiplied by 1000 before the call, so a setting of 5 becomes 5000.
                JObject jobjData = http.
                        Send(httpReqData, 
                        "text/plain", 
                        "application/json",
                        CatHyPassConfig.Timeout * 1000);
                if (jobjData == null)
                {
                    // Setting Data to null here drops the default carNo and passFlag from the
                    // reply.
                    ret.Data = null;
                    ret.Code = 500;
                    ret.Status = false;
                    ret.Message = "调用星河物联网接口无响应数据";
                }
                else
                {
                    if (bool.Parse(jobjData["status"].ToString()))
                    {
                        // The remote data field is re-parsed from its text, and its lower-case
                        // passflag key is copied into passFlag. Each copied key must exist;
                        // otherwise the ToString call throws and the catch below answers 500 with
                        // Data null.
                        JObject jobjHyData = Newtonsoft.Json.Linq.JObject.Parse(jobjData["data"].ToString());
                        ret.Data["carNo"] = carNo;
                        ret.Data["passFlag"] = jobjHyData["passflag"].ToString();
                        ret.Data["hintVoice"] = jobjHyData["hintVoice"].ToString();
                        ret.Data["hintText"] = jobjHyData["hintText"].ToString();
                        ret.Data["freeType"] = jobjHyData["freeType"].ToString();
                        ret.Data["freeTime"] = jobjHyData["freeTime"].ToString();
                        ret.Data["offMoney"] = jobjHyData["offMoney"].ToString();
                        ret.Code = 200;
                        ret.Status = true;
                    }
                    else
                    {
                        ret.Data = null;
                        ret.Code = 500;
                        ret.Status = false;
                        ret.Message = string.IsNullOrEmpty(jobjData["message"].ToString()) ? "星河物联网接口数据处理错误" : jobjData["message"].ToString();
                    }
                }
            }
            catch (Exception exp)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = exp.Message;
                ret.Data = null;
            }
        }
    }
}
