/*
 * Wraps a raw byte payload in a 0x5100 broadcast request package.
 */
using TordeNia.CardSystem.Server.Packages;
using System;
using System.Text;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 广播接口请求包
    /// </summary>
    internal class X5100ReqPackage : ReqPackage
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public X5100ReqPackage()
        {
            Command = 0x5100;
            ReqRes = 0x00;
        }
        /// <summary>
        /// 空格 32
        /// </summary>
        private static byte Space = Encoding.Default.GetBytes(" ")[0];
        /// <summary>
        /// 数据包内容
        /// </summary>
        public byte[] DataContent
        {
            get { return Data; }
            set
            {
                // The setter copies the given array, so later changes to the caller's array do not
                // alter Data; the getter returns Data itself.
                Data = new byte[value.Length];
                Array.Copy(value, 0, Data, 0, Data.Length);
            }
        }
    }
}
