/*
 * Forwards a vehicle access-authorization request unchanged, as compact JSON, to an address taken
 * from configuration. It wraps the reply text in a YgResJsonPacket. Any failure, including a
 * missing address, is logged and returned as an error packet.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs.Yg
{
    /// <summary>
    /// 判断车辆门禁授权的处理器
    /// </summary>
    public class YgGetVehicleValidityHandler : HandlerBase
    {
        /// <summary>
        /// 获取转发判断车辆门禁授权的请求的接口地址
        /// </summary>
        public string FarwordAddress
        {
            get
            {
                // The address is read from configuration on every access, so Handle reads it
                // twice. An empty setting throws CenterException, which Handle's catch turns into
                // an error reply.
                string addess = ConfigUtil.Get("Yg.GetVehicleValidity.address");
                if (string.IsNullOrEmpty(addess))
                {
                    throw new CenterException((int)RestCode.ERROR, string.Format("请配置判断车辆门禁授权接口的地址【Yg.GetVehicleValidity.address】"));
                }
                return addess;
            }
        }

        public YgGetVehicleValidityHandler(ServiceItemElement config) : base(config)
        {

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            YgResJsonPacket packet = null;
            try
            {
                string content = req.ToJObject().ToString(Newtonsoft.Json.Formatting.None);
                Logger.GetRoot().Debug(string.Format("转发判断车辆门禁授权的请求：url:{0}\r\n{1}", FarwordAddress, content));
                // 10000 is passed as HttpHelper's timeout argument, and the reply body is handed
                // to YgResJsonPacket as it is returned.
                string res = HttpHelper.CreatePostHttpResponse2(FarwordAddress, content, 10000);
                packet = new YgResJsonPacket(res);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("转发判断车辆门禁授权的请求时出现错误：", ex);
                packet = new YgResJsonPacket((int)ResCode.ERROR, ex.Message);
            }
            return packet;
        }
    }
}
