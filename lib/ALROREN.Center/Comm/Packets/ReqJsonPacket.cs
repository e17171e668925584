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

        /// <summary>
        /// 签名: MD5(From + BranchNo + Nonce + Data 的紧凑 JSON + 私钥)，32 位大写
        /// </summary>
        public string Sign { get; set; }

        /// <summary>
        /// 用私钥签名 (在 From、BranchNo、Nonce 与 Data 都设置之后调用)
        /// </summary>
        public void Signs(string privateKey)
        {
            string data = Data == null ? string.Empty : Data.ToString(Newtonsoft.Json.Formatting.None);
            string text = (From ?? string.Empty) + (BranchNo ?? string.Empty) + (Nonce ?? string.Empty) + data + (privateKey ?? string.Empty);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
                Sign = System.BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
