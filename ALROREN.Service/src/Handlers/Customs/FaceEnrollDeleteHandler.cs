/*
 * Unregisters a face-recognition enrollment identified by the request's uuid and reports the
 * outcome as a ResJsonPacket. Missing Data or uuid throws before any service call. Failures after
 * the face service is obtained come back as Code 500 responses instead of exceptions. The
 * enrollment is looked up first, so a missing record gets its own message and a successful reply
 * can carry the stored UUID and UserNo. When isDeliverToFace is "1", the uuid is also deleted
 * through the Shake web service after local unregistration succeeds.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using log4net;
using ALROREN.Pub.Face;
using ALROREN.Center.WSProxy;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 人脸识别注销处理
    /// </summary>
    public class FaceEnrollDeleteHandler : HandlerBase
    {
        public FaceEnrollDeleteHandler(ServiceItemElement config) : base(config)
		{
		}

        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            string isFace = "";
            if (req.Data["uuid"] == null || req.Data["uuid"].ToString() == "")
            {
                throw new Exception("参数uuid为空");
            }
            // Any non-empty value is kept, but only the exact string "1" later triggers the remote
            // deletion; if the key is absent or empty, isFace stays "".
            if (req.Data["isDeliverToFace"] != null && req.Data["isDeliverToFace"].ToString() != "")
            {
                 isFace= req.Data["isDeliverToFace"].ToString();
            }
            string uuid = req.Data["uuid"].ToString();


    		ResJsonPacket resJsonPacket = new ResJsonPacket();
    		
            // Starts as a failure reply holding uuid and an empty userNo, so every exit below
            // already has Code 500, Status false and the Data shape callers expect.
            resJsonPacket.Code = 500;
    		resJsonPacket.Status = false;
    		resJsonPacket.Data = new JObject();
    		resJsonPacket.Data["uuid"] = uuid;
    		resJsonPacket.Data["userNo"] = "";
    		
            ParkFactory parkFactory = new ParkFactory();
    		
    		IFaceService iFaceService = parkFactory.GetService<IFaceService>();
    		
            try
    		{
    			FaceEnrollModel faceEnrollById = iFaceService.GetFaceEnrollById(uuid);
    			if (faceEnrollById == null)
    			{
    				resJsonPacket.Status = false;
    				resJsonPacket.Code = 500;
    				resJsonPacket.Message = string.Format("注销人脸识别数据失败.不存在人脸识别数据uuid={0}.", uuid);
    			}
    			else
    			{
    				// Success is reported only when UnregisterFace returns true and no exception
    				// was thrown.
    				bool flag = iFaceService.UnregisterFace(uuid);
    				if (!flag)
    				{
    					resJsonPacket.Message = string.Format("注销人脸识别数据失败.uuid={0}.", uuid);
    					// Code 500 and Status false come from the defaults set before the try
    					// block.
    					return resJsonPacket;
    				}
    				resJsonPacket.Status = true;
    				resJsonPacket.Code = 200;
    				resJsonPacket.Data["uuid"] = faceEnrollById.UUID;
    				resJsonPacket.Data["userNo"] = faceEnrollById.UserNo;
    				resJsonPacket.Message = string.Format("注销人脸识别数据成功.uuid={0},userNo={1}.", faceEnrollById.UUID, faceEnrollById.UserNo);
                    // The remote call runs after the success fields are set. If it throws, the
                    // catch resets Code to 500 and Status to false, but Data still holds the
                    // record's uuid and userNo.
                    if(isFace =="1"){
                        Center.WSProxy.ShakeWebService.ShakeSoapClient wsProxy = WSProxyFactory.GetShakeWebService();
                        wsProxy.DeleteFaceData(uuid);
                    }
    			}
    		}
    		catch (Exception ex)
    		{
    			// The exception itself is not passed to the logger, only the uuid.
    			resJsonPacket.Code = 500;
    			resJsonPacket.Status = false;
    			resJsonPacket.Message = ex.Message;
    			Logger.GetRoot().Error(string.Format("注销人脸识别数据(uuid={0})时出现错误：", uuid));
    		}
    		return resJsonPacket;
        }
        

    }
}
