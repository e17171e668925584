// Stand-in for customer sanding's system (tordenia.os.Custom.SanDing.SanDingService, setting sanding.server.url):
// gate barrier state changes.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class SanDing
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/sanding/gate/state"] = CodeReply.Requiring("serviceKey", "deviceID", "gateLimitState");
        }
    }
}
