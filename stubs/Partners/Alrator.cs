// Stand-in for customer renrevel's market system Alrator (tordenia.os.Custom.Alrator.AlratorService, setting alrator.server.url):
// car entries and exits, then each one's picture.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class Alrator
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/alrator/park/in"] = CodeReply.Requiring("appKey", "data.plate");
            routes["/alrator/park/out"] = CodeReply.Requiring("appKey", "data.plate");
            routes["/alrator/park/image"] = CodeReply.Requiring("appKey", "data.imageName", "data.image");
        }
    }
}
