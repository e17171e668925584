namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 通用应答包
    /// </summary>
    public class X5009ResPackage : TordeNia.CardSystem.Server.Packages.ResPackage
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public X5009ResPackage()
        {
        }
    }
}
