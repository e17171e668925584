namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 应答包: 控制机对请求包的应答, 由 ReqPackage.SyncSendInit/SyncSend 解码到具体的应答类型
    /// </summary>
    public class ResPackage : Package
    {
        public ResPackage()
        {
            ReqRes = (byte)PackageReqRes.RES;
        }

        /// <summary>
        /// 是否执行成功 (Status 为 0)
        /// </summary>
        public bool IsSuccess
        {
            get { return Status == (byte)PackageStatus.Success; }
        }
    }
}
