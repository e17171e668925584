/*
 * Reads a response package's result from the first element of its Data and turns it into a short
 * Chinese description.
 */
using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    public class X5012ResPackage:ResPackage
    {
        public X5012ResPackage()
        {
        }

        public int Result
        {
            get { return Data[0]; }
        }

        public string GetResultDesc()
        {
            var result = "未知";
            // 0 means success, 1 failure and 2 that the device timed out without replying; any
            // other value keeps the default unknown text.
            switch (Result)
            {
                case 0:
                    result = "成功";
                    break;
                case 1:
                    result = "失败";
                    break;
                case 2:
                    result = "设备超时未应答";
                    break;
            }
            return result;
        }
    }
}
