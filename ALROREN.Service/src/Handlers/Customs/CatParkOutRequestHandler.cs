/*
 * Handles a release request for a plate number. The constructor reads the hld.* app settings once.
 * Each Handle call validates those settings and the request, posts a CheckOrderReq as JSON to the
 * configured park address, and turns the JSON reply into a ResJsonPacket. Missing configuration or
 * bad input returns a 500 packet before any network call. Failures while building, sending or
 * parsing the request also end as a 500 packet carrying the exception message.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;
using System;
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 6006 接收放行
    /// </summary>
    public class CatParkOutRequestHandler : HandlerBase
    {
        /// <summary>
        /// Filled from AppSettings by the constructor and only read afterwards; each handler
        /// instance holds its own copy.
        /// </summary>
        private readonly LvDengConfig _lvDengConfig = new LvDengConfig();
        #region public CatParkOutRequestHandler(ServiceItemElement config)
        public CatParkOutRequestHandler(ServiceItemElement config)
            : base(config)
        {
            try
            {
                // Each setting is copied only when it is present and not blank, so a missing one
                // leaves the LvDengConfig default in place; Handle then rejects blank values on
                // each request instead of construction failing.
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
                throw;
            }
        }
        #endregion

        #region public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            // The three configuration checks run before any request field is read, so a
            // misconfigured service gives the same 500 message for every payload.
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

            // A missing key reads as null here; the next check then rejects a plate that is
            // present but blank, such as "  ".
            if (req.Data["plate_number"] == null)
            {
                return new ResJsonPacket(false, 500, "车牌号参数缺失");
            }

            if (string.IsNullOrWhiteSpace(req.Data["plate_number"].ToString()))
            {
                return new ResJsonPacket(false, 500, "车牌号为空");
            }

            // Starts as a 200 success; the remote reply or the catch block then overwrites Status
            // and Message.
            ResJsonPacket resPacket = new ResJsonPacket();
            resPacket.Code = 200;
            resPacket.Status = true;

            string channel = string.Empty;
            CheckOrderReq checkOrderReq = new CheckOrderReq();
            try
            {

                if (req.Data["channel"] != null)
                {
                    channel = req.Data["channel"].ToString();
                }

                if (!string.IsNullOrEmpty(channel))
                {
                    // A non-empty channel is appended to the app id, e.g. AppId "A" with channel
                    // "c1" sends app_id "A_c1"; without a channel the bare AppId is sent.
                    checkOrderReq.app_id = _lvDengConfig.AppId + "_" + @channel;
                }
                else
                {
                    checkOrderReq.app_id = _lvDengConfig.AppId;
                }
                checkOrderReq.plate_number = req.Data["plate_number"].ToString();
                checkOrderReq.type = 1;
                //生成秘钥
                checkOrderReq.GeneratKey(_lvDengConfig.AppSecret);
                //发送请求
                string res = JsonConvert.SerializeObject(checkOrderReq);

                // An empty reply body deserializes to null, so resp.msg below throws and the catch
                // turns that into a 500 packet.
                string resBody = HttpHelper.CreatePostHttpResponse2(_lvDengConfig.ParkAddr, res, 3000);
                LvDentResp resp = JsonConvert.DeserializeObject<LvDentResp>(resBody);
                resPacket.Message = resp.msg;
                // Any positive success value counts as success. Zero or a negative value sets
                // Status false while Code stays 200, and the reply's msg_code is returned as Data.
                resPacket.Status = resp.success > 0 ? true : false;
                resPacket.Data = resp.msg_code;
            }
            catch (Exception ex)
            {
                resPacket.Code = 500;
                resPacket.Status = false;
                resPacket.Message = ex.Message;
            }
            return resPacket;
        }
        #endregion
    }
}
