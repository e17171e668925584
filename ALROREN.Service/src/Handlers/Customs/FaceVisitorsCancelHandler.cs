/*
 * Two request handlers. ResultCallbackHandler reads face-distribution progress fields from a
 * request and packs them into a FaceDistributedModel, then POSTs that model as JSON to the address
 * in the FaceResultCallbackAddress app setting. FaceVisitorsCancelHandler cancels a visitor order
 * in three checked steps: the order must exist, its callback status must not be 1, and its face
 * record must be cleared. Both handlers build a packet with Code 500 and Status false, and switch
 * it to 200/true only at the point of success, so any early return or caught exception reports
 * failure.
 */
using ALROREN.Center.WSModel;
using System;
using g = System.Collections.Generic;
using System.Configuration;
using System.Net;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 车场服务器回调下发结果处理程序
    /// </summary>
    public class ResultCallbackHandler : HandlerBase
    {
        public ResultCallbackHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            // Each field below keeps this default when its key is absent or its text is empty, so
            // a bare request still sends a callback with empty strings, false and zero counts.
            var controllerNo = "";
            var isCompleted = false;
            var total = 0;
            var doneCount = 0;
            var message = "";
            var doloadStr = "";

            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            if (req.Data["controllerNo"] != null && req.Data["controllerNo"].ToString() != "")
            {
                controllerNo = req.Data["controllerNo"].ToString();
            }

            if (req.Data["isCompleted"] != null && req.Data["isCompleted"].ToString() != "")
            {
                // Parsing happens before the try block, so text that Convert.ToBoolean or
                // Convert.ToInt32 rejects, such as "yes" or "12a", throws out of Handle instead of
                // becoming a 500 packet.
                isCompleted = Convert.ToBoolean(req.Data["isCompleted"].ToString());
            }

            if (req.Data["total"] != null && req.Data["total"].ToString() != "")
            {
                total = Convert.ToInt32(req.Data["total"].ToString());
            }

            if (req.Data["doneCount"] != null && req.Data["doneCount"].ToString() != "")
            {
                doneCount = Convert.ToInt32(req.Data["doneCount"].ToString());
            }

            if (req.Data["message"] != null && req.Data["message"].ToString() != "")
            {
                message = req.Data["message"].ToString();
            }

            if (req.Data["doloadStr"] != null && req.Data["doloadStr"].ToString() != "")
            {
                doloadStr = req.Data["doloadStr"].ToString();
            }

            ALROREN.Center.Comm.Packets.ResJsonPacket resPacket = new Center.Comm.Packets.ResJsonPacket();
            resPacket.Code = 500;
            resPacket.Status = false;
            HttpWebResponse response = null;
            string url = ConfigurationManager.AppSettings["FaceResultCallbackAddress"];

            ResultCallback.FaceDistributedModel model = new ResultCallback.FaceDistributedModel()
            {
                ControllerNo = controllerNo,
                IsCompleted = isCompleted,
                Total = total,
                DoneCount = doneCount,
                Message = message,
                DoloadStr = doloadStr,
            };

            var jsonData = tordenia.os.Util.ObjectFactory.JsonSerializeWithFormat(model);
            Center.Comm.Logger.GetRoot().Info(string.Format("人脸下发结果回调:url={0},data={1}", url, jsonData));
            try
            {
                // The response is closed at once to release it, and its status and body are never
                // inspected, so any call that returns without throwing counts as success.
                response = Center.Comm.HttpHelper.CreatePostHttpResponse(url, jsonData, 10000, "application/json", null, null, null, null);
                if (response != null) response.Close();
                resPacket.Code = 200;
                resPacket.Status = true;
            }
            catch (WebException ex)
            {
                // Network errors and all other exceptions are handled the same way: they are
                // logged, the exception text goes into Message, and Code stays 500.
                Center.Comm.Logger.GetRoot().Error("车场服务器无法回调人脸下发结果", ex);
                resPacket.Message = string.Format("车场服务器无法回调人脸下发结果:{0}", ex);
            }
            catch (Exception ex)
            {
                Center.Comm.Logger.GetRoot().Error("车场服务器无法回调人脸下发结果", ex);
                resPacket.Message = string.Format("车场服务器无法回调人脸下发结果:{0}", ex);
            }


            return resPacket;
        }
    }

    /// <summary>
    /// 取消访客预约
    /// </summary>
    public class FaceVisitorsCancelHandler : HandlerBase
    {
        public FaceVisitorsCancelHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            var visitorOrderNo = "";
            var result = false;
            // A missing data object or order number throws before the failure packet exists, so
            // the caller sees an exception rather than a 500 response.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            if (req.Data["visitorOrderNo"] == null || req.Data["visitorOrderNo"].ToString() == "")
            {
                throw new Exception("访客订单编号为空");
            }

            ALROREN.Center.Comm.Packets.ResJsonPacket resPacket = new Center.Comm.Packets.ResJsonPacket();
            resPacket.Code = 500;
            resPacket.Status = false;
            try
            {
                visitorOrderNo = req.Data["visitorOrderNo"].ToString();
                Park.ParkFactory factory = new Park.ParkFactory();
                var FaceService = factory.GetService<Pub.Face.IFaceService>();
                var GuestService = factory.GetService<Pub.Guest.IGuestService>();
                // An unknown order number returns a new failure packet with its own message
                // instead of the shared resPacket.
                if (!GuestService.ExistsOrder(visitorOrderNo))
                {
                    return new Center.Comm.Packets.ResJsonPacket(false, 500, "该访客订单编号不存在");
                }

                // A callback status of 1 is refused with the already-entered message before any
                // face data is touched.
                int status = GuestService.GetCallBackStatus(visitorOrderNo);
                if (status == 1)
                {
                    resPacket.Message = "已入场的访客订单不允许取消";
                    return resPacket;
                }

                // The face is cleared before the order is cancelled, so an error while clearing
                // leaves the order in place. This inner catch returns early so that the outer
                // catch cannot overwrite its message.
                try
                {
                    result = FaceService.ClearFace(Convert.ToString(GuestService.GetExamineUserId(visitorOrderNo)));
                }
                catch (Exception ex)
                {
                    Center.Comm.Logger.GetRoot().Error(String.Format("人脸注销时出现错误,不允许取消访客，[visitorOrderNo={0}]：",
                        visitorOrderNo), ex);
                    resPacket.Message = String.Format("人脸注销时出现错误,不允许取消访客，[visitorOrderNo={0}]：",
                        visitorOrderNo);
                    return resPacket;
                }

                // When ClearFace returns false, no cancellation is attempted and the packet is
                // returned as 500 with Message left unset.
                if (result)
                {
                    // A positive row count from CancelVistor means success; a count of zero keeps
                    // the 500 code and adds a deletion-failure message.
                    int count = GuestService.CancelVistor(visitorOrderNo);
                    if (count > 0)
                    {
                        resPacket.Code = 200;
                        resPacket.Status = true;
                    }
                    else
                    {
                        resPacket.Message = "访客订单取消失败：访客订单删除失败";
                    }
                }
            }
            catch (Exception ex)
            {
                resPacket.Message = ex.Message;
                Center.Comm.Logger.GetRoot().Error("访客订单取消时出现错误：", ex);
            }

            return resPacket;
        }
    }
}
