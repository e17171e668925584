/*
 * Lifts a face entry from the blacklist. It first checks through the face service that the uuId is
 * enrolled and currently blacklisted, then asks the shake web service to move it with ToWhile.
 * Missing parameters throw out of Handle, while lookup results and remote errors come back as a
 * ResJsonPacket.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Pub;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 客户端请求解除人脸黑名单
    /// </summary>
    public class FaceBlacklistRemoveHandler : HandlerBase
    {
        #region public FaceBlacklistRemoveHandler(ServiceItemElement config)
        public FaceBlacklistRemoveHandler(ServiceItemElement config)
            : base(config)
        {
        }
        #endregion

        #region public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            string uuId = "";
            #region 获取参数
            // These checks throw instead of returning a packet, and they sit outside the try, so
            // the caller of Handle receives the exception. An id of spaces passes the "" test.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            if (req.Data["uuId"] == null || req.Data["uuId"].ToString() == "")
            {
                throw new Exception("用户注册号为空");
            }

            uuId = req.Data["uuId"].ToString();
            #endregion

            // Defaults to failure, so the early return for an unknown id only needs a message.
            ResJsonPacket resJsonPacket = new ResJsonPacket();
            resJsonPacket.Code = 500;
            resJsonPacket.Status = false;
            try
            {
                #region 解除人脸黑名单
                PubFactory fact = new PubFactory();
                ALROREN.Pub.Face.IFaceService faceService = fact.GetService<ALROREN.Pub.Face.IFaceService>();
                //判断人脸注册号是否存在
                ALROREN.Pub.Face.FaceEnrollModel faceEnroll = faceService.GetFaceEnrollById(uuId);
                // An id with no enrollment stops here, before the blacklist lookup or any remote
                // call.
                if (faceEnroll == null)
                {
                    resJsonPacket.Message = "解除人脸黑名单失败,该用户注册号不存在";
                    return resJsonPacket;
                }
                //判断人脸是否黑名单
                bool isBlack = faceService.IsBlack(uuId);
                // A face not on the blacklist is answered with the message that the entry is
                // already lifted, and no remote call is made.
                if (!isBlack)
                {
                    return new ResJsonPacket(false, 500, "该黑名单已解除");
                }

                // Success is set before the remote call; if ToWhile throws, the catch sets the failure.
                resJsonPacket.Code = 200;
                resJsonPacket.Status = true;
                ALROREN.Center.WSProxy.ShakeWebService.ShakeSoapClient shakeWebService = WSProxyFactory.GetShakeWebService();
                shakeWebService.ToWhile(uuId);
                #endregion

            }
            catch (Exception ex)
            {
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;
                // Errors from the face service or the remote call are logged and returned as a 500
                // packet with the exception message.
                Logger.GetRoot().Error("解除人脸黑名单时出现错误：", ex);
            }

            return resJsonPacket;
        }
        #endregion
    }
}
