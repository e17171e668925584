/*
 * Base for service handlers: the constructor resolves the database connection string and system
 * type from the handler's configuration element, and subclasses implement Handle.
 * ValidateQueryFormat reads optional paging values from a request into RowIndex and PageSize for
 * the subclass to use afterwards.
 */
using System;

using tordenia.os.Util;

using Newtonsoft.Json.Linq;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers
{
    /// <summary>
    /// 处理器基类
    /// </summary>
    public abstract class HandlerBase : IHandler
    {
        private ServiceItemElement _config;
        private string _conn;
        private int _systemType;


        #region abstract members
        /// <summary>
        /// Receives the request packet and returns the reply; the handlers in Customs build a
        /// ResJsonPacket for it.
        /// </summary>
        public abstract JsonPacket Handle(JsonPacket req);
        #endregion

        #region protected
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        protected string Conn { get { return _conn; } }
        /// <summary>
        /// 具体接口的配置信息
        /// </summary>
        protected ServiceItemElement Config { get { return _config; } }
        /// <summary>
        /// 系统类别
        /// </summary>
        protected int SystemType { get { return _systemType; } private set { _systemType = value; } }

        //分页标志
        private int _startIndex;
        /// <summary>
        /// Both paging fields start at 0 and change only when ValidateQueryFormat or a subclass
        /// sets them.
        /// </summary>
        private int _pageSize;

        /// <summary>
        /// 开始行索引(第一行为第0行)
        /// </summary>
        protected int RowIndex { get { return _startIndex; } set { _startIndex = value; } }
        /// <summary>
        /// 每页的页面大小
        /// </summary>
        protected int PageSize { get { return _pageSize; } set { _pageSize = value; } }
        #endregion

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="config"></param>
        public HandlerBase(ServiceItemElement config)
        {
            // A positive DB number selects the app setting named DB plus that number, so DB 2
            // reads DB2; 0 or less falls back to DBConnection.
            if (config.DB > 0)
                this._conn = System.Configuration.ConfigurationManager.AppSettings["DB" + config.DB];
            else
                this._conn = System.Configuration.ConfigurationManager.AppSettings["DBConnection"];

            // Construction fails when the chosen setting is missing, empty or whitespace, so no
            // handler exists without a connection string.
            if (string.IsNullOrWhiteSpace(_conn))
                throw new Exception("此接口的数据库连接未配置，或不受支持");

            this._config = config;

            // System type defaults to 1 when the setting is empty and also when it does not parse,
            // so a value such as abc gives 1.
            if (string.IsNullOrEmpty(config.SystemType))
            {
                this._systemType = 1;
            }
            else
            {
                try
                {
                    this._systemType = int.Parse(config.SystemType);
                }
                catch (Exception)
                {
                    this._systemType = 1;
                }
            }
        }

        /// <summary>
        /// 验证分页参数集
        /// </summary>
        /// <param name="queryFormat"></param>
        protected void ValidateQueryFormat(JToken queryFormat)
        {
            // Anything other than a JSON object, including null, is ignored and leaves the current
            // paging values.
            if (queryFormat != null && queryFormat is JObject)
            {
                int tempValue;

                // An absent or empty rowindex leaves RowIndex unchanged; a value such as -1 parses
                // and is then rejected as negative.
                if (queryFormat["rowindex"] != null && queryFormat["rowindex"].ToString() != "")
                {
                    string rowIndex = queryFormat["rowindex"].ToString();
                    if (!int.TryParse(rowIndex, out tempValue))
                    {
                        throw new Exception(string.Format("开始行索引无效:{0}", rowIndex));
                    }
                    else
                    {
                        if (tempValue < 0)
                        {
                            throw new Exception(string.Format("开始行索引无效:{0}", tempValue));
                        }
                    }
                    RowIndex = tempValue;
                }

                // Same rules for pagesize; 0 passes, because only negative values are refused.
                if (queryFormat["pagesize"] != null && queryFormat["pagesize"].ToString() != "")
                {
                    string pageSize = queryFormat["pagesize"].ToString();
                    if (!int.TryParse(pageSize, out tempValue))
                    {
                        throw new Exception(string.Format("最大返回行数无效:{0}", pageSize));
                    }
                    else
                    {
                        if (tempValue < 0)
                        {
                            throw new Exception(string.Format("最大返回行数无效:{0}", tempValue));
                        }
                    }
                    PageSize = tempValue;
                }
            }
        }
    }
}
