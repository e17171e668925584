/*
 * Part of the device stand-in (see Program.cs): a device listening on one UDP port of 127.0.0.1,
 * handing each datagram to the device's own handler and sending back what it returns.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TordeNia.CardSystem.Server.Util;

namespace Devices
{
    public abstract class UdpDevice
    {
        private readonly string _host;
        private readonly int _port;
        private UdpClient _udp;
        private Thread _thread;
        private volatile bool _stopped;

        protected UdpDevice(string name, string host, int port, CommandLog log)
        {
            Name = name;
            _host = host;
            _port = port;
            Log = log;
        }

        public string Name { get; private set; }

        protected CommandLog Log { get; private set; }

        public void Start()
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Parse(_host), _port));
            _thread = new Thread(ReceiveLoop);
            _thread.IsBackground = true;
            _thread.Name = Name;
            _thread.Start();
        }

        public void Stop()
        {
            _stopped = true;
            if (_udp != null)
            {
                _udp.Close();
            }
        }

        /// <summary>
        /// Answer to one datagram, or null for no answer
        /// </summary>
        protected abstract byte[] Handle(byte[] datagram, IPEndPoint remote);

        private void ReceiveLoop()
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (!_stopped)
            {
                byte[] datagram;
                try
                {
                    datagram = _udp.Receive(ref remote);
                }
                catch (SocketException ex)
                {
                    if (_stopped)
                    {
                        return;
                    }
                    if (ex.SocketErrorCode == SocketError.ConnectionReset || ex.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        continue;
                    }
                    Log.Info(Name + ": receive failed: " + ex.Message);
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    byte[] answer = Handle(datagram, remote);
                    if (answer != null)
                    {
                        _udp.Send(answer, answer.Length, remote);
                    }
                }
                catch (Exception ex)
                {
                    Log.Info(string.Format("{0}: cannot handle {1} bytes from {2} ({3}): {4}", Name, datagram.Length, remote,
                        ByteUtil.ToHex(datagram, 0, Math.Min(datagram.Length, 48)), ex));
                }
            }
        }
    }
}
