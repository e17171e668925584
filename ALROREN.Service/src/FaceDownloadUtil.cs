/*
 * Checks the three required identifiers for pushing a user's face data to a module, then forwards
 * the request to the shake web service proxy and returns a status packet.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy.ShakeWebService;
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy;

namespace ALROREN.Service
{
    /*
     *  “人脸策略下发”功能封装类
     */
    public class FaceDownloadUtil
    {
        /// <summary>
        /// 下发人脸信息
        /// </summary>
        /// <returns></returns>
        public static ResJsonPacket DownLoadFace(string uuId, string userNo, string moduleType, string action = "")
        {
            //实例化返回对象
            var retResult = new ResJsonPacket();
            //初始化返回值为false
            retResult.Status = false;

            //用户注册编号
            if (string.IsNullOrEmpty(uuId))
            {
                // Each empty argument returns code 500 with its own message, before any service
                // call is made.
                return new ResJsonPacket(false, 500, "下发人脸数据失败，用户注册号不能为空");
            }

            //用户编号
            if (string.IsNullOrEmpty(userNo))
            {
                return new ResJsonPacket(false, 500, "下发人脸数据失败，用户编号不能为空");
            }

            //模组类型
            if (string.IsNullOrEmpty(moduleType))
            {
                return new ResJsonPacket(false, 500, "下发人脸数据失败，模组类型不能为空");
            }

            // Success here only means the remote call did not throw. An exception leaves Status
            // false, copies its message into the packet and is logged, and Code is not set on that
            // path.
            try
            {
                //调用人脸下发方法
                var shakeWebService = WSProxyFactory.GetShakeWebService();
                var ret = shakeWebService.FaceDistributed(uuId, userNo, moduleType, action);

                //返回值
                retResult.Code = 200;  //标识200的OK状态码
                retResult.Status = true;
            }
            catch (Exception ex)
            {
                retResult.Message = ex.Message;
                Logger.GetRoot().Error("人脸下发时出现错误：",  ex);
            }

            return retResult;
        }

    }
}
