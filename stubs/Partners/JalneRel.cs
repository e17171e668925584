// Stand-in for customer jalnerel's booking system (tordenia.os.Custom.JalneRel.JalneRelService, setting jalnerel.server.url):
// plate-recognition results of cars in and out.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class JalneRel
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/jalnerel/car/inout"] = CodeReply.Requiring("serviceKey", "plateNo", "inOut");
        }
    }
}
