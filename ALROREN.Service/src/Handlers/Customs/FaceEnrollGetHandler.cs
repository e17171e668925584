/*
 * Runs a configured SQL query for face enrollment records, filling the query with values from the
 * request. Handle first checks that every configured argument is either in the request Data or has
 * a default, and it validates the optional rowindex and pagesize paging values. It then builds
 * each argument from the request or the default and substitutes the arguments into the configured
 * SQL template. The resulting text goes to the face service. The rows pass through ConvertTo with
 * the request's QueryFormat, and the outcome is wrapped in a ResJsonPacket with code 200 or 500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using ALROREN.Pub.Face;
using ALROREN.Pub;
namespace ALROREN.Service.Handlers.Customs
{
    public class FaceEnrollGetHandler:SqlHandlerBase
    {
        public FaceEnrollGetHandler(ServiceItemElement config)
            : base(config)
        {

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            var reqBase = req as ReqJsonPacketBase;
            List<string> names = new List<string>();
            if (reqBase.Data != null && reqBase.Data is JObject)
            {
                names = (reqBase.Data as JObject).Properties().Select<JProperty, string>(i => i.Name).ToList();
            }

            // Each configured argument must come from the request or carry a non-null default;
            // otherwise Handle throws before any query runs.
            foreach (var arg in Config.Args)
            {
                if (names.Contains(arg.Name))
                {
                    continue;
                }
                if (arg.Value == null)
                {
                    throw new Exception(string.Format("缺少参数:{0}", arg.Name));
                }
                names.Add(arg.Name);
            }

            // These paging checks throw outside the try block below, so an invalid rowindex or
            // pagesize leaves Handle as an exception rather than as a 500 packet. Negative numbers
            // are rejected, while absent or empty values are not checked.
            if (reqBase.QueryFormat != null && reqBase.QueryFormat is JObject)
            {
                if (reqBase.QueryFormat["rowindex"] != null && reqBase.QueryFormat["rowindex"].ToString() != "")
                {
                    var d_rowindex = reqBase.QueryFormat["rowindex"].ToString(); //开始行索引
                    var idrowindex = 0;
                    if (!int.TryParse(d_rowindex, out idrowindex))
                    {
                        throw new Exception(string.Format("开始行索引无效:{0}", d_rowindex));
                    }
                    if (idrowindex < 0)
                    {
                        throw new Exception(string.Format("开始行索引无效:{0}", idrowindex));
                    }
                }

                if (reqBase.QueryFormat["pagesize"] != null && reqBase.QueryFormat["pagesize"].ToString() != "")
                {
                    var maxSize = reqBase.QueryFormat["pagesize"].ToString(); //最大返回行数
                    var rowSize = 0;
                    if (!int.TryParse(maxSize, out rowSize))
                    {
                        throw new Exception(string.Format("最大返回行数无效:{0}", maxSize));
                    }
                    if (rowSize < 0)
                    {
                        throw new Exception(string.Format("最大返回行数无效:{0}", rowSize));
                    }
                }
            }


            var arr = Config.Args.Select(i => i.Name).ToArray();
            object[] _args = new object[arr.Length];
            // Arguments are built in configuration order, so index i matches placeholder {i} in
            // the SQL template; a request value wins over the configured default.
            for(var i=0;i<_args.Length;i++)
            {
                string value = null;
                if (reqBase.Data != null && (reqBase.Data as JObject).Properties().Select(p => p.Name).Contains(arr[i]))
                {
                    value = reqBase.Data[arr[i]].ToString();
                }
                else
                {
                    value = Config.Args.First(arg => arg.Name == arr[i]).Value;
                }
                // Null or blank values become an empty string, and single quotes are doubled, so
                // it's becomes it''s inside a quoted SQL literal.
                _args[i] = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Replace("'", "''");
            }
          
            var sql = string.Format(Config.Sql.Value, _args);

            ResJsonPacket json = new ResJsonPacket();
            json.Code = 500;
            json.Status = false;
            PubFactory pFac = new PubFactory();
            IFaceService faceService = pFac.GetService<IFaceService>();
            try
            {
                var result = faceService.GetFaceEnrollList(sql);
                json.Data = ConvertTo(result,reqBase.QueryFormat);
                // RowIndex and Total are copied from QueryFormat only when it carries a total; a
                // parse failure here is caught below and yields code 500.
                if (reqBase.QueryFormat != null && reqBase.QueryFormat["total"] != null)
                {
                    json.RowIndex = int.Parse(reqBase.QueryFormat["rowindex"].ToString());
                    json.Total = int.Parse(reqBase.QueryFormat["total"].ToString());
                }
                json.Status = true;
                json.Code = 200;
            }
            catch (Exception ex)
            {
                json.Code = 500;
                json.Status = false;
                json.Message = ex.Message;
            }

            return json;
        }

        /// <summary>
        /// Handle performs its own query and conversion, so the base list-based hook is not
        /// supported here.
        /// </summary>
        protected override JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            throw new NotSupportedException();
        }
    }
}
