using System;
using System.Net;
using System.Threading;

namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 请求包: 发给控制机并同步等待其应答
    /// </summary>
    public class ReqPackage : Package
    {
        /// <summary>
        /// Shared by every request in the process, whatever channel or remote it uses.
        /// </summary>
        private static int _lastSerialNo;

        public ReqPackage()
        {
            ReqRes = (byte)PackageReqRes.REQ;
        }

        /// <summary>
        /// 从本地端口 localPort 把请求发给 serverIp:serverPort 的控制机, 等待同命令、同流水号的应答
        /// </summary>
        /// <typeparam name="T">应答包类型</typeparam>
        /// <param name="serverIp">控制机 IP</param>
        /// <param name="serverPort">控制机端口</param>
        /// <param name="localPort">本地端口, 空或 0 为任意空闲端口</param>
        /// <param name="timeoutMs">等待应答的毫秒数</param>
        /// <returns>应答包; 超时未应答返回 null</returns>
        public T SyncSendInit<T>(string serverIp, string serverPort, string localPort, int timeoutMs) where T : ResPackage, new()
        {
            IPEndPoint remote = PackageChannel.ParseEndPoint(serverIp, serverPort);
            int local = 0;
            // An empty local port means 0 (any free port). A given value must be 0..65535.
            if (!string.IsNullOrEmpty(localPort) && (!int.TryParse(localPort.Trim(), out local) || local < 0 || local > IPEndPoint.MaxPort))
            {
                throw new ArgumentException("本地端口无效: " + localPort, "localPort");
            }
            return Send<T>(remote, local, timeoutMs);
        }

        /// <summary>
        /// 经发卡服务 (CardServerSetting: 地址、端口、本地端口、超时) 发给总线上 DestAddr 的门禁控制器, 等待应答
        /// </summary>
        /// <returns>应答包; 超时未应答返回 null</returns>
        public Package SyncSend()
        {
            // The configured port is turned into text so it goes through the same checks as
            // SyncSendInit.
            IPEndPoint remote = PackageChannel.ParseEndPoint(CardServerSetting.ServerIp, CardServerSetting.ServerPort.ToString());
            return Send<ResPackage>(remote, CardServerSetting.LocalPort, CardServerSetting.Timeout);
        }

        private T Send<T>(IPEndPoint remote, int localPort, int timeoutMs) where T : ResPackage, new()
        {
            // Set again on every send, and every send takes a new serial number. Resending the
            // same object therefore cannot match a reply meant for an earlier attempt.
            ReqRes = (byte)PackageReqRes.REQ;
            SerialNo = NextSerialNo();
            byte[] reply = PackageChannel.Get(localPort).Request(this, remote, timeoutMs);
            if (reply == null)
            {
                return null;
            }
            T res = new T();
            res.Decode(reply);
            return res;
        }

        private static ushort NextSerialNo()
        {
            // Wraps at 16 bits, and 0 is skipped: counter 65535 → 65536 & 0xFFFF = 0 → the next
            // increment gives 1. Overflow of the int counter itself is also masked away here.
            int serialNo = Interlocked.Increment(ref _lastSerialNo) & 0xFFFF;
            if (serialNo == 0)
            {
                serialNo = Interlocked.Increment(ref _lastSerialNo) & 0xFFFF;
            }
            return (ushort)serialNo;
        }
    }
}
