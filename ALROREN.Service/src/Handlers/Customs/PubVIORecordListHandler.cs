/*
 * Returns face-comparison entry and exit records, optionally filtered by time range and comparison
 * type and optionally paged. Handle turns the request fields into a WHERE clause built by string
 * formatting, with each value passed through SqlLiteral, then runs either a paged query plus a
 * separate count or one unpaged query. Each record is joined to its face enrollment, user,
 * department and video controller so the result also carries mobile, department name and ioFlag.
 * The image columns are selected only when returnImg asks for them.
 */
using ALROREN.Center.Comm.Packets;
using TordeNia.Common.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 人脸比对出入记录列表
    /// </summary>
    public class PubVIORecordListHandler : SqlHandlerBase
    {

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config">服务器配置</param>
        public PubVIORecordListHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// 处理请求包的实现方法
        /// </summary>
        /// <param name="req">请求包信息</param>
        /// <returns>响应包信息</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            #region 查询条件

            var r = req as ReqJsonPacketBase;

            // Format validation is skipped when the request is not a ReqJsonPacketBase; in that
            // case every filter stays empty and all records match.
            if (r != null)
                ValidateQueryFormat(r.QueryFormat);

            string dateStart = null;//查询开始时间
            string dateEnd = null;//查询结束时间
            string dateType = null;//查询操作类型 [为空时，不区分类型]
            // Images are returned unless returnImg is present with a value other than "1"; for
            // example "0" turns them off, while a missing field keeps them.
            bool returnImg = true;
            if (r != null && r.Data != null)
            {
                if (r.Data["dateStart"] != null && r.Data["dateStart"].ToString() != "")
                {
                    dateStart = r.Data["dateStart"].ToString();
                }
                if (r.Data["dateEnd"] != null && r.Data["dateEnd"].ToString() != "")
                {
                    dateEnd = r.Data["dateEnd"].ToString();
                }
                if (r.Data["dateType"] != null && r.Data["dateType"].ToString() != "")
                {
                    dateType = r.Data["dateType"].ToString();
                }
                if (r.Data["returnImg"] != null && r.Data["returnImg"].ToString() != "1")
                {
                    returnImg = false;
                }
            }
            #endregion
            string img = "";
            if (returnImg)
            {
                img = ",r.capturedimg,r.compareimg";
            }
            // An absent filter stays null, and string.Format renders null as an empty string, so a
            // null dateStart gives ('' = '' or ...), which is true and disables that condition.
            string wherestr = string.Format(@"
              ('{0}'='' or r.comparedatetime>='{0}') 
          and ('{1}'='' or r.comparedatetime<='{1}')
          and ('{2}'='' or r.comparetype='{2}')", SqlLiteral(dateStart), SqlLiteral(dateEnd), SqlLiteral(dateType));
            string totalsql = string.Format(@"SELECT count(r.recordid) FROM Pub_VIORecord r WHERE {0}", wherestr);

            string select = string.Format(@"
	        r.recordid
	        ,r.comparetype
	        ,r.username
	        {0}
	        ,r.similarity
	        ,r.threshold
	        ,r.facecontrast
	        ,r.comparedatetime
	        ,r.moduletype
	        ,u.mobile
	        ,u.deptid
	        ,d.deptname
	        ,r.controllerNo
	        ,vc.ioFlag", img);

            var result = new ResJsonPacket();
            string sql = null;
            // The context is disposed right after the query, before the rows are converted.
            var db = new DbContext(Conn);
            if (PageSize > 0)
            {
                // Skips the first RowIndex records in comparedatetime order and takes the next
                // PageSize; with PageSize 20 and RowIndex 40 it returns records 41 to 60.
                sql = string.Format(@"SELECT top {2}
	                    {0}
                    FROM Pub_VIORecord r 
                    LEFT JOIN Pub_FaceEnroll f on r.UUID=f.UUID
                    LEFT JOIN Pub_HR_User u on u.UserNo=f.UserNo
                    LEFT JOIN Pub_HR_Dept d on u.deptid=d.deptid
                    LEFT JOIN Pub_VideoCtrl vc on vc.ControllerNo = r.controllerNo
                    where r.recordid not in (select top {3} r.recordid FROM Pub_VIORecord r WHERE {1} order by r.comparedatetime)
                      AND {1} order by r.comparedatetime", select, wherestr, PageSize, RowIndex);
                // The total comes from the separate count query only in paged mode.
                result.Total = db.GetSingle<int>(totalsql);
                result.RowIndex = RowIndex;
            }
            else
            {
                sql = string.Format(@"SELECT
	                    {0}
                    FROM Pub_VIORecord r 
                    LEFT JOIN Pub_FaceEnroll f on r.UUID=f.UUID
                    LEFT JOIN Pub_HR_User u on u.UserNo=f.UserNo
                    LEFT JOIN Pub_HR_Dept d on u.deptid=d.deptid
                    LEFT JOIN Pub_VideoCtrl vc on vc.ControllerNo = r.controllerNo
                   WHERE {1} order by r.comparedatetime", select, wherestr);
            }

            var data = db.Query(sql);
            db.Dispose();

            result.Data = ConvertTo(data);

            result.Code = 200;
            result.Status = true;

            // Without paging Total is still 0 here, so it becomes the number of rows returned.
            if (result.Total == 0 && data != null)
                result.Total = data.Count();
            return result;
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string SqlLiteral(string value)
        {
            // Doubles each single quote, turning a'b into a''b, and passes null through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 系统特定的数据处理
        /// </summary>
        /// <param name="list">数据集合</param>
        /// <param name="queryFormat">查询条件</param>
        /// <returns>响应包信息</returns>
        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            // Returns null; the Handle shown here builds its own response without calling this
            // method.
            return null;
        }
    }
}
