namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// LormeTo (蓝鲸) 提交请求报文 (缴费、冲正): 参数在 data 中
    /// </summary>
    public class LormeToPostReqJsonPacket : ReqJsonPacketBase
    {
    }
}
