/*
 * Reads and updates SQL Server parking data: cars still parked, cars that have left (in a current
 * and an archive table), pending-payment entries, per-area space counts and the occupancy of
 * single bays and bay groups. Most statements are built with string.Format from the constant SQL
 * templates below. The car templates take the language id in {0} and an optional "top n" in {1},
 * and callers append a WHERE or AND clause to them. String values go through EscapeSql or a
 * GetValue4SqlServer helper first. Rows come back as DataTable rows or dynamic records and are
 * mapped by the private ConvertTo* helpers, which leave model defaults in place for DBNull
 * columns. Every statement runs on the DbContext passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using Microsoft.CSharp.RuntimeBinder;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Pub.Card;
using ALROREN.Park.Car;
using TordeNia.Common.Data;
using tordenia.os.Util;
using DateUtil = tordenia.os.Util.DateUtil;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// The only instance state is the DbContext. Lookup methods that return one model take the
    /// first row the query yields and return null when there is none. List methods differ: some
    /// return an empty list and some return null when nothing matches.
    /// </summary>
    public class CarInDaoSqlServer : CarInDao
    {
        #region Sql
        #region 当前泊位数据
        /// <summary>
        /// Cars still parked, from Park_InData joined to its detail row on both CardInID and
        /// InDateTime. {0} picks the language for the CardMaterial text and {1} is empty or "top
        /// n". The out-side columns are fixed nulls and IsOut is 0, so the column shape matches the
        /// two out templates and GetCarInOut can UNION ALL all three. There is no WHERE clause, so
        /// callers must append one that starts with "where".
        /// </summary>
        private const string SQL_GET_CAR_IN_CURR = @" 
            SELECT {1} a.CardInID,a.CardNo,a.CardMaterial AS CardMaterialID,a.LicensePlate,a.PlateColor,a.InDateTime,null as OutDateTime
                    ,a.AreaID,a.ParkTime,a.PresentTime,a.TariffID,a.Charge
                    ,a.CounterAct,a.Amount,a.Remark,a.Confirmed
                    ,a.Checked,a.HasEdit,a.HwPlate,a.CarPlace, 0 AS IsOut
                    ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'CardMaterial' AND ItemID = a.CardMaterial) AS CardMaterial
                    ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                    ,a.CarType,a.OpenID,a.PlateNil,a.InCarType,a.PlateOperLog
                    ,b.Photo_In,b.Photo_Out,b.InCanvas_In,b.InCanvas_Out
                    ,b.InControllerNo,b.OutControllerNo
                    ,isnull(c.FullName, c.ControllerNo) as InControllerName, null as OutControllerName,a.RecordFlag,a.ThirdBusinessId
                    ,isnull(e.ParkCardTypeID,0) as FuncType,e.CardGroupType
                    ,(select VisitReason from Park_BookingOrder where CardInId=a.CardInId) as VisitReason
                    ,f.WorkStationNo as InWorkStationNo,f.FullName as InWorkStationName,null as OutWorkStationNo,null as OutWorkStationName
            FROM Park_InData a
            INNER JOIN Park_InDataDetail b on a.CardInID=b.CardInID and a.InDateTime=b.InDateTime
            LEFT JOIN Park_Controller c on b.InControllerNo=c.ControllerNo
			left join Pub_CardInfo d on a.CardNo=d.CardNo
            left join Park_CardInfo e on d.CardNo=e.CardNo
            left join Park_WorkStation f on c.WorkStationNo=f.WorkStationNo";
        #endregion

        #region 泊位查询

        /// <summary>
        /// Per-area counts. LastIn adds LastIn counters where the area is the in-area to LastOut
        /// counters where it is the out-area. LastOut is the mirror sum. ParkCountNumber = LastIn -
        /// LastOut + ReviseNumber. UseLotNow = UseLot - ParkCountNumber, capped at Total. Example:
        /// UseLot 100, LastIn 30, LastOut 10, Revise 2 gives a count of 22 and UseLotNow 78. A
        /// count of -5 would give 105, so it is capped to a Total of 100.
        /// </summary>
        private string SQL_GET_PARKLOT_SURPLUSINFO = @"Select A.AreaId,A.AreaNo,A.Total,A.Reserve,A.ReviseNumber,A.MonthNumber
                ,A.TempNumber,A.MonthReserved,A.UseLot,A.used,A.ReservUse
                ,isnull(B.LastIn,0)+isnull(C.LastIn,0) as LastIn
                ,isnull(D.LastOut,0)+isnull(E.LastOut,0) as LastOut
                ,isnull(B.LastIn,0)+isnull(C.LastIn,0) - (isnull(D.LastOut,0)+isnull(E.LastOut,0))
                + ReviseNumber as ParkCountNumber,
                case when
                UseLot -( isnull(B.LastIn,0)+isnull(C.LastIn,0) - (isnull(D.LastOut,0)+isnull(E.LastOut,0)) + ReviseNumber)>Total
                then total
                else
                UseLot -( isnull(B.LastIn,0)+isnull(C.LastIn,0) - (isnull(D.LastOut,0)+isnull(E.LastOut,0)) + ReviseNumber)
                end as UseLotNow
                 from  Fun_GetParkCarNumber(dbo.Fun_GetMonthReserveConfig()) A Left Join
                (
                select InAreaID as AreaID,sum(LastIn) as LastIn from Park_CounterRecord
                where  InAreaID<>0 group by InAreaID
                ) B on A.AreaID=B.AreaId
                Left Join
                (
                select OutAreaID as AreaID,sum(LastOut) as LastIn     from Park_CounterRecord
                where OutAreaID<>0 group by OutAreaID
                ) C on A.AreaID=C.AreaId
                Left Join
                (
                select OutAreaID as AreaID,sum(LastIn) as LastOut     from Park_CounterRecord
                where  OutAreaID<>0 group by OutAreaID
                ) D on A.AreaID=D.AreaId
                Left Join
                (
                select InAreaID as AreaID,sum(LastOut) as LastOut     from Park_CounterRecord
                where  InAreaID<>0 group by InAreaID
                ) E on A.AreaID=E.AreaId";
        #endregion

        #region 出口查询
        /// <summary>
        /// Cars that have left, from Park_InOutData. The detail row is matched on CardInOutID and
        /// on LeaveDateTime equal to OutDateTime. CardInOutID is aliased as CardInID, Confirmed and
        /// IsOut are fixed at 1, and FuncType and CardGroupType are 0. The template already ends in
        /// a WHERE clause, so callers append "and ...". The LEFT JOINs attach to b, and their ON
        /// clauses use only b and the joined tables.
        /// </summary>
        private const string SQL_GET_CAR_OUT = @"
            SELECT {1} a.CardInOutID as CardInID,a.CardNo,a.CardMaterial AS CardMaterialID,a.LicensePlate,a.PlateColor,a.InDateTime,a.LeaveDateTime as OutDateTime
                  ,a.AreaID,a.ParkTime,a.PresentTime,a.TariffID,a.Charge
                  ,a.CounterAct,a.Amount,a.Remark,1 as Confirmed
                  ,a.Checked,a.HasEdit,a.HwPlate,a.CarPlace, 1 AS IsOut
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'CardMaterial' AND ItemID = a.CardMaterial) AS CardMaterial
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,a.CarType,a.OpenID,a.PlateNil,a.InCarType,a.PlateOperLog
                  ,b.Photo_In,b.Photo_Out,b.InCanvas_In,b.InCanvas_Out
                  ,b.InControllerNo,b.OutControllerNo
                  ,isnull(c.FullName, c.ControllerNo) as InControllerName, isnull(d.FullName, d.ControllerNo) as OutControllerName,a.RecordFlag,a.ThirdBusinessId,0 as FuncType,0 as CardGroupType
                  ,(select VisitReason from Park_BookingOrder where CardInId=a.CardInOutID) as VisitReason
                  ,e.WorkStationNo as InWorkStationNo,e.FullName as InWorkStationName,f.WorkStationNo as OutWorkStationNo,f.FullName as OutWorkStationName
              FROM Park_InOutData a,Park_InOutDataDetail b
         LEFT JOIN Park_Controller c on b.InControllerNo=c.ControllerNo
         LEFT JOIN Park_Controller d on b.OutControllerNo=d.ControllerNo
         LEFT JOIN Park_WorkStation e on c.WorkStationNo=e.WorkStationNo
         LEFT JOIN Park_WorkStation f on d.WorkStationNo=f.WorkStationNo
             WHERE a.CardInOutID=b.CardInOutID and a.LeaveDateTime=b.OutDateTime";
        #endregion

        #region 正常出口查询
        /// <summary>
        /// Same columns and rules as SQL_GET_CAR_OUT, but reads the archive pair Park_InOutData2
        /// and Park_InOutDataDetail2. GetCarOut and GetCarInOut UNION ALL it with the current out
        /// table, so a departure is found in either table.
        /// </summary>
        private const string SQL_GET_CAR_OUT_HISTORY = @"
            SELECT {1} a.CardInOutID as CardInID,a.CardNo,a.CardMaterial AS CardMaterialID,a.LicensePlate,a.PlateColor,a.InDateTime,a.LeaveDateTime as OutDateTime
                  ,a.AreaID,a.ParkTime,a.PresentTime,a.TariffID,a.Charge
                  ,a.CounterAct,a.Amount,a.Remark,1 as Confirmed
                  ,a.Checked,a.HasEdit,a.HwPlate,a.CarPlace, 1 AS IsOut
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'CardMaterial' AND ItemID = a.CardMaterial) AS CardMaterial
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,a.CarType,a.OpenID,a.PlateNil,a.InCarType,a.PlateOperLog
                  ,b.Photo_In,b.Photo_Out,b.InCanvas_In,b.InCanvas_Out
                  ,b.InControllerNo,b.OutControllerNo
                  ,isnull(c.FullName, c.ControllerNo) as InControllerName, isnull(d.FullName, d.ControllerNo) as OutControllerName,a.RecordFlag,a.ThirdBusinessId,0 as FuncType,0 as CardGroupType
                  ,(select VisitReason from Park_BookingOrder where CardInId=a.CardInOutID) as VisitReason
                  ,e.WorkStationNo as InWorkStationNo,e.FullName as InWorkStationName,f.WorkStationNo as OutWorkStationNo,f.FullName as OutWorkStationName
              FROM Park_InOutData2 a,Park_InOutDataDetail2 b
         LEFT JOIN Park_Controller c on b.InControllerNo=c.ControllerNo
         LEFT JOIN Park_Controller d on b.OutControllerNo=d.ControllerNo
         LEFT JOIN Park_WorkStation e on c.WorkStationNo=e.WorkStationNo
         LEFT JOIN Park_WorkStation f on d.WorkStationNo=f.WorkStationNo
             WHERE a.CardInOutID=b.CardInOutID and a.LeaveDateTime=b.OutDateTime";
        #endregion

        #region 泊位信息
        /// <summary>
        /// Bay layout with its floor name, reached through map, list and category, plus area id and
        /// name. Inner joins are used, so a bay missing any linked row is left out. The WHERE is
        /// already present, so callers append "AND ...".
        /// </summary>
        private const string SQL_GET_PARKLOT = @"
          SELECT B.AutoID,B.ParkLotNo,B.ParkLotHeight,B.ParkLotWidth,B.ParkLotX,B.ParkLotY,B.ParkLotAngle,B.ParkLotName,B.MapNo,B.AreaNo
	            ,E.FullName AS FloorName
	            ,F.AutoID AS AreaID,F.AreaName
            FROM PLS_ParkLotInfo B, PLS_MapInfo C, PLS_List D, PLS_Category E, PLS_AreaInfo F
           WHERE B.MapNo=C.MapNo
             AND C.PID=D.AutoID
             AND D.CID=E.AUTOID
             AND B.MapNo=F.MapNo
             AND B.AreaNo=F.AreaNo";
        #endregion
        #region 泊位车位
        /// <summary>
        /// Current bay occupancy from PLS_ParkLotStatus_Fix, with OutDate fixed to NULL. The area
        /// is matched on both MapNo and AreaNo. The text ends inside the WHERE, so fragments from
        /// GetWhere, which begin with " AND", attach directly.
        /// </summary>
        private const string SQL_GET_PARKLOT_POSITION = @"
          SELECT A.ParkLotNo,A.ImgDataPath,A.LicensePlateNo AS LicensePlate,A.InDate,NULL AS OutDate,A.Status
                ,B.ParkLotName 
	            ,E.FullName AS FloorName
	            ,F.AutoID AS AreaId,F.AreaNo,F.AreaName
            FROM PLS_ParkLotStatus_Fix A, PLS_ParkLotInfo B, PLS_MapInfo C, PLS_List D, PLS_Category E, PLS_AreaInfo F
           WHERE A.ParkLotNo=B.ParkLotNo
             AND B.MapNo=C.MapNo
             AND C.PID=D.AutoID
             AND D.CID=E.AUTOID
             AND B.MapNo=F.MapNo
             AND B.AreaNo=F.AreaNo";
        #endregion
       #region 泊位车位
        /// <summary>
        /// Bay-group occupancy. GroupNo is aliased to ParkLotNo and GroupName to ParkLotName, so
        /// group rows fit the same mapper as single bays. Here the area is matched on AreaNo alone,
        /// and the map comes through the area's MapNo instead of the group's.
        /// </summary>
        private const string SQL_GET_PARKLOTGROUP_POSITION = @"
          SELECT A.GroupNo as ParkLotNo,A.ImgDataPath,A.LicensePlateNo AS LicensePlate,A.InDate,NULL AS OutDate,A.Status
                ,B.GroupName as ParkLotName,B.RelationParkLot
	            ,E.FullName AS FloorName
	            ,F.AutoID AS AreaId,F.AreaNo,F.AreaName
            FROM PLS_ParkLotGroupStatus A, PLS_ParkLotGroupInfo B, PLS_MapInfo C, PLS_List D, PLS_Category E, PLS_AreaInfo F
           WHERE A.GroupNo=B.GroupNo
             AND B.AreaNo=F.AreaNo
             AND F.MapNo=C.MapNo
             AND C.PID=D.AutoID
             AND D.CID=E.AUTOID";

        #endregion
        #region 同步信息上传
        /// <summary>
        /// Three statements in one batch. First, bays missing from PLS_ParkLotStatus_Change are
        /// seeded, with the Prev columns equal to the current ones and SendStatus 0. Second, rows
        /// whose InDate differs from the fix table move their old InDate and Status into the Prev
        /// columns, take the new values and reset SendStatus to 0. Third, the SELECT returns the
        /// rows. Example: a stored 10:00 with status 1 against a fix row at 10:20 with status 0
        /// becomes Prev 10:00/1, current 10:20/0. The SELECT has no terminator, so
        /// GetUploadParkLotStatusInfos appends its " and ..." filter.
        /// </summary>
        private const string SQL_GET_UPLOAD_PARKLOT_POSITION = @"
     INSERT INTO PLS_ParkLotStatus_Change(ParkLotNo,Status,PrevStatus,LicensePlateNo,InDate,PrevInDate,ImgDataPath,SendStatus)
	      SELECT ParkLotNo,Status,Status,LicensePlateNo,InDate,InDate,ImgDataPath,0
	        FROM PLS_ParkLotStatus_Fix
	       WHERE ParkLotNo NOT IN (select ParkLotNo from PLS_ParkLotStatus_Change);
          UPDATE PLS_ParkLotStatus_Change SET PrevInDate=a.InDate,PrevStatus=a.Status,Status=b.Status
                 ,LicensePlateNo=b.LicensePlateNo,InDate=b.InDate,ImgDataPath=b.ImgDataPath,SendStatus=0
            FROM PLS_ParkLotStatus_Change a,PLS_ParkLotStatus_Fix b
           WHERE a.ParkLotNo=b.ParkLotNo
             AND ((a.InDate is null AND b.InDate is not null) or a.InDate<>b.InDate);
          SELECT A.ParkLotNo,A.ImgDataPath,A.LicensePlateNo AS LicensePlate,A.InDate,NULL AS OutDate,A.Status
                ,B.ParkLotName 
	            ,E.FullName AS FloorName
	            ,F.AutoID AS AreaId,F.AreaNo,F.AreaName
            FROM PLS_ParkLotStatus_Change A, PLS_ParkLotInfo B, PLS_MapInfo C, PLS_List D, PLS_Category E, PLS_AreaInfo F
           WHERE A.ParkLotNo=B.ParkLotNo
             AND B.MapNo=C.MapNo
             AND C.PID=D.AutoID
             AND D.CID=E.AUTOID
             AND B.MapNo=F.MapNo
             AND B.AreaNo=F.AreaNo";
        /// <summary>
        /// Placeholders: {0} group number, {1} status, {2} plate, {3} in-date and {4} image path.
        /// The batch deletes the plate's current group row and inserts the new one. It then closes
        /// the plate's open history rows (Status 1) with OutDate {3} and inserts a new history row.
        /// After the batch a plate has one row in PLS_ParkLotGroupStatus. {3} is not quoted in the
        /// template, so the caller must pass a complete SQL literal.
        /// </summary>
        private const string SQL_GET_GROUP_ADD = @"
     DELETE FROM PLS_ParkLotGroupStatus WHERE LicensePlateNo='{2}'
     INSERT INTO PLS_ParkLotGroupStatus(GroupNo,Status,LicensePlateNo,InDate,ImgDataPath)
	      VALUES ('{0}',{1},'{2}',{3},'{4}');
          UPDATE PLS_ParkLotGroupHisStatus SET Status=0,OutDate={3},OutImgDataPath='{4}' WHERE LicensePlateNo='{2}' AND Status=1
     INSERT INTO PLS_ParkLotGroupHisStatus(GroupNo,Status,LicensePlateNo,InDate,InImgDataPath)
	      VALUES ('{0}',{1},'{2}',{3},'{4}')";
        #endregion
        #region 泊位组信息
        /// <summary>
        /// Bay-group layout. Left joins keep groups whose map or area rows are missing, with null
        /// floor and area fields. There is no WHERE clause, so callers append one.
        /// </summary>
        private const string SQL_GET_GROUP = @"
          SELECT B.AutoID,B.GroupNo,B.X,B.Y,B.GroupName,B.MapNo,B.AreaNo
	            ,E.FullName AS FloorName
	            ,F.AutoID AS AreaID,F.AreaName
            FROM PLS_ParkLotGroupInfo B
       LEFT JOIN PLS_MapInfo C ON B.MapNo=C.MapNo
       LEFT JOIN PLS_List D ON C.PID=D.AutoID
       LEFT JOIN PLS_Category E ON D.CID=E.AUTOID
       LEFT JOIN PLS_AreaInfo F ON B.MapNo=F.MapNo AND B.AreaNo=F.AreaNo";

        #endregion
        #endregion
        /// <summary>
        /// Set once by the constructor and used by every query and update here.
        /// </summary>
        private DbContext _db;

        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// {1} is filled with an empty string, so queries built from this property return every
        /// matching row with no "top" limit.
        /// </summary>
        private string SqlGetCurrCarIn
        {
            get { return string.Format(SQL_GET_CAR_IN_CURR, Config.LangID, string.Empty); }
        }

        /// <summary>
        /// The returned text already contains WHERE, so callers follow it with "and".
        /// </summary>
        private string SqlGetCarOut
        {
            get { return string.Format(SQL_GET_CAR_OUT, Config.LangID, string.Empty); }
        }

        /// <summary>
        /// Archive counterpart of SqlGetCarOut, used in UNION ALL with it.
        /// </summary>
        private string SqlGetCarOutHistory
        {
            get { return string.Format(SQL_GET_CAR_OUT_HISTORY, Config.LangID, string.Empty); }
        }

        public CarInDaoSqlServer(DbContext db)
        {
            _db = db;
        }


        /// <summary>
        /// Exact card-number match among cars still parked. The query has no ORDER BY, so when
        /// several rows share a card, which one comes first is not fixed.
        /// </summary>
        public CarInModel GetCurrCarInByCardNo(string cardNo)
        {
            CarInModel result = null;
            string sql = string.Format("{0} where a.CardNo = '{1}' ", SqlGetCurrCarIn, EscapeSql(cardNo));

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToCardInInfo(tbl.Rows[0]);
            }
            return result;
        }

        /// <summary>
        /// Exact plate match among cars still parked. The first row is returned, or null when no
        /// row matches.
        /// </summary>
        public CarInModel GetCurrCarInByLicensePlate(string licensePlate)
        {
            CarInModel result = null;
            string sql = string.Format("{0} where a.LicensePlate = '{1}' ", SqlGetCurrCarIn, EscapeSql(licensePlate));

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToCardInInfo(tbl.Rows[0]);
            }
            return result;
        }

        /// <summary>
        /// The id is numeric, so it is inserted unquoted.
        /// </summary>
        public CarInModel GetCurrCarIn(long cardInId)
        {
            CarInModel result = null;
            string sql = string.Format("{0} where a.CardInID = {1} ", SqlGetCurrCarIn, cardInId);

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToCardInInfo(tbl.Rows[0]);
            }
            return result;
        }

        /// <summary>
        /// Uses its own query that starts from Park_InDataDetail, so the columns differ from the
        /// templates. {2} (card type) chooses the search field for {3}. With '1' only the plate
        /// must equal {3}. With '2' the displayed card number (NumNo, else CardNo) must equal it.
        /// With '' either may match. An empty {3} drops the match entirely. Empty dates remove
        /// their bound. A null condition lists every record. CardMaterialID here is taken from
        /// ParkCardTypeID.
        /// </summary>
        public List<CarInModel> GetCurrCarInList(CarInConditionModel condition)
        {
            List<CarInModel> lst = new List<CarInModel>();

            string inDate = string.Empty;
            string outDate = string.Empty;
            string cardType = string.Empty;
            string plateNo = string.Empty;
            bool getphoto = false;

            // Dates are formatted only when DateUtil.IsEmpty says they are set. Otherwise the
            // empty string makes the SQL "or ''=''" branch true and drops that bound.
            if (condition != null && !DateUtil.IsEmpty(condition.InDate)) inDate = DateUtil.Format(condition.InDate);
            if (condition != null && !DateUtil.IsEmpty(condition.OutDate)) outDate = DateUtil.Format(condition.OutDate);
            if (condition != null) cardType = condition.CardMaterial;
            if (condition != null) plateNo = condition.LicensePlate;

            if (condition != null) getphoto = condition.GetPhoto;

            string sql = "select isnull(C.NumNo,B.CardNo) CardNo,B.CardInId\r\n                                                      ,B.LicensePlate,B.PlateColor,A.InControllerNo,G.FullName as InControllerName        \r\n\t                                                  ,A.InDateTime,B.InCarType\r\n\t                                                  ,E.AreaNo         CarPlace\r\n\t                                                  ,isnull(D.ParkCardTypeID,0) as CardMaterialID\r\n\t                                                  ,(case when C.IssueDateTime IS null then '' else CONVERT(varchar(19),C.IssueDateTime, 120) end) as Issuedate\r\n\t                                                  ,(case when C.StartDateTime IS null then '' else CONVERT(varchar(19),C.StartDateTime, 120) end) as Startdate\r\n\t                                                  ,(case when D.ExpiryDate IS null then '' else CONVERT(varchar(19),D.ExpiryDate, 120) end) as Expirydate\r\n\t                                                  ,F.FstName as Username\r\n\t                                                  ,F.mobile  Mobile,isnull(D.ParkCardTypeID,0) as FuncType,D.CardGroupType\r\n\t                                                  ,(case when '{4}'='' or '{4}'='0' then null else A.Photo_In end) Photo_In\r\n                                                      ,(select VisitReason from Park_BookingOrder where CardInId=a.CardInId) as VisitReason\r\n                                          from Park_InDataDetail A\r\n                                          left join Park_InData B on A.CardInID=B.CardInID\r\n                                          left join Pub_CardInfo C on B.CardNo=C.CardNo\r\n                                          left join Park_CardInfo D on C.CardNo=D.CardNo\r\n                                          left join Park_AreaParams E on A.AreaID=E.AreaID\r\n                                          left join Pub_HR_User F on C.UserNo=F.UserNo\r\n                                          left join Park_Controller G on A.InControllerNo = G.ControllerNo\r\n                                          where (A.InDateTime>='{0}' or '{0}'='') and (A.InDateTime<='{1}' or '{1}'='')\r\n                                                and ((('{2}'='' or '{2}'='1') and ('{3}'='' or B.LicensePlate='{3}')) or (('{2}'='' or '{2}'='2') and ('{3}'='' or isnull(C.NumNo,B.CardNo)='{3}')))   ";

            // {4} carries the photo flag. The SQL returns Photo_In only when this text is neither
            // '' nor '0', so the photo can be left out of large lists.
            sql = string.Format(sql, inDate, outDate, EscapeSql(cardType), EscapeSql(plateNo), TSqlBuilder.GetValue4SqlServer(getphoto));

            DataTable tblOldCards = Db.QueryTable(sql);
            if (tblOldCards != null && tblOldCards.Rows.Count > 0)
            {
                foreach (DataRow row in tblOldCards.Rows)
                {
                    // ConvertToCarInModel is used here because this query returns Issuedate,
                    // Username and Mobile, which ConvertToCardInInfo does not read.
                    lst.Add(ConvertToCarInModel(row));
                }
            }
            return lst;
        }
        /// <summary>
        /// Template plus GetCarInWhere for current records. A TopCount fills {1} with "top n", for
        /// example "top 50". condition is read for TopCount before any null check, so it must not
        /// be null.
        /// </summary>
        public List<CarInModel> GetCurrCarInListByCondition(CarInConditionModel condition)
        {

            string sql = string.Format(SQL_GET_CAR_IN_CURR + GetCarInWhere(condition, false), Config.LangID
                                       , condition.TopCount.HasValue ? string.Format("top {0}", condition.TopCount) : string.Empty);
            DataTable tbl = Db.QueryTable(sql);
            var list = new List<CarInModel>();
            if (tbl != null && tbl.Rows.Count > 0)
            {
                list.AddRange(tbl.Rows.Cast<DataRow>().Select(row => ConvertToCarInModel(row)));
            }
            return list;

        }
        /// <summary>
        /// Builds the same query as GetCurrCarInListByCondition, from the current-car template
        /// only. Every row therefore has IsOut 0.
        /// </summary>
        public List<CarInModel> GetCurrCarInOutList(CarInConditionModel condition)
        {

            string sql = string.Format(SQL_GET_CAR_IN_CURR + GetCarInWhere(condition, false), Config.LangID
                                       , condition.TopCount.HasValue ? string.Format("top {0}", condition.TopCount) : string.Empty);
            DataTable tbl = Db.QueryTable(sql);
            var list = new List<CarInModel>();
            if (tbl != null && tbl.Rows.Count > 0)
            {
                list.AddRange(tbl.Rows.Cast<DataRow>().Select(row => ConvertToCarInModel(row)));
            }
            return list;

        }
        /// <summary>
        /// Maps rows from both GetCurrCarInList's query and SQL_GET_CAR_IN_CURR. The card dates,
        /// Username and Mobile exist only in the first, so they are guarded with Columns.Contains.
        /// Every other column must exist in both shapes. DataRow lookup by name ignores case when
        /// there is no exact match, so "CardInId" satisfies "CardInID".
        /// </summary>
        private CarInModel ConvertToCarInModel(DataRow row)
        {

            CarInModel model = new CarInModel();

            if (!(row["CardInID"] is DBNull))
            {
                model.SeqNo = Convert.ToInt64(row["CardInID"]);
            }
            if (DBNull.Value != row["CardNo"])
            {
                model.CardNo = Convert.ToString(row["CardNo"]);
            }
            if (DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            if (DBNull.Value != row["PlateColor"])
            {
                model.PlateColor = Convert.ToString(row["PlateColor"]);
            }
            // The text check skips values that are not DBNull but whose text is empty, which
            // Convert.ToDateTime would reject.
            if ((DBNull.Value != row["InDateTime"]) && (row["InDateTime"].ToString() != ""))
            {
                model.InDate = Convert.ToDateTime(row["InDateTime"]);
            }
            if (DBNull.Value != row["CarPlace"])
            {
                model.CarPlace = Convert.ToString(row["CarPlace"]);
            }
            if (DBNull.Value != row["CardMaterialID"])
            {
                model.CardMaterialID = Convert.ToInt32(row["CardMaterialID"]);
            }
            // In GetCurrCarInList these dates arrive as varchar(19) text, with '' standing for
            // null. Empty text is skipped so Convert.ToDateTime is only given parseable values.
            if (row.Table.Columns.Contains("Issuedate") && !(row["Issuedate"] is DBNull) && row["Issuedate"].ToString() != "")
            {
                model.IssueDate = Convert.ToDateTime(row["Issuedate"]);
            }
            if (row.Table.Columns.Contains("Startdate") && !(row["Startdate"] is DBNull) && row["Startdate"].ToString() != "")
            {
                model.StartDate = Convert.ToDateTime(row["Startdate"]);
            }
            if (row.Table.Columns.Contains("Expirydate") && !(row["Expirydate"] is DBNull) && row["Expirydate"].ToString() != "")
            {
                model.ExpiryDate = Convert.ToDateTime(row["Expirydate"]);
            }
            if (row.Table.Columns.Contains("Username") && !(row["Username"] is DBNull))
            {
                model.UserName = Convert.ToString(row["Username"]);
            }
            if (DBNull.Value != row["Photo_In"])
            {
                model.InPhoto = Convert.ToString(row["Photo_In"]);
            }
            if (row.Table.Columns.Contains("Mobile") && !(row["Mobile"] is DBNull))
            {
                model.Mobile = Convert.ToString(row["Mobile"]);
            }
            if (!(row["InControllerNo"] is DBNull))
            {
                model.InControllerNo = Convert.ToString(row["InControllerNo"]);
            }
            if (!(row["InControllerName"] is DBNull))
            {
                model.InControllerName = Convert.ToString(row["InControllerName"]);
            }
            if (DBNull.Value != row["InCarType"])
            {
                model.InCarType = Convert.ToInt32(row["InCarType"]);
            }
            if (DBNull.Value != row["FuncType"])
            {
                model.FuncType = Convert.ToInt32(row["FuncType"]);
            }
            if (DBNull.Value != row["CardGroupType"])
            {
                model.CardGroupType = Convert.ToInt32(row["CardGroupType"]);
            }
            if (DBNull.Value != row["VisitReason"])
            {
                model.VisitReason = Convert.ToString(row["VisitReason"]);
            }
            return model;

        }

        /// <summary>
        /// Calls the stored procedure GetSimPlate. Only the plate and the start and end hours vary,
        /// and every other parameter has the fixed value set below. The hours are two-digit text:
        /// an InDate of 08:45 gives "08". An unset InDate gives "00" and an unset OutDate gives
        /// "23".
        /// </summary>
        public List<CarInModel> GetCurrCarInListByLike(CarInConditionModel condition)
        {
            List<CarInModel> lst = new List<CarInModel>();

            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@PlateNo", SqlDbType.NVarChar, 20),
                new SqlParameter("@VehicleColor", SqlDbType.NVarChar, 10),
                new SqlParameter("@VehicleSize", SqlDbType.NVarChar, 10),
                new SqlParameter("@PlateColor", SqlDbType.NVarChar, 10),
                new SqlParameter("@FullName", SqlDbType.NVarChar, 10),
                new SqlParameter("@StartTime", SqlDbType.NVarChar, 10),
                new SqlParameter("@EndTime", SqlDbType.NVarChar, 10),
                new SqlParameter("@Reserved", SqlDbType.NVarChar, 50),
                new SqlParameter("@PagePhone", SqlDbType.SmallInt),
                new SqlParameter("@IncludeMonthCard", SqlDbType.Bit)
                                          };   
            param[0].Value = condition == null ? "" : condition.LicensePlate;
            param[1].Value = "";
            param[2].Value = "";
            param[3].Value = "";
            param[4].Value = "";
            // Only the hour component of the dates is passed, so minutes and the date part do not
            // reach the procedure.
            param[5].Value = condition != null && !DateUtil.IsEmpty(condition.InDate) ? condition.InDate.Hour.ToString().PadLeft(2, '0') : "00";
            param[6].Value = condition != null && !DateUtil.IsEmpty(condition.OutDate) ? condition.OutDate.Hour.ToString().PadLeft(2, '0') : "23";
            param[7].Value = "";
            param[8].Value = 12;
            param[9].Value = 1;

            IEnumerable<dynamic> records = Db.Query("GetSimPlate", param);


            foreach (dynamic record in records)
            {

                // A null record from the procedure adds a null entry, since ConvertToResult
                // returns null for it.
                lst.Add(ConvertToResult(record));
            }
            return lst;
        }

        #region helper
        /// <summary>
        /// The dynamic record is cast to IDictionary&lt;string, object&gt; to test which columns
        /// exist. If it is not such a dictionary, dictrecord is null and the first ContainsKey
        /// throws. Null string columns become "". Absent columns leave the model defaults.
        /// </summary>
        private CarInModel ConvertToResult(dynamic record)
        {
            if (record == null)
            {
                return null;
            }
            var tmpInDate = new CarInModel();
            var dictrecord = record as IDictionary<string, object>;
            if (dictrecord.ContainsKey("CardInID"))
            {
                tmpInDate.SeqNo = record.CardInID;
            }
            if (dictrecord.ContainsKey("CardNo"))
            {
                tmpInDate.CardNo = record.CardNo ?? "";
            }
            if (dictrecord.ContainsKey("LicensePlate"))
            {
                tmpInDate.LicensePlate = record.LicensePlate ?? "";
            }
            if (dictrecord.ContainsKey("InDateTime"))
            {
                tmpInDate.InDate = record.InDateTime;
            }
            if (dictrecord.ContainsKey("CarPlace"))
            {
                tmpInDate.CarPlace = record.CarPlace ?? "";
            }
            if (dictrecord.ContainsKey("Photo_In"))
            {
                tmpInDate.InPhoto = record.Photo_In ?? "";
            }
            return tmpInDate;
        }
        #endregion

        /// <summary>
        /// Looks the id up as CardInOutID in both the current and the archive out tables with UNION
        /// ALL. The first row is mapped with InOutFlag 2.
        /// </summary>
        public CarInModel GetCarOut(long cardInId)
        {
            CarInModel result = null;
            string sql = string.Format("{1} and a.CardInOutID={0} UNION ALL {2} and a.CardInOutID={0}", cardInId, SqlGetCarOut, SqlGetCarOutHistory);

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToCardInInfo(tbl.Rows[0], 2);
            }
            return result;
        }

        /// <summary>
        /// Same as GetCarOut but searches only the current out table.
        /// </summary>
        public CarInModel GetCurrCarOut(long cardInId)
        {
            CarInModel result = null;
            string sql = string.Format("{1} and a.CardInOutID={0}", cardInId, SqlGetCarOut);

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToCardInInfo(tbl.Rows[0], 2);
            }
            return result;
        }

        /// <summary>
        /// Runs two queries and concatenates their rows. The first takes records entered after
        /// startDate from the in, out and archive tables, with InOutFlag 1. The second takes
        /// records that left after startDate from the out and archive tables, with InOutFlag 2. A
        /// car that entered and left after startDate therefore appears twice. includeStart adds
        /// "=", so the test reads "&gt;= value" and the start instant is included.
        /// </summary>
        public List<CarInModel> GetCarInOut(DateTime startDate, bool includeStart)
        {
            List<CarInModel> list = new List<CarInModel>();
            string mark1 = includeStart ? "=" : "";

            // The date literal comes from TSqlBuilder and is inserted as is after the comparison
            // operator.
            string startDateTime = TSqlBuilder.GetValue4SqlServer(startDate);

            // The in template needs "where", while the out templates already have one and take
            // "and".
            string sql = string.Format(@"{2} where a.InDateTime>{0} {1}
                UNION ALL {3} and a.InDateTime>{0} {1}
                UNION ALL {4} and a.InDateTime>{0} {1}"
                    , mark1, startDateTime, SqlGetCurrCarIn, SqlGetCarOut, SqlGetCarOutHistory);

            DataTable dtIn = Db.QueryTable(sql);

            if (dtIn != null && dtIn.Rows.Count > 0)
            {
                foreach (DataRow row in dtIn.Rows)
                {
                    list.Add(ConvertToCardInInfo(row));
                }
            }

            sql = string.Format(@"{2} and a.LeaveDateTime>{0}{1} UNION ALL {3} and a.LeaveDateTime>{0}{1}"
                , mark1, startDateTime, SqlGetCarOut, SqlGetCarOutHistory);

            DataTable dtOut = Db.QueryTable(sql);

            if (dtOut != null && dtOut.Rows.Count > 0)
            {
                foreach (DataRow row in dtOut.Rows)
                {
                    list.Add(ConvertToCardInInfo(row, 2));
                }
            }

            return list;
        }

        /// <summary>
        /// Matches the open id, ignored when empty or "0", or the plate, ignored when empty. Rows
        /// are mapped in turn and the loop stops at the first whose OpenID equals openId. An
        /// open-id match is preferred; otherwise the last row read is returned. A null openId
        /// becomes '' through EscapeSql and string.Format, so only the plate is used.
        /// </summary>
        public CarInModel GetCurrCarIn(string openId, string licensePlate)
        {
            CarInModel result = null;
            string sql = string.Format("{0} where ((a.OpenID='{1}' and '{1}'<>'0' and '{1}'<>'') or (a.LicensePlate='{2}' and '{2}'<>''))",
                SqlGetCurrCarIn, EscapeSql(openId), EscapeSql(licensePlate));

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                foreach (DataRow row in tbl.Rows)
                {
                    result = ConvertToCardInInfo(row);
                    // OpenID comes from Convert.ToString, which gives "" for DBNull, so
                    // result.OpenID is never null here.
                    if (result.OpenID.Equals(openId)) break;
                }
            }
            return result;
        }

        public WaitPayModel GetLastWaitPay(int deviceId)
        {
            // Uses a 300-second window.
            return GetLastWaitPay(deviceId, 300);
        }

        /// <summary>
        /// Returns the first pending-payment row for the device whose CalcTime lies within the last
        /// lastTime seconds by the database clock. A zero or negative window is replaced by 300.
        /// datediff(ss, ...) counts second boundaries crossed, so 299 seconds plus a fraction may
        /// still count as 299.
        /// </summary>
        public WaitPayModel GetLastWaitPay(int deviceId, int lastTime)
        {
            if (lastTime <= 0) lastTime = 300;
            WaitPayModel result = null;

            string sql = string.Format(@"SELECT CardInId,LicensePlate,CalcTime,CalcId,DeviceId,ControllerNo 
                 FROM Park_LastWaitPay
                WHERE datediff(ss,CalcTime,getdate())<{1} AND DeviceId={0}",
                deviceId, lastTime);

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToWaitPayInfo(tbl.Rows[0]);
            }
            return result;
        }

        /// <summary>
        /// Same window rule as the device overload, but matches on the plate.
        /// </summary>
        public WaitPayModel GetLastWaitPay(string licensePlate, int lastTime)
        {
            if (lastTime <= 0) lastTime = 300;
            WaitPayModel result = null;

            string sql = string.Format(@"SELECT CardInId,LicensePlate,CalcTime,CalcId,DeviceId,ControllerNo 
                 FROM Park_LastWaitPay
                WHERE datediff(ss,CalcTime,getdate())<{1} AND LicensePlate='{0}'",
                EscapeSql(licensePlate), lastTime);

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToWaitPayInfo(tbl.Rows[0]);
            }
            return result;
        }

        /// <summary>
        /// True when at least one Park_InData row with that id was updated.
        /// </summary>
        public bool UpdateCarInUploaded(long cardInId, int status)
        {
            string sql = string.Format(@" update park_indata set Uploaded = {1} where cardInId = {0} ", cardInId, status);

            int result = Db.Excute(sql);
            return result > 0;
        }


        /// <summary>
        /// Same pattern as UpdateCarInUploaded, for the MinPicUploadStatus column.
        /// </summary>
        public bool UpdateCarInMinPicUploadStatus(long cardInId, int status)
        {
            string sql = string.Format(@" update park_indata set MinPicUploadStatus = {1} where cardInId = {0} ", cardInId, status);

            int result = Db.Excute(sql);
            return result > 0;
        }

        /// <summary>
        /// The row is matched on CardInId, and the result is true when any row changed.
        /// </summary>
        public bool UpdateCarInMaxPicUploadStatus(long cardInId, DateTime inDate, int status)
        {
            string sql = string.Format(@" Update Park_InData set MaxPicUploadStatus={1} where CardInId={0}", cardInId, status);
            int result = Db.Excute(sql);
            return result > 0;
        }

        /// <summary>
        /// Sets HasSend on every detail row of the record, not just the latest.
        /// </summary>
        public bool UpdateCarInDetailHasSend(long cardInId, int status)
        {
            string sql = string.Format(@"Update Park_InDataDetail set HasSend={1} where CardInId={0}", cardInId, status);

            int result = Db.Excute(sql);
            return result > 0;
        }

        /// <summary>
        /// Counts entries and exits within [startTime, endTime], with both bounds inclusive.
        /// Entries come from VW_Park_InDataRecord and exits from VW_Park_InOutData. Rows with an
        /// empty or null controller number are not counted. Counts stay 0 when no row comes back.
        /// </summary>
        public virtual TrafficModel GetTraffic(DateTime startTime, DateTime endTime)
        {
            TrafficModel model = new TrafficModel();

            model.StartTime = startTime;
            model.EndTime = endTime;

            string sql = string.Format(@"select
                (select Count(CardinId) from VW_Park_InDataRecord
		                    where InDateTime>='{0}'
			                and InDateTime<='{1}'
			                and (InControllerNo is not null and InControllerNo<>'')
                ) as InNum
                ,(select Count(CardinOutId) from VW_Park_InOutData
		                    where LeaveDateTime>='{0}'
			                and LeaveDateTime<='{1}'
			                and (OutControllerNo is not null and OutControllerNo<>'')
                ) as OutNum", DateUtil.Format(startTime), DateUtil.Format(endTime));

            DataTable tbl = Db.QueryTable(sql);

            if (tbl != null && tbl.Rows.Count > 0)
            {
                if (DBNull.Value != tbl.Rows[0]["OutNum"])
                {
                    model.OutNum = Convert.ToInt32(tbl.Rows[0]["OutNum"]);
                }
                if (DBNull.Value != tbl.Rows[0]["InNum"])
                {
                    model.InNum = Convert.ToInt32(tbl.Rows[0]["InNum"]);
                }
            }

            return model;
        }

        /// <summary>
        /// Adds up every area from GetParkLotSurplusInfos(-1) and returns null when there are none.
        /// Example: areas (Total 100, UseLotNow 40) and (50, 50) give Total 150, UseLotNow 90 and
        /// Used 60. AreaId and AreaNo stay unset on the total.
        /// </summary>
        public ParkLotSurplusInfo GetParkLotSurplusInfo()
        {
            ParkLotSurplusInfo model = null;

            List<ParkLotSurplusInfo> infos = GetParkLotSurplusInfos(-1);
            if (infos != null && infos.Count > 0)
            {
                model = new ParkLotSurplusInfo();
                foreach (ParkLotSurplusInfo info in infos)
                {
                    model.Total += info.Total;
                    model.Reserve += info.Reserve;
                    model.MonthNumber += info.MonthNumber;
                    model.TempNumber += info.TempNumber;
                    model.ReservUse += info.ReservUse;
                    model.UseLotNow += info.UseLotNow;
                    model.Used += info.Used;
                }
            }
            return model;
        }

        /// <summary>
        /// Reads all areas from spGetParkLot. An areaId of -1 keeps every area. Any other id keeps
        /// only the first matching area and stops there. The result is null when the procedure
        /// returns no rows, and an empty list when rows exist but none match the id.
        /// </summary>
        public List<ParkLotSurplusInfo> GetParkLotSurplusInfos(int areaId)
        {
            List<ParkLotSurplusInfo> parkInfos = null;
            IEnumerable<dynamic> result = Db.Query("Exec spGetParkLot");
            if (result != null && result.Count() > 0)
            {
                parkInfos = new List<ParkLotSurplusInfo>();
                foreach (dynamic row in result)
                {
                    if (areaId != -1 && (areaId != row.AreaId))
                    {
                        continue;
                    }
                    ParkLotSurplusInfo model = ConvertToParkLotSurplusInfo(row);
                    model.AreaId = row.AreaId;
                    model.AreaNo = row.AreaNo;

                    parkInfos.Add(model);
                    if (areaId != -1 && (areaId == row.AreaId))
                    {
                        break;
                    }
                }
            }

            return parkInfos;
        }

        /// <summary>
        /// Builds one batch that corrects a parked car's plate. An abnormal-data row of type 99 is
        /// inserted, but only if the same workstation has not logged the same remark in the last 10
        /// minutes. The batch then updates the plate or card in Park_InData, park_InChargeCenter,
        /// Park_TollData, Park_ScoreData, Park_InDataDetail and Park_SelfChargeRecord. The return
        /// value is what Db.Excute reports for the whole batch.
        /// </summary>
        public int UpdateParkInRecord(CarInModel carIn, CardModel newCard, string newLicensePlate, int operId, string operName, string wsNo)
        {
            StringBuilder sb = new StringBuilder();

            // The text combines the record id, old plate and new plate. It is stored as Remark and
            // doubles as the key for the 10-minute duplicate check.
            string log = string.Format("ID号:{0} 车牌由:{1} 修改为:{2}", carIn.SeqNo, carIn.LicensePlate, newLicensePlate);

            // T-SQL IF applies only to the next statement, so the check guards just the log
            // INSERT. The updates below always run.
            sb.Append(string.Format(@"if not exists(select * from Park_AbnormalData 
                    where WorkStationNo='{0}' 
                      and controladdr=0 
                      and datediff(mi,OccurDateTime,getdate())<10 
                      and Remark='{1}')", EscapeSql(wsNo), EscapeSql(log)));
            sb.Append("Insert into Park_AbnormalData(WorkStationNo, ControlAddr,OccurDateTime, AbnormalType, OperID, Photo, Remark, ControllerNo, OperName)");
            sb.Append(" Values(");
            sb.Append(string.Format(@"'{0}',0,getdate(),99,{1},'','{2}','','{3}'", EscapeSql(wsNo), operId, EscapeSql(log), EscapeSql(operName)));
            sb.Append(")");

            // With a new card, the card's number and id are written. Without one, the new plate is
            // used as both card number and card id, and PlateNil is reset to 0.
            if (newCard != null)
            {
                sb.Append(string.Format(@"Update Park_InData set hasedit=1,LicensePlate='{0}',CardNo='{1}'
                         ,PlateEditOperID={2},PlateEditDateTIme=GetDate()
                   where CardInId={3};", EscapeSql(newLicensePlate), EscapeSql(newCard.CardNo), operId, carIn.SeqNo));
                sb.Append(string.Format(@"Update park_InChargeCenter set CardNo='{0}',CardId='{1}'
                   where CardInId={2};", EscapeSql(newCard.CardNo), newCard.CardID, carIn.SeqNo));
                sb.Append(string.Format(@"Update Park_TollData set CardNo='{0}',CardId='{1}',LicensePlate='{2}'
                   where CardInId={3};", EscapeSql(newCard.CardNo), newCard.CardID, EscapeSql(newLicensePlate), carIn.SeqNo));
                // Score rows are matched by the old card number, not by CardInId, so every score
                // row of that card is moved to the new number.
                sb.Append(string.Format(@"Update Park_ScoreData set CardNo='{0}',CardId='{1}'
                   where CardNo='{2}';", EscapeSql(newCard.CardNo), newCard.CardID, EscapeSql(carIn.CardNo)));
            }
            else
            {
                sb.Append(string.Format(@"Update Park_InData set hasedit=1,PlateNil=0,LicensePlate='{0}',CardNo='{1}'
                         ,PlateEditOperID={2},PlateEditDateTIme=GetDate()
                   where CardInId={3};", EscapeSql(newLicensePlate), EscapeSql(newLicensePlate), operId, carIn.SeqNo));
                sb.Append(string.Format(@"Update park_InChargeCenter set CardNo='{0}',CardId='{1}'
                   where CardInId={2};", EscapeSql(newLicensePlate), EscapeSql(newLicensePlate), carIn.SeqNo));
                sb.Append(string.Format(@"Update Park_TollData set CardNo='{0}',CardId='{1}',LicensePlate='{2}'
                   where CardInId={3};", EscapeSql(newLicensePlate), EscapeSql(newLicensePlate), EscapeSql(newLicensePlate), carIn.SeqNo));
                sb.Append(string.Format(@"Update Park_ScoreData set CardNo='{0}',CardId='{1}'
                   where CardNo='{2}';", EscapeSql(newLicensePlate), EscapeSql(newLicensePlate), EscapeSql(carIn.CardNo)));
            }

            sb.Append(string.Format(@"Update Park_InDataDetail set InLicensePlate='{0}'
                   where CardInId={1};", EscapeSql(newLicensePlate), carIn.SeqNo));
            // The memo records the old plate and the new one. Rows are matched by
            // Park_InDatadetailAutoID against the record's SeqNo.
            sb.Append(string.Format(@"Update Park_SelfChargeRecord set CardNo='{0}',CardId='{1}',Memo='{2} 更改为{0}'
                   where Park_InDatadetailAutoID={3};", EscapeSql(newLicensePlate), EscapeSql(newLicensePlate), EscapeSql(carIn.LicensePlate), carIn.SeqNo));


            return Db.Excute(sb.ToString());
        }

        /// <summary>
        /// Runs the GetDateFromCWYD procedure with the plate, image path and in-date formatted as
        /// yyyy-MM-dd HH:mm:ss. It then sets CarPlace to the group number on every park_indata row
        /// with that plate. Only the second statement's affected count decides the result.
        /// </summary>
        public bool UpdateParkIndataFromPls(string licensePlate, string groupNo, string imgPath, DateTime inDate)
        {
          var updateSql = Db.Excute(string.Format( "Exec  GetDateFromCWYD  @CardNo='{0}',@ImgDataPath='{1}',@InDate='{2}'" , EscapeSql(licensePlate), EscapeSql(imgPath), inDate.ToString("yyyy-MM-dd HH:mm:ss") ));
            int result = Db.Excute(
                string.Format("update park_indata set CarPlace='{0}' where LicensePlate='{1}'", EscapeSql(groupNo), EscapeSql(licensePlate)));
            return result > 0;
        }
        /// <summary>
        /// True when Db.Excute reports more than zero rows affected by GetDateFromOutData for the
        /// plate.
        /// </summary>
        public bool UpdateParkIndataFromDelete(string licensePlate)
        {
            int result =  Db.Excute( string.Format("Exec  GetDateFromOutData  @CardNo='{0}'", EscapeSql(licensePlate)));
            return result > 0;
        }
        /// <summary>
        /// The log passes through SqlUtil.GetValue4SqlServer and is then placed inside quotes in
        /// the statement.
        /// </summary>
        public bool UpdateParkInDataPlateOperLog(long cardInId, string plateOperLog)
        {
            string sql = string.Format(@"update park_indata set plateOperLog='{1}' where cardInId={0}" ,cardInId , SqlUtil.GetValue4SqlServer(plateOperLog));
            int result = Db.Excute(sql);
            return result > 0;
        }
        /// <summary>
        /// Updates only the current out table, matching cardInId against cardInOutId.
        /// </summary>
        public virtual bool UpdateParkOutDataPlateOperLog(long cardInId, string plateOperLog)
        {
            string sql = string.Format(@"update park_inoutdata set plateOperLog='{1}' where cardInOutId={0}", cardInId, SqlUtil.GetValue4SqlServer( plateOperLog));
            int result = Db.Excute(sql);
            return result > 0;
        }
        /// <summary>
        /// Appends an exact ParkLotNo filter to SQL_GET_PARKLOT and maps the first row.
        /// </summary>
        public ParkLotModel GetParkLotInfo(string parkLotNo)
        {
            DataTable tbl = Db.QueryTable(string.Format("{0} AND ParkLotNo='{1}'", SQL_GET_PARKLOT, EscapeSql(parkLotNo)));
            ParkLotModel model = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                model = ConvertToParkLotInfo(tbl.Rows[0]);
            }
            return model;
        }
        /// <summary>
        /// Same as GetParkLotInfo but matches ParkLotName.
        /// </summary>
        public ParkLotModel GetParkLotInfoByName(string parkLotName)
        {
            DataTable tbl = Db.QueryTable(string.Format("{0} AND ParkLotName='{1}'", SQL_GET_PARKLOT, EscapeSql(parkLotName)));
            ParkLotModel model = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                model = ConvertToParkLotInfo(tbl.Rows[0]);
            }
            return model;
        }
        /// <summary>
        /// The group template has no WHERE clause, so this adds one. The argument is compared with
        /// the group's GroupName.
        /// </summary>
        public ParkLotGroupModel GetParkLotGroupInfoByName(string parkLotName)
        {
            DataTable tbl = Db.QueryTable(string.Format("{0} WHERE B.GroupName='{1}'", SQL_GET_GROUP, EscapeSql(parkLotName)));
            ParkLotGroupModel model = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                model = ConvertToParkLotGroupInfo(tbl.Rows[0]);
            }
            return model;
        }
        /// <summary>
        /// Returns null without querying when condition is null or sets no filter, so a blank
        /// search never scans every bay. Otherwise only rows with Status = 1 are searched and the
        /// first is returned.
        /// </summary>
        public CarPositionInfo GetCarPositionInfo(CarPositionInfo condition)
        {
            string where = GetWhere(condition);
            if (string.IsNullOrEmpty(where)) return null;

            where += " AND A.Status=1";
            DataTable tbl = Db.QueryTable(SQL_GET_PARKLOT_POSITION + where);

            CarPositionInfo result = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                result = ConvertToCarPositionInfo(tbl.Rows[0]);
            }
            return result;
        }
        /// <summary>
        /// A null condition gives a null where. Concatenating null adds nothing, so every bay is
        /// listed. The result is null when no rows come back.
        /// </summary>
        public List<ParkLotStatusInfo> GetParkLotStatusInfos(ParkLotStatusInfo condition)
        {
            string where = GetWhere(condition);
            DataTable tbl = Db.QueryTable(SQL_GET_PARKLOT_POSITION + where);

            List<ParkLotStatusInfo> list = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                list = new List<ParkLotStatusInfo>();
                ParkLotStatusInfo model;
                foreach (DataRow row in tbl.Rows)
                {
                    model = ConvertToParkLotStatusInfo(row);
                    list.Add(model);
                }
            }
            return list;
        }
        /// <summary>
        /// Same flow as GetParkLotStatusInfos, over bay groups, and also maps RelationParkLot.
        /// </summary>
        public List<ParkLotGroupStatusInfo> GetParkLotGroupStatusInfos(ParkLotGroupStatusInfo condition)
        {
            string where = GetWhere(condition);
            DataTable tbl = Db.QueryTable(SQL_GET_PARKLOTGROUP_POSITION + where);

            List<ParkLotGroupStatusInfo> list = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                list = new List<ParkLotGroupStatusInfo>();
                ParkLotGroupStatusInfo model;
                foreach (DataRow row in tbl.Rows)
                {
                    model = ConvertToParkLotGroupStatusInfo(row);
                    list.Add(model);
                }
            }
            return list;
        }
        /// <summary>
        /// Runs the sync batch in SQL_GET_UPLOAD_PARKLOT_POSITION, so each call also updates the
        /// change table, then keeps unsent rows with a plate and an InDate in the last 5 minutes. A
        /// row must be new, or have moved InDate by more than 5 minutes with the same status, or
        /// have changed both InDate and status. Example: Prev 10:00/1 and now 10:03/1 is dropped;
        /// 10:03/0 is kept. inoutFlag 1 keeps Status 1, 2 keeps Status 0, and any other value
        /// excludes -1.
        /// </summary>
        public List<ParkLotStatusInfo> GetUploadParkLotStatusInfos(int inoutFlag)
        {
            string where = " and A.SendStatus=0";
            where += " and A.LicensePlateNo<>''";
            where += " and datediff(MINUTE,A.InDate,getdate())<=5";
            where += " and ((A.PrevInDate is null and A.InDate is not null) or (A.PrevInDate is not null and A.InDate is not null and datediff(MINUTE,A.PrevInDate,A.InDate)>5 and A.Status=A.PrevStatus) or (A.PrevInDate is not null and A.InDate is not null and A.InDate<>A.PrevInDate and A.Status<>A.PrevStatus))";
            if (inoutFlag == 1)
            {
                where += " and A.Status=1";
            }
            else if (inoutFlag == 2)
            {
                where += " and A.Status=0";
            }
            else
            {
                where += " and A.Status<>-1";
            }
            DataTable tbl = Db.QueryTable(SQL_GET_UPLOAD_PARKLOT_POSITION + where);

            List<ParkLotStatusInfo> list = null;
            if (tbl != null && tbl.Rows.Count > 0)
            {
                list = new List<ParkLotStatusInfo>();
                ParkLotStatusInfo model;
                foreach (DataRow row in tbl.Rows)
                {
                    model = ConvertToParkLotStatusInfo(row);
                    list.Add(model);
                }
            }
            return list;
        }

        /// <summary>
        /// The argument is compared with ParkLotNo. The return value is Db.Excute's count.
        /// </summary>
        public int UpdateParkLotSendStatus(string parkLotName, int sendStatus)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(@"Update PLS_ParkLotStatus_Change set SendStatus={1} where ParkLotNo='{0}';", EscapeSql(parkLotName), sendStatus));
            return Db.Excute(sb.ToString());
        }
        /// <summary>
        /// Runs PLS_ParkLotStatus_Update through DbHelperSQL on Db.Connection. That connection must
        /// be a SqlConnection, since the as-cast otherwise passes null. The return value is the out
        /// value from RunProcedure. The image data parameters are given null, so only the path is
        /// sent.
        /// </summary>
        public int UpdateParkLotStatus(ParkLotStatusInfo parkLotStatus)
        {
            SqlParameter[] parameters = {
					      new SqlParameter("@ParkLotNo", SqlDbType.VarChar,20),
					      new SqlParameter("@Status", SqlDbType.Int,4),
					      new SqlParameter("@LicensePlateNo", SqlDbType.VarChar,50),
					      new SqlParameter("@InDate", SqlDbType.DateTime),
					      new SqlParameter("@ImgData", SqlDbType.Image),
				      	  new SqlParameter("@ImgThumsData", SqlDbType.Image),
					      new SqlParameter("@ImgDataPath", SqlDbType.VarChar,128)};

            parameters[0].Value = parkLotStatus.ParkLotNo;
            parameters[1].Value = parkLotStatus.Status;
            parameters[2].Value = parkLotStatus.LicensePlate;
            parameters[3].Value = parkLotStatus.InDate;
            parameters[4].Value = null;
            parameters[5].Value = null;
            parameters[6].Value = parkLotStatus.ImgPath;

            int ret = 0;
            DbHelperSQL.RunProcedure((Db.Connection as SqlConnection), "PLS_ParkLotStatus_Update", parameters, out ret);
            return ret;
        }

        /// <summary>
        /// Fills SQL_GET_GROUP_ADD with values from TSqlBuilder.GetValue4SqlServer. Status is
        /// inserted as a plain number. The return value is Db.Excute's count for the batch.
        /// </summary>
        public int AddParkLotGroupStatus(ParkLotGroupStatusInfo parkLotStatus)
        {
            string sql = string.Format(SQL_GET_GROUP_ADD,
                                       TSqlBuilder.GetValue4SqlServer(parkLotStatus.ParkLotNo),
                                       parkLotStatus.Status,
                                       TSqlBuilder.GetValue4SqlServer(parkLotStatus.LicensePlate),
                                       TSqlBuilder.GetValue4SqlServer(parkLotStatus.InDate),
                                       TSqlBuilder.GetValue4SqlServer(parkLotStatus.ImgPath));

            return Db.Excute(sql);
        }

        /// <summary>
        /// True when PLS_ParkLotGroupInfo has a row with this GroupNo.
        /// </summary>
        public bool ExistsParkLotGroupInfo(string groupNo)
        {
            DataTable tbl = Db.QueryTable(string.Format("select GroupNo from PLS_ParkLotGroupInfo where GroupNo='{0}'", EscapeSql(groupNo)));
            return tbl != null && tbl.Rows.Count > 0;
        }
        /// <summary>
        /// True when PLS_ParkLotInfo has a row with this ParkLotNo.
        /// </summary>
        public bool ExistsParkLotInfo(string parkLotNo)
        {
            DataTable tbl = Db.QueryTable(string.Format("select ParkLotNo from PLS_ParkLotInfo where ParkLotNo='{0}'", EscapeSql(parkLotNo)));
            return tbl != null && tbl.Rows.Count > 0;
        }

        /// <summary>
        /// Reads the single PlateColor value for the record through Db.GetSingle.
        /// </summary>
        public string GetPlateColor(long cardInId)
        {
            return Db.GetSingle<string>(string.Format("select PlateColor from park_indata where CardInId = {0}", cardInId));
        }

        #region protected
        /// <summary>
        /// Doubles each single quote so it stays one quote character inside a T-SQL string literal:
        /// O'Neil becomes O''Neil. Null stays null, which string.Format renders as empty, so '{1}'
        /// becomes ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds " AND ..." fragments for the bay-status templates. It returns null for a null
        /// condition and an empty string when no filter is set. Example: plate A1 and floor F2 give
        /// " AND A.LicensePlateNo='A1' AND E.FullName='F2'". The bay-name filter is skipped when
        /// IsGroup is set. Statuses is turned into a condition by SqlUtil.GetSqlWhere and wrapped
        /// in parentheses.
        /// </summary>
        private string GetWhere(CarPositionInfo condition)
        {
            if (condition == null) return null;
            string result = string.Empty;

            if (!string.IsNullOrEmpty(condition.LicensePlate))
            {
                result = string.Format("{0} AND A.LicensePlateNo='{1}'", result, EscapeSql(condition.LicensePlate));
            }
            if (!condition.IsGroup && !string.IsNullOrEmpty(condition.ParkLotName))
            {
                result = string.Format("{0} AND B.ParkLotName='{1}'", result, EscapeSql(condition.ParkLotName));
            }
            if (!string.IsNullOrEmpty(condition.FloorName))
            {
                result = string.Format("{0} AND E.FullName='{1}'", result, EscapeSql(condition.FloorName));
            }
            if (!string.IsNullOrEmpty(condition.Statuses))
            {
                result = string.Format("{0} AND ({1})", result, SqlUtil.GetSqlWhere("A.Status", condition.Statuses, DbType.Int32));
            }
            return result;
        }

        /// <summary>
        /// Starts with " WHERE 1=1" so every filter can be appended with AND. A null condition adds
        /// no filter. isHistory chooses whether SeqNo is matched against a.Park_InDataID or
        /// a.CardInID.
        /// </summary>
        private string GetCarInWhere(CarInConditionModel condition,bool isHistory)

        {
            string sqlWhere = " WHERE 1=1";

            if (condition == null) return sqlWhere;

            if (condition.OnlyIncludeBooking)
            {
                sqlWhere += " AND isnull(a.InCarType,0) = 1";
            }

            if (condition.SeqNo > 0)
            {
                sqlWhere += string.Format(" AND {0} = {1}", isHistory ? "a.Park_InDataID" : "a.CardInID", condition.SeqNo);
            }            

            // SyncTime is an exclusive lower bound, so a record entered exactly at SyncTime is not
            // returned again.
            if (!DateUtil.IsEmpty(condition.SyncTime))
            {
                sqlWhere += string.Format(" AND a.InDateTime > '{0}'", DateUtil.Format(condition.SyncTime));
            }            
            
            if (!string.IsNullOrEmpty(condition.CardNo))
            {
                sqlWhere += string.Format(" AND a.CardNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.CardNo));
            }
            if (!string.IsNullOrEmpty(condition.UserNo))
            {
                sqlWhere += string.Format(" AND a.CardNo IN (SELECT CardNo FROM Pub_CardInfo WHERE UserNo = '{0}')", SqlUtil.GetValue4SqlServer(condition.UserNo));
            }
            if (condition.CardMaterialID > 0)
            {
                sqlWhere += string.Format(" AND a.CardMaterial = {0}", condition.CardMaterialID);
            }
            if (!string.IsNullOrEmpty(condition.LicensePlate))
            {
                sqlWhere += string.Format(" AND a.LicensePlate = '{0}'", SqlUtil.GetValue4SqlServer(condition.LicensePlate));
            }
            // Overwrites InDateStart and InDateEnd on the caller's condition object. The start
            // becomes midnight LastDaysIn days ago and the end becomes now. Example: LastDaysIn 2
            // at 15:30 gives midnight two days earlier through 15:30 today.
            if (condition.LastDaysIn != null)
            {
                DateTime tmp = DateTime.Now;
                DateTime tmp1 = tmp.AddDays(-1 * (int) condition.LastDaysIn);
                condition.InDateStart = new DateTime(tmp1.Year, tmp1.Month, tmp1.Day);
                condition.InDateEnd = tmp;
            }
            if (!DateUtil.IsEmpty(condition.InDateStart))
            {
                sqlWhere += string.Format(" AND a.InDateTime >= '{0}'", DateUtil.Format(condition.InDateStart));
            }
            if (!DateUtil.IsEmpty(condition.InDateEnd))
            {
                sqlWhere += string.Format(" AND a.InDateTime <= '{0}'", DateUtil.Format(condition.InDateEnd));
            }
            if (condition.AreaID > 0)
            {
                sqlWhere += string.Format(" AND a.AreaID = {0}", condition.AreaID);
            }
            if (!string.IsNullOrEmpty(condition.OpenId))
            {
                sqlWhere += string.Format(" AND a.OpenId = '{0}' ", SqlUtil.GetValue4SqlServer(condition.OpenId));
            }
            if (!string.IsNullOrEmpty(condition.InControllerNo))
            {
                sqlWhere += string.Format(" AND EXISTS(SELECT TOP 1 1 FROM Park_InDatadetail detail WHERE detail.CardInID = a.CardInID AND detail.InDateTime = a.InDateTime AND detail.InControllerNo = '{0}') ", SqlUtil.GetValue4SqlServer(condition.InControllerNo));
            }
            // A value of 0 also matches null, so records never marked count as not uploaded. Any
            // other value must match exactly.
            if (condition.Uploaded != null)
            {
                if (condition.Uploaded == 0)
                {
                    sqlWhere += " AND (a.Uploaded = 0 OR a.Uploaded is null) ";
                }
                else
                {
                    sqlWhere += string.Format(" AND a.Uploaded = {0} ", condition.Uploaded);
                }
            }
            // Same 0-or-null rule as Uploaded, applied to MaxPicUploadStatus.
            if (condition.MaxPicUploadStatus != null)
            {
                if (condition.MaxPicUploadStatus == 0)
                {
                    sqlWhere += " AND (a.MaxPicUploadStatus = 0 OR a.MaxPicUploadStatus is null) ";
                }
                else
                {
                    sqlWhere += string.Format(" AND a.MaxPicUploadStatus = {0} ", condition.MaxPicUploadStatus);
                }
            }

            
            return sqlWhere;
        }

        /// <summary>
        /// Maps rows of any of the three car templates. inOutFlag is 1 by default and 2 for
        /// departure lookups. Fields read with Convert.ToString and no DBNull check become "" for
        /// null columns, while the guarded ones keep their defaults. "HWPlate" finds the template's
        /// HwPlate column because lookup by name falls back to ignoring case.
        /// </summary>
        private CarInModel ConvertToCardInInfo(DataRow row, int inOutFlag = 1)
        {
            CarInModel model = new CarInModel();

            if (DBNull.Value != row["PlateNil"])
            {
                model.PlateNil = Convert.ToBoolean(row["PlateNil"]);
            }

            if (DBNull.Value != row["CardInID"])
            {
                model.SeqNo = Convert.ToInt64(row["CardInID"]);
            }
            if (DBNull.Value != row["CardNo"])
            {
                model.CardNo = Convert.ToString(row["CardNo"]);
            }
            if (DBNull.Value != row["CardMaterialID"])
            {
                model.CardMaterialID = Convert.ToInt32(row["CardMaterialID"]);
            }
            if (DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }

            model.PlateColor = Convert.ToString(row["PlateColor"]);
            if (DBNull.Value != row["InDateTime"])
            {
                model.InDate = Convert.ToDateTime(row["InDateTime"]);
            }
            if (DBNull.Value != row["Photo_In"])
            {
                model.InPhoto = Convert.ToString(row["Photo_In"]);
            }
            model.InCanvas_In = Convert.ToString(row["InCanvas_In"]);
            model.InWorkStationNo = Convert.ToString(row["InWorkStationNo"]);
            model.InWorkStationName = Convert.ToString(row["InWorkStationName"]);
            model.InControllerNo = Convert.ToString(row["InControllerNo"]);
            model.InControllerName = Convert.ToString(row["InControllerName"]);

            if (DBNull.Value != row["OutDateTime"])
            {
                model.OutDate = Convert.ToDateTime(row["OutDateTime"]);
            }
            if (DBNull.Value != row["Photo_Out"])
            {
                model.OutPhoto = Convert.ToString(row["Photo_Out"]);
            }
            model.InCanvas_Out = Convert.ToString(row["InCanvas_Out"]);
            model.OutWorkStationNo = Convert.ToString(row["OutWorkStationNo"]);
            model.OutWorkStationName = Convert.ToString(row["OutWorkStationName"]);
            model.OutControllerNo = Convert.ToString(row["OutControllerNo"]);
            model.OutControllerName = Convert.ToString(row["OutControllerName"]);

            model.PlateOperLog = Convert.ToString(row["PlateOperLog"]);

            if (DBNull.Value != row["AreaID"])
            {
                model.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (DBNull.Value != row["Area"])
            {
                model.Area = Convert.ToString(row["Area"]);
            }
            if (DBNull.Value != row["Confirmed"])
            {
                model.Confirmed = Convert.ToBoolean(row["Confirmed"]);
            }
            if (DBNull.Value != row["HWPlate"])
            {
                model.HWPlate = Convert.ToString(row["HWPlate"]);
            }
            if (DBNull.Value != row["CarPlace"])
            {
                model.CarPlace = Convert.ToString(row["CarPlace"]);
            }
            if (DBNull.Value != row["IsOut"])
            {
                model.IsOut = Convert.ToBoolean(row["IsOut"]);
            }
            model.OpenID = Convert.ToString(row["OpenID"]);
            if (DBNull.Value != row["Remark"])
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }
            model.InOutFlag = inOutFlag;
            if (DBNull.Value != row["RecordFlag"])
            {
                model.RecordFlag = Convert.ToString(row["RecordFlag"]);
            }
            if (DBNull.Value != row["ThirdBusinessId"])
            {
                model.ThirdBusinessId = Convert.ToString(row["ThirdBusinessId"]);
            }

            return model;
        }

        /// <summary>
        /// Maps a Park_LastWaitPay row and leaves defaults for null columns.
        /// </summary>
        private WaitPayModel ConvertToWaitPayInfo(DataRow row)
        {
            WaitPayModel model = new WaitPayModel();
            if (DBNull.Value != row["CardInId"])
            {
                model.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            if (DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            if (DBNull.Value != row["CalcTime"])
            {
                model.CalcTime = Convert.ToDateTime(row["CalcTime"]);
            }
            if (DBNull.Value != row["CalcId"])
            {
                model.CalcId = Convert.ToInt64(row["CalcId"]);
            }
            if (DBNull.Value != row["DeviceId"])
            {
                model.DeviceId = Convert.ToInt32(row["DeviceId"]);
            }
            if (DBNull.Value != row["ControllerNo"])
            {
                model.ControllerNo = Convert.ToString(row["ControllerNo"]);
            }
            return model;
        }

        /// <summary>
        /// Reads columns by name from the dynamic row and leaves 0 where a value is null. Used is
        /// derived rather than read: Total 200 with UseLotNow 150 gives Used 50.
        /// </summary>
        private ParkLotSurplusInfo ConvertToParkLotSurplusInfo(dynamic row)
        {
            ParkLotSurplusInfo model = new ParkLotSurplusInfo();
            if (row.Total != null)
            {
                model.Total = Convert.ToInt32(row.Total);
            }
            if (row.Reserve != null)
            {
                model.Reserve = Convert.ToInt32(row.Reserve);
            }
            if (row.MonthNumber != null)
            {
                model.MonthNumber = Convert.ToInt32(row.MonthNumber);
            }
            if (row.TempNumber != null)
            {
                model.TempNumber = Convert.ToInt32(row.TempNumber);
            }
            if (row.ReservUse != null)
            {
                model.ReservUse = Convert.ToInt32(row.ReservUse);
            }
            if (row.UseLotNow != null)
            {
                model.UseLotNow = Convert.ToInt32(row.UseLotNow);
            }
            model.Used = model.Total - model.UseLotNow;
            return model;
        }

        /// <summary>
        /// Fills an existing model so the status and group-status mappers can reuse the shared bay
        /// fields. OutDate is NULL in every position template, so it keeps its default.
        /// </summary>
        private void ConvertToCarPositionInfo(DataRow row, CarPositionInfo model)
        {
            if (DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            if (DBNull.Value != row["ParkLotNo"])
            {
                model.ParkLotNo = Convert.ToString(row["ParkLotNo"]);
            }
            if (DBNull.Value != row["ParkLotName"])
            {
                model.ParkLotName = Convert.ToString(row["ParkLotName"]);
            }
            if (DBNull.Value != row["AreaId"])
            {
                model.AreaId = Convert.ToInt32(row["AreaId"]);
            }
            if (DBNull.Value != row["AreaNo"])
            {
                model.AreaNo = Convert.ToString(row["AreaNo"]);
            }
            if (DBNull.Value != row["AreaName"])
            {
                model.AreaName = Convert.ToString(row["AreaName"]);
            }
            if (DBNull.Value != row["FloorName"])
            {
                model.FloorName = Convert.ToString(row["FloorName"]);
            }
            if (DBNull.Value != row["ImgDataPath"])
            {
                model.ImgPath = Convert.ToString(row["ImgDataPath"]);
            }
            if (DBNull.Value != row["InDate"])
            {
                model.InDate = Convert.ToDateTime(row["InDate"]);
            }
            if (DBNull.Value != row["OutDate"])
            {
                model.OutDate = Convert.ToDateTime(row["OutDate"]);
            }
        }

        private CarPositionInfo ConvertToCarPositionInfo(DataRow row)
        {
            CarPositionInfo model = new CarPositionInfo();
            ConvertToCarPositionInfo(row, model);
            return model;
        }

        /// <summary>
        /// Adds Status on top of the shared bay fields.
        /// </summary>
        private ParkLotStatusInfo ConvertToParkLotStatusInfo(DataRow row)
        {
            ParkLotStatusInfo model = new ParkLotStatusInfo();
            ConvertToCarPositionInfo(row, model);
            if (DBNull.Value != row["Status"])
            {
                model.Status = Convert.ToInt32(row["Status"]);
            }
            return model;
        }

        /// <summary>
        /// Adds Status and the group's RelationParkLot list on top of the shared fields.
        /// </summary>
        private ParkLotGroupStatusInfo ConvertToParkLotGroupStatusInfo(DataRow row)
        {
            ParkLotGroupStatusInfo model = new ParkLotGroupStatusInfo();
            ConvertToCarPositionInfo(row, model);
            if (DBNull.Value != row["Status"])
            {
                model.Status = Convert.ToInt32(row["Status"]);
            }
            if (DBNull.Value != row["RelationParkLot"])
            {
                model.RelationParkLot = Convert.ToString(row["RelationParkLot"]);
            }
            return model;
        }

        /// <summary>
        /// Maps a SQL_GET_PARKLOT row. AutoID becomes SeqNo and the geometry values are converted
        /// to int.
        /// </summary>
        private ParkLotModel ConvertToParkLotInfo(DataRow row)
        {
            ParkLotModel model = new ParkLotModel();

            if (DBNull.Value != row["AutoID"])
            {
                model.SeqNo = Convert.ToInt64(row["AutoID"]);
            }
            if (DBNull.Value != row["ParkLotNo"])
            {
                model.ParkLotNo = Convert.ToString(row["ParkLotNo"]);
            }
            if (DBNull.Value != row["ParkLotName"])
            {
                model.ParkLotName = Convert.ToString(row["ParkLotName"]);
            }
            if (DBNull.Value != row["ParkLotHeight"])
            {
                model.ParkLotHeight = Convert.ToInt32(row["ParkLotHeight"]);
            }
            if (DBNull.Value != row["ParkLotWidth"])
            {
                model.ParkLotWidth = Convert.ToInt32(row["ParkLotWidth"]);
            }
            if (DBNull.Value != row["ParkLotX"])
            {
                model.ParkLotX = Convert.ToInt32(row["ParkLotX"]);
            }
            if (DBNull.Value != row["ParkLotY"])
            {
                model.ParkLotY = Convert.ToInt32(row["ParkLotY"]);
            }
            if (DBNull.Value != row["ParkLotAngle"])
            {
                model.ParkLotAngle = Convert.ToInt32(row["ParkLotAngle"]);
            }
            if (DBNull.Value != row["MapNo"])
            {
                model.MapNo = Convert.ToString(row["MapNo"]);
            }
            if (DBNull.Value != row["AreaID"])
            {
                model.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (DBNull.Value != row["AreaNo"])
            {
                model.AreaNo = Convert.ToString(row["AreaNo"]);
            }
            if (DBNull.Value != row["AreaName"])
            {
                model.AreaName = Convert.ToString(row["AreaName"]);
            }
            if (DBNull.Value != row["FloorName"])
            {
                model.FloorName = Convert.ToString(row["FloorName"]);
            }

            return model;
        }

        /// <summary>
        /// Maps a SQL_GET_GROUP row. Its left joins can leave the area and floor columns null, and
        /// those fields then keep their defaults.
        /// </summary>
        private ParkLotGroupModel ConvertToParkLotGroupInfo(DataRow row)
        {
            ParkLotGroupModel model = new ParkLotGroupModel();

            if (DBNull.Value != row["AutoID"])
            {
                model.AutoID = Convert.ToInt64(row["AutoID"]);
            }
            if (DBNull.Value != row["GroupNo"])
            {
                model.GroupNo = Convert.ToString(row["GroupNo"]);
            }
            if (DBNull.Value != row["GroupName"])
            {
                model.GroupName = Convert.ToString(row["GroupName"]);
            }
            if (DBNull.Value != row["X"])
            {
                model.X = Convert.ToInt32(row["X"]);
            }
            if (DBNull.Value != row["Y"])
            {
                model.Y = Convert.ToInt32(row["Y"]);
            }
            if (DBNull.Value != row["MapNo"])
            {
                model.MapNo = Convert.ToString(row["MapNo"]);
            }
            if (DBNull.Value != row["AreaID"])
            {
                model.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (DBNull.Value != row["AreaNo"])
            {
                model.AreaNo = Convert.ToString(row["AreaNo"]);
            }
            if (DBNull.Value != row["AreaName"])
            {
                model.AreaName = Convert.ToString(row["AreaName"]);
            }
            if (DBNull.Value != row["FloorName"])
            {
                model.FloorName = Convert.ToString(row["FloorName"]);
            }

            return model;
        }
        #endregion
    }
}
