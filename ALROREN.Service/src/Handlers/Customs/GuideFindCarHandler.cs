/*
 * Builds the route guidance a client needs to walk from a scanned start point to a parked car, and
 * returns it as a JSON packet. HandleCore reads the first query row into a PositionInfo and passes
 * it to GetPath. GetPath picks a single-floor route when the start and target maps match;
 * otherwise it tries an elevator route split into two pages. The route and floor-name lookups each
 * open their own DbContext on Conn. They use parking-group tables or single-space tables depending
 * on a system setting. When several elevators qualify, the one that is open now and has the
 * shortest first leg wins.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using TordeNia.Common.Data;
using tordenia.os.CATone.Berth;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// Answers a car-finding query with a route packet; its only state is the configuration handed
    /// to the base SqlHandlerBase, which supplies Conn.
    /// </summary>
    public class GuideFindCarHandler : SqlHandlerBase
    {
        public GuideFindCarHandler(ServiceItemElement config) : base(config)
        {
        }

        /// <summary>
        /// Returns a successful ResJsonPacket whose Data always holds "path", "carimage" and
        /// "indate". Any failure after the empty check surfaces as one generic exception.
        /// </summary>
        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            // Materializes the sequence once so Any and FirstOrDefault do not enumerate it twice.
            // An empty input throws here, before the try, so its specific message is kept.
            var enumerable = list as object[] ?? list.ToArray();
            if (!enumerable.Any())
                throw new Exception("获取终点位置信息异常！");

            try
            {
                // 获取第一条数据
                dynamic data = enumerable.FirstOrDefault();
                // Only the first row is used. The dynamic row must expose every property
                // ConvertToInfo reads, or a runtime binder error goes to the catch below.
                PositionInfo positionInfo = ConvertToInfo(data);

                Logger.GetRoot().Info(string.Format("起点编号：{0}，终点编号：{1}，场图编号：{2}/{3}", 
                    positionInfo.SrcNo, positionInfo.TagNo, positionInfo.SrcMapNo, positionInfo.TagMapNo));
                var pathResult = GetPath(positionInfo);

                var packet = new ResJsonPacket();
                packet.Status = true;
                packet.Code = 200;
                var returnData = new JObject();
                // Writes "path" as an empty string first, so the key exists even when a branch
                // adds nothing, such as a One result whose Paths stayed null.
                SetDefaultPathData(returnData);
                // GetPath returns null if it caught an error, and reading Type then throws into
                // the catch below. The Two and Three branches do not write "type" or "mapno".
                switch (pathResult.Type)
                {
                    case PathTypeEnum.None:
                        SetDefaultPathData(returnData);
                        break;
                    case PathTypeEnum.One:
                        SetOnePathData(returnData, pathResult);
                        break;
                    case PathTypeEnum.Two:
                        SetTwoPathData(returnData, pathResult);
                        break;
                    case PathTypeEnum.Three:
                        SetThreePathData(returnData, pathResult);
                        break;
                    default:
                        SetDefaultPathData(returnData);
                        break;
                }
                returnData["carimage"] = positionInfo.CarImage;
                returnData["indate"] = "";
                // A null or empty InDate leaves "indate" as the empty string set just above.
                if (!string.IsNullOrEmpty(positionInfo.InDate))
                {
                    returnData["indate"] = positionInfo.InDate;
                }
                packet.Data = returnData;
                return packet;
            }
            catch (Exception e)
            {
                // Only the message is logged, and the rethrown exception does not carry the
                // original as an inner exception.
                Logger.GetRoot().Error(string.Format("生成路线时失败: {0}", e.Message));
                throw new Exception("生成路线时失败！");
            }
        }

        /// <summary>
        /// Binds each property at runtime, so a column whose type cannot convert to the int or
        /// string property throws. InDate goes through Convert.ToString, which turns null or DBNull
        /// into an empty string and a DateTime into text. SrcName is not set.
        /// </summary>
        private PositionInfo ConvertToInfo(dynamic info)
        {
            var result = new PositionInfo
            {
                SrcNo = info.SrcNo,
                SrcX = info.SrcX,
                SrcY = info.SrcY,
                SrcMapNo = info.SrcMapNo,
                TagName = info.TagName,
                TagNo = info.TagNo,
                TagX = info.TagX,
                TagY = info.TagY,
                TagMapNo = info.TagMapNo,
                CellW = info.CellW,
                CellH = info.CellH,
                LicensePlateNo = info.LicensePlateNo,
                CarImage = info.CarImage,
                InDate = Convert.ToString(info.InDate)
            };
            return result;
        }

        private void SetDefaultPathData(JObject data)
        {
            data["path"] = "";
        }

        /// <summary>
        /// Copies the first path's fields to the top level of the response. With null or empty
        /// Paths, only the default empty "path" remains.
        /// </summary>
        private void SetOnePathData(JObject data, PathResult pathResult)
        {
            if (pathResult.Paths != null && pathResult.Paths.Count > 0)
            {
                data["type"] = 1;
                data["mapno"] = pathResult.Paths[0].MapNo;
                data["path"] = pathResult.Paths[0].Path;
                data["pathdesc"] = pathResult.Paths[0].PathDesc;
                data["pagedesc"] = pathResult.Paths[0].PageDesc;
            }
        }

        private void SetTwoPathData(JObject data, PathResult pathResult)
        {
            // Serializes the whole PathResult under "path", so the client receives both pages in
            // one response rather than a flattened first page.
            data["path"] = JObject.FromObject(pathResult);
        }

        private void SetThreePathData(JObject data, PathResult pathResult)
        {
            data["path"] = JObject.FromObject(pathResult);
        }

        /// <summary>
        /// Chooses the route kind by comparing floor map numbers. An exception from any lookup is
        /// logged, and null is returned in place of a partial result.
        /// </summary>
        private PathResult GetPath(PositionInfo positionInfo)
        {
            PathResult pathResult = null;
            try
            {
                if (positionInfo.SrcMapNo == positionInfo.TagMapNo)
                {
                    pathResult = GetOnePath(positionInfo);
                }
                else
                {
                    // step.1 尝试生成两条路
                    pathResult = GetTwoPath(positionInfo);
                    // GetTwoPath leaves Paths null when no row matches or no elevator is open now.
                    if (pathResult.Paths == null)
                    {
                        // GetThreePath never fills Paths, so reaching this call always ends with
                        // Type set to None.
                        pathResult = GetThreePath(positionInfo);
                        if (pathResult.Paths == null)
                        {
                            pathResult.Type = PathTypeEnum.None;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("生成线路异常:{0}", ex.Message));
            }
            return pathResult;
        }

        /// <summary>
        /// Reports whether cars are located by parking group instead of by single space. It queries
        /// on every call, so GetOnePath and GetTwoPath each pay one extra round trip.
        /// </summary>
        private bool IsCarGroupMode()
        {
            using (var db = new DbContext(Conn))
            {
                var results = db.Query("select * from sys_infoset where SysType='PLS' and ItemName='ParkLocationType' and ItemValue=1");
                return results.Any();
            }
        }

        private PathResult GetThreePath(PositionInfo info)
        {
            var result = new PathResult();
            result.Type = PathTypeEnum.Three;
            return result;
        }

        private PathResult GetTwoPath(PositionInfo info)
        {
            var result = new PathResult();
            result.Type = PathTypeEnum.Two;
            var sql = string.Empty;
            var locationMode = string.Empty;
            // Group mode joins the elevator-to-group tables and matches TagNo against GroupNo.
            // Space mode joins the elevator-to-space tables and matches it against LotNoId. Both
            // produce the same column aliases, so the code below reads either result set the same
            // way.
            if (IsCarGroupMode())
            {
                locationMode = "车位组号";
                sql = string.Format(@"select b.BarcodeNo as SrcNo,
	                b.Elevatorno,
	                c.MapNo as MapNo1, 
	                b.linepath as Path1,
	                a.mapno as MapNo2,
	                a.GroupNo as TagNo,
	                a.linepath as Path2,
	                d.FullName as ElevatorName,
	                d.StartOpenTime,
	                d.EndOpenTime,
	                e.GroupName as TagName
                from PLS_ElevatorToGroup a
                left join PLS_BarcodeToElevator b on a.Elevatorno=b.Elevatorno
                left join PLS_NetMapObject c on b.barcodeno = c.NetMapObjectNo
                left join PLS_Elevator d on a.Elevatorno = d.Elevatorno
                left join PLS_ParkLotGroupInfo e on a.GroupNo = e.GroupNo
                where a.GroupNo='{0}' and barcodeno='{1}'", EscapeSql(info.TagNo), EscapeSql(info.SrcNo));
            }
            else
            {
                locationMode = "车位号";
                sql = string.Format(@"select b.BarcodeNo as SrcNo,
	                b.Elevatorno,
	                c.MapNo as MapNo1, 
	                b.linepath as Path1,
	                a.mapno as MapNo2,
	                a.LotNoId as TagNo,
	                a.linepath as Path2,
	                d.FullName as ElevatorName,
	                d.StartOpenTime,
	                d.EndOpenTime,
	                e.ParkLotName as TagName
                from PLS_ElevatorToParkLot a
                left join PLS_BarcodeToElevator b on a.Elevatorno=b.Elevatorno
                left join PLS_NetMapObject c on b.barcodeno = c.NetMapObjectNo
                left join PLS_Elevator d on a.Elevatorno = d.Elevatorno
                left join PLS_ParkLotInfo e on a.LotNoID = e.ParkLotNo
                where lotnoid='{0}' and barcodeno='{1}'", EscapeSql(info.TagNo), EscapeSql(info.SrcNo));
            }
            //找不到对应的数据
            DataTable dt;
            using (var db = new DbContext(Conn))
            {
                // Each row is one elevator linking the scanned barcode to the target. It carries
                // the first leg on the source map and the second leg on the target map.
                dt = db.QueryTable(sql);
            }
            if (dt == null || dt.Rows.Count == 0)
                return result;

            //找到对应数据，但是可能同梯同卡不同电梯 查找当前可用的电梯
            int validIndex = GetValidElevator(dt);
            if (validIndex == -1)
                return result;
            // Page 1 runs from the start point to the elevator on MapNo1 and shows the elevator's
            // name and opening hours.
            result.Paths = new List<PathInfo>();
            result.Paths.Add(new PathInfo
            {
                MapNo = dt.Rows[validIndex]["MapNo1"].ToString(),
                Path = dt.Rows[validIndex]["Path1"].ToString(),
                PathDesc =
                    string.Format("当前在：{0} 请前往：{1} 电梯开放时间：{2}～{3}",
                        GetMapCategoryNameByMapNo(info.SrcMapNo), dt.Rows[validIndex]["ElevatorName"],
                        dt.Rows[validIndex]["StartOpenTime"], dt.Rows[validIndex]["EndOpenTime"]),
                PageDesc = "第1页/共2页"
            });
            // Page 2 runs from the elevator to the target on MapNo2 and labels the target with the
            // floor name, location mode, target name and plate number.
            result.Paths.Add(new PathInfo
            {
                MapNo = dt.Rows[validIndex]["MapNo2"].ToString(),
                Path = dt.Rows[validIndex]["Path2"].ToString(),
                PathDesc =
                    string.Format("请前往：{0} {1}：{2} 车牌号：{3}", GetMapCategoryNameByMapNo(info.TagMapNo), 
                        locationMode,
                        dt.Rows[validIndex]["TagName"], 
                        info.LicensePlateNo),
                PageDesc = "第2页/共2页"
            });
            return result;
        }

        /// <summary>
        /// Looks up a stored line path from the scanned barcode to the target on the same floor.
        /// Paths stays null when no row is found or its LinePath is null.
        /// </summary>
        private PathResult GetOnePath(PositionInfo info)
        {
            PathResult result = new PathResult();
            result.Type = PathTypeEnum.One;
            var sql = string.Empty;
            var locationMode = string.Empty;
            if (IsCarGroupMode())
            {
                locationMode = "车位组号";
                // In group mode the target is matched by TagName against GroupName. Space mode
                // below matches TagNo against lotnoid.
                sql = string.Format(@"select a.LinePath, b.GroupName as TagName from PLS_BarcodeToGroup a
                    left join PLS_ParkLotGroupInfo b on a.GroupNo=b.GroupNo
                    where a.barcodeno='{0}' and b.GroupName='{1}'", EscapeSql(info.SrcNo), EscapeSql(info.TagName));
            }
            else
            {
                locationMode = "车位号";
                sql = string.Format(@"select a.LinePath, b.ParkLotName as TagName from PLS_BarcodeToParkLot a
                    left join PLS_ParkLotInfo b on a.lotnoid=b.ParkLotNo
                    where a.barcodeno='{0}' and a.lotnoid='{1}'", EscapeSql(info.SrcNo), EscapeSql(info.TagNo));
            }
            using (var db = new DbContext(Conn))
            {
                var results = db.Query(sql);
                dynamic rResult = results.FirstOrDefault();
                if (rResult != null)
                {
                    if (rResult.LinePath != null)
                    {
                        result.Paths = new List<PathInfo>();
                        // Both ends share one floor, so the source map number serves as the
                        // route's map.
                        result.Paths.Add(new PathInfo
                        {
                            Path = rResult.LinePath,
                            MapNo = info.SrcMapNo,
                            PathDesc = string.Format("请前往：{0} {1}：{2} 车牌号：{3}", 
                                GetMapCategoryNameByMapNo(info.SrcMapNo),
                                locationMode,
                                info.TagName,
                                info.LicensePlateNo),
                            PageDesc = "第1页/共1页"
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves a map number to the name of its floor category, meaning a PLS_Category whose
        /// Code is 'Floor', through PLS_List. It returns an empty string when no row comes back.
        /// </summary>
        private string GetMapCategoryNameByMapNo(string mapNo)
        {
            string sql = string.Format("Select C.Name CategoryName FROM PLS_MapInfo A LEFT JOIN PLS_List B ON A.PID=B.AutoID left join (Select A1.AutoID ID,A1.PID,A1.FullName Name FROM PLS_Category A1 INNER JOIN PLS_List B1 ON A1.AutoID=B1.CID WHERE A1.Code='Floor') C on B.CID=C.ID where A.MapNo ='{0}'", EscapeSql(mapNo));
            using (var db = new DbContext(Conn))
            {
                var rs = db.Query(sql);
                if(rs != null)
                {
                    dynamic r = rs.FirstOrDefault();
                    if (r != null)
                    {
                        return r.CategoryName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Doubles every single quote before the value is formatted into SQL text, so O'Neil
        /// becomes O''Neil. Null is passed through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the row index of the open elevator whose Path1 is shortest, or -1 when none is
        /// open now. Unreadable paths count as double.MaxValue, so they lose to any readable one.
        /// </summary>
        private int GetValidElevator(DataTable dt)
        {
            Dictionary<int, double> dic = new Dictionary<int, double>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (IsInTime(dt.Rows[i]["StartOpenTime"].ToString(), dt.Rows[i]["EndOpenTime"].ToString()))
                {
                    var path = dt.Rows[i]["Path1"].ToString();
                    double distance = GetPathDistance(path);
                    dic.Add(i, distance);
                }
            }
            if (dic.Count == 0)
            {
                return -1;
            }

            // Orders the open rows by distance and takes the first. For distances {0: 120.5, 2:
            // 40} this returns 2.
            return (from key in dic.Keys select new { x = key, y = dic[key] } into result orderby result.y select result).First().x;
        }

        /// <summary>
        /// Parses time-of-day strings onto today's date and checks DateTime.Now against them, with
        /// both bounds inclusive.
        /// </summary>
        private bool IsInTime(string startTime, string endTime)
        {
            var startDate = Convert.ToDateTime(startTime);
            var endDate = Convert.ToDateTime(endTime);
            // An end at or before the start means the window crosses midnight. For 22:00 to 06:00,
            // 23:30 and 05:00 are open but 12:00 is not.
            if (endDate <= startDate)
            {
                if (DateTime.Now >= startDate || DateTime.Now <= endDate)
                {
                    return true;
                }
            }
            else
            {
                if (DateTime.Now >= startDate && DateTime.Now <= endDate)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Straight-line distance between two points. For (0,0) and (3,4) it gives 5.
        /// </summary>
        private double GetPointDistance(Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Sums the segment lengths of a path written as space-separated "x,y" points. For "0,0 3,4
        /// 3,10" that is 5 + 6 = 11. A single point gives 0.
        /// </summary>
        private double GetPathDistance(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return double.MaxValue;
            }
            try
            {
                double result = 0;
                var points = path.Split(' ');
                for (int i = 0; i < points.Length - 1; i++)
                {
                    var xy1 = points[i].Split(',');
                    var p1 = new Point(Convert.ToInt32(xy1[0]), Convert.ToInt32(xy1[1]));
                    var xy2 = points[i + 1].Split(',');
                    var p2 = new Point(Convert.ToInt32(xy2[0]), Convert.ToInt32(xy2[1]));
                    result += GetPointDistance(p1, p2);
                }
                return result;
            }
            catch (Exception)
            {
                // Any malformed point, such as a missing comma or a non-integer value, makes the
                // whole path count as double.MaxValue instead of failing the route.
                return double.MaxValue;
            }
        }

        #region sub class

        /// <summary>
        /// 位置信息
        /// </summary>
        class PositionInfo
        {
            /// <summary>
            /// 起点名称
            /// </summary>
            public string SrcName { get; set; }
            /// <summary>
            /// 起点编号
            /// </summary>
            public string SrcNo { get; set; }
            /// <summary>
            /// 起点X坐标
            /// </summary>
            public int SrcX { get; set; }
            /// <summary>
            /// 起点Y坐标
            /// </summary>
            public int SrcY { get; set; }
            /// <summary>
            /// 起点楼层编号
            /// </summary>
            public string SrcMapNo { get; set; }
            /// <summary>
            /// 终点名称
            /// </summary>
            public string TagName { get; set; }
            /// <summary>
            /// 终点编号
            /// </summary>
            public string TagNo { get; set; }
            /// <summary>
            /// 终点X坐标
            /// </summary>
            public int TagX { get; set; }
            /// <summary>
            /// 终点Y坐标
            /// </summary>
            public int TagY { get; set; }
            /// <summary>
            /// 终点楼层编号
            /// </summary>
            public string TagMapNo { get; set; }
            /// <summary>
            /// 终点背景宽度
            /// </summary>
            public int CellW { get; set; }
            /// <summary>
            /// 终点背景高度
            /// </summary>
            public int CellH { get; set; }
            /// <summary>
            /// 车牌号码
            /// </summary>
            public string LicensePlateNo { get; set; }
            /// <summary>
            /// 车辆图片
            /// </summary>
            public string CarImage { get; set; }
            /// <summary>
            /// 入场时间
            /// </summary>
            public string InDate { get; set; }
        }
        #endregion
    }
}
