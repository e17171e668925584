namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Zaltavo 请求报文: 车场编号、车牌与 data
    /// </summary>
    public class ZaltavoReqBaseJsonPacket : JsonPacket
    {
        public string ParkNo { get; set; }

        public string PlateNo { get; set; }
    }
}
