/*
 * Turns the rows from a SQL query into a JSON list of workstation logging entries, then adds one
 * entry for the machine running this service. HandleCore receives the query rows and answers with
 * a ResJsonPacket. On success it sets Status true, Code 200 and a JArray in Data. Any exception,
 * including an empty result, gives Code 500 with the exception message.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取工作站登记(工作站信息)
    /// </summary>
    public class PubWorkstationGetHandler : SqlHandlerBase
    {
        public PubWorkstationGetHandler(ServiceItemElement config) : base(config)
        {
        }


        protected override ALROREN.Center.Comm.Packets.JsonPacket HandleCore(IEnumerable<dynamic> list, Newtonsoft.Json.Linq.JToken queryFormat = null)
        {
            ALROREN.Center.Comm.Packets.ResJsonPacket resPacket = new ALROREN.Center.Comm.Packets.ResJsonPacket();

            try
            {
                //工作站参数无数据返回异常
                if (list.Count() == 0)
                {
                    throw new Exception("无工作站参数");
                }

                resPacket.Status = true;
                resPacket.Code = 200;

                Newtonsoft.Json.Linq.JArray sys = new Newtonsoft.Json.Linq.JArray();

                Newtonsoft.Json.Linq.JObject sysitem;
                foreach (var item in list)
                {
                    sysitem = new Newtonsoft.Json.Linq.JObject();

                    // Each row is dynamic: a missing member or a null in these four fields throws
                    // at runtime and ends in the 500 response.
                    sysitem["LogType"] = item.LogType.ToString();
                    sysitem["WorkstationNo"] = item.WorkStationNo.ToString();
                    sysitem["WorkstationIP"] = item.IPAddress.ToString();
                    sysitem["WorkstationName"] = item.HostName.ToString();

                    // LogDirectory is the only field that may be null; null becomes an empty
                    // string.
                    if (item.LogDirectory == null)
                        sysitem["LogDirectory"] = "";
                    else
                        sysitem["LogDirectory"] = item.LogDirectory.ToString();
                    sys.Add(sysitem);
                }


                // The service's own entry comes after the query rows, with LogType "Y". Its
                // WorkstationName repeats the machine name.
                var sysItemSp = new JObject();
                sysItemSp["LogType"] = "Y";
                sysItemSp["WorkstationNo"] = Environment.MachineName;
                sysItemSp["WorkstationName"] = sysItemSp["WorkstationNo"];
                sysItemSp["WorkstationIP"] = HttpHelper.GetIPAddress();
                // The service's own log folder: log/ under its current directory, where the log is written.
                sysItemSp["LogDirectory"] = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "log");
                sys.Add(sysItemSp);

                resPacket.Data = sys;


            }
            catch (Exception ex)
            {
                // Data is left unset here, so callers get only the code, status and message.
                resPacket.Code = 500;
                resPacket.Status = false;
                resPacket.Message = ex.Message;
            }
            return resPacket;
        }
    }
}
