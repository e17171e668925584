namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 门禁控制 (55AA 旧型协议): 数据区 [0] 门号(读头号), [1] 门状态
    /// (0x01 开门, 0x03 关门, 0x55 常开, 0x0F 常闭)
    /// </summary>
    public class X55AAReqPackage : ReqPackage
    {
        public X55AAReqPackage()
        {
            Command = 0x55AA;
            ReqRes = (byte)PackageReqRes.REQ;
            Data = new byte[2];
        }

        /// <summary>
        /// 门号 (读头号)
        /// </summary>
        public byte DoorNo
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        /// <summary>
        /// 门状态
        /// </summary>
        public int DoorState
        {
            get { return Data[1]; }
            set { Data[1] = (byte)value; }
        }
    }
}
