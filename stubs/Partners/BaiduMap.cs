// Stand-in for the Baidu map parking service (tordenia.os.Custom.Baidu.BaiduMapService, setting baidumap.server.url):
// parking-space occupancy pushes.
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class BaiduMap
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/baidumap/parkLot/status"] = CodeReply.Requiring("partnerId", "parkingId", "sign", "space.parkLotNo");
        }
    }
}
