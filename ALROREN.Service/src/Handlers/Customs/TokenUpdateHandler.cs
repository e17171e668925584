/*
 * Stores the token from the request into ReadDbSet.Token and answers with success. Missing Data or
 * an empty token returns an error packet and leaves the stored value untouched.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// TOKEN更新处理器
    /// </summary>
    public class TokenUpdateHandler : HandlerBase
    {
        public TokenUpdateHandler(ServiceItemElement config) : base(config)
        {

        }
        public override JsonPacket Handle(JsonPacket req)
        {
            var packet = new ResJsonPacket();
            if (req.Data == null)
            {
                return new ResJsonPacket(false, (int)RestCode.ERROR, "参数为空");
            }
            else if (req.Data["token"] == null|| req.Data["token"].ToString()=="")
            {
                return new ResJsonPacket(false, (int)RestCode.ERROR, "token为空");
            }
            // ReadDbSet.Token is a shared value, so each call replaces whatever earlier calls
            // wrote.
            ReadDbSet.Token = req.Data["token"].ToString();//写入token
            packet.Code = (int)RestCode.SUCCESS;
            packet.Status = true;
            return packet;
        }
    }
}
