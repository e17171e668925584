namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// LormeTo (蓝鲸) 查询请求报文: 参数在 data 中
    /// </summary>
    public class LormeToReqJsonPacket : ReqJsonPacketBase
    {
    }
}
