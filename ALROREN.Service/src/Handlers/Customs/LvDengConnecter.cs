/*
 * Keeps a TCP link to a remote service for remote gate opening, configured by the hld.* app
 * settings, and relays each received frame to the matching park controller. Start attaches the
 * connect and receive callbacks, then connects. The first connect callback starts a background
 * loop that sends a one-byte heartbeat while connected and reconnects otherwise, until Stop sets
 * the shared _stopped flag. A frame is a type byte, a 4-byte big-endian length and UTF-8 text that
 * identifies the controller.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;

using ALROREN.Center.Comm;
using ALROREN.Park;
using ALROREN.Park.Controller;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Packages;
using ALROREN.Service.Processers;

namespace ALROREN.Service.Handlers.Customs
{
    public class LvDengConnecter
    {
        /// <summary>
        /// The settings start from LvDengConfig's defaults. The constructor overrides each one only
        /// when its app setting is present and not blank.
        /// </summary>
        private readonly LvDengConfig _lvDengConfig = new LvDengConfig();

        private TcpClientUtil _tcpClientUtil;
        private Thread _reconnectThread;
        /// <summary>
        /// This flag is volatile because Start and Stop write it on the caller's thread while the
        /// heartbeat thread reads it.
        /// </summary>
        private volatile bool _stopped;

        public LvDengConnecter()
        {
            if (ConfigurationManager.AppSettings["hld.remoteOpenGate"] != null &&
                !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.remoteOpenGate"].ToString()))
            {
                // Only the exact value "1" enables gate opening. Any other non-blank value
                // disables it, and a missing setting keeps the default.
                _lvDengConfig.IsOpenGate = string.Equals(ConfigurationManager.AppSettings["hld.remoteOpenGate"], "1");
            }

            if (ConfigurationManager.AppSettings["hld.tcp.host"] != null &&
                !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.tcp.host"].ToString()))
            {
                _lvDengConfig.IpAddr = ConfigurationManager.AppSettings["hld.tcp.host"].ToString();
            }

            if (ConfigurationManager.AppSettings["hld.tcp.port"] != null &&
                !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.tcp.port"].ToString()))
            {
                // Convert.ToInt32 throws on non-numeric text, so a malformed port, heartbeat or
                // local port setting makes the constructor fail.
                _lvDengConfig.Port = Convert.ToInt32(ConfigurationManager.AppSettings["hld.tcp.port"]);
            }
            
            if (ConfigurationManager.AppSettings["hld.tcp.heartbeat"] != null &&
                !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.tcp.heartbeat"].ToString()))
            {
                _lvDengConfig.IntervalSec = Convert.ToInt32(ConfigurationManager.AppSettings["hld.tcp.heartbeat"]);
            }

            if (ConfigurationManager.AppSettings["hld.local.port"] != null &&
                !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hld.local.port"].ToString()))
            {
                _lvDengConfig.LocalPort = Convert.ToInt32(ConfigurationManager.AppSettings["hld.local.port"]);
            }
        }

        public void Start()
        {
            // When gate opening is off, Start returns without creating a client. Stop then only
            // sets the flag.
            if (!_lvDengConfig.IsOpenGate) return;
            _stopped = false;
            _tcpClientUtil = new TcpClientUtil(_lvDengConfig.IpAddr, _lvDengConfig.Port);
            _tcpClientUtil.OnConnectEvent += OnConnectEvent;
            _tcpClientUtil.OnDataRecievedEvent += OnDataRecievedEvent;
            _tcpClientUtil.Connect();
            Logger.GetRoot().Info("连接绿灯停车服务。");
        }

        public void Stop()
        {
            _stopped = true;
            if (_tcpClientUtil != null)
            {
                _tcpClientUtil.Disconnect();
                Logger.GetRoot().Info("关闭绿灯停车服务。");
            }
        }

        private void OnDataRecievedEvent(byte[] data)
        {
            var isLittleEndian = BitConverter.IsLittleEndian;

            var byte4 = new byte[4];
            // Bytes 1 to 4 hold the payload length in big-endian order, so they are reversed on
            // little-endian hosts. For example, 00 00 00 0C gives 12, and the payload is bytes 5
            // through 16.
            Array.Copy(data, 1, byte4, 0, 4);
            if (isLittleEndian)
                Array.Reverse(byte4);
            var length = BitConverter.ToInt32(byte4, 0);

            var byteLength = new byte[length];
            Array.Copy(data, 5, byteLength, 0, length);

            var ipAndPort = Encoding.UTF8.GetString(byteLength);
            Logger.GetRoot().Info(string.Format("recevice data:[{0}]/[{1}]/[{2}].", data[0], length, ipAndPort));
            var factory = new ParkFactory();
            var cService = factory.CreateControllerService();
            // The decoded payload text is the lookup key for the controller. Frames with no
            // matching controller are logged and dropped without a reply.
            var vc = cService.GetController(ipAndPort);
            if (vc == null)
            {
                Logger.GetRoot().Info(string.Format("can not find channel:[{0}].", ipAndPort));
                return;
            }

            // The whole frame, header included, is forwarded as the package content. With length
            // 12, that is 5 + 12 = 17 bytes.
            var content = new byte[5 + length];
            Array.Copy(data, 0, content, 0, 5 + length);
            var reqPackage = new X5100ReqPackage();
            reqPackage.DataContent = content;
            var pubFactory = new PubFactory();
            var sysInfoSetService = pubFactory.GetService<ISysInfoSetService>();
            var serverIp = sysInfoSetService.GetItemValue("System", "AppPort");
            // The value read from the "System"/"AppPort" setting is passed on as serverIp. When
            // that setting is empty, the configured LocalPort is used instead.
            if (string.IsNullOrEmpty(serverIp)) serverIp = _lvDengConfig.LocalPort.ToString();

            string localPort = ConfigUtil.LocalPort4SyncSendInit.ToString();
            Logger.GetRoot().Info(string.Format("server ip:[{0}], server port:[{1}], local port:[{2}], controller name, channel no:[{3}]", vc.IpAddress, serverIp, localPort, vc.ControllerNo));

            // The send is synchronous with a timeout argument of 5000. A reply goes back to the
            // remote service only when a response arrives with Status 0.
            var response = reqPackage.SyncSendInit<X5100ResPackage>(vc.IpAddress, serverIp, localPort, 5000);
            if (response != null && response.Status == 0)
            {
                // The reply frame is 7 bytes: type 0x02, the length 2 in big-endian order, then
                // the two UTF-8 bytes of "OK".
                var dataList = new byte[7];
                dataList[0] = 0x02;
                var dataLength = BitConverter.GetBytes(2);
                if (isLittleEndian)
                    Array.Reverse(dataLength);

                Array.Copy(dataLength, 0, dataList, 1, 4);

                var contents = Encoding.UTF8.GetBytes("OK");
                Array.Copy(contents, 0, dataList, 5, 2);

                var result = _tcpClientUtil.Write(dataList);
            }
        }

        /// <summary>
        /// This runs on every connect event. The heartbeat loop is created only once, because later
        /// calls return while _reconnectThread is still set.
        /// </summary>
        private void OnConnectEvent(bool status)
        {
            Logger.GetRoot().Info(string.Format("connect lvdeng server:[{0}].", status));

            var bytes = new byte[1];
            bytes[0] = 0x01;
            if (_reconnectThread != null) return;

            _reconnectThread = new Thread(() =>
            {
                while (!_stopped)
                {
                    // While connected, each cycle sends the single byte 0x01 as a heartbeat.
                    if (_tcpClientUtil.IsConnected())
                    {
                        var result = _tcpClientUtil.Write(bytes);
                    }
                    else
                    {
                        // While disconnected, every cycle tries Reconnect again and logs a
                        // warning, so an outage produces one log line per interval.
                        _tcpClientUtil.Reconnect();
                        Logger.GetRoot().Info("已与绿灯停车服务断开，请检查网络链接！");
                    }
                    // IntervalSec is converted to milliseconds; for example, 30 gives a 30000 ms
                    // pause between cycles.
                    Thread.Sleep(_lvDengConfig.IntervalSec * 1000);
                }
                // Clearing the reference after the loop ends lets a later connect event, following
                // Stop and Start, begin a new loop.
                _reconnectThread = null;
            });
            // A background thread does not keep the process alive on shutdown.
            _reconnectThread.IsBackground = true;
            _reconnectThread.Start();
        }
    }
}
