/*
 * Forwards a plate check to an external park service and reports the service's answer. The
 * constructor copies the park address, app id and app secret from appSettings into one
 * LvDengConfig. Handle checks those three values and the request's plate_number, then fills a
 * CheckOrderReq, runs GeneratKey on it with the secret, posts it as JSON and copies the reply's
 * fields into a ResJsonPacket. Missing settings, bad input and failures during the call all come
 * back as 500 packets rather than as exceptions.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs
{
    public class CatParkInRequestHandler : HandlerBase
    {
        private readonly LvDengConfig _lvDengConfig = new LvDengConfig();
        /// <summary>
        /// Settings are read once, when the handler is built. A missing or blank key leaves that
        /// property untouched here, and Handle rejects it on every request until the handler is
        /// built again with the key set.
        /// </summary>
        public CatParkInRequestHandler(ServiceItemElement config) : base(config)
        {
            try
            {
                if (ConfigurationManager.AppSettings["hld.park.address"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.park.address"].ToString()))
                {
                    _lvDengConfig.ParkAddr = ConfigurationManager.AppSettings["hld.park.address"].ToString();
                }
                if (ConfigurationManager.AppSettings["hld.app_id"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.app_id"].ToString()))
                {
                    _lvDengConfig.AppId = ConfigurationManager.AppSettings["hld.app_id"].ToString();
                }
                if (ConfigurationManager.AppSettings["hld.app_secret"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.app_secret"].ToString()))
                {
                    _lvDengConfig.AppSecret = ConfigurationManager.AppSettings["hld.app_secret"].ToString();
                }
            }
            catch (Exception)
            {
                throw ;
            }
         
        }

        /// <summary>
        /// Configuration is checked before the request, so a missing setting is reported even when
        /// the request itself is also invalid.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (string.IsNullOrWhiteSpace(_lvDengConfig.AppId))
            {
                return new ResJsonPacket(false, 500, "app_id未配置");
            }
            if (string.IsNullOrWhiteSpace(_lvDengConfig.AppSecret))
            {
                return new ResJsonPacket(false, 500, "app_secret未配置");
            }
            if (string.IsNullOrWhiteSpace(_lvDengConfig.ParkAddr))
            {
                return new ResJsonPacket(false, 500, "请求地址未配置");
            }

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            if (req.Data["plate_number"] == null)
            {
                return new ResJsonPacket(false, 500, "车牌号参数缺失");
            }
            if (string.IsNullOrWhiteSpace(req.Data["plate_number"].ToString()))
            {
                return new ResJsonPacket(false, 500, "车牌号为空");
            }

            var res = new ResJsonPacket { Code = 200, Status = true };
            var channel = string.Empty;
            var model = new CheckOrderReq();
            try
            {
                // The channel is optional. A non-empty channel is appended to the app id with an
                // underscore: AppId "abc" with channel "7" gives "abc_7", while a missing or empty
                // channel leaves "abc".
                if (req.Data["channel"] != null)
                {
                    channel = req.Data["channel"].ToString();
                }

                //cheackPost表单入参
                if (!string.IsNullOrEmpty(channel))
                {
                    model.app_id = _lvDengConfig.AppId + "_" + channel;
                }
                else
                {
                    model.app_id = _lvDengConfig.AppId;
                }
                model.plate_number = req.Data["plate_number"].ToString();
                model.type = 0;
                // GeneratKey runs after app_id, plate_number and type are set and before the model
                // is serialized.
                model.GeneratKey(_lvDengConfig.AppSecret);
                //请求体
                string request = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                //返回响应
                string result = ALROREN.Center.Comm.HttpHelper.CreatePostHttpResponse2(_lvDengConfig.ParkAddr, request,3000);
                //返回体
                var resp = Newtonsoft.Json.JsonConvert.DeserializeObject<LvDentResp>(result);
                //设置返回值
                res.Message = resp.msg;
                // Any success value above zero counts as success, so 1 gives true and 0 or a
                // negative value gives false. The reply's msg_code is returned as the packet's
                // Data.
                res.Status = resp.success > 0 ? true : false;
                res.Data = resp.msg_code;

            }
            catch (Exception ex)
            {
                // Any exception while building, posting or reading the reply becomes a 500
                // response that carries the exception message.
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
    }



}
