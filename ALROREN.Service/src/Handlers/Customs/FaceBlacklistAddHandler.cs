/*
 * Validates that the request carries a non-empty uuId, checks through the face service that an
 * enrollment exists for it, then asks the shake web service to blacklist it. Missing data or uuId
 * throws, while a missing enrollment or any error inside the try returns a failed packet with a
 * message.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using System.Web;

namespace ALROREN.Service.Handlers.Customs {
    public class FaceBlacklistAddHandler  : HandlerBase
    {
        public FaceBlacklistAddHandler(ServiceItemElement config) : base(config) {

        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(JsonPacket req) {

            string uuId = "";

            if (req.Data == null) {
                throw new Exception("参数为空");
            }

            #region 用户注册号
            // A null value or an empty string is rejected; whitespace passes.
            if(req.Data["uuId"] == null || req.Data["uuId"].ToString() == "") {
                throw new Exception("用户注册号为空");
            } else {
                uuId = req.Data["uuId"].ToString();
            }
            #endregion

            ALROREN.Center.Comm.Packets.ResJsonPacket res = new ResJsonPacket();
            // Failure is the default, so the early return for a missing enrollment reports 500.
            res.Code = (int)System.Net.HttpStatusCode.InternalServerError;
            res.Status = false;
            
            try {
                ALROREN.Pub.PubFactory factory = new ALROREN.Pub.PubFactory();
                ALROREN.Pub.Face.IFaceService faceService = factory.GetService<ALROREN.Pub.Face.IFaceService>();
              
                ALROREN.Pub.Face.FaceEnrollModel model = faceService.GetFaceEnrollById(uuId);
                if (model == null) {
                    res.Message = "添加人脸黑名单失败,该用户注册号不存在";
                    return res;
                }

                // Success is set before the web service call; if ToBlack throws, the catch resets
                // both fields to failure.
                res.Code = (int)System.Net.HttpStatusCode.OK;
                res.Status = true;

                ALROREN.Center.WSProxy.ShakeWebService.ShakeSoapClient proxy = ALROREN.Center.WSProxy.WSProxyFactory.GetShakeWebService();
                proxy.ToBlack(uuId);// 调用ws的同步方法

            } catch (Exception e) {
                res.Code = (int)System.Net.HttpStatusCode.InternalServerError;
                res.Status = false;
                res.Message = e.Message;
                ALROREN.Center.Comm.Logger.GetRoot().Error("添加人脸黑名单时出现错误：", e);
            }
            
            return res;
        }

    }
}
