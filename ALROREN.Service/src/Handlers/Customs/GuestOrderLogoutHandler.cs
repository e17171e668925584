/*
 * Logs out a guest order and then removes the guest's face data from the face middleware. Handle
 * checks orderNo, then inside a PubFactory transaction confirms the order exists and calls
 * ExamineLogOut, committing before any face work starts. After the commit it looks up the order's
 * user id, loads that user's face enrollment and, when a UUID is present, calls LogoutFaceData on
 * the web service proxy. res.Status also records whether the commit happened, so the catch block
 * knows whether a rollback is still possible.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.ShakeWebService;
using ALROREN.Pub;
using ALROREN.Pub.Face;
using ALROREN.Pub.Guest;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 注销访客记录（包括人脸数据）
    /// </summary>
    public class GuestOrderLogoutHandler : HandlerBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config">服务器配置</param>
        public GuestOrderLogoutHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 处理请求包的实现方法
        /// </summary>
        ///  <param name="req">请求包信息</param>
        /// <returns>响应包信息</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            // Starts empty so the error log in the catch block has a value even when the failure
            // comes before orderNo is read.
            string orderNo = string.Empty;
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            // Both checks throw before the try block, so these errors leave Handle as exceptions
            // rather than as a response packet.
            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                throw new Exception("访客订单编号orderNo为空");
            }
            var res = new ResJsonPacket();
            // Defaults to failure, so any exception before the commit leaves 500 and false in
            // place.
            res.Code = 500;
            res.Status = false;
            var fac = new PubFactory();

            try
            {
                orderNo = req.Data["orderNo"].ToString();
                var faceService = fac.GetService<IFaceService>();
                var guestService = fac.GetService<IGuestService>();
                // The existence check and logout run inside the transaction. The early return
                // below rolls it back.
                fac.BeginTransaction();

                if (!guestService.ExistsOrder(orderNo))
                {
                    fac.RollbackTransaction();
                    return new ResJsonPacket(false, 500, string.Format("该访客订单编号（{0}）不存在", orderNo));
                }

                guestService.ExamineLogOut(orderNo);

                fac.CommitTransaction();
                res.Status = true;
                res.Code = 200;

                //访客：将人脸数据从中间件删除
                int userid = guestService.GetExamineUserId(orderNo);
                // The enrollment is looked up by the numeric user id converted to text.
                var faceModel = faceService.GetFaceEnroll(userid.ToString());
                if (faceModel != null && faceModel.UUID != null)
                {
                    var proxy = WSProxyFactory.GetShakeWebService();
                    proxy.LogoutFaceData(faceModel.UUID);
                }
            }
            catch (Exception ex)
            {
                // A logout that failed before the commit is rolled back.
                if (!res.Status)
                {
                    fac.RollbackTransaction();
                }
                // After a successful commit Status is still true here, so a failure while deleting
                // face data gives Status true together with Code 500 and the exception message.
                res.Code = 500;
                res.Message = ex.Message;
                Logger.GetRoot().Error(string.Format("注销访客数据(orderNo={0})时出现错误：", orderNo));
            }

            return res;
        }
    }
}
