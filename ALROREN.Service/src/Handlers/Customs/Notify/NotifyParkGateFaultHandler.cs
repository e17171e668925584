/*
 * Accepts a fault report for a parking gate or plate reader and passes it to the notify data
 * service. Handle validates the shared fields (deviceID, controllerNo, fullName, time, gateFault,
 * ioFlag) and throws on the first bad one. DefaultProcess then reads the raw request again and
 * builds a gate-fault model, a plate-reader model or both, depending on which optional keys are
 * present. It maps the service result onto a ResJsonPacket. Validation errors propagate to the
 * caller, while errors during notification become a 500 response.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm;
using ALROREN.Park.Controller;
using ALROREN.Center.Notify;
using ALROREN.Center.WSModel;

namespace ALROREN.Service.Handlers.Customs.Notify
{
    public class NotifyParkGateFaultHandler : HandlerBase
    {
        /// <summary>
        /// construct function
        /// </summary>
        /// <param name="config">handle config</param>
        public NotifyParkGateFaultHandler(ServiceItemElement config)
            : base(config)
        {
        }

        #region Override Handle Method

        /// <summary>
        /// 处理业务请求
        /// </summary>
        /// <param name="req">请求上下文</param>
        /// <returns>返回</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            // Checked first, since every later check indexes req.Data.
            if (req.Data == null)
                throw new Exception("参数为空或者无效值");

            string deviceID = "";
            string controllerNo = "";
            DateTime time ;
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
                throw new Exception("道闸名称参数为空或者无效值");
            }
            fullName = req.Data["fullName"].ToString(); 
            // time is parsed only to validate it; DefaultProcess forwards the original string, so
            // the text is sent exactly as received, not in a normalised format.
            if (req.Data["time"] == null || string.IsNullOrEmpty(req.Data["time"].ToString()) || !DateTime.TryParse(req.Data["time"].ToString(), out time))
            {
                throw new Exception("发生时间参数为空或者无效值,时间格式 yyyy-MM-dd HH:mm:ss.fff");
            }
            if (req.Data["gateFault"] == null || string.IsNullOrEmpty(req.Data["gateFault"].ToString()) || !Int32.TryParse(req.Data["gateFault"].ToString(),out gateFault))
            {
                throw new Exception("道闸故障报警类型参数为空或者无效值");
            }
            // ioFlag must parse and be 0 or 1; for example, "2" or "-1" are rejected even though
            // they parse.
            if (req.Data["ioFlag"] == null || string.IsNullOrEmpty(req.Data["ioFlag"].ToString()) || !Int32.TryParse(req.Data["ioFlag"].ToString(), out ioFlag) || ioFlag < 0 || ioFlag > 1)
            {
                throw new Exception("进出标识参数为空或者无效值:0：入口；1：出口");
            }
            ResJsonPacket resp = new ResJsonPacket();
            resp.Code = (int)HttpStatusCode.InternalServerError;
            resp.Status = false;

            ReadDbSet.CustomerCode.ToLower();
            resp = DefaultProcess(req);

            return resp;
        }

        /// <summary>
        /// Sends one or two notifications and turns the last result into the response. Any
        /// exception is caught and returned as Code 500 with Status false, including a
        /// FormatException from Convert.ToInt32 on an optional field.
        /// </summary>
        private ResJsonPacket DefaultProcess(JsonPacket requestContext)
        {
            ResJsonPacket resp = new ResJsonPacket()
            {
                Status = true,
                Code = 200,
                Data = null
            };
            NotifyDataService svr = Center.CenterFactory.GetService<NotifyDataService>();
            ResResult r=null;
            try
            {
                // The gate-fault model is sent only when coilGateFaultType is present and
                // non-empty; its value must convert to an int, or the catch below handles the
                // failure.
                if (requestContext.Data["coilGateFaultType"] != null &&  requestContext.Data["coilGateFaultType"].ToString()!="")
                {
                    ParkGateFaultModel lightInParam = new ParkGateFaultModel();
                    lightInParam.controllerNo = requestContext.Data["controllerNo"].ToString();
                    lightInParam.deviceID = requestContext.Data["deviceID"].ToString();
                    lightInParam.fullName = requestContext.Data["fullName"].ToString();
                    lightInParam.gateFault = Convert.ToInt32(requestContext.Data["gateFault"].ToString());
                    lightInParam.ioFlag = Convert.ToInt32(requestContext.Data["ioFlag"].ToString());
                    lightInParam.time = requestContext.Data["time"].ToString();
                    lightInParam.coilGateFaultType = Convert.ToInt32( requestContext.Data["coilGateFaultType"].ToString());
                    r = svr.NotifyParkGateFault(lightInParam);
                }
                // This block is independent of the one above. When both keys are present, two
                // notifications are sent and r holds only the second result, so the first outcome
                // does not affect the response.
                if (requestContext.Data["LicensePlateReaderState"] != null && requestContext.Data["LicensePlateReaderState"].ToString() != "")
                {
                    ParkLicensePlateFaultModel lightInParam = new ParkLicensePlateFaultModel();
                    lightInParam.controllerNo = requestContext.Data["controllerNo"].ToString();
                    lightInParam.deviceID = requestContext.Data["deviceID"].ToString();
                    lightInParam.fullName = requestContext.Data["fullName"].ToString();
                    lightInParam.gateFault = Convert.ToInt32(requestContext.Data["gateFault"].ToString());
                    lightInParam.ioFlag = Convert.ToInt32(requestContext.Data["ioFlag"].ToString());
                    lightInParam.time = requestContext.Data["time"].ToString();
                    lightInParam.LicensePlateReaderState = Convert.ToInt32(requestContext.Data["LicensePlateReaderState"].ToString());
                    r = svr.NotifyParkGateFault(lightInParam);
                }
                // If neither optional key was present, r is still null here and reading ErrCode
                // throws, which the catch turns into a 500 response. ErrCode 0 counts as success,
                // and the service message is passed through either way.
                if (r.ErrCode == 0)
                {
                    resp.Message = r.ErrMsg;
                }
                else
                {
                    resp.Code = 500;
                    resp.Status = false;
                    resp.Message =r.ErrMsg;
                }
            }
            catch (System.Exception oEx)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = oEx.Message;
                resp.Data = null;
            }
            return resp;
        }
        #endregion
    }
}
