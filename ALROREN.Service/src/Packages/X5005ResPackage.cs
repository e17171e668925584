/*
 * Read response package whose DeviceID is decoded from the first four bytes of Data as an Int32 in
 * the machine's byte order.
 */
using System;
using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 读写数据响应包(读取)
    /// </summary>
    public class X5005ResPackage : ResPackage
    {

        public X5005ResPackage()
            : base()
        {
        }


        public int DeviceID
        {
            get
            {
                return BitConverter.ToInt32(this.Data, 0);
            }
        }
    }
}
