/*
 * Shapes a list of rows into a NorretecResJsonPacket with ErrorCode "200" and an empty ErrorMsg.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using TordeNia.Common.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALROREN.Service.Handlers
{
    public class NorretecDefaultHandler : SqlHandlerBase
    {

        public NorretecDefaultHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {

        }


        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            var res = new NorretecResJsonPacket();
            // With IsArray the whole list is converted using queryFormat; otherwise only the first
            // row is, through a dynamic call that picks the ConvertTo overload at runtime, and
            // Data is null for an empty list.
            if (this.Config.IsArray)
                res.Data = ConvertTo(list, queryFormat);
            else
                res.Data = list.Count() > 0 ? ConvertTo((dynamic)list.First()) : null;
            res.ErrorCode = "200";
            res.ErrorMsg = "";
            return res;
        }
    }
}
