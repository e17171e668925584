/*
 * Part of the device stand-in (see Program.cs): a text control port on TCP (ControlPort), one
 * command per line, one answer line each. The scripts wait for it to answer before they go on.
 *   ping                        -> pong
 *   silent on|off               -> the lane controller stops / resumes answering
 *   busy on|off                 -> X5002 (open gate) answers execute status 1 / 0
 *   calcid <credential> <id>    -> an exit scan (X5001) of that card no. or OpenId answers CalcId <id>
 *   status <cam> <gate> <limit> <sensing>  -> what X5015 answers
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class ControlChannel
    {
        private readonly Settings _settings;
        private readonly CommandLog _log;
        private readonly LaneController _lane;
        private TcpListener _listener;
        private volatile bool _stopped;

        public ControlChannel(Settings settings, CommandLog log, LaneController lane)
        {
            _settings = settings;
            _log = log;
            _lane = lane;
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Parse(_settings.Host), _settings.ControlPort);
            _listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "control";
            thread.Start();
        }

        public void Stop()
        {
            _stopped = true;
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                    StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                    writer.AutoFlush = true;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.WriteLine(Execute(line.Trim()));
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private string Execute(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "error empty command";
            }
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "ping":
                        return "pong";

                    case "silent":
                        _lane.Silent = OnOff(words);
                        _log.Info("control: lane silent " + _lane.Silent);
                        return "ok";

                    case "busy":
                        _lane.Busy = OnOff(words);
                        _log.Info("control: lane busy " + _lane.Busy);
                        return "ok";

                    case "calcid":
                        _lane.SetCalcId(words[1], int.Parse(words[2]));
                        _log.Info(string.Format("control: calcId of {0} = {1}", words[1], words[2]));
                        return "ok";

                    case "status":
                        _lane.StatusBytes = new[] { byte.Parse(words[1]), byte.Parse(words[2]), byte.Parse(words[3]), byte.Parse(words[4]) };
                        _log.Info("control: status " + string.Join(" ", _lane.StatusBytes));
                        return "ok";

                    default:
                        return "error unknown command " + words[0];
                }
            }
            catch (Exception ex)
            {
                return "error " + ex.Message;
            }
        }

        private static bool OnOff(string[] words)
        {
            if (words.Length < 2)
            {
                throw new ArgumentException("on or off expected");
            }
            return words[1] == "on" || words[1] == "1" || words[1] == "true";
        }
    }
}
