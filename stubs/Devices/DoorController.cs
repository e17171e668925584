/*
 * Stand-in for the access-control door controllers (门禁控制器), see Program.cs.
 * Two kinds reach this port:
 *   - controllers on the card-system bus, reached through the card server (appSettings
 *     CardServer.*): X2200 / X55AA door-control packets and simple door-open packets (command
 *     from ReadDbSet.AcssDoorOpenCmd, data = door number - 1) in the lib/TordeNia.CardSystem
 *     framing, addressed by DestAddr. Answer: the same command and serial number, status 0.
 *   - WG network controllers (appSettings WG.Port): 64-byte WG short packets (0x17, function,
 *     serial number, 32 data bytes, sequence id). Remote open (0x40) answers data[0] = 1; set door
 *     control (0x80) echoes door, mode and delay.
 * Each command is logged (door-open, door-control, wg-open, wg-set-door, ...).
 */
using System;
using System.Net;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.CardSystem.Server.Util;

namespace Devices
{
    public class DoorController : UdpDevice
    {
        public DoorController(Settings settings, CommandLog log)
            : base("door", settings.Host, settings.DoorPort, log)
        {
        }

        protected override byte[] Handle(byte[] datagram, IPEndPoint remote)
        {
            if (datagram.Length == WGPacketShort.Length && datagram[0] == WGPacketShort.Type)
            {
                return HandleWg(datagram);
            }

            Package req = Package.Parse(datagram);
            if (req == null || req.ReqRes != (byte)PackageReqRes.REQ)
            {
                Log.Info(string.Format("door: not a request packet from {0}: {1}", remote, ByteUtil.ToHex(datagram, 0, Math.Min(datagram.Length, 48))));
                return null;
            }

            byte[] d = req.Data;
            switch (req.Command)
            {
                case 0x2200:
                    Log.Command("door", "door-control", "protocol", "2200", "addr", req.DestAddr, "doorNo", d.Length > 0 ? d[0] : 0,
                        "doorState", "0x" + (d.Length > 1 ? d[1] : 0).ToString("X2"), "meaning", DoorState2200(d.Length > 1 ? d[1] : (byte)0));
                    break;

                case 0x55AA:
                    Log.Command("door", "door-control", "protocol", "55AA", "addr", req.DestAddr, "doorNo", d.Length > 0 ? d[0] : 0,
                        "doorState", "0x" + (d.Length > 1 ? d[1] : 0).ToString("X2"), "meaning", DoorState55AA(d.Length > 1 ? d[1] : (byte)0));
                    break;

                default:
                    Log.Command("door", "door-open", "command", "0x" + req.Command.ToString("X4"), "addr", req.DestAddr,
                        "doorNo", d.Length > 0 ? d[0] + 1 : 0, "data", ByteUtil.ToHex(d));
                    break;
            }

            Package res = new Package();
            res.Command = req.Command;
            res.ReqRes = (byte)PackageReqRes.RES;
            res.SerialNo = req.SerialNo;
            res.DestAddr = req.DestAddr;
            res.Status = (byte)PackageStatus.Success;
            res.Data = new byte[0];
            return res.Encode();
        }

        private byte[] HandleWg(byte[] req)
        {
            byte function = req[1];
            uint sn = ByteUtil.GetUInt32(req, 4);
            byte[] res = (byte[])req.Clone();
            Array.Clear(res, 8, 32);
            switch (function)
            {
                case 0x40:
                    Log.Command("door", "wg-open", "sn", sn, "door", req[8]);
                    res[8] = 1;
                    break;

                case 0x80:
                    Log.Command("door", "wg-set-door", "sn", sn, "door", req[8], "mode", req[9], "delay", req[10]);
                    Array.Copy(req, 8, res, 8, 3);
                    break;

                default:
                    Log.Command("door", "wg-command", "sn", sn, "function", "0x" + function.ToString("X2"), "data", ByteUtil.ToHex(req, 8, 32));
                    Array.Copy(req, 8, res, 8, 32);
                    break;
            }
            return res;
        }

        private static string DoorState2200(byte state)
        {
            switch (state)
            {
                case 0x01: return "open";
                case 0x03: return "close";
                case 0x02: return "normally-open";
                case 0x0F: return "normally-closed";
                default: return "unknown";
            }
        }

        private static string DoorState55AA(byte state)
        {
            switch (state)
            {
                case 0x01: return "open";
                case 0x03: return "close";
                case 0x55: return "normally-open";
                case 0x0F: return "normally-closed";
                default: return "unknown";
            }
        }
    }
}
