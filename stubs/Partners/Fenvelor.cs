// Stand-in for customer fenvelor's platform (tordenia.os.Custom.Fenvelor.FenvelorService, setting fenvelor.server.url):
// real-time alarms and car entries/exits.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class Fenvelor
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/fenvelor/alarm"] = CodeReply.Requiring("time", "content", "type");
            routes["/fenvelor/park/inout"] = CodeReply.Requiring("licensePlate", "time");
        }
    }
}
