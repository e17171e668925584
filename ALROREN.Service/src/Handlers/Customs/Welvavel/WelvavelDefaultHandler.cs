/*
 * Builds a WelvavelResJsonPacket from the rows the base class supplies. Items configured as arrays
 * require pagesize and rowindex in queryFormat and convert the whole list with it. Other items
 * convert only the first row, or give null data when the list is empty. The response always gets
 * the base Pager, code 0 and a success message.
 */
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs.Welvavel
{
    public class WelvavelDefaultHandler : WelvavelSqlHandlerBase
    {
        public WelvavelDefaultHandler(Configurations.ServiceItemElement config)
                : base(config)
        {

        }

        protected override JsonPacket HandleCore(IEnumerable<dynamic> list,JToken queryFormat = null)
        {
            WelvavelResJsonPacket resp = new WelvavelResJsonPacket();

            if (Config.IsArray)
            {
                // Only the presence of pagesize and rowindex is checked here. Their values are not
                // parsed.
                if (queryFormat == null || queryFormat["pagesize"] == null || queryFormat["pagesize"].ToString() == "")
                {
                    throw new Exception("每页记录总数为空");
                }

                if (queryFormat["rowindex"] == null || queryFormat["rowindex"].ToString() == "")
                {
                    throw new Exception("当前页码为空");
                }

                resp.Data = ConvertTo(list,queryFormat);
            }
            else
            {
                resp.Data = list.Count() > 0 ? ConvertTo(list.First()) : null;
            }

            resp.Pager = Pager;

            resp.Code = 0;
            resp.Message = "成功";

            return resp;
        }

        
    }

}
