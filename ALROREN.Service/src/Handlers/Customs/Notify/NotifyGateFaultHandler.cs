/*
 * Accepts a gate-fault alarm for a lane, checks every field, and relays it to the service center
 * through NotifyDataService.NotifyGateFault. Handle validates the input and throws on bad data,
 * leaving the reporting of those errors to its caller. DefaultProcess re-reads the same fields
 * into a GateFaultModel, sends it, and converts the result or any exception into a ResJsonPacket.
 * Because both methods read the request independently, a field added to the model needs a matching
 * check in Handle.
 */
using ALROREN.Center;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Notify;
using TordeNia.Common.Data;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SqlTypes;

namespace ALROREN.Service.Handlers.Customs.Notify
{
    public class NotifyGateFaultHandler : HandlerBase
    {
        public NotifyGateFaultHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 通道故障报警时通知服务中心
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            // Validation failures throw rather than return a 500 packet, so whoever calls Handle
            // decides how they are reported.
            if (req.Data == null)
            {
                throw new Exception("参数为空或者无效值");
            }
            string deviceID = "";
            string controllerNo = "";
            DateTime time;
            string fullName = "";
            int gateFault = 1;
            int ioFlag = 0;
            if (req.Data["deviceID"] == null || string.IsNullOrEmpty(req.Data["deviceID"].ToString()))
            {
                throw new Exception("设备ID参数为空或者无效值");
            }
            deviceID = req.Data["deviceID"].ToString();
            if (req.Data["controllerNo"] == null || string.IsNullOrEmpty(req.Data["controllerNo"].ToString()))
            {
                throw new Exception("控制机编号参数为空或者无效值");
            }
            controllerNo = req.Data["controllerNo"].ToString();
            if (req.Data["fullName"] == null || string.IsNullOrEmpty(req.Data["fullName"].ToString()))
            {
                throw new Exception("通道名称参数为空或者无效值");
            }
            fullName = req.Data["fullName"].ToString();
            // time must parse with DateTime.TryParse, but the parsed value is discarded and the
            // original text is forwarded unchanged.
            if (req.Data["time"] == null || string.IsNullOrEmpty(req.Data["time"].ToString()) || !DateTime.TryParse(req.Data["time"].ToString(), out time))
            {
                throw new Exception("发生时间参数为空或者无效值,时间格式 yyyy-MM-dd HH:mm:ss.fff");
            }
            // gateFault accepts any integer. Only ioFlag is range-checked, to 0 for entry or 1 for
            // exit, so "2" or "-1" is rejected.
            if (req.Data["gateFault"] == null || string.IsNullOrEmpty(req.Data["gateFault"].ToString()) || !int.TryParse(req.Data["gateFault"].ToString(), out gateFault))
            {
                throw new Exception("通道故障报警类型参数为空或者无效值");
            }
            if (req.Data["ioFlag"] == null || string.IsNullOrEmpty(req.Data["ioFlag"].ToString()) || !int.TryParse(req.Data["ioFlag"].ToString(), out ioFlag) || ioFlag < 0 || ioFlag > 1)
            {
                throw new Exception("进出标识参数为空或者无效值:0：入口；1：出口");
            }

            var resJsonP = new ResJsonPacket();
            resJsonP.Code = 500;
            resJsonP.Status = false;
            ReadDbSet.CustomerCode.ToLower();
            // Reached only once all six fields are present and valid, which lets DefaultProcess
            // convert them without further checks.
            resJsonP = DefaultProcess(req);
            return resJsonP;
        }

        /// <summary>
        /// 默认处理
        /// </summary>
        private ResJsonPacket DefaultProcess(JsonPacket requestContext)
        {
            ResJsonPacket resJsonP = new ResJsonPacket()
            {
                Status = true,
                Code = 200,
                Data = null
            };
            try
            {
                GateFaultModel message = new GateFaultModel();
                message.controllerNo = requestContext.Data["controllerNo"].ToString();
                message.deviceID = requestContext.Data["deviceID"].ToString();
                message.fullName = requestContext.Data["fullName"].ToString();
                message.gateFault = Convert.ToInt32(requestContext.Data["gateFault"].ToString());
                message.ioFlag = Convert.ToInt32(requestContext.Data["ioFlag"].ToString());
                message.time = requestContext.Data["time"].ToString();
                var service = CenterFactory.GetService<NotifyDataService>();
                // ErrCode 0 keeps Code 200 and passes ErrMsg through as Message; any other ErrCode
                // yields 500 with the same ErrMsg.
                var result = service.NotifyGateFault(message);
                if (result.ErrCode == 0)
                {
                    resJsonP.Message = result.ErrMsg;
                }
                else
                {
                    resJsonP.Code = 500;
                    resJsonP.Status = false;
                    resJsonP.Message = result.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the model or calling the center become a 500 packet
                // carrying the exception text, so DefaultProcess returns rather than throws.
                resJsonP.Code = 500;
                resJsonP.Status = false;
                resJsonP.Message = ex.Message;
                resJsonP.Data = null;
            }
            return resJsonP;
        }

    }
}
