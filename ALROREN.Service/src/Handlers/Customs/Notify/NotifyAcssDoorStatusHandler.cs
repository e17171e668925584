/*
 * Passes an access-control door status report on to NotifyDataService. Handle checks six request
 * fields in order and throws on the first one that is missing or invalid, so these errors leave
 * the method as exceptions rather than packets. DefaultProcess then reads the same fields again
 * and builds an AcssDoorStatusModel. It maps the service reply to a ResJsonPacket and turns its
 * own errors into 500 packets.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using ALROREN.Park.Order;
using ALROREN.Park.Controller;
using ALROREN.Pub;
using ALROREN.Park;
using ALROREN.Park.Ralleren;
using ALROREN.Center;
using ALROREN.Center.Notify;

namespace ALROREN.Service.Handlers.Customs.Notify
{
    /// <summary>
    /// 通知门禁门点状态
    /// </summary>
    public class NotifyAcssDoorStatusHandler : HandlerBase
    {
        public NotifyAcssDoorStatusHandler(ServiceItemElement config)
            : base(config) { }

        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new System.Exception("参数为空或者无效值");
            }

            string DeviceID = "";
            string ControllerNo = "";
            DateTime Time;
            string Fullname = "";
            int Doorno = 1;
            int DoorStatus = 0;

            if (req.Data["deviceID"] != null && !string.IsNullOrEmpty(req.Data["deviceID"].ToString()))
            {
                DeviceID = req.Data["deviceID"].ToString();
            }
            else
            {
                throw new System.Exception("设备ID参数为空或者无效值");
            }

            if (req.Data["controllerNo"] != null && !string.IsNullOrEmpty(req.Data["controllerNo"].ToString()))
            {
                ControllerNo = req.Data["controllerNo"].ToString();
            }
            else
            {
                throw new System.Exception("控制机编号参数为空或者无效值");
            }
            if (req.Data["fullName"] != null && !string.IsNullOrEmpty(req.Data["fullName"].ToString()))
            {
                Fullname = req.Data["fullName"].ToString();
            }
            else
            {
                throw new System.Exception("门点名称参数为空或者无效值");
            }
            // This check only rejects text that DateTime.TryParse cannot read; DefaultProcess
            // forwards the original string, not a parsed value.
            if (req.Data["time"] != null && !string.IsNullOrEmpty(req.Data["time"].ToString()) && DateTime.TryParse(req.Data["time"].ToString(), out Time))
            {
            }
            else
            {
                throw new System.Exception("发生时间参数为空或者无效值,时间格式 yyyy-MM-dd HH:mm:ss.fff");
            }
            // The door number must parse and be 0 or more, so "-1" parses but is rejected, and
            // "1a" is rejected too.
            if (req.Data["doorno"] != null && !string.IsNullOrEmpty(req.Data["doorno"].ToString()) && int.TryParse(req.Data["doorno"].ToString(), out Doorno) && Doorno >= 0)
            {
            }
            else
            {
                throw new System.Exception("读头号参数为空或者无效值,进出场标识");
            }
            // Any integer is accepted for doorStatus; its range is not checked here.
            if (req.Data["doorStatus"] != null && !string.IsNullOrEmpty(req.Data["doorStatus"].ToString()) && int.TryParse(req.Data["doorStatus"].ToString(), out DoorStatus))
            {
            }
            else
            {
                throw new System.Exception("门点状态类型编码参数为空或者无效值");
            }


            ResJsonPacket rp = new ResJsonPacket();
            rp.Code = 500;
            rp.Status = false;
            

            ReadDbSet.CustomerCode.ToLower();
            // Must come after the checks above: DefaultProcess converts doorno and doorStatus with
            // Convert.ToInt32 unguarded, which holds only because both were already validated.
            rp = DefaultProcess(req);
            return rp;
        }

        /// <summary>
        /// Returns 200 with the service's ErrMsg as the message when ErrCode is 0, and 500 with
        /// ErrMsg otherwise. Any exception while building the model or calling the service becomes
        /// a 500 with its message and null Data.
        /// </summary>
        private ResJsonPacket DefaultProcess(JsonPacket requestContext)
        {
            var r = new ResJsonPacket() { Status = true, Code = 200, Data = null };

            try
            {
                var model = new AcssDoorStatusModel();
                model.controllerNo = requestContext.Data["controllerNo"].ToString();
                model.deviceID = requestContext.Data["deviceID"].ToString();
                model.fullName = requestContext.Data["fullName"].ToString();
                model.doorno = Convert.ToInt32(requestContext.Data["doorno"].ToString());
                model.doorStatus = Convert.ToInt32(requestContext.Data["doorStatus"].ToString());
                model.time = requestContext.Data["time"].ToString();

                // The service is resolved through CenterFactory on each call.
                var parkingService = CenterFactory.GetService<NotifyDataService>();
                var res = parkingService.NotifyAcssDoorStatus(model);
                if (res.ErrCode == 0)
                {
                    r.Message = res.ErrMsg;
                }
                else
                {
                    r.Code = 500;
                    r.Status = false;
                    r.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                r.Code = 500;
                r.Status = false;
                r.Message = ex.Message;
                r.Data = null;
            }

            return r;
        }
    }
}
