namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 请求报文
    /// </summary>
    public class ReqJsonPacket : ReqJsonPacketBase
    {
        /// <summary>
        /// 来源
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// 分点编号
        /// </summary>
        public string BranchNo { get; set; }

        /// <summary>
        /// 随机数
        /// </summary>
        public string Nonce { get; set; }
    }
}
