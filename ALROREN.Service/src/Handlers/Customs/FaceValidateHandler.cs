/*
 * Checks a submitted face photo with the face service and reports the verdict: Code 200 and Status
 * true when it passes, otherwise Code 500 with a message.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.Face;
using tordenia.os.Util;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 检测人脸图片请求信息处理
    /// </summary>
    public class FaceValidateHandler : HandlerBase
    {
        /// <summary>
        /// 初始化检测人脸图片的新实例
        /// </summary>
        /// <param name="config">配置信息</param>
        public FaceValidateHandler(Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 处理请求信息
        /// </summary>
        /// <param name="req">请求数据包</param>
        /// <returns>响应数据包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            // Missing data or an empty facePhoto throw before the try block, so they propagate
            // instead of becoming a 500 response.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            if (req.Data["facePhoto"] == null || req.Data["facePhoto"].ToString() == "")
            {
                throw new Exception("人脸图片为空");
            }

            ResJsonPacket resPack = new ResJsonPacket();
            // The response starts as a failure, so only a true validation result turns it into
            // success.
            resPack.Code = 500;
            resPack.Status = false;
            try
            {
                ParkFactory pf = new ParkFactory();
                IFaceService ifs = pf.GetService<IFaceService>();
                // The photo string is passed on unchanged; whether it is valid is decided entirely
                // by the face service.
                bool flag=ifs.ValidateFacePhoto(req.Data["facePhoto"].ToString());
                
                //人脸通过算法检验
                if (flag)
                {
                    resPack.Status = true;
                    resPack.Code = 200;
                }
                else
                {
                    resPack.Message = "无效的人脸图片";
                }
            }
            catch (Exception exp)
            {
                // Service errors are logged and their message is returned in the 500 response.
                resPack.Message = exp.Message;
                ALROREN.Center.Comm.Logger.GetRoot().Error("检测人脸图片时出现错误：",exp);
            }

            return resPack;
        }
    }
}
