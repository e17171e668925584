/*
 * Shares one UDP socket per local port among all callers and matches replies to the requests
 * waiting for them. Get caches one channel per requested port, and the constructor binds the
 * socket and starts a background receive thread. Request registers a Waiter keyed by command and
 * serial number, sends the frame, then blocks until ReceiveLoop delivers a reply with the same key
 * or the timeout passes. Dispose, called directly or by ReceiveLoop after a fatal socket error,
 * marks the channel closed, so the next Get builds a new one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.CardSystem.Server.Util;

namespace TordeNia.CardSystem.Server
{
    /// <summary>
    /// UDP 通道: 一个本地端口一个套接字, 后台线程接收应答并交给等待同命令、同流水号的请求
    /// </summary>
    public sealed class PackageChannel : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PackageChannel));
        /// <summary>
        /// This is keyed by the requested port, not the bound one, and every access holds
        /// ChannelsLock.
        /// </summary>
        private static readonly Dictionary<int, PackageChannel> Channels = new Dictionary<int, PackageChannel>();
        private static readonly object ChannelsLock = new object();

        private readonly UdpClient _udp;
        private readonly int _localPort;
        /// <summary>
        /// Caller threads add and remove entries while the receive thread looks them up, hence the
        /// concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<int, Waiter> _pending = new ConcurrentDictionary<int, Waiter>();
        /// <summary>
        /// The flag is volatile so Get and the receive thread see a Dispose from another thread
        /// without taking a lock.
        /// </summary>
        private volatile bool _closed;

        private PackageChannel(int localPort)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Any, localPort));
            // The actual port is read back because port 0 lets the operating system choose one.
            _localPort = ((IPEndPoint)_udp.Client.LocalEndPoint).Port;
            Thread thread = new Thread(ReceiveLoop);
            // A background thread does not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Name = "PackageChannel:" + _localPort;
            thread.Start();
        }

        /// <summary>
        /// 实际绑定的本地端口
        /// </summary>
        public int LocalPort
        {
            get { return _localPort; }
        }

        /// <summary>
        /// 取本地端口的通道 (0 为任意空闲端口); 端口被别的程序占用时改用任意空闲端口
        /// </summary>
        public static PackageChannel Get(int localPort)
        {
            lock (ChannelsLock)
            {
                PackageChannel channel;
                // A closed channel stays in the dictionary but is replaced, not returned.
                if (Channels.TryGetValue(localPort, out channel) && !channel._closed)
                {
                    return channel;
                }
                try
                {
                    channel = new PackageChannel(localPort);
                }
                catch (SocketException ex)
                {
                    // There is nothing to fall back to when an any-port bind fails.
                    if (localPort == 0)
                    {
                        throw;
                    }
                    Log.Warn(string.Format("本地端口{0}无法使用({1}), 改用任意空闲端口", localPort, ex.SocketErrorCode));
                    // The fallback shares the channel stored under key 0 and is not saved under
                    // the requested port. Each later Get for that port therefore tries to bind it
                    // again first.
                    if (!Channels.TryGetValue(0, out channel) || channel._closed)
                    {
                        channel = new PackageChannel(0);
                        Channels[0] = channel;
                    }
                    return channel;
                }
                Channels[localPort] = channel;
                return channel;
            }
        }

        /// <summary>
        /// 解析控制机地址
        /// </summary>
        public static IPEndPoint ParseEndPoint(string ip, string port)
        {
            IPAddress address;
            // A value that is not an IP literal is resolved through DNS, and the first IPv4
            // address is used.
            if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip.Trim(), out address))
            {
                if (string.IsNullOrEmpty(ip))
                {
                    throw new ArgumentException("控制机IP地址为空", "ip");
                }
                IPAddress[] addresses = Dns.GetHostAddresses(ip.Trim());
                address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork);
                if (address == null)
                {
                    throw new ArgumentException("控制机IP地址无效: " + ip, "ip");
                }
            }
            int portNo;
            // Only ports 1 to 65535 are accepted.
            if (string.IsNullOrEmpty(port) || !int.TryParse(port.Trim(), out portNo) || portNo <= 0 || portNo > IPEndPoint.MaxPort)
            {
                throw new ArgumentException("控制机端口无效: " + port, "port");
            }
            return new IPEndPoint(address, portNo);
        }

        /// <summary>
        /// 发出请求, 等待应答帧; 超时返回 null
        /// </summary>
        public byte[] Request(Package request, IPEndPoint remote, int timeoutMs)
        {
            // The key must be unique among requests in flight on this channel. A second request
            // with the same command and serial number replaces the first one's waiter.
            int key = Key(request.Command, request.SerialNo);
            Waiter waiter = new Waiter();
            // The waiter is registered before sending, so a reply that arrives at once still finds
            // it.
            _pending[key] = waiter;
            try
            {
                byte[] frame = request.Encode();
                Log.Debug(string.Format("发送到{0}: {1}", remote, request));
                _udp.Send(frame, frame.Length, remote);
                // A negative timeout is treated as 0, so the wait checks once and returns at once.
                if (!waiter.Done.Wait(Math.Max(timeoutMs, 0)))
                {
                    Log.Info(string.Format("控制机{0}未在{1}毫秒内应答: cmd=0x{2:X4} sn={3}", remote, timeoutMs, request.Command, request.SerialNo));
                    return null;
                }
                return waiter.Frame;
            }
            finally
            {
                Waiter removed;
                // Removal happens on every path, so a reply that arrives late finds no waiter and
                // is only logged.
                _pending.TryRemove(key, out removed);
            }
        }

        private void ReceiveLoop()
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (!_closed)
            {
                byte[] frame;
                try
                {
                    // Receive overwrites remote with each sender's address.
                    frame = _udp.Receive(ref remote);
                }
                catch (SocketException ex)
                {
                    // An ICMP "port unreachable" from an earlier send shows up here on some
                    // systems; the socket stays usable.
                    if (ex.SocketErrorCode == SocketError.ConnectionReset || ex.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        // An ICMP reply to an earlier send does not close the channel, and
                        // receiving simply continues.
                        continue;
                    }
                    Log.Error("接收控制机应答失败, 通道关闭: 本地端口" + _localPort, ex);
                    // Any waiting requests then time out, and the closed flag makes Get replace
                    // this channel.
                    Dispose();
                    return;
                }
                catch (ObjectDisposedException)
                {
                    // Dispose closing the socket ends a blocked Receive this way.
                    return;
                }

                Package package = Package.Parse(frame);
                // Only frames that parse as responses are matched. Anything else is logged as the
                // hex of its first 64 bytes at most.
                if (package == null || package.ReqRes != (byte)PackageReqRes.RES)
                {
                    Log.Debug(string.Format("忽略来自{0}的数据: {1}", remote, ByteUtil.ToHex(frame, 0, Math.Min(frame.Length, 64))));
                    continue;
                }
                Waiter waiter;
                // Matching uses only command and serial number. The sender's address is not
                // compared with the address the request went to.
                if (_pending.TryGetValue(Key(package.Command, package.SerialNo), out waiter))
                {
                    waiter.Frame = frame;
                    waiter.Done.Set();
                }
                else
                {
                    Log.Debug(string.Format("来自{0}的应答无人等待(已超时?): {1}", remote, package));
                }
            }
        }

        private static int Key(ushort command, ushort serialNo)
        {
            // The command fills the high 16 bits and the serial number the low 16, so command
            // 0x2200 with serial 5 gives 0x22000005.
            return (command << 16) | serialNo;
        }

        public void Dispose()
        {
            if (_closed)
            {
                return;
            }
            // The flag is set before Close, so the receive loop stops instead of treating the
            // closed socket as a new error.
            _closed = true;
            _udp.Close();
        }

        private sealed class Waiter
        {
            /// <summary>
            /// The receive thread stores Frame before calling Set, so Request reads the frame after
            /// a successful Wait.
            /// </summary>
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim(false);
            public volatile byte[] Frame;
        }
    }
}
