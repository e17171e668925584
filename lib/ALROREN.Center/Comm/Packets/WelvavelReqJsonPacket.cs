namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Welvavel 请求报文 (分页参数在 data.pageNo / data.pageSize)
    /// </summary>
    public class WelvavelReqJsonPacket : ReqJsonPacketBase
    {
    }
}
