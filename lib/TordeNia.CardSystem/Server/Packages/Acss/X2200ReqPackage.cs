namespace TordeNia.CardSystem.Server.Packages.Acss
{
    /// <summary>
    /// 门禁控制 (2200 新型协议): 数据区 [0] 门号(读头号), [1] 门状态
    /// (0x01 开门, 0x03 关门, 0x02 常开, 0x0F 常闭)
    /// </summary>
    public class X2200ReqPackage : ReqPackage
    {
        public X2200ReqPackage()
        {
            Command = 0x2200;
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
