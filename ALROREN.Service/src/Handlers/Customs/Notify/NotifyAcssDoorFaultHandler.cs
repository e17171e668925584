/*
 * Validates a door-fault alarm notification and forwards it to the notification data service.
 * Handle checks the required fields of req.Data in turn: device ID, controller number, door point
 * name, time, fault type and reader number. It throws on the first one that is missing, empty or
 * unparseable. Only after every check passes does DefaultProcess read the same fields again into
 * an AcssDoorFaultModel and send it to NotifyDataService, obtained from CenterFactory. The
 * service's ErrCode then becomes the response status: 0 gives Status true and Code 200, while any
 * other code or any exception gives Status false and Code 500.
 */
using ALROREN.Center;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Notify;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs.Notify
{
    /// <summary>
    /// 门点故障报警通知
    /// </summary>
    public class NotifyAcssDoorFaultHandler : HandlerBase
    {
        public NotifyAcssDoorFaultHandler(ServiceItemElement config) : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空或者无效值");
            }

            string deviceId = "";
            string controllerId = "";
            DateTime date ;
            string name = "";
            int faultType = 1;
            int doorNo = 0;


            if (req.Data["deviceID"] == null || string.IsNullOrEmpty(req.Data["deviceID"].ToString()))
            {
                throw new Exception("设备ID参数为空或者无效值");
            }
            deviceId = req.Data["deviceID"].ToString();
            if (req.Data["controllerNo"] == null || string.IsNullOrEmpty(req.Data["controllerNo"].ToString()))
            {
                throw new Exception("控制机编号参数为空或者无效值");
            }
            controllerId = req.Data["controllerNo"].ToString();
            if (req.Data["fullName"] == null || string.IsNullOrEmpty(req.Data["fullName"].ToString()))
            {
                throw new Exception("门点名称参数为空或者无效值");
            }
            name = req.Data["fullName"].ToString();
            // The time only has to pass DateTime.TryParse, which follows the current culture, so
            // formats other than the one named in the message can pass; the parsed date is not
            // used later, and the raw string is what reaches the model.
            if (req.Data["time"] == null || string.IsNullOrEmpty(req.Data["time"].ToString()) || !DateTime.TryParse(req.Data["time"].ToString(),out date))
            {
                throw new Exception("发生时间参数为空或者无效值,时间格式 yyyy-MM-dd HH:mm:ss.fff");
            }
            // Only integer parsing is checked here, with no range, so a value such as 7 is
            // accepted as a fault type.
            if (req.Data["doorFault"] == null || string.IsNullOrEmpty(req.Data["doorFault"].ToString()) || !int.TryParse(req.Data["doorFault"].ToString(), out faultType))
            {
                throw new Exception("门点故障报警类型参数为空或者无效值");
            }
            // The reader number must be a non-negative integer: "0" passes, while "-1" parses but
            // is rejected.
            if (req.Data["doorno"] == null || string.IsNullOrEmpty(req.Data["doorno"].ToString()) || !int.TryParse(req.Data["doorno"].ToString(), out doorNo)||doorNo<0)
            {
                throw new Exception("读头号参数为空或者无效值");
            }

            ResJsonPacket resJson = new ResJsonPacket();
            resJson.Code = 500;
            resJson.Status = false;
            ReadDbSet.CustomerCode.ToLower();
            resJson = DefaultProcess(req);
            return resJson;
        }

        ResJsonPacket DefaultProcess(JsonPacket requestContext)
        {
            ResJsonPacket resPack = new ResJsonPacket { Status = true, Code = 200, Data = null };
            try
            {
                AcssDoorFaultModel model = new AcssDoorFaultModel();
                model.controllerNo = requestContext.Data["controllerNo"].ToString();
                model.deviceID = requestContext.Data["deviceID"].ToString();
                model.fullName = requestContext.Data["fullName"].ToString();
                // These strings already passed int.TryParse in Handle, so when reached through
                // Handle the Convert calls receive valid integers.
                model.doorno = Convert.ToInt32(requestContext.Data["doorno"].ToString());
                model.doorFault = Convert.ToInt32(requestContext.Data["doorFault"].ToString());
                model.time = requestContext.Data["time"].ToString();

                var ser = CenterFactory.GetService<NotifyDataService>();
                var result = ser.NotifyAcssDoorFault(model);
                // On success the service's ErrMsg is still copied into the response message.
                if (result.ErrCode == 0)
                {
                    resPack.Message = result.ErrMsg;
                }
                else
                {
                    resPack.Code = 500;
                    resPack.Status = false;
                    resPack.Message = result.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                resPack.Code = 500;
                resPack.Status = false;
                resPack.Message = ex.Message;
                resPack.Data = null;
            }
            return resPack;
        }
    }





}
