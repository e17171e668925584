/*
 * Runs a configured SQL query for a JSON request and returns the rows as JSON. Handle checks each
 * configured argument against the request's Data properties and falls back to configured defaults.
 * It swaps the SQL text's {N} placeholders for @pN parameters and runs the query over Conn. It
 * then passes the rows and QueryFormat to the subclass's HandleCore. The ConvertTo helpers
 * optionally page the rows by rowindex/pagesize and turn each row dictionary into a JObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using System.Data.SqlClient;

namespace ALROREN.Service.Handlers
{
    /// <summary>
    /// sql处理程序基类
    /// </summary>
    public abstract class SqlHandlerBase : HandlerBase
    {
        public SqlHandlerBase(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Handle needs a ReqJsonPacketBase, because reqBase is dereferenced right below.
            ReqJsonPacketBase reqBase = req as ReqJsonPacketBase;
            List<string> argNames = new List<string>();

            // 获取JObject里面的属性名
            if (reqBase.Data != null && reqBase.Data is Newtonsoft.Json.Linq.JObject)
            {
                // Names are collected only when Data is a JObject; otherwise every configured
                // argument must have a default.
                argNames = (from i in ((Newtonsoft.Json.Linq.JObject)reqBase.Data).Properties()
                            select i.Name).ToList();
            }

            // 参数检验 -- 参数指定的属性值是否存在
            foreach (var arg in Config.Args)
            {
                if (!argNames.Contains(arg.Name))
                {
                    // A missing argument with no configured default Value stops the request with
                    // "缺少参数".
                    if (arg.Value == null)
                        throw new Exception(string.Format("缺少参数:{0}", arg.Name));
                    else
                        argNames.Add(arg.Name);
                }
            }

            // 参数QueryFormat的格式是否正确，除了[pagesize,rowindex],是否还有其他key出现
            ValidateQueryFormat(reqBase.QueryFormat);

            // 优先使用提交参数
            string[] arr = Config.Args.Select(i => i.Name).ToArray();

            object[] argValues = new object[arr.Length];
            SqlParameter[] parameters = new SqlParameter[arr.Length];

            for (int i = 0; i < argValues.Length; i++)
            {
                string val = null;

                // A value sent in the request wins over the configured default.
                if (reqBase.Data != null && (from p in ((JObject)reqBase.Data).Properties()
                                             select p.Name).Contains(arr[i]))
                {
                    val = ((JObject)reqBase.Data)[arr[i]].ToString();
                }
                else
                {
                    val = Config.Args.First(arg => arg.Name == arr[i]).Value;
                }

                // 防注入: the value goes in as the parameter @pN, written where the sql has {N}
                argValues[i] = "@p" + i;
                // A null or blank value is bound as an empty string, and parameter i is always
                // named @p{i}.
                parameters[i] = new SqlParameter("@p" + i, string.IsNullOrWhiteSpace(val) ? string.Empty : val);
            }

            // Example: Sql "select * from t where id={0}" with one argument becomes "select * from
            // t where id=@p0".
            string sql = string.Format(Config.Sql.Value, argValues);

            IEnumerable<dynamic> list = null;

            using (DbContext dbc = new DbContext(Conn))
            {
                list = dbc.Query(sql, parameters);
            }

            return HandleCore(list, reqBase.QueryFormat);
        }

        protected abstract JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null);

        /// <summary>
        /// 转换为Json 数组格式
        /// </summary>
        protected virtual JArray ConvertTo(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            JArray arr = new JArray();

            int dataIndex = 0;
            // The rows are enumerated twice, once to count them and once to copy them into an
            // array.
            int totalCount = list.Count();
            int pageSize = totalCount;
            dynamic[] nameValues = list.ToArray();

            // Paging applies only when both rowindex and pagesize are non-empty; otherwise every
            // row is returned.
            if (queryFormat != null
                && queryFormat["rowindex"] != null && queryFormat["rowindex"].ToString() != ""
                && queryFormat["pagesize"] != null && queryFormat["pagesize"].ToString() != "")
            {
                //1.0 获取queryFormat参数中的rowindex参数
                dataIndex = int.Parse(queryFormat["rowindex"].ToString());
                int size = int.Parse(queryFormat["pagesize"].ToString());
                //2.0 参数检测
                if (dataIndex >= totalCount)
                {
                    // A start past the end resets to the first row, e.g. 10 rows with rowindex 12
                    // start at 0.
                    dataIndex = 0;
                }
                if (size > 0)
                {
                    // A pagesize of zero or less keeps pageSize at totalCount, so all rows from
                    // dataIndex onward are returned.
                    pageSize = size;
                }

                // The adjusted rowindex and the total are written back into queryFormat, which the
                // caller passed on from the request.
                queryFormat["rowindex"] = dataIndex.ToString();
                queryFormat["total"] = totalCount.ToString();
            }

            //获取从默认序列开始共计coun个数据
            for (int i = 0; i < pageSize&&dataIndex<totalCount; i++,dataIndex++)
            {
                arr.Add(ConvertTo(nameValues[dataIndex]));
            }

            return arr;
        }

        /// <summary>
        /// 转换为Json对象格式
        /// </summary>
        protected virtual JObject ConvertTo(object item)
        {
            var dic = item as IDictionary<string, object>;

            // A row that is not a dictionary becomes a null entry in the array.
            if (dic == null)
                return null;

            JObject jobj = new JObject();
            foreach (var kv in dic)
            {
                if (kv.Value == null)
                    jobj[kv.Key] = null;
                else if (kv.Value is DateTime)
                    jobj[kv.Key] = ((DateTime)(kv.Value)).ToString("yyyy-MM-dd HH:mm:ss");
                else if (kv.Value is byte[])
                {
                    jobj[kv.Key] = Convert.ToBase64String(kv.Value as byte[]);
                }
                else if (kv.Value is JToken)
                    jobj[kv.Key] = kv.Value as JToken;
                else
                    jobj[kv.Key] = kv.Value.ToString();
            }

            return jobj;
        }
    }
}
