/*
 * Validates a gate limit-state notice and forwards it to one of two notification services. Handle
 * throws on any missing or malformed field, then builds a success response with code 200 and
 * passes it to AfterHandle. AfterHandle picks the target by ReadDbSet.CustomerCode: the one
 * matched code goes through NoticeSanDing with a GateState, and any other code goes through
 * DefaultProcess with a ParkGateStateModel. Both routes copy the raw request strings and, on
 * failure, overwrite the code, status and message of that same response, so the returned packet
 * reflects the downstream result.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel.Tariff;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using ALROREN.Center;
using ALROREN.Center.Comm;
using ALROREN.Center.Notify;
using ALROREN.Center.WSModel;
using tordenia.os.Util;
using tordenia.os.Custom.SanDing;
using System.Configuration;


namespace ALROREN.Service.Handlers.Customs
{
    public class CatGateStateNoticeHandler : HandlerBase
    {

        public CatGateStateNoticeHandler(ServiceItemElement config) : base(config)
        { }

        public override JsonPacket Handle(JsonPacket req)
        {
            // A missing payload is rejected before any field lookup, since each check below
            // indexes req.Data directly.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            string deviceID = "", controllerNo = "", fullName = "";
            DateTime time;
            var limitState = 1;
            var inOut = 0;
            if (req.Data["deviceID"] == null || string.IsNullOrEmpty(req.Data["deviceID"].ToString()))
            {
                throw new Exception("设备ID参数为空");
            }
            else
            {
                deviceID = req.Data["deviceID"].ToString();
            }

            if (req.Data["controllerNo"] == null || string.IsNullOrEmpty(req.Data["controllerNo"].ToString()))
            {
                throw new Exception("车道编号参数为空");
            }
            else
            {
                controllerNo = req.Data["controllerNo"].ToString();
            }
            if (req.Data["fullName"] == null || string.IsNullOrEmpty(req.Data["fullName"].ToString()))
            {
                throw new Exception("车道名称为空");
            }
            else
            {
                fullName = req.Data["fullName"].ToString();
            }
            // The time text must parse as a DateTime, but the later steps forward the original
            // text, not the parsed value.
            if (req.Data["time"] == null || string.IsNullOrEmpty(req.Data["time"].ToString())
                || !DateTime.TryParse(req.Data["time"].ToString(), out time))
            {
                throw new Exception("发生时间参数为空或者无效值,时间格式 yyyy-MM-dd HH:mm:ss.fff");
            }
            if (req.Data["gateLimitState"] == null || string.IsNullOrEmpty(req.Data["gateLimitState"].ToString())
                 || !int.TryParse(req.Data["gateLimitState"].ToString(), out limitState))
            {
                throw new Exception("闸杆的限位状态值参数为空或者无效值");
            }
            // inOut must parse to 0 or 1; for example "2" or "in" is rejected.
            if (req.Data["inOut"] == null || string.IsNullOrEmpty(req.Data["inOut"].ToString())
                || !int.TryParse(req.Data["inOut"].ToString(), out inOut) || inOut < 0 || inOut > 1)
            {
                throw new Exception("进出场类型参数为空或者无效值:0：入口；1：出口");
            }

            // Starts as success; AfterHandle may downgrade the code and status when the downstream
            // notice fails.
            ResJsonPacket ret = new ResJsonPacket();
            ret.Code = 200;
            ret.Status = true;
            if (ret.Status)
            {
                AfterHandle(req, ret);
            }
            return ret;
        }
        private void AfterHandle(JsonPacket requestContext, ResJsonPacket ret)
        {
            // Only the exact lowercase code in the case label takes the custom route; any other
            // value, including null or a differently cased one, falls to DefaultProcess.
            switch (ReadDbSet.CustomerCode)
            {
                case "sanding":
                    // ServiceKey comes from Branch.PrivateKey of the config section named "c";
                    // this lookup runs outside any try, so a failure here throws out of Handle.
                    var section = ConfigurationManager.GetSection("c") as CenterSection;
                    var gateState = new GateState();
                    gateState.ServiceKey= section.Branch.PrivateKey;
                    gateState.DeviceID = requestContext.Data["deviceID"].ToString();
                    gateState.ControllerNo = requestContext.Data["controllerNo"].ToString();
                    gateState.FullName = requestContext.Data["fullName"].ToString();
                    gateState.InOut = requestContext.Data["inOut"].ToString();
                    gateState.Time = requestContext.Data["time"].ToString();
                    gateState.GateLimitState = requestContext.Data["gateLimitState"].ToString();
                    //线圈状态可能为空
                    if (requestContext.Data["coilGateState"] != null && requestContext.Data["coilGateState"].ToString() != "")
                    {
                        // Left unset when the field is absent or empty, so the model keeps its
                        // default.
                        gateState.CoilGateState = requestContext.Data["coilGateState"].ToString();
                    }
                    NoticeSanDing(gateState, ret);
                    break;
                default:
                    DefaultProcess(requestContext, ret);
                    break;
            }
        }
        
        /// <summary>
        /// Public and static, so it needs no handler instance; it reports 521 both when the service
        /// returns an unsuccessful result and when the call throws, logging only the thrown case.
        /// </summary>
        public static void NoticeSanDing(GateState gateState, ResJsonPacket ret)
        {
            try
            {
                var sdService = ObjectFactory.GetService<SanDingService>();
                var resRes = sdService.NoticeGateState(gateState);
                if (resRes.Success)
                {
                    ret.Message = "通知闸杆状态变化成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = resRes.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                tordenia.os.Util.Logger.GetRoot().Error("通知闸杆状态变化时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }
        /// <summary>
        /// Fallback route for every other customer code; it reports 500 when ErrCode is nonzero or
        /// the call throws.
        /// </summary>
        private void DefaultProcess(JsonPacket requestContext, ResJsonPacket ret)
        {
            try
            {
                var gateState = new ParkGateStateModel();
                gateState.DeviceID = requestContext.Data["deviceID"].ToString();
                gateState.ControllerNo = requestContext.Data["controllerNo"].ToString();
                gateState.FullName = requestContext.Data["fullName"].ToString();
                gateState.InOut = requestContext.Data["inOut"].ToString();
                gateState.Time = requestContext.Data["time"].ToString();
                gateState.GateLimitState = requestContext.Data["gateLimitState"].ToString();
                //线圈状态可能为空
                if (requestContext.Data["coilGateState"] != null && requestContext.Data["coilGateState"].ToString() != "")
                {
                    gateState.CoilGateState = requestContext.Data["coilGateState"].ToString();
                }
                var notifySvr = CenterFactory.GetService<NotifyDataService>();
                var res = notifySvr.NotifyParkGateState(gateState);
                // ErrCode 0 is the only value treated as success; ErrMsg becomes the message in
                // both branches.
                if (res.ErrCode == 0)
                {
                    ret.Message = res.ErrMsg;
                }
                else
                {
                    ret.Code = 500;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
                // Unlike the custom route, this path clears Data and does not log the exception.
                ret.Data = null;
            }
        }
    }
}
