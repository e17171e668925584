/*
 * Plain data holder of five string properties, the entry time included as text, with no checks or
 * conversion of its own.
 */
using TordeNia.CardSystem.Server.Packages;
using System.Net.Sockets;
using ALROREN.Center.Comm;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers.Customs.Dralevio
{
    public class ReservationCarReqData
    {
        public string username { get; set; }
        public string token { get; set; }
        public string carNo { get; set; }
        public string method { get; set; }
        public string inTime { get; set; }
    }
}
