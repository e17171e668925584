namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 简单请求包: 命令字与数据区由调用者给出 (如门禁开门命令, 数据为门号)
    /// </summary>
    public class SimpleReqPackage : ReqPackage
    {
        public SimpleReqPackage(ushort command, byte[] data)
        {
            Command = command;
            Data = data;
        }
    }
}
