// Stand-in for the Aibee (Welvavel) link server (tordenia.os.Custom.Welvavel.WelvavelService, setting welvavel.server.url):
// takes the notice that a booking-payment QR code was scanned at a device.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class Welvavel
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/welvavel/qrcode/scan/notice"] = CodeReply.Requiring("deviceId");
        }
    }
}
