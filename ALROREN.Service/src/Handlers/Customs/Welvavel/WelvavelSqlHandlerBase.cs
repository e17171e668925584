/*
 * Runs one configured SQL query for a request packet and returns the rows, optionally cut to one
 * page. Handle checks the request's data against the configured argument list and turns pageNo and
 * pageSize into a query format holding pagesize and rowindex. It binds each argument as a SQL
 * parameter and runs the configured SQL. It then passes the full result and that query format to
 * HandleCore. ConvertTo does the paging in memory: it writes the row offset and total back into
 * the query format and records page numbers in Pager.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using TordeNia.Common.Data;
using System.Data.SqlClient;
namespace ALROREN.Service.Handlers.Customs.Welvavel
{
    /// <summary>
    /// 爱笔SQL处理器基类
    /// </summary>
    public abstract class WelvavelSqlHandlerBase : SqlHandlerBase
    {
        #region 属性
        /// <summary>
        /// 分页管理器
        /// </summary>
        protected Pager Pager { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config">配置</param>
        public WelvavelSqlHandlerBase(ServiceItemElement config) : base(config) { }
        #endregion

        #region 方法
        #region Handle 处理
        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="req">请求包</param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            var packet = req as WelvavelReqJsonPacket;

            //判断报文中是否缺少参数
            var args = new List<string>();
            if (packet.Data != null && packet.Data is JObject)
                args = (packet.Data as JObject).Properties().Select(i => i.Name).ToList();

            // A configured argument absent from the request is allowed only if it has a default
            // Value; a null Value marks it as required.
            foreach (var arg in this.Config.Args)
            {
                if (!args.Contains(arg.Name))
                {
                    if (arg.Value == null) //必要参数为空则抛出异常
                        throw new Exception(string.Format("缺少参数:{0}", arg.Name));

                    args.Add(arg.Name);
                }
            }

            int pageSize = 0;
            int pageNo = 0;

            // A missing or empty pageSize leaves it at 0. Text that is not a positive integer
            // throws.
            if (packet.Data != null && packet.Data["pageSize"] != null && packet.Data["pageSize"].ToString() != "")
            {
                var pageSizestr = packet.Data["pageSize"].ToString();
                if (!int.TryParse(pageSizestr, out pageSize))
                    throw new Exception(string.Format("每页记录总数无效:{0}", pageSizestr));

                if (pageSize <= 0)
                    throw new Exception(string.Format("每页记录总数无效:{0}", pageSizestr));
            }
            if (packet.Data != null && packet.Data["pageNo"] != null && packet.Data["pageNo"].ToString() != "")
            {
                var pageNostr = packet.Data["pageNo"].ToString();
                if (!int.TryParse(pageNostr, out pageNo))
                    throw new Exception(string.Format("当前页码无效:{0}", pageNostr));

                if (pageNo <= 0)
                    throw new Exception(string.Format("当前页码无效:{0}", pageNostr));
            }
            // Paging is set only when both values are positive. For example, pageNo 3 with
            // pageSize 10 gives rowindex 20. Otherwise the packet keeps whatever QueryFormat it
            // already had.
            if (pageNo > 0 && pageSize > 0)
            {
                var queryFormat = new JObject();
                queryFormat["pagesize"] = pageSize;
                queryFormat["rowindex"] = (pageNo - 1) * pageSize;
                packet.QueryFormat = queryFormat;
            }

            // 设定参数名称数组
            var arr = this.Config.Args.Select(i => i.Name).ToArray();
            var prams = new object[arr.Length];
            var parameters = new SqlParameter[arr.Length];
            for (var i = 0; i < prams.Length; i++)
            {
                string arg = null;
                // A value in the request takes precedence over the configured default. A blank
                // value is bound as an empty string, never as null.
                if (packet.Data != null
                    && (packet.Data as JObject).Properties().Select(p => p.Name).Contains(arr[i]))
                    arg = packet.Data[arr[i]].ToString();
                else
                    arg = this.Config.Args.First(i2 => i2.Name == arr[i]).Value;

                // the value goes in as the parameter @pN, written where the sql has {N}
                prams[i] = "@p" + i;
                parameters[i] = new SqlParameter("@p" + i, string.IsNullOrWhiteSpace(arg) ? string.Empty : arg);
            }

            //1、按照"Config.SQL.Value"组装SQL语句
            //2、执行SQL语句，获取查询结果集
            //3、处理查询结果
            var sql = string.Format(this.Config.Sql.Value, prams);
            IEnumerable<object> res = null;
            // The query runs inside this using block, so the context is disposed before the result
            // reaches HandleCore.
            using (var db = new DbContext(Conn))
            {
                res = db.Query(sql, parameters);
            }
            var packet2 = this.HandleCore(res, packet.QueryFormat);

            return packet2;
        }
        #endregion

        /// <summary>
        /// 转换为另一种格式
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="queryFormat">查询格式</param>
        /// <returns></returns>
        protected override JArray ConvertTo(IEnumerable<object> list, JToken queryFormat = null)
        {
            JArray res = new JArray();
            int index = 0;
            // Count and ToArray each enumerate the list, and the paging below indexes into the
            // array.
            var rowCount = list.Count();
            var top = rowCount;
            var arr = list.ToArray();

            if (queryFormat != null
                && queryFormat["rowindex"] != null
                && queryFormat["rowindex"].ToString() != ""
                && queryFormat["pagesize"] != null
                && queryFormat["pagesize"].ToString() != "")
            {
                index = int.Parse(queryFormat["rowindex"].ToString());
                int pagesize = int.Parse(queryFormat["pagesize"].ToString());

                // An offset past the end falls back to the first page. For example, rowindex 30
                // with 25 rows restarts at index 0.
                if (index >= rowCount)
                    index = 0;

                if (pagesize > 0)
                    top = pagesize;

                // These values are written back into the caller's token as strings, so it can read
                // the effective offset and the total row count.
                queryFormat["rowindex"] = index.ToString();
                queryFormat["total"] = rowCount.ToString();

                Pager = new Pager();
                Pager.PageSize = int.Parse(queryFormat["pagesize"].ToString());
                // For 25 rows, pagesize 10 and index 20, PageNo is 20/10+1 = 3. TotalPage is 25/10
                // = 2, plus 1 for the remainder, giving 3.
                Pager.PageNo = index / Pager.PageSize + 1;
                Pager.TotalPage = rowCount / Pager.PageSize;
                if (rowCount % Pager.PageSize > 0)
                {
                    Pager.TotalPage += 1;
                }
            }

            // The loop stops after top rows or at the last row, whichever comes first. With index
            // 20 of 25 rows, it yields 5 rows.
            for (var i = 0; i < top && index < rowCount; i++, index++)
            {
                // The cast to dynamic picks the single-row ConvertTo overload at run time, based
                // on each row's actual type.
                res.Add(ConvertTo((dynamic)arr[index]));
            }

            return res;
        }

        #endregion
    }
}
