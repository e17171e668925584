/*
 * Reports an abnormal vehicle exit to the remote parking web service. The handler first requires
 * deviceID as an integer and a non-empty outDate, then reads the optional deviceName,
 * licensePlate, imgUrl and openId. It calls UploadAbnormalOutData with the area ID from the
 * CatAreaID app setting. Service error codes and exceptions are turned into a failed response
 * rather than being thrown.
 */
using System;
using System.Configuration;
using tordenia.os.Util;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Service.Configurations;
using ResResult = ALROREN.Center.WSModel.ResResult;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 出场时上传异常出场记录到云平台，云平台生成异常出场订单
    /// </summary>
    public class CatUploadAbnormalOutDataHandler : HandlerBase
    {
        public CatUploadAbnormalOutDataHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            int deviceId = 0;
            // This local time, taken when Handle starts, is the exit time passed to the service.
            // The request's outDate is only checked for presence.
            DateTime outDate = DateTime.Now; //出场时间

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            // The value must parse as an Int32. For example, "12" passes, while "12a" or a missing
            // key returns code 500.
            if (req.Data["deviceID"] == null || !int.TryParse(req.Data["deviceID"].ToString(), out deviceId))
            {
                return new ResJsonPacket(false, 500, "控制机的设备ID为空或非整型数字");
            }

            if (req.Data["outDate"] == null || string.IsNullOrEmpty(req.Data["outDate"].ToString()))
            {
                return new ResJsonPacket(false, 500, "请求出场时间为空");
            }

            string deviceName = string.Empty;
            if (req.Data["deviceName"] != null)
            {
                deviceName = req.Data["deviceName"].ToString();
            }

            string licensePlate = string.Empty;
            if (req.Data["licensePlate"] != null)
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }

            string imgUrl = string.Empty;
            if (req.Data["imgUrl"] != null)
            {
                imgUrl = req.Data["imgUrl"].ToString();
            }

            int openid = 0;
            if (req.Data["openId"] != null)
            {
                // A non-numeric openId is ignored and leaves openid at 0.
                int.TryParse(req.Data["openId"].ToString(), out openid);
            }

            ResJsonPacket response = new ResJsonPacket { Code = 200, Status = true };

            try
            {
                CAToneParkWebService toneParkWebService = WSProxyFactory.GetCAToneParkWebService();
                // Reading and converting CatAreaID happens inside the try, so a missing or
                // non-numeric setting becomes a 500 response with the exception message.
                ResResult toneParkResult = toneParkWebService.UploadAbnormalOutData(Convert.ToInt32(ConfigurationManager.AppSettings["CatAreaID"].ToString()), deviceId, deviceName, licensePlate, imgUrl, openid, outDate);
                if (toneParkResult.ErrCode != 0)
                {
                    // ErrCode 0 means success. An ErrCode of 200 is rewritten to 500 so a failure
                    // is never returned with the success code; any other code is passed through
                    // as-is.
                    if (toneParkResult.ErrCode == 200)
                    {
                        response.Code = 500;
                    }
                    else
                    {
                        response.Code = toneParkResult.ErrCode;
                    }

                    response.Status = false;
                    response.Message = toneParkResult.ErrMsg;
                    Logger.GetRoot().Error("上传异常出场记录到云平台时出现错误:" + toneParkResult.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
                Logger.GetRoot().Error("上传异常出场记录到云平台时出现错误:", ex);
            }

            return response;
        }
    }
}
