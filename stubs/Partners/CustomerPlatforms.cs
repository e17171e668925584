// Stand-in for the other customers' platforms that the cloud upload handlers push entries and exits to
// (tordenia.os.Custom Szgdj, Bjgdt, Tellelia, Changting, Jjrr, Norvolia, Zuolin, Selrevan; settings <name>.server.url).
using System;
using System.Collections.Generic;

namespace PartnersStandIn
{
    public static class CustomerPlatforms
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/szgdj/park/inout"] = CodeReply.Requiring("licensePlate", "time");
            routes["/bjgdt/io/record"] = CodeReply.Requiring("record");
            routes["/tellelia/io/record"] = CodeReply.Requiring("record");
            routes["/changting/park/in"] = CodeReply.Requiring("licensePlate", "parkNo");
            routes["/changting/park/pay"] = CodeReply.Requiring("orderNo");
            routes["/jjrr/records"] = CodeReply.Requiring("videoCtrlNo", "idNumber");
            routes["/norvolia/records"] = CodeReply.Requiring("videoCtrlNo", "idNumber");
            routes["/zuolin/park/in"] = CodeReply.Requiring("appKey", "carId", "sign");
            routes["/selrevan/park/out"] = CodeReply.Requiring("appId", "carNo", "sign");
        }
    }
}
