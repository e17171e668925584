/*
 * Keeps one TCP connection to a fixed host and port. Open connects, publishes the client under a
 * lock and starts a background reader thread bound to that client. The reader passes each received
 * chunk to OnDataRecievedEvent. When the stream ends or fails, it clears the shared client only if
 * it is still the same one. Disconnect sets a stop flag, after which Reconnect closes the
 * connection without reopening it.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Processers
{
    /// <summary>
    /// 长连接 TCP 客户端: 连上后在后台线程读取，每读到一段数据触发 OnDataRecievedEvent
    /// </summary>
    public class TcpClientUtil
    {
        private readonly string _host;
        private readonly int _port;
        /// <summary>
        /// _lock guards every assignment to _client.
        /// </summary>
        private readonly object _lock = new object();
        private TcpClient _client;
        private Thread _readThread;
        private volatile bool _stopped;

        /// <summary>
        /// 连接结果 (true 已连上)
        /// </summary>
        public event Action<bool> OnConnectEvent;

        /// <summary>
        /// 收到的数据
        /// </summary>
        public event Action<byte[]> OnDataRecievedEvent;

        public TcpClientUtil(string host, int port)
        {
            _host = host;
            _port = port;
        }

        public void Connect()
        {
            _stopped = false;
            bool ok = Open();
            if (OnConnectEvent != null)
                OnConnectEvent(ok);
        }

        public void Reconnect()
        {
            // Unlike Connect, Reconnect raises no OnConnectEvent and does not clear the stop flag.
            Close();
            if (!_stopped)
                Open();
        }

        public void Disconnect()
        {
            _stopped = true;
            Close();
        }

        public bool IsConnected()
        {
            // Reading _client once into a local stops another thread's Close from nulling it
            // between the null check and the Connected check.
            var client = _client;
            return client != null && client.Connected;
        }

        public bool Write(byte[] data)
        {
            try
            {
                lock (_lock)
                {
                    if (!IsConnected())
                        return false;
                    _client.GetStream().Write(data, 0, data.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("TCP 发送失败", ex);
                // A failed write closes the connection, which ends its reader thread. The next
                // Write returns false until a reconnect.
                Close();
                return false;
            }
        }

        private bool Open()
        {
            try
            {
                var client = new TcpClient();
                // Connect blocks outside the lock, so a slow connect does not hold up Write or
                // Close.
                client.Connect(_host, _port);
                lock (_lock)
                {
                    _client = client;
                }
                _readThread = new Thread(() => Read(client));
                _readThread.IsBackground = true;
                _readThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("TCP 连接 {0}:{1} 失败", _host, _port), ex);
                return false;
            }
        }

        private void Read(TcpClient client)
        {
            var buffer = new byte[4096];
            try
            {
                var stream = client.GetStream();
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The buffer is reused on every read, so each chunk is copied into its own
                    // array of exactly n bytes before it is handed out.
                    var data = new byte[n];
                    Array.Copy(buffer, data, n);
                    try
                    {
                        if (OnDataRecievedEvent != null)
                            OnDataRecievedEvent(data);
                    }
                    catch (Exception ex)
                    {
                        Logger.GetRoot().Error("TCP 数据处理失败", ex);
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (_lock)
            {
                // A Reconnect may already have published a newer client; comparing instances keeps
                // this ending reader from clearing it.
                if (_client == client)
                    _client = null;
            }
            client.Close();
        }

        private void Close()
        {
            lock (_lock)
            {
                if (_client != null)
                {
                    _client.Close();
                    _client = null;
                }
            }
        }
    }
}
