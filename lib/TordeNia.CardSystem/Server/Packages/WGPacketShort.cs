using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TordeNia.CardSystem.Server.Util;

namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 维根 (WG) 网络门禁控制器的短报文: 64 字节, 经 UDP 发到控制机 IP 的 WG 端口 (CardServerSetting.WGPort)
    ///   [0] 类型 0x17, [1] 功能号, [2..3] 保留, [4..7] 控制器序列号 (小端),
    ///   [8..39] 数据 (32 字节), [40..43] 流水号 (小端), [44..63] 扩展 (0)
    /// 应答同格式: 功能号、序列号、流水号与请求相同, 数据从 recv[8] 起
    /// </summary>
    public class WGPacketShort
    {
        public const int Length = 64;
        public const byte Type = 0x17;

        /// <summary>
        /// Shared by all instances; every run takes the next value.
        /// </summary>
        private static int _lastSequenceId;

        /// <summary>
        /// Created on the first run and reused by later runs until close().
        /// </summary>
        private UdpClient _udp;

        public WGPacketShort()
        {
            data = new byte[32];
            recv = new byte[Length];
        }

        /// <summary>
        /// 功能号 (0x40 远程开门, 0x80 设置门控制参数)
        /// </summary>
        public byte functionID { get; set; }

        /// <summary>
        /// 控制器序列号
        /// </summary>
        public long iDevSn { get; set; }

        /// <summary>
        /// 控制器 IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 数据 (32 字节)
        /// </summary>
        public byte[] data { get; private set; }

        /// <summary>
        /// 收到的应答 (64 字节)
        /// </summary>
        public byte[] recv { get; private set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public uint sequenceId { get; private set; }

        /// <summary>
        /// 清空数据与应答
        /// </summary>
        public void Reset()
        {
            Array.Clear(data, 0, data.Length);
            Array.Clear(recv, 0, recv.Length);
        }

        /// <summary>
        /// 组成 64 字节报文
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] buffer = new byte[Length];
            buffer[0] = Type;
            buffer[1] = functionID;
            // Only the low 32 bits of iDevSn are sent and compared.
            ByteUtil.PutUInt32(buffer, 4, (uint)iDevSn);
            Array.Copy(data, 0, buffer, 8, data.Length);
            // Bytes 2..3 and 44..63 stay 0 from the new array.
            ByteUtil.PutUInt32(buffer, 40, sequenceId);
            return buffer;
        }

        /// <summary>
        /// 发送并等待应答
        /// </summary>
        /// <returns>1 收到应答 (在 recv 中); -1 超时未应答</returns>
        public int run()
        {
            // A new number on every run, so a late reply to an earlier run fails the match below.
            sequenceId = (uint)Interlocked.Increment(ref _lastSequenceId);
            IPEndPoint remote = PackageChannel.ParseEndPoint(IP, CardServerSetting.WGPort.ToString());
            if (_udp == null)
            {
                // Bound to a free local port; replies come back to it.
                _udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            }
            byte[] buffer = ToBytes();
            _udp.Send(buffer, buffer.Length, remote);

            // One deadline for the whole wait. Datagrams that do not match use up the remaining
            // time instead of restarting it.
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(CardServerSetting.WGTimeout);
            while (true)
            {
                // Checked before setting ReceiveTimeout, because a timeout of 0 would mean wait
                // forever.
                int wait = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (wait <= 0)
                {
                    return -1;
                }
                _udp.Client.ReceiveTimeout = wait;
                byte[] reply;
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    reply = _udp.Receive(ref from);
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
                    {
                        return -1;
                    }
                    if (ex.SocketErrorCode == SocketError.ConnectionReset || ex.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        // ICMP "port unreachable" from an earlier send; the socket stays usable.
                        continue;
                    }
                    throw;
                }
                // Length, type, function, device serial and sequence id must all match. Anything
                // else is dropped and the loop keeps waiting.
                if (reply.Length == Length && reply[0] == Type && reply[1] == functionID
                    && ByteUtil.GetUInt32(reply, 4) == (uint)iDevSn && ByteUtil.GetUInt32(reply, 40) == sequenceId)
                {
                    // recv is updated only on success. On -1 it keeps whatever it held before.
                    Array.Copy(reply, 0, recv, 0, Length);
                    return 1;
                }
            }
        }

        /// <summary>
        /// 关闭套接字
        /// </summary>
        public void close()
        {
            if (_udp != null)
            {
                _udp.Close();
                _udp = null;
            }
        }
    }
}
