namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Norretec 响应报文: {errorCode, errorMsg, data}
    /// </summary>
    public class NorretecResJsonPacket : JsonPacket
    {
        public string ErrorCode { get; set; }

        public string ErrorMsg { get; set; }
    }
}
