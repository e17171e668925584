// Stand-in for the Aibee parking platform (tordenia.os.Custom.Aibee.AibeeService, setting aibee.server.url):
// parking-space status changes and car entries/exits.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class Aibee
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/aibee/parkLot/status"] = CodeReply.Requiring("parkCode", "parkLotName");
            routes["/aibee/park/inout"] = CodeReply.Requiring("licensePlate", "time");
        }
    }
}
