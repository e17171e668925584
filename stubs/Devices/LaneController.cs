/*
 * Stand-in for a lane controller / booth PC (车道控制机, 岗亭电脑), see Program.cs.
 * The service sends it X5001..X5015 and X5100 request packets (lib/TordeNia.CardSystem framing)
 * on the System/AppPort port. It answers each with the response packet of the same command and
 * serial number, execute status 0 (X5003: 1, paid), and the response fields the service's X5xxxResPackage classes
 * read; it logs what it was asked to do. Payload layouts are those of
 * ALROREN.Service/src/Packages/X5xxx*.cs.
 * What it answers can be changed through the control channel (ControlChannel.cs): "silent"
 * (no answer at all), "busy" (X5002 execute status 1), the CalcId for an exit scan, the X5015
 * status bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.CardSystem.Server.Util;

namespace Devices
{
    public class LaneController : UdpDevice
    {
        private readonly ConcurrentDictionary<string, DateTime> _inTimes = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, int> _calcIds = new ConcurrentDictionary<string, int>();

        public LaneController(Settings settings, CommandLog log)
            : base("lane", settings.Host, settings.LanePort, log)
        {
            StatusBytes = new byte[] { 0, 0, 0, 0 };
        }

        /// <summary>
        /// Receives but does not answer (a controller that is switched off)
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// The operator is busy with another car: X5002 answers execute status 1
        /// </summary>
        public bool Busy { get; set; }

        /// <summary>
        /// X5015 answer: camera, gate, gate limit, gate sensing state
        /// </summary>
        public byte[] StatusBytes { get; set; }

        /// <summary>
        /// CalcId that an exit scan of this credential (card no. or OpenId) answers with
        /// </summary>
        public void SetCalcId(string credential, int calcId)
        {
            _calcIds[credential] = calcId;
        }

        protected override byte[] Handle(byte[] datagram, IPEndPoint remote)
        {
            Package req = Package.Parse(datagram);
            if (req == null || req.ReqRes != (byte)PackageReqRes.REQ)
            {
                Log.Info(string.Format("lane: not a request packet from {0}: {1}", remote, ByteUtil.ToHex(datagram, 0, Math.Min(datagram.Length, 48))));
                return null;
            }

            Package res = new Package();
            res.Command = req.Command;
            res.ReqRes = (byte)PackageReqRes.RES;
            res.SerialNo = req.SerialNo;
            res.DestAddr = req.DestAddr;
            res.Status = (byte)PackageStatus.Success;
            res.Data = Answer(req, res);

            if (Silent)
            {
                Log.Info(string.Format("lane: silent, no answer to {0}", req));
                return null;
            }
            return res.Encode();
        }

        private byte[] Answer(Package req, Package res)
        {
            byte[] d = req.Data;
            switch (req.Command)
            {
                case 0x5001:
                    return ScanNotice(req);

                case 0x5002:
                {
                    int deviceId = Int(d, 1);
                    byte status = Busy ? (byte)1 : (byte)0;
                    Log.Command("lane", "open-gate", "deviceID", deviceId, "deviceType", d[0], "plate", req.GetString(5, 12),
                        "operID", d.Length >= 21 ? Int(d, 17) : 0, "executeStatus", status);
                    byte[] data = new byte[5];
                    PutInt(data, 0, deviceId);
                    data[4] = status;
                    return data;
                }

                case 0x5003:
                {
                    int deviceId = Int(d, 0);
                    int payAmount = Int(d, 4);
                    string plate = req.GetString(44, 12);
                    string remark = req.GetString(56, d.Length - 56);
                    Log.Command("lane", "pay-notice", "deviceID", deviceId, "payAmount", payAmount, "payTime", Int(d, 8),
                        "billSN", req.GetString(12, 32), "plate", plate, "remark", remark);
                    byte[] remarkBytes = Encoding.Default.GetBytes(remark);
                    byte[] data = new byte[33 + remarkBytes.Length];
                    data[0] = 1;
                    PutInt(data, 1, deviceId);
                    PutString(data, 5, 12, plate);
                    int now = (int)DateTimeOffset.Now.ToUnixTimeSeconds();
                    PutInt(data, 17, now - 3600);
                    PutInt(data, 21, 3600);
                    PutInt(data, 25, payAmount);
                    PutInt(data, 29, payAmount);
                    Array.Copy(remarkBytes, 0, data, 33, remarkBytes.Length);
                    return data;
                }

                case 0x5005:
                {
                    int deviceId = Int(d, 1);
                    Log.Command("lane", "close-gate", "deviceID", deviceId, "deviceType", d[0], "operID", d.Length >= 9 ? Int(d, 5) : 0);
                    return IntBytes(deviceId);
                }

                case 0x5006:
                {
                    int deviceId = Int(d, 1);
                    Log.Command("lane", "set-peak-mode", "deviceID", deviceId, "deviceType", d[0], "peakMode", d[5]);
                    return IntBytes(deviceId);
                }

                case 0x5007:
                    Log.Command("lane", "led-temp", "deviceID", Int(d, 0), "line1", req.GetString(4, 60), "line2", req.GetString(64, 60),
                        "color", d[124], "time", BitConverter.ToInt16(d, 125));
                    return new byte[0];

                case 0x5008:
                    Log.Command("lane", "led-fixed", "deviceID", Int(d, 0), "line1", req.GetString(4, 60), "line2", req.GetString(64, 60));
                    return new byte[0];

                case 0x5009:
                    Log.Command("lane", "play-voice", "deviceID", Int(d, 0), "voice", req.GetString(4, d.Length - 4));
                    return new byte[0];

                case 0x5010:
                    Log.Command("lane", "allinone", "deviceID", Int(d, 0), "line1", req.GetString(4, 60), "line2", req.GetString(64, 60),
                        "color", d[124], "time", BitConverter.ToInt16(d, 125), "openGate", d[127], "voice", req.GetString(128, d.Length - 128));
                    return new byte[0];

                case 0x5011:
                    Log.Command("lane", "intercom-start", "controllerNo", req.GetString(0, 15), "roomID", req.GetString(15, 30));
                    return new byte[] { 0 };

                case 0x5012:
                    Log.Command("lane", "intercom-stop", "controllerNo", req.GetString(0, 15));
                    return new byte[] { 0 };

                case 0x5013:
                    Log.Command("lane", "capture", "controllerNo", req.GetString(0, 15), "id", req.GetString(15, 32));
                    return new byte[0];

                case 0x5015:
                {
                    byte[] status = (byte[])StatusBytes.Clone();
                    Log.Command("lane", "query-status", "controllerNo", req.GetString(0, 15), "camStatus", status[0], "gateStatus", status[1],
                        "gateLimitState", status[2], "gateSensingState", status[3]);
                    return status;
                }

                case 0x5100:
                    Log.Command("lane", "broadcast", "data", ByteUtil.ToHex(d));
                    return new byte[0];

                default:
                    Log.Command("lane", "unknown-command", "command", "0x" + req.Command.ToString("X4"), "data", ByteUtil.ToHex(d));
                    res.Status = (byte)PackageStatus.UnknownCommand;
                    return new byte[0];
            }
        }

        /// <summary>
        /// X5001: a QR code / credential was scanned; scanTool 1 = at an entry, 2 = at an exit.
        /// Entry: allowed, the entry time is now (and remembered). Exit: allowed, the entry time is
        /// the remembered one, CalcId as set through the control channel (0: no fee computed).
        /// </summary>
        private byte[] ScanNotice(Package req)
        {
            byte[] d = req.Data;
            string controllerNo = req.GetString(0, 20);
            byte cardType = d[20];
            string cardNo = req.GetString(21, 30);
            byte scanTool = d[51];
            string openId = req.GetString(52, 32);
            string key = !string.IsNullOrEmpty(cardNo) ? cardNo : openId;
            bool exit = scanTool == 2;

            DateTime inTime;
            int calcId = 0;
            if (!exit)
            {
                inTime = DateTime.Now;
                _inTimes[key] = inTime;
            }
            else
            {
                if (!_inTimes.TryGetValue(key, out inTime))
                {
                    inTime = DateTime.Now.AddHours(-1);
                }
                if (!_calcIds.TryGetValue(key, out calcId))
                {
                    calcId = 0;
                }
            }

            Log.Command("lane", exit ? "scan-out" : "scan-in", "controllerNo", controllerNo, "cardType", cardType, "cardNo", cardNo,
                "scanTool", scanTool, "openId", openId, "calcId", calcId);

            Package res = new Package();
            res.Data = new byte[72];
            PutString(res.Data, 0, 30, cardNo);
            PutString(res.Data, 30, 32, openId);
            res.Data[62] = exit ? (byte)1 : (byte)0;
            res.Data[63] = 0;
            Array.Copy(Package.UIntToFourByte((uint)calcId), 0, res.Data, 64, 4);
            Array.Copy(Package.UIntToFourByte((uint)new DateTimeOffset(inTime).ToUnixTimeSeconds()), 0, res.Data, 68, 4);
            return res.Data;
        }

        private static int Int(byte[] data, int offset)
        {
            return data.Length >= offset + 4 ? BitConverter.ToInt32(data, offset) : 0;
        }

        private static byte[] IntBytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        private static void PutInt(byte[] data, int offset, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 4);
        }

        private static void PutString(byte[] data, int offset, int length, string value)
        {
            byte[] bytes = Package.GetStringBytes(value, length);
            Array.Copy(bytes, 0, data, offset, bytes.Length);
            for (int i = offset + bytes.Length; i < offset + length; i++)
            {
                data[i] = (byte)' ';
            }
        }
    }
}
