/*
 * Declares an internal response package type that adds no members to ResPackage.
 */
using System.Net.Sockets;
using tordenia.os.Util;
using TordeNia.CardSystem.Server.Packages;


namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 设置落锁/解锁响应
    /// </summary>
    class X5100ResPackage : ResPackage
    {
        public X5100ResPackage() : base() { }
    }
}
