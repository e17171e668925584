/*
 * Reads and updates parking exit records in SQL Server. Park_InOutData holds one summary row per
 * entry/exit record, and Park_InOutDataDetail holds one row per leg of that record; both have
 * history copies whose names end in 2. Most query methods format one of four SQL templates with
 * Config.LangID and an optional TOP clause, append a WHERE text built by hand, and run it through
 * the DbContext given to the constructor. They then map each DataRow to CarOutModel or
 * CarOutDetailModel with the ConvertTo methods. Update methods set flag columns such as HasSend,
 * SendFlag, Sendflag and Uploaded, which several fetch methods filter on. GetWhere and
 * GetOutDetailWhere turn condition objects into WHERE text and can write derived date bounds back
 * into the condition they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TordeNia.Common.Data;
using tordenia.os.Util;
using System.Data;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车辆出场数据接口SQLServer实现类
    /// </summary>
    public class CarOutDaoSqlServer : CarOutDao
    {
        #region  --------------变量--------------

        /// <summary>
        /// The only data access handle. The constructor sets it once, and every query and update
        /// reaches it through the Db property.
        /// </summary>
        private DbContext _db;

        #endregion

        #region ----------属性--------------
        /// <summary>
        /// Summary query with no TOP, so callers get every matching row; Config.LangID is read on
        /// each get and fills the card material name lookup. SQL_GET_CAR_OUT inner-joins each
        /// summary row to the detail row whose OutDateTime equals the summary's LeaveDateTime, so
        /// only the leg that ended at the recorded exit appears. Callers append their own WHERE
        /// after the joins.
        /// </summary>
        private string SqlGetCarOut
        {
            get
            {                
                return string.Format(SQL_GET_CAR_OUT,Config.LangID,string.Empty);
            }
        }

        /// <summary>
        /// Same summary query with TOP 1. Callers add ORDER BY a.LeaveDateTime DESC, so the single
        /// row returned is the latest exit.
        /// </summary>
        private string SqlGetLastCarOut
        {
            get
            {                
                return string.Format(SQL_GET_CAR_OUT, Config.LangID, "TOP 1");
            }
        }

        /// <summary>
        /// Returns the history template unformatted. Its three slots (language id, TOP text, and
        /// extra conditions placed after WHERE 1=1) must be filled by the caller with
        /// string.Format, as GetLastCarOutHistoryByCardNo does.
        /// </summary>
        private string SqlGetLastCarOutHistory
        {
            get
            {
                return SQL_GET_CAR_OUT_HISTORY;
            }
        }

        /// <summary>
        /// Detail query over Park_InOutDataDetail with no TOP, because a topCount of 0 makes
        /// GetQueryDetailSQL leave the TOP slot empty.
        /// </summary>
        private string SqlGetCarOutDetail
        {
            get
            {
                return GetQueryDetailSQL(Config.LangID,0);
            }
        }

        /// <summary>
        /// Detail query limited to TOP 1, used where only the first row of an ordered result is
        /// wanted.
        /// </summary>
        private string SqlGetLastCarOutDetail
        {
            get
            {
                return GetQueryDetailSQL(Config.LangID, 1);
            }
        }

        /// <summary>
        /// Exposes the context to subclasses, which can also override the two virtual SQL builders
        /// below.
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }
        #endregion

        #region ---------车辆出场数据SQL----------

        /// <summary>
        /// 出场记录汇总信息SQL(Park_InOutData)
        /// </summary>
        private const string SQL_GET_CAR_OUT =
            @"
            SELECT {1} a.CardInOutID as CardInID,a.CardNo,a.CardMaterial AS CardMaterialID,a.LicensePlate,a.PlateColor,a.InDateTime,a.LeaveDateTime as OutDateTime
                  ,a.AreaID,a.ParkTime,a.PresentTime,a.TariffID,a.Charge
                  ,a.CounterAct,a.Amount,a.Remark,1 as Confirmed
                  ,a.Checked,a.HasEdit,a.HwPlate,a.CarPlace, 1 AS IsOut
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'CardMaterial' AND ItemID = a.CardMaterial) AS CardMaterial
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,a.CarType,a.OpenID,a.PlateNil
                  ,b.Photo_In,b.Photo_Out
                  ,b.InControllerNo,b.OutControllerNo
                  ,isnull(c.FullName, c.ControllerNo) as InControllerName, isnull(d.FullName, d.ControllerNo) as OutControllerName
				  ,isnull(f.ParkCardTypeID,0) as FuncType
                  ,(select VisitReason from Park_BookingOrder where CardInId=a.cardinoutid) as VisitReason
              FROM Park_InOutData a
             INNER JOIN Park_InOutDataDetail b on a.CardInOutID=b.CardInOutID and a.LeaveDateTime=b.OutDateTime
             LEFT JOIN Park_Controller c on b.InControllerNo=c.ControllerNo
             LEFT JOIN Park_Controller d on b.OutControllerNo=d.ControllerNo
			left join Pub_CardInfo e on a.CardNo=e.CardNo
            left join Park_CardInfo f on e.CardNo=f.CardNo  ";

        /// <summary>
        /// 出场历史汇总信息SQL(Park_InOutData2)
        /// </summary>
        private const string SQL_GET_CAR_OUT_HISTORY =
            @"
            SELECT {1} a.CardInOutID as CardInID,a.CardNo,a.CardMaterial AS CardMaterialID,a.LicensePlate,a.PlateColor,a.InDateTime,a.LeaveDateTime as OutDateTime
                  ,a.AreaID,a.ParkTime,a.PresentTime,a.TariffID,a.Charge
                  ,a.CounterAct,a.Amount,a.Remark,1 as Confirmed
                  ,a.Checked,a.HasEdit,a.HwPlate,a.CarPlace, 1 AS IsOut
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'CardMaterial' AND ItemID = a.CardMaterial) AS CardMaterial
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,a.CarType,a.OpenID,a.PlateNil
                  ,b.Photo_In,b.Photo_Out
                  ,b.InControllerNo,b.OutControllerNo
                  ,isnull(c.FullName, c.ControllerNo) as InControllerName, isnull(d.FullName, d.ControllerNo) as OutControllerName
              FROM Park_InOutData2 a
         INNER JOIN Park_InOutDataDetail2 b on a.CardInOutID=b.CardInOutID and a.LeaveDateTime=b.OutDateTime
         LEFT JOIN Park_Controller c on b.InControllerNo=c.ControllerNo
         LEFT JOIN Park_Controller d on b.OutControllerNo=d.ControllerNo WHERE 1=1 {2} ";

        /// <summary>
        /// 出场记录详细信息SQL(Park_InOutDataDetail)
        /// </summary> 
        private const string SQL_GET_CAR_OUT_DETAIL =
            @"
            SELECT {1} a.AutoID,a.CardInOutId,isnull(a.Park_InDataDetailID,a.CardInOutId) AS CardInID,a.ChargeSeqNo,a.InDateTime,a.InControlAddr
                  ,a.Photo_In,a.InCanvas_In,a.InLicensePlate,a.Watch_In,a.InRemark
                  ,a.OutDateTime,a.OutControlAddr,a.Photo_Out,a.InCanvas_Out,a.OutLicensePlate
                  ,a.Watch_Out,a.OutRemark,a.OutRemarkID,a.Photo_Certificate,a.AreaID
                  ,a.ParkTime,a.ChargeTime,a.PresentTime,a.RecordType,a.Charge
                  ,a.Amount,a.PayType,a.CurrencyID,a.PsamCardNo,a.PayCardNo
                  ,isnull(a.IsFree,0) IsFree,a.IsCenterCharge,a.StDateTime,a.EndDateTime,a.Charger
                  ,a.ChargeDateTime,a.IsOwner,a.InOutFlag,a.PAutoID,a.InPLCType AS InPLCTypeID
                  ,a.InOutPLCType AS OutPLCTypeID,a.TollID,a.InControllerNo,a.OutControllerNo,a.ChargeWorkStationNo
                  ,a.IsHandIn,a.IsHandOut,a.IsOffLineIn,a.IsOffLineOut,a.IsRecgPlateIn
                  ,a.IsRecgPlateOut,a.PhotoIsDel,a.PhotoIsSaveLocal,a.Remark,a.ExchangeId
                  ,a.PayStatus,a.OutRemarkID AS FreeRemarkID
                  ,a.PlatePhoto_In,a.PlatePhoto_Out,a.BillSN
                  ,(SELECT Remark FROM Park_OutRemark WHERE OutRemark = a.OutRemarkID) AS FreeRemark
                  ,(SELECT CardID FROM Pub_Operator WHERE OperID = a.Watch_In) AS InWatcherCardNo
                  ,(SELECT CardID FROM Pub_Operator WHERE OperID = a.Watch_Out) AS OutWatcherCardNo
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'SZPlateType' AND ItemID = a.InPLCType) AS InPLCType
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'SZPlateType' AND ItemID = a.InOutPLCType) AS OutPLCType
                  ,(select top 1 CarTypeName from Park_CarType where CarTypeID = CarType) CarTypeName 
                  ,Park_InDataDetailId,Aeceivable,a.Discount
              FROM Park_InOutDataDetail a
        ";
        /// <summary>
        /// 出场历史详细信息SQL(Park_InOutDataDetail2)
        /// </summary> 
        private const string SQL_GET_CAR_OUT_DETAIL_HISTORY =
            @"
        select {1} * from (
            SELECT a.AutoID,a.CardInOutId,isnull(a.Park_InDataDetailID,a.CardInOutId) AS CardInID,a.ChargeSeqNo,a.InDateTime,a.InControlAddr
                  ,a.Photo_In,a.InCanvas_In,a.InLicensePlate,a.Watch_In,a.InRemark
                  ,a.OutDateTime,a.OutControlAddr,a.Photo_Out,a.InCanvas_Out,a.OutLicensePlate
                  ,a.Watch_Out,a.OutRemark,a.OutRemarkID,a.Photo_Certificate,a.AreaID
                  ,a.ParkTime,a.ChargeTime,a.PresentTime,a.RecordType,a.Charge
                  ,a.Amount,a.PayType,a.CurrencyID,a.PsamCardNo,a.PayCardNo
                  ,a.IsFree,a.IsCenterCharge,a.StDateTime,a.EndDateTime,a.Charger
                  ,a.ChargeDateTime,a.IsOwner,a.InOutFlag,a.PAutoID,a.InPLCType AS InPLCTypeID
                  ,a.InOutPLCType AS OutPLCTypeID,a.TollID,a.InControllerNo,a.OutControllerNo,a.ChargeWorkStationNo
                  ,a.IsHandIn,a.IsHandOut,a.IsOffLineIn,a.IsOffLineOut,a.IsRecgPlateIn
                  ,a.IsRecgPlateOut,a.PhotoIsDel,a.PhotoIsSaveLocal,a.Remark,a.ExchangeId
                  ,a.PayStatus,a.OutRemarkID AS FreeRemarkID
                  ,a.PlatePhoto_In,a.PlatePhoto_Out,a.BillSN
                  ,(SELECT Remark FROM Park_OutRemark WHERE OutRemark = a.OutRemarkID) AS FreeRemark
                  ,(SELECT CardID FROM Pub_Operator WHERE OperID = a.Watch_In) AS InWatcherCardNo
                  ,(SELECT CardID FROM Pub_Operator WHERE OperID = a.Watch_Out) AS OutWatcherCardNo
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'SZPlateType' AND ItemID = a.InPLCType) AS InPLCType
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'SZPlateType' AND ItemID = a.InOutPLCType) AS OutPLCType
                  ,(select top 1 CarTypeName from Park_CarType where CarTypeID = CarType) CarTypeName 
                  ,Park_InDataDetailId,Aeceivable,a.Discount
                  ,hasSend
              FROM Park_InOutDataDetail2 a WHERE 1=1 {2} 
            UNION ALL
            SELECT a.AutoID,a.CardInOutId,isnull(a.Park_InDataDetailID,a.CardInOutId) AS CardInID,a.ChargeSeqNo,a.InDateTime,a.InControlAddr
                  ,a.Photo_In,a.InCanvas_In,a.InLicensePlate,a.Watch_In,a.InRemark
                  ,a.OutDateTime,a.OutControlAddr,a.Photo_Out,a.InCanvas_Out,a.OutLicensePlate
                  ,a.Watch_Out,a.OutRemark,a.OutRemarkID,a.Photo_Certificate,a.AreaID
                  ,a.ParkTime,a.ChargeTime,a.PresentTime,a.RecordType,a.Charge
                  ,a.Amount,a.PayType,a.CurrencyID,a.PsamCardNo,a.PayCardNo
                  ,a.IsFree,a.IsCenterCharge,a.StDateTime,a.EndDateTime,a.Charger
                  ,a.ChargeDateTime,a.IsOwner,a.InOutFlag,a.PAutoID,a.InPLCType AS InPLCTypeID
                  ,a.InOutPLCType AS OutPLCTypeID,a.TollID,a.InControllerNo,a.OutControllerNo,a.ChargeWorkStationNo
                  ,a.IsHandIn,a.IsHandOut,a.IsOffLineIn,a.IsOffLineOut,a.IsRecgPlateIn
                  ,a.IsRecgPlateOut,a.PhotoIsDel,a.PhotoIsSaveLocal,a.Remark,a.ExchangeId
                  ,a.PayStatus,a.OutRemarkID AS FreeRemarkID
                  ,a.PlatePhoto_In,a.PlatePhoto_Out,a.BillSN
                  ,(SELECT Remark FROM Park_OutRemark WHERE OutRemark = a.OutRemarkID) AS FreeRemark
                  ,(SELECT CardID FROM Pub_Operator WHERE OperID = a.Watch_In) AS InWatcherCardNo
                  ,(SELECT CardID FROM Pub_Operator WHERE OperID = a.Watch_Out) AS OutWatcherCardNo
                  ,(SELECT AreaNo FROM Park_AreaParams WHERE AreaID = a.AreaID) AS Area
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'SZPlateType' AND ItemID = a.InPLCType) AS InPLCType
                  ,(SELECT ItemValue FROM Sys_TypeList WHERE LangID = {0} AND SysType = 'SZPlateType' AND ItemID = a.InOutPLCType) AS OutPLCType
                  ,(select top 1 CarTypeName from Park_CarType where CarTypeID = CarType) CarTypeName 
                  ,Park_InDataDetailId,Aeceivable,a.Discount
                  ,hasSend
              FROM Park_InOutDataDetail a WHERE 1=1 {2}
            ) as a
        ";
        #endregion

        /// <summary>
        /// 查询详情数据SQL
        /// </summary>
        protected virtual string GetQueryDetailSQL(int langId,int topCount)
        {
            // The TOP slot is empty for 0 and 'TOP n' otherwise; for example, topCount 20 yields
            // SELECT TOP 20 a.AutoID,... The detail template ends after FROM with no WHERE, so
            // callers must begin their own condition with WHERE.
            return string.Format(SQL_GET_CAR_OUT_DETAIL, langId, topCount == 0 ? string.Empty : "TOP " + topCount);
        }

        /// <summary>
        /// Fills the history detail template: a UNION ALL of Park_InOutDataDetail2 and
        /// Park_InOutDataDetail wrapped in an outer select. TOP applies to the outer select, so it
        /// limits the combined result. The where text is inserted into both halves after WHERE 1=1,
        /// so it must start with AND and refer only to columns both tables have.
        /// </summary>
        protected virtual string GetQueryHistoryDetailSQL(int langId,int topCount,string where)
        {
            return string.Format(SQL_GET_CAR_OUT_DETAIL_HISTORY, langId, topCount == 0 ? string.Empty : "TOP " + topCount,where);
        }        

        /// <summary>
        /// Keeps the DbContext for the object's lifetime. Every later query and update is sent
        /// through it.
        /// </summary>
        public CarOutDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 第一种对象转换方式 将DataRow的出场数据转换为CarOutDetailModel对象
        /// </summary>
        public object ConvertToCarOutDetailModel(DataRow row)
        {
            // CarUtil.GetCarOutDetail fills the shared detail fields first. This variant then also
            // copies AutoID and CarTypeName, indexing both columns without a presence check, so
            // the row must come from a query that selects them, as the detail templates do. A
            // DBNull value leaves the default of the new model.
            CarOutDetailModel record = new CarOutDetailModel();
            CarUtil.GetCarOutDetail(row, record);

            if (DBNull.Value != row["AutoID"])
            {
                record.AutoID = Convert.ToInt64(row["AutoID"]);
            }
            if (DBNull.Value != row["CarTypeName"])
            {
                record.CarTypeName = Convert.ToString(row["CarTypeName"]);
            }
            return record;
        }
        /// <summary>
        /// 第二种对象转换方式 将DataRow的出场详情数据转换为CarOutDetailModel对象
        /// </summary>
        public CarOutDetailModel ConvertToOutDetail(DataRow row)
        {
            // The model holds only what CarUtil.GetCarOutDetail copies from the row; any field
            // that helper does not set keeps its default.
            CarOutDetailModel record = new CarOutDetailModel();
            CarUtil.GetCarOutDetail(row, record);
            return record;
        }
        /// <summary>
        /// 第三种对象转换方式 将DataRow的出场数据转换为CarOutModel对象
        /// </summary>
        public CarOutModel ConvertToOutModel(DataRow row)
        {
            CarOutModel record = new CarOutModel();
            // DataTable column lookups ignore case when names are unique, so CardInId here and
            // CardInID below read the same column. For rows from SQL_GET_CAR_OUT, that column is
            // the alias of a.CardInOutID, so the value lands in OutSeqNo, CardInOutID and InSeqNo
            // alike. Each optional column is checked with Contains first, so the same mapper
            // accepts row sets with different column lists.
            if (row.Table.Columns.Contains("CardInId") && !(row["CardInId"] is DBNull))
            {
                record.OutSeqNo = Convert.ToInt64(row["CardInId"]);
                record.CardInOutID = record.OutSeqNo;
            }
            // SQL_GET_CAR_OUT does not select Park_InDataID, so rows from those queries end up
            // with null here. Rows from queries that return the raw table columns may carry a
            // value.
            if (row.Table.Columns.Contains("Park_InDataID") && !(row["Park_InDataID"] is DBNull))
            {
                record.Park_InDataID = Convert.ToInt64(row["Park_InDataID"]);
            }
            else
            {
                record.Park_InDataID = null;
            }
            // Both property names are kept in step, so code reading either one sees the same id.
            record.ParkInDataID = record.Park_InDataID;
            if (row.Table.Columns.Contains("CardInID") && !(row["CardInID"] is DBNull))
            {
                record.InSeqNo = Convert.ToInt64(row["CardInID"]);
            }
            if (row.Table.Columns.Contains("CardNo") && !(row["CardNo"] is DBNull))
            {
                record.CardNo = Convert.ToString(row["CardNo"]);
            }
            if (row.Table.Columns.Contains("CardTypeItemId") && !(row["CardTypeItemId"] is DBNull))
            {
                record.CardTypeItemId = Convert.ToString(row["CardTypeItemId"]);
            }
            if (row.Table.Columns.Contains("CardItemId") && !(row["CardItemId"] is DBNull))
            {
                record.CardItemId = Convert.ToString(row["CardItemId"]);
            }
            if (row.Table.Columns.Contains("CardMaterialID") && !(row["CardMaterialID"] is DBNull))
            {
                record.CardMaterialID = Convert.ToInt32(row["CardMaterialID"]);
            }
            if (row.Table.Columns.Contains("CardMaterial") && !(row["CardMaterial"] is DBNull))
            {
                record.CardMaterial = Convert.ToString(row["CardMaterial"]);
            }
            if (row.Table.Columns.Contains("LicensePlate") && !(row["LicensePlate"] is DBNull))
            {
                record.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            if (row.Table.Columns.Contains("PlateColor") && !(row["PlateColor"] is DBNull))
            {
                record.PlateColor = Convert.ToString(row["PlateColor"]);
            }
            // A missing or empty colour is derived from the plate text by CarUtil.GetPlateColor.
            // This runs after LicensePlate is set, because the derivation needs the plate.
            if (string.IsNullOrEmpty(record.PlateColor))
            {
                record.PlateColor = CarUtil.GetPlateColor(record.LicensePlate);
            }
            if (row.Table.Columns.Contains("InDateTime") && !(row["InDateTime"] is DBNull))
            {
                // InDate and InDateTime receive the same value; OutDate and LeaveDateTime are
                // paired the same way just below.
                record.InDate = Convert.ToDateTime(row["InDateTime"]);
                record.InDateTime = record.InDate;
            }
            if (row.Table.Columns.Contains("OutDateTime") && !(row["OutDateTime"] is DBNull))
            {
                record.OutDate = Convert.ToDateTime(row["OutDateTime"]);
                record.LeaveDateTime = record.OutDate;
            }
            if (row.Table.Columns.Contains("DeviceID") && !(row["DeviceID"] is DBNull))
            {
                record.DeviceID = Convert.ToString(row["DeviceID"]);
            }
            if (row.Table.Columns.Contains("InDeviceID") && !(row["InDeviceID"] is DBNull))
            {
                record.InDeviceID = Convert.ToString(row["InDeviceID"]);
            }
            if (row.Table.Columns.Contains("AreaID") && !(row["AreaID"] is DBNull))
            {
                record.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (row.Table.Columns.Contains("Area") && !(row["Area"] is DBNull))
            {
                record.Area = Convert.ToString(row["Area"]);
            }
            if (row.Table.Columns.Contains("Confirmed") && !(row["Confirmed"] is DBNull))
            {
                record.Confirmed = Convert.ToBoolean(row["Confirmed"]);
            }
            if (row.Table.Columns.Contains("Checked") && !(row["Checked"] is DBNull))
            {
                record.Checked = Convert.ToBoolean(row["Checked"]);
            }
            if (row.Table.Columns.Contains("HasEdit") && !(row["HasEdit"] is DBNull))
            {
                record.HasEdit = Convert.ToBoolean(row["HasEdit"]);
            }
            if (row.Table.Columns.Contains("InOperName") && !(row["InOperName"] is DBNull))
            {
                record.InOperName = Convert.ToString(row["InOperName"]);
            }
            if (row.Table.Columns.Contains("OutOperName") && !(row["OutOperName"] is DBNull))
            {
                record.OutOperName = Convert.ToString(row["OutOperName"]);
            }
            if (row.Table.Columns.Contains("InOperID") && !(row["InOperID"] is DBNull))
            {
                record.InOperID = Convert.ToString(row["InOperID"]);
            }
            if (row.Table.Columns.Contains("OutOperID") && !(row["OutOperID"] is DBNull))
            {
                record.OutOperID = Convert.ToString(row["OutOperID"]);
            }
            if (row.Table.Columns.Contains("InTypeID") && !(row["InTypeID"] is DBNull))
            {
                record.InTypeID = Convert.ToInt32(row["InTypeID"]);
            }
            if (row.Table.Columns.Contains("InTypeName") && !(row["InTypeName"] is DBNull))
            {
                record.InTypeName = Convert.ToString(row["InTypeName"]);
            }
            if (row.Table.Columns.Contains("InTypeEvent") && !(row["InTypeEvent"] is DBNull))
            {
                record.InTypeEvent = Convert.ToString(row["InTypeEvent"]);
            }
            if (row.Table.Columns.Contains("OutTypeID") && !(row["OutTypeID"] is DBNull))
            {
                record.OutTypeID = Convert.ToInt32(row["OutTypeID"]);
            }
            if (row.Table.Columns.Contains("OutTypeName") && !(row["OutTypeName"] is DBNull))
            {
                record.OutTypeName = Convert.ToString(row["OutTypeName"]);
            }
            if (row.Table.Columns.Contains("OutTypeEvent") && !(row["OutTypeEvent"] is DBNull))
            {
                record.OutTypeEvent = Convert.ToString(row["OutTypeEvent"]);
            }
            if (row.Table.Columns.Contains("OutRemark") && !(row["OutRemark"] is DBNull))
            {
                record.OutRemark = Convert.ToString(row["OutRemark"]);
            }
            if (row.Table.Columns.Contains("HWPlate") && !(row["HWPlate"] is DBNull))
            {
                record.HWPlate = Convert.ToString(row["HWPlate"]);
            }
            if (row.Table.Columns.Contains("CarPlace") && !(row["CarPlace"] is DBNull))
            {
                record.CarPlace = Convert.ToString(row["CarPlace"]);
            }
            if (row.Table.Columns.Contains("Remark") && !(row["Remark"] is DBNull))
            {
                record.Remark = Convert.ToString(row["Remark"]);
            }
            if (row.Table.Columns.Contains("InControllerNo") && !(row["InControllerNo"] is DBNull))
            {
                record.InControllerNo = Convert.ToString(row["InControllerNo"]);
            }
            if (row.Table.Columns.Contains("InControllerName") && !(row["InControllerName"] is DBNull))
            {
                record.InControllerName = Convert.ToString(row["InControllerName"]);
            }
            if (row.Table.Columns.Contains("OutControllerNo") && !(row["OutControllerNo"] is DBNull))
            {
                record.OutControllerNo = Convert.ToString(row["OutControllerNo"]);
            }
            if (row.Table.Columns.Contains("OutControllerName") && !(row["OutControllerName"] is DBNull))
            {
                record.OutControllerName = Convert.ToString(row["OutControllerName"]);
            }
            // Photo_In and Photo_Out come from the joined detail row and are stored as InPhoto and
            // OutPhoto.
            if (row.Table.Columns.Contains("Photo_In") && !(row["Photo_In"] is DBNull))
            {
                record.InPhoto = Convert.ToString(row["Photo_In"]);
            }
            if (row.Table.Columns.Contains("Photo_Out") && !(row["Photo_Out"] is DBNull))
            {
                record.OutPhoto = Convert.ToString(row["Photo_Out"]);
            }
            // FuncType and VisitReason are indexed directly, unlike the Contains-guarded fields
            // above, so the row's table must include both columns. SQL_GET_CAR_OUT selects both,
            // and FuncType becomes 0 through isnull when the card has no Park_CardInfo row.
            if (DBNull.Value != row["FuncType"])
            {
                record.FuncType = Convert.ToInt32(row["FuncType"]);
            }
            if (DBNull.Value != row["VisitReason"])
            {
                record.VisitReason = Convert.ToString(row["VisitReason"]);
            }
            return record;
        }

        /// <summary>
        /// Maps a row that carries raw Park_InOutData column names (CardMaterial as the numeric id,
        /// CardInOutID, LeaveDateTime, and the send, secondary and plate-edit columns) rather than
        /// the aliases SQL_GET_CAR_OUT produces. Every column is indexed directly, and a DataRow
        /// indexer throws for a column its table lacks, so the source must return all of them.
        /// DBNull values leave the model defaults.
        /// </summary>
        private CarOutModel ConvertToOutModel2(DataRow row)
        {
            CarOutModel record = new CarOutModel();
            
            if (DBNull.Value != row["CardNo"])
            {
                record.CardNo = Convert.ToString(row["CardNo"]);
            }
            
            if (DBNull.Value != row["CardMaterial"])
            {
                record.CardMaterialID = Convert.ToInt32(row["CardMaterial"]);
            }
            
            if (DBNull.Value != row["LicensePlate"])
            {
                record.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            
            if (DBNull.Value != row["InDateTime"])
            {
                record.InDateTime = Convert.ToDateTime(row["InDateTime"]);
            }
            
            if (DBNull.Value != row["AreaID"])
            {
                record.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            
            if (DBNull.Value != row["ParkTime"])
            {
                record.ParkTime = Convert.ToInt64(row["ParkTime"]);
            }
            
            if (DBNull.Value != row["PresentTime"])
            {
                record.PresentTime = Convert.ToInt64(row["PresentTime"]);
            }
            
            if (DBNull.Value != row["TariffID"])
            {
                record.TariffID = Convert.ToInt32(row["TariffID"]);
            }
            
            if (DBNull.Value != row["Charge"])
            {
                record.Charge = Convert.ToDecimal(row["Charge"]);
            }
            
            if (DBNull.Value != row["CounterAct"])
            {
                record.CounterAct = Convert.ToDecimal(row["CounterAct"]);
            }
            
            if (DBNull.Value != row["Amount"])
            {
                record.Amount = Convert.ToInt64(row["Amount"]);
            }
            
            if (DBNull.Value != row["Remark"])
            {
                record.Remark = Convert.ToString(row["Remark"]);
            }
            
            if (DBNull.Value != row["CarType"])
            {
                record.CarType = Convert.ToInt32(row["CarType"]);
            }
            
            if (DBNull.Value != row["Checked"])
            {
                record.Checked = Convert.ToBoolean(row["Checked"]);
            }
            
            if (DBNull.Value != row["HasEdit"])
            {
                record.HasEdit = Convert.ToBoolean(row["HasEdit"]);
            }
            
            if (DBNull.Value != row["CarPlace"])
            {
                record.CarPlace = Convert.ToString(row["CarPlace"]);
            }
            
            if (DBNull.Value != row["HasSend"])
            {
                record.HasSend = Convert.ToInt32(row["HasSend"]);
            }
            
            if (DBNull.Value != row["CustomerCode"])
            {
                record.CustomerCode = Convert.ToString(row["CustomerCode"]);
            }
            
            if (DBNull.Value != row["Park_InDataID"])
            {
                record.ParkInDataID = Convert.ToDecimal(row["Park_InDataID"]);
            }

            if (DBNull.Value != row["LeaveDateTime"])
            {
                record.LeaveDateTime = Convert.ToDateTime(row["LeaveDateTime"]);
            }
            
            if (DBNull.Value != row["CardInOutID"])
            {
                record.CardInOutID = Convert.ToInt64(row["CardInOutID"]);
            }
            
            if (DBNull.Value != row["OperMemo"])
            {
                record.OperMemo = Convert.ToString(row["OperMemo"]);
            }
            
            if (DBNull.Value != row["PlateEditOperID"])
            {
                record.PlateEditOperID = Convert.ToInt32(row["PlateEditOperID"]);
            }
            
            if (DBNull.Value != row["PlateEditDateTIme"])
            {
                record.PlateEditDateTIme = Convert.ToDateTime(row["PlateEditDateTIme"]);
            }
           
            if (DBNull.Value != row["OutInsert"])
            {
                record.OutInsert = Convert.ToInt32(row["OutInsert"]);
            }
            
            if (DBNull.Value != row["PlateOperLog"])
            {
                record.PlateOperLog = Convert.ToString(row["PlateOperLog"]);
            }
            
            if (DBNull.Value != row["PlateNil"])
            {
                record.PlateNil = Convert.ToInt32(row["PlateNil"]);
            }
            
            if (DBNull.Value != row["PlateColor"])
            {
                record.PlateColor = Convert.ToString(row["PlateColor"]);
            }
            // Same fallback as in ConvertToOutModel: a blank colour is derived from the plate once
            // LicensePlate has been read.
            if (string.IsNullOrEmpty(record.PlateColor))
            {
                record.PlateColor = CarUtil.GetPlateColor(record.LicensePlate);
            }

            if (DBNull.Value != row["VehicleColor"])
            {
                record.VehicleColor = Convert.ToString(row["VehicleColor"]);
            }
            
            if (DBNull.Value != row["VehicleSize"])
            {
                record.VehicleSize = Convert.ToString(row["VehicleSize"]);
            }
            
            if (DBNull.Value != row["GroupCardCharge"])
            {
                record.GroupCardCharge = Convert.ToInt32(row["GroupCardCharge"]);
            }
            
            if (DBNull.Value != row["SecondaryDev"])
            {
                record.SecondaryDev = Convert.ToInt32(row["SecondaryDev"]);
            }
            
            if (DBNull.Value != row["SecondaryRecordCardInId"])
            {
                record.SecondaryRecordCardInId = Convert.ToInt32(row["SecondaryRecordCardInId"]);
            }
            
            if (DBNull.Value != row["SecondaryRecordOut"])
            {
                record.SecondaryRecordOut = Convert.ToInt32(row["SecondaryRecordOut"]);
            }
            
            if (DBNull.Value != row["SecondaryPlate"])
            {
                record.SecondaryPlate = Convert.ToString(row["SecondaryPlate"]);
            }
          
            if (DBNull.Value != row["SendFlag"])
            {
                record.SendFlag = Convert.ToInt32(row["SendFlag"]);
            }
            
            if (DBNull.Value != row["CalcChargeType"])
            {
                record.CalcChargeType = Convert.ToInt32(row["CalcChargeType"]);
            }

            return record;
        }

        public List<CarOutDetailModel> GetParkInOutDetailList(int count, DateTime startTime, DateTime endTime)
        {
            // Selects detail legs with HasSend still null that were actually charged: a charge
            // time exists and Charge, with null read as 0, is above zero. A count of 0 adds no
            // TOP, so every such leg is fetched.
            string queryStr = string.Format(@"{0} WHERE a.HasSend is null 
                    and a.ChargeDateTime is not null and isnull(a.Charge,0)>0 ", GetQueryDetailSQL(Config.LangID, count));
            // Both bounds are inclusive and formatted to whole seconds. For example, with endTime
            // at 12:00:00.700 the bound becomes 12:00:00, so a charge at 12:00:00.300 falls
            // outside. Rows come oldest charge first, so a TOP batch takes the earliest unsent
            // legs.
            queryStr += string.Format(" and a.ChargeDateTime>='{0}' and a.ChargeDateTime<='{1}' order by a.ChargeDateTime asc", startTime.ToString("yyyy-MM-dd HH:mm:ss"), endTime.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable table = Db.QueryTable(queryStr);
            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            // A null or empty table gives an empty list, so callers always get a list back and
            // never null.
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        public List<CarOutDetailModel> GetCarOutChargeList(CarOutDetailConditionModel condition)
        {
            StringBuilder sb = new StringBuilder();

            // GetOutDetailWhere starts its text with WHERE 1=1, and the fixed AND conditions
            // appended next depend on that. A null TopCount becomes 0, which means no TOP.
            sb.AppendFormat(this.GetQueryDetailSQL(Config.LangID, condition.TopCount.HasValue ? condition.TopCount.Value : 0) + GetOutDetailWhere(condition));
            sb.Append(" and a.ChargeDateTime is not null and isnull(a.Charge,0)>0 ");
            DataTable table = Db.QueryTable(sb.ToString());
            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                // Each row becomes a CarOutDetailModel through ConvertToOutDetail, in the order
                // the database returned them; no ORDER BY is added.
                list.AddRange(table.Rows.Cast<DataRow>().Select(row => ConvertToOutDetail(row)));
            }
            return list;
        }

        public List<CarOutDetailModel> GetParkInOutDetailListByType(bool isTemporary, int count)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(this.GetQueryDetailSQL(Config.LangID, count));
            // Same unsent-and-charged filter as GetParkInOutDetailList, but with no time window
            // and no ORDER BY.
            sb.Append( " WHERE a.HasSend is null and a.ChargeDateTime is not null and isnull(a.Charge,0)>0 ");
            // A leg counts as temporary when no Park_CarInfo vehicle linked to a Park_CardInfo
            // card has the leg's entry plate. Passing false selects the complementary set, so the
            // two calls split the unsent charged legs between them.
            if (isTemporary)
            {
                sb.AppendFormat(" AND NOT EXISTS(SELECT TOP 1 1 FROM Park_CarInfo car INNER JOIN Park_CardInfo i ON car.CardNo = i.CardNo WHERE car.LicensePlateNo = a.InLicensePlate)");
            }
            else
            {
                sb.AppendFormat(" AND EXISTS(SELECT TOP 1 1 FROM Park_CarInfo car INNER JOIN Park_CardInfo i ON car.CardNo = i.CardNo WHERE car.LicensePlateNo = a.InLicensePlate)");
            }
            DataTable table = Db.QueryTable(sb.ToString());
            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 更新已发送出场详细信息表Park_InOutDataDetail
        /// </summary>
        /// <param name="autoId">出场记录序列号(CardInOutId)</param>
        public bool UpdateInOutDataDetailHasSend(long autoId)
        {
            // The value is compared with cardInOutId rather than AutoID, so every detail leg of
            // that in/out record is marked sent in one statement. The result is true when at least
            // one row changed.
            string sql = string.Format("Update Park_InOutDataDetail SET HasSend=1 WHERE cardInOutId={0}",
                autoId);

            int effectCount = Db.Excute(sql);
            return effectCount>0;
        }

        public bool UpdateInOutDataDetailHistory(long recordId, long cardInOutId)
        {
            // Two UPDATE statements in one batch set HasSend on the leg in both the history and
            // the current detail table. Each matches AutoID and CardInOutId together, so only that
            // one leg is touched in whichever table holds it. The bool depends on the count
            // Db.Excute reports for the batch.
            string sql = string.Format(@"Update Park_InOutDataDetail2 SET HasSend=1 WHERE autoId={0} and cardInOutId = {1} 
                                            Update Park_InOutDataDetail SET HasSend=1 WHERE autoId={0} and cardInOutId = {1}", recordId, cardInOutId);
            int effectCount = Db.Excute(sql);
            return effectCount > 0;
        }

        public bool UpdateInOutDataDetailStatus(long cardInOutId)
        {
            // Sets Sendflag to 1 on every detail leg of the given record, matched by cardInOutId.
            string sql = string.Format("Update Park_InOutDataDetail SET Sendflag=1 WHERE cardInOutId={0}",
                cardInOutId);

            int effectCount = Db.Excute(sql);
            return effectCount > 0;
        }

        public int UpdateCarOutDetailUploadStatus(long autoId, int uploadStatus)
        {
            // Updates a single leg by AutoID and returns the raw affected count instead of a bool,
            // so 0 tells the caller that no leg had that id.
            string sql = string.Format("Update Park_InOutDataDetail SET UpLoaded={1} WHERE AutoID={0} ", autoId, uploadStatus);

            int effectCount = Db.Excute(sql);

            return effectCount;
        }

        public bool UpdateCarInOutDetailUploadStatus(long cardInId, DateTime inDatetime, int uploadStatus)
        {
            // The entry detail row and the exit detail row are updated together in one batch, each
            // matched by id plus entry time. The time is formatted to milliseconds, so the
            // equality must match the stored value down to the millisecond.
            string sql = string.Format("Update Park_InDataDetail SET UpLoaded={2} WHERE cardInId={0} and inDatetime ='{1}'" +
                ";Update Park_InOutDataDetail SET UpLoaded={2} WHERE cardInOutId={0} and inDatetime ='{1}' ", cardInId, inDatetime.ToString("yyyy-MM-dd HH:mm:ss.fff"), uploadStatus);

            int effectCount = Db.Excute(sql);

            return effectCount > 0;
        }

        public int UpdateCarOutDataUploadStatus(long autoId, int uploadStatus)
        {
            // Sets the upload status of one summary record by cardInOutId and returns the affected
            // count, which is 0 when no record has that id.
            string sql = string.Format("Update Park_InOutData SET UpLoaded={1} WHERE cardInOutId={0} "
                , autoId, uploadStatus);

            int effectCount = Db.Excute(sql);

            return effectCount;
        }

        public int UpdateUploadInDataRecord(long autoId, int uploadStatus)
        {
            // Same pattern on the entry table Park_InData, keyed by cardInId, returning the
            // affected count.
            string sql = string.Format("Update Park_InData SET UpLoaded={1} WHERE cardInId={0} ",
                autoId, uploadStatus);

            int effectCount = Db.Excute(sql);

            return effectCount;
        }

        /// <summary>
        /// 获取车辆出场详细信息
        /// </summary>
        /// <param name="autoId">自动ID</param>
        /// <returns>指定自动ID的车辆出场信息</returns>
        public CarOutDetailModel GetCarOutDetail(long autoId)
        {
            // AutoID identifies a single leg. The first row returned is mapped, and null comes
            // back when nothing matches.
            string queryStr = string.Format("{0} WHERE a.AutoID={1}", SqlGetCarOutDetail, autoId);
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutDetailModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutDetail(table.Rows[0]);
            }
            return record;
        }

        /// <summary>
        /// 取得指定卡号最近一次车辆出场信息记录
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns>卡号最近一次车辆出场信息</returns>
        public CarOutModel GetLastCarOutByCardNo(string cardNo)
        {
            // cardNo passes through SqlUtil.GetValue4SqlServer before it is placed inside quotes.
            // TOP 1 with ORDER BY LeaveDateTime DESC makes the row the card's latest exit; null is
            // returned when the card has none.
            string queryStr = SqlGetLastCarOut + string.Format(" WHERE a.CardNo = '{0}'", SqlUtil.GetValue4SqlServer(cardNo)) +
                              " ORDER BY a.LeaveDateTime DESC";
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutModel(table.Rows[0]);
            }
            return record;
        }

        public CarOutModel GetLastCarOutHistoryByCardNo(string cardNo)
        {
            // The history template is formatted here with the TOP slot empty and the card filter
            // in the condition slot. All matching history rows are fetched, newest exit first, and
            // only the first one is mapped.
            string queryStr = string.Format(SqlGetLastCarOutHistory + " ORDER BY a.LeaveDateTime DESC", Config.LangID, string.Empty, string.Format(" and a.CardNo = '{0}'", SqlUtil.GetValue4SqlServer(cardNo)));
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutModel(table.Rows[0]);
            }
            return record;
        }

        /// <summary>
        /// 取得指定用户最近一次车辆出场信息记录
        /// </summary>
        /// <param name="userNo">用户编号</param>
        /// <returns>指定用户最近一次车辆出场信息</returns>
        public CarOutModel GetLastCarOutByUserNo(string userNo)
        {
            // Finds every card the user owns through Pub_CardInfo and returns the latest exit
            // among them all. A user with several cards gets whichever card left most recently.
            string queryStr = SqlGetLastCarOut + string.Format(" WHERE a.CardNo IN (SELECT CardNo FROM Pub_CardInfo WHERE UserNo = '{0}')", SqlUtil.GetValue4SqlServer(userNo)) +
                              " ORDER BY a.LeaveDateTime DESC";
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutModel(table.Rows[0]);
            }
            return record;
        }

        /// <summary>
        /// 取得指定车牌号最近一次车辆出场信息记录
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>指定车牌号最近一次车辆出场信息</returns>
        public CarOutModel GetLastCarOutByLicensePlate(string licensePlate)
        {
            // Same as the card lookup but matched on the summary plate, with the value passed
            // through SqlUtil.GetValue4SqlServer first.
            string queryStr = SqlGetLastCarOut + string.Format(" WHERE a.LicensePlate = '{0}'", SqlUtil.GetValue4SqlServer(licensePlate)) +
                              " ORDER BY a.LeaveDateTime DESC";
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutModel(table.Rows[0]);
            }
            return record;
        }

        public List<CarOutModel> GetCarOutList(CarOutConditionModel condition)
        {
            // The GetWhere text is joined to the template before string.Format runs, so the whole
            // concatenation acts as the format string. The template's slots get the language id
            // and 'top n', and the where text also passes through formatting. A null TopCount
            // means no limit, and results come newest exit first.
            string queryStr = string.Format(SQL_GET_CAR_OUT + GetWhere(condition) + " ORDER BY a.LeaveDateTime DESC", Config.LangID, condition.TopCount.HasValue ? string.Format("top {0}", condition.TopCount) : string.Empty);
            DataTable table = Db.QueryTable(queryStr.ToString());

            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataRow>().Select(row => ConvertToOutModel(row)));
            }
            return list;
        }

        /// <summary>
        /// 取得指定出场记录出场包的车辆出场信息记录(可能存在多条记录)
        /// </summary>
        /// <param name="seqNo">出场记录序列号(CardInOutId)</param>
        /// <returns>指定已出场的车辆出场信息</returns>
        public List<CarOutDetailModel> GetCarOutDetailList(long seqNo)
        {
            // Returns every detail leg of one in/out record, in whatever order the database
            // yields, since no ORDER BY is given.
            string queryStr = string.Format("{0} WHERE a.CardInOutId={1}", SqlGetCarOutDetail, seqNo);
            DataTable table = Db.QueryTable(queryStr.ToString());

            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        public CarOutDetailModel GetCarOutDetail(string billSN)
        {
            // Looks up a leg by BillSN; only the first matching leg is mapped, and null is
            // returned when there is none.
            string queryStr = string.Format("{0} WHERE a.BillSN='{1}'", SqlGetCarOutDetail, SqlUtil.GetValue4SqlServer(billSN));
            DataTable table = Db.QueryTable(queryStr.ToString());
            CarOutDetailModel model = null;
            if (table != null && table.Rows.Count > 0)
            {
                model = ConvertToOutDetail(table.Rows[0]);
            }
            return model;
        }

        /// <summary>
        /// 查询车辆出场历史记录
        /// </summary>
        /// <param name="seqNo">出场记录序列号(CardInOutId)</param>
        /// <returns>指定已出场的车辆出场信息</returns>
        public List<CarOutDetailModel> GetCarOutHistoryDetailList(long seqNo)
        {
            // Searches the history and current detail tables together through the UNION ALL
            // template, so the legs of a record are found in either table. The filter starts with
            // AND, as that template requires.
            string queryStr = this.GetQueryHistoryDetailSQL(Config.LangID, 0, string.Format(" and a.CardInOutId={0} ", seqNo));
            DataTable table = Db.QueryTable(queryStr.ToString());

            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 查询出入场历史记录车辆出场信息
        /// </summary>
        /// <param name="dataCount">数据条数</param>
        /// <param name="inOut">出入类别(1-入场，2-出场)</param>
        /// <param name="beginDate">开始日期时间</param>
        /// <param name="endDate">截止日期时间</param>
        /// <returns>符合条件的出场信息数据</returns>
        public List<CarOutModel> GetCarInOutHistory(int dataCount, int inOut, DateTime beginDate, DateTime endDate)
        {
            string queryStr = "";
            // inOut 1 filters history summaries by entry time with hasSend still null; inOut 2
            // filters by exit time with sendFlag still null. In both cases the lower bound is
            // exclusive and the upper bound inclusive. Any other inOut value leaves queryStr
            // empty.
            switch (inOut)
            {
                case 1:
                    queryStr = string.Format(SQL_GET_CAR_OUT_HISTORY, Config.LangID,"Top "+dataCount, string.Format(" and a.inDateTime>'{0}' and a.inDateTime<='{1}' and a.hasSend is null ", beginDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss")));
                    break;
                case 2:
                    queryStr = string.Format(SQL_GET_CAR_OUT_HISTORY, Config.LangID, "Top " + dataCount, string.Format(" and a.LeaveDateTime>'{0}' and  a.LeaveDateTime<='{1}' and a.sendFlag is null ", beginDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss")));
                    break;
            }
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 根据字段查询插入到中间表的出场信息
        /// </summary>
        /// <param name="dataCount">数据条数(0-全部,n-前n条)</param>
        /// <param name="field">字符串字段名称</param>
        /// <param name="fieldValue">字段值</param>
        /// <returns>符合条件的出场数据</returns>
        public List<CarOutModel> GetParkInOutDataByField(int dataCount, string field, string fieldValue)
        {
            // field is bracket-quoted by QuoteIdentifier and compared as a string with the
            // processed fieldValue. Only records with a nonzero Park_InDataID are returned, and a
            // null id counts as 0.
            string queryStr = string.Format("{0} where {1}='{2}' and  ISNULL(Park_InDataID,0) <> 0", string.Format(SQL_GET_CAR_OUT, Config.LangID,"Top "+ dataCount), QuoteIdentifier(field), SqlUtil.GetValue4SqlServer(fieldValue));
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        public List<CarOutModel> GetCarOutByDataCountExt(int dataCount, string field, string fieldValue,DateTime startTime, DateTime endTime)
        {
            // ISNULL(field,99) makes a null column compare as 99. For example, with fieldValue '1'
            // a record whose field is null is included, and only a fieldValue of '99' also
            // excludes records where the field is null.
            string queryStr = string.Format("{0} where (ISNULL({1},99) !='{2}') and  ISNULL(Park_InDataID,0) <> 0", string.Format(SQL_GET_CAR_OUT, Config.LangID, "Top " + dataCount), QuoteIdentifier(field), SqlUtil.GetValue4SqlServer(fieldValue));
            // The entry-time window is inclusive at both ends and formatted to whole seconds.
            queryStr += string.Format(" and InDateTime>='{0}' and InDateTime<='{1}'", startTime.ToString("yyyy-MM-dd HH:mm:ss"), endTime.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 根据上传状态查询插入到中间表的出场信息
        /// </summary>
        /// <param name="dataCount">数据条数(0-全部,n-前n条)</param>
        /// <returns>符合条件的出场数据</returns>
        public List<CarOutModel> GetUploadCarOutByDataCount(int dataCount)
        {
            // Selects exited records whose upload flag is still null and whose plate is not blank.
            // They come oldest exit first, so repeated batches work through the backlog in order.
            string queryStr = string.Format("{0} where uploaded is null and LeaveDateTime is not null and isnull(LicensePlate,'')<>'' order by LeaveDateTime asc", string.Format(SQL_GET_CAR_OUT, Config.LangID, "Top " + dataCount));
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 根据上传状态查询插入到中间表的出场信息
        /// </summary>
        /// <param name="dataCount">数据条数(0-全部,n-前n条)</param>
        /// <returns>符合条件的出场数据</returns>
        public List<CarOutModel> GetUploadCarOutByDataCount(int dataCount,DateTime startTime,DateTime endTime)
        {
            // Same selection limited to an inclusive exit-time window, but sorted newest first, so
            // a TOP batch takes the most recent exits in that window.
            string queryStr = string.Format("{0} where a.uploaded is null and LeaveDateTime is not null and isnull(LicensePlate,'')<>'' ", string.Format(SQL_GET_CAR_OUT, Config.LangID, "Top " + dataCount));
            queryStr += string.Format(" and LeaveDateTime>='{0}' and LeaveDateTime<='{1}' order by LeaveDateTime desc", startTime.ToString("yyyy-MM-dd HH:mm:ss"), endTime.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 取得需要上传的删除车辆出场信息记录
        /// </summary>
        /// <param name="dataCount">数据条数(0-全部,n-前n条)</param>
        /// <returns>需要上传的删除车辆出场信息记录</returns>
        public List<CarOutModel> GetDeleteParkOutList(int dataCount)
        {
            // Selects summaries that have a detail leg whose upload flag is still null and whose
            // OutRemark matches the LIKE pattern. The pattern's % wildcards allow any text before
            // and between its two fixed parts.
            string queryStr = string.Format("{0} where CardInOutID in(select CardInOutID from Park_InOutDataDetail where OutRemark like '%手工%清除出场' and uploaded is null) order by InDateTime asc", string.Format(SQL_GET_CAR_OUT, Config.LangID, "Top " + dataCount));
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 更新删除出场记录已上传
        /// </summary>
        /// <param name="cardInOutID">出场ID</param>
        /// <returns>更新成功返回数据True，否则返回False</returns>
        public bool UpdateDeleteParkOutSendflag(long cardInOutID)
        {
            // Sets uploaded=1 on the summary row matched by CardInOutID; the result is true when
            // at least one row changed.
            string sql = string.Format(" update Park_InOutData set uploaded = 1 where CardInOutID = {0}",
                cardInOutID);

            int effectCount = Db.Excute(sql);
            return effectCount > 0;
        }

        /// <summary>
        /// 取得异步上传车辆出场详细信息
        /// </summary>
        /// <returns>待异步上传车辆出场详细信息列表</returns>
        public List<CarOutDetailModel> GetAsyncUploadCarOutDetails()
        {
            // The join to Park_InOutData on matching exit time keeps only the leg that ended at
            // the record's recorded exit. This picks legs whose Uploaded is null or 3, so legs
            // with status 3 are also returned by GetFailedUploadCarOutDetails.
            string queryStr = string.Format("{0} INNER JOIN Park_InOutData b ON a.CardInOutID=b.CardInOutID and a.OutDateTime=b.LeaveDateTime WHERE a.Uploaded is null or a.Uploaded={1}", SqlGetCarOutDetail, 3);
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 取得异步上传失败车辆出场详细信息
        /// </summary>
        /// <returns>需要异步上传失败的车辆出场信息列表</returns>
        public List<CarOutDetailModel> GetFailedUploadCarOutDetails()
        {
            // Same join as GetAsyncUploadCarOutDetails, restricted to legs whose Uploaded is
            // exactly 3.
            string queryStr = string.Format("{0} INNER JOIN Park_InOutData b ON a.CardInOutID=b.CardInOutID and a.OutDateTime=b.LeaveDateTime WHERE a.Uploaded={1}", SqlGetCarOutDetail, 3);
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        public bool UpdateDeleteParkOutStatus(string CardInOutID)
        {
            // Sets HasSend on the summary row. The id arrives as a string, is passed through
            // SqlUtil.GetValue4SqlServer and is compared inside quotes.
            string sql = string.Format("Update Park_InOutData set HasSend=1 where CardInOutID='{0}'",
                SqlUtil.GetValue4SqlServer(CardInOutID));

            int effectCount = Db.Excute(sql);

            return effectCount > 0;
        }

        /// <summary>
        /// 取得车牌被修改的车辆出场信息
        /// </summary>
        /// <returns>前一天车牌被修改的车辆出场信息列表</returns>
        public List<CarOutModel> GetPlateEditCarList()
        {
            // Date-only strings mean midnight, so the window runs from midnight yesterday up to,
            // but not including, midnight today. Only edits that have an operator id recorded are
            // returned, oldest edit first.
            string queryStr = string.Format("{0} where PlateEditDateTIme>='{1}' and PlateEditDateTIme<'{2}' and PlateEditOperID is not null order by PlateEditDateTIme asc", SqlGetCarOut,DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"),DateTime.Now.ToString("yyyy-MM-dd"));
            DataTable table = Db.QueryTable(queryStr.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        public CarOutDetailModel GetCarOutDetailByLicensePlate(string licensePlate)
        {
            // TOP 1 ordered by OutDateTime descending gives the most recent leg whose entry plate
            // matches; null is returned when there is none.
            string queryStr = string.Format(" {1} WHERE InLicensePlate='{0}' order by OutDateTime desc ", SqlUtil.GetValue4SqlServer(licensePlate), SqlGetLastCarOutDetail);
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutDetailModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutDetail(table.Rows[0]);
            }
            return record;
        }

        /// <summary>
        /// 取车辆出场详细信息
        /// </summary>
        /// <returns>采集车辆出场详细信息</returns>
        public CarOutDetailModel GetCarOutDetailByCardInOutID(long CardInOutID)
        {
            // Returns the latest leg of the given record by exit time, or null when the record has
            // no legs.
            string queryStr = string.Format(" {1} WHERE CardInOutID={0} order by OutDateTime desc ",CardInOutID,SqlGetLastCarOutDetail);
            DataTable table = Db.QueryTable(queryStr.ToString());

            CarOutDetailModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                record = ConvertToOutDetail(table.Rows[0]);
            }
            return record;
        }

        public List<CarOutDetailModel> GetCarOutDetailListByCardInOutID(long CardInOutID)
        {
            // This is built on the TOP 1 detail template, so the list holds at most one leg, taken
            // without any ordering.
            string queryStr = string.Format(" {1} WHERE CardInOutID={0}", CardInOutID, SqlGetLastCarOutDetail);
            DataTable table = Db.QueryTable(queryStr.ToString());

            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 上传前面出场记录
        /// </summary>
        /// <param name="carNo">车牌号</param>
        /// <param name="carOutDate">出场时间</param>
        /// <returns>更新成功返回数据True，否则返回False</returns>
        public bool UpdateUploadPrevCarOutData(string carNo,string carOutDate)
        {
            // datediff(second, ...) = 0 matches exits that fall in the same clock second as
            // carOutDate; for example, a stored 10:15:30.400 matches '10:15:30'. Both the plate
            // and the time string pass through SqlUtil.GetValue4SqlServer.
            string sql = string.Format("Update Park_InOutData set uploaded=1 where LicensePlate='{1}' and datediff(second,LeaveDateTime,'{0}')=0 ",
                SqlUtil.GetValue4SqlServer(carOutDate), SqlUtil.GetValue4SqlServer(carNo));

            int effectCount = Db.Excute(sql);

            return effectCount > 0;
        }

        public bool UpdateUploadCarInOutHistoryStatus(string licensePlate, int inOut, long cardInOutId, DateTime carInOutDate)
        {
            string sql = "";
            // inOut 1 sets hasSend and matches on InDateTime, while inOut 2 sets sendFlag and
            // matches on LeaveDateTime. The timestamp is formatted to milliseconds for an exact
            // match, and the same update runs on the history and current summary tables, so the
            // flag is set in whichever table holds the record. Any other inOut value leaves sql
            // empty.
            switch (inOut)
            {
                case 1:
                    sql = string.Format(@" Update Park_InOutData2 set {3} where cardInOutID = {0} and LicensePlate='{1}' and InDateTime = '{2}' 
Update Park_InOutData set {3} where cardInOutID = {0} and LicensePlate='{1}' and InDateTime = '{2}' ",
                  cardInOutId, SqlUtil.GetValue4SqlServer(licensePlate), carInOutDate.ToString("yyyy-MM-dd HH:mm:ss.fff"), "hasSend = 1");
                    break;
                case 2:
                    sql = string.Format(@" Update Park_InOutData2 set {3} where cardInOutID = {0} and LicensePlate='{1}' and LeaveDateTime = '{2}' 
Update Park_InOutData set {3} where cardInOutID = {0} and LicensePlate='{1}' and LeaveDateTime = '{2}' ",
                    cardInOutId, SqlUtil.GetValue4SqlServer(licensePlate), carInOutDate.ToString("yyyy-MM-dd HH:mm:ss.fff"), "sendFlag=1");
                    break;
            }
            int effectCount = Db.Excute(sql);

            return effectCount > 0;
        }

        public DataTable GetDayInOutData()
        {                        
            // Covers exits from midnight yesterday up to midnight today and returns the DataTable
            // without mapping it to models.
            string queryStr = string.Format("{0} where LeaveDateTime>='{1}' and LeaveDateTime<'{2}' ", SQL_GET_CAR_OUT, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
            DataTable table = Db.QueryTable(queryStr.ToString());
            return table;
        }

        public string GetCarTypeName(int carTypeId)
        {
            string qry = string.Format("select CarTypeName from Park_CarType where CarTypeId = {0}",carTypeId);
            DataTable table = Db.QueryTable(qry.ToString());
            if (table != null && table.Rows.Count > 0)
            {
                // Only the first row is read. The method returns null when the car type id has no
                // row.
                return Convert.ToString(table.Rows[0]["CarTypeName"]);
            }
            else
                return null;
        }

        public string GetExitId(string plate)
        {
            // Builds the id by appending cardinid, cast to text, to ControllerNo, both taken from
            // the Park_LastWaitPay row for the plate with the latest CalcTime.
            string qry = string.Format("select Top 1 ControllerNo+cast(cardinid as varchar(10)) as RalleRenRecordId from Park_LastWaitPay where LicensePlate =  '{0}' order by CalcTime desc", SqlUtil.GetValue4SqlServer(plate));
            return Db.GetSingle<string>(qry);
        }

        public int GetDeviceId(string plate)
        {
            // Reads DeviceId from the Park_LastWaitPay row for the plate with the latest CalcTime;
            // the result when no row exists depends on Db.GetSingle.
            string qry = string.Format("select Top 1 DeviceId from Park_LastWaitPay where LicensePlate = '{0}' order by CalcTime desc", SqlUtil.GetValue4SqlServer(plate));
            return Db.GetSingle<int>(qry);
        }

        /// <summary>
        /// 将字段名(可带表别名)转换为带方括号的标识符
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Null or empty input is returned unchanged without any quoting.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // Each dot-separated part is trimmed, stripped of leading [ and trailing ], has any
            // remaining ] doubled, and is then wrapped in brackets. So 'a.CardNo' becomes
            // '[a].[CardNo]', '[CardNo]' stays '[CardNo]', and 'Card]No' becomes '[Card]]No]'.
            return string.Join(".", name.Split('.').Select(part => "[" + part.Trim().TrimStart('[').TrimEnd(']').Replace("]", "]]") + "]").ToArray());
        }

        ///<summary>
        /// 取得查询条件
        /// </summary>
        private string GetWhere(CarOutConditionModel condition)
        {
            // Starts with WHERE 1=1 so every later condition can be appended with AND. A null
            // condition returns empty text instead, which leaves the query unfiltered.
            string where = "WHERE 1=1";

            if (condition == null)
            {
                return string.Empty;
            }
            // InSeqNo filters on Park_InDataID and OutSeqNo on CardInOutId. Zero or negative
            // values add no filter, as with the other numeric fields below.
            if (condition.InSeqNo > 0)
            {
                where += string.Format(" AND a.Park_InDataID = {0}", condition.InSeqNo);
            }
            if (condition.OutSeqNo > 0)
            {
                where += string.Format(" AND a.CardInOutId = {0}", condition.OutSeqNo);
            }
            // Comparing the style-120 text of LeaveDateTime drops milliseconds, so this keeps
            // exits strictly after the sync time at second precision.
            if (!DateUtil.IsEmpty(condition.SyncTime))
            {
                where += string.Format(" AND CONVERT(varchar,a.LeaveDateTime,120) > '{0}'", DateUtil.Format(condition.SyncTime));
            }
            if (!string.IsNullOrEmpty(condition.CardNo))
            {
                where += string.Format(" AND a.CardNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.CardNo));
            }
            if (!string.IsNullOrEmpty(condition.UserNo))
            {
                where += string.Format(" AND a.CardNo IN (SELECT CardNo FROM Pub_CardInfo WHERE UserNo = '{0}')", SqlUtil.GetValue4SqlServer(condition.UserNo));
            }
            if (condition.CardMaterialID > 0)
            {
                where += string.Format(" AND a.CardMaterial = {0}", condition.CardMaterialID);
            }
            if (!string.IsNullOrEmpty(condition.LicensePlate))
            {
                where += string.Format(" AND a.LicensePlate = '{0}'", SqlUtil.GetValue4SqlServer(condition.LicensePlate));
            }
            if (!DateUtil.IsEmpty(condition.InDateStart))
            {
                where += string.Format(" AND CONVERT(varchar,a.InDateTime,120) >= '{0}'", DateUtil.Format(condition.InDateStart));
            }
            if (!DateUtil.IsEmpty(condition.InDateEnd))
            {
                where += string.Format(" AND CONVERT(varchar,a.InDateTime,120) <= '{0}'", DateUtil.Format(condition.InDateEnd));
            }
            // LastDaysOut overrides any OutDateStart and OutDateEnd and writes them back into the
            // caller's condition. For example, with LastDaysOut 3 the start is midnight at the
            // beginning of the day three days before now, and the end is the current moment.
            if (condition.LastDaysOut.HasValue)
            {
                DateTime now = DateTime.Now;
                DateTime startDate = now.AddDays(-1 * condition.LastDaysOut.Value);
                condition.OutDateStart = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                condition.OutDateEnd = now;
            }
            if (!DateUtil.IsEmpty(condition.OutDateStart))
            {
                where += string.Format(" AND a.LeaveDateTime >= '{0}'", DateUtil.Format(condition.OutDateStart));
            }
            if (!DateUtil.IsEmpty(condition.OutDateEnd))
            {
                where += string.Format(" AND a.LeaveDateTime <= '{0}'", DateUtil.Format(condition.OutDateEnd));
            }
            if (condition.AreaID > 0)
            {
                where += string.Format(" AND a.AreaID = {0}", condition.AreaID);
            }
            // Uploaded 0 also matches null, so a record whose flag was never set counts as 0; any
            // other value must match exactly.
            if (condition.Uploaded.HasValue)
            {
                if (condition.Uploaded == 0 && condition.Uploaded.HasValue)
                {
                    where += " AND (a.Uploaded = 0 OR a.Uploaded is null) ";
                }
                else
                {
                    where += string.Format(" AND a.Uploaded = {0} ", condition.Uploaded);
                }
            }

            // MaxPicUploadStatus follows the same rule as Uploaded: 0 also matches null, and other
            // values must match exactly.
            if (condition.MaxPicUploadStatus.HasValue)
            {
                if (condition.MaxPicUploadStatus == 0 && condition.MaxPicUploadStatus.HasValue)
                {
                    where += " AND (a.MaxPicUploadStatus = 0 OR a.MaxPicUploadStatus is null) ";
                }
                else
                {
                    where += string.Format(" AND a.MaxPicUploadStatus = {0} ", condition.MaxPicUploadStatus);
                }
            }
            #region Park_InOutData 关联Park_InOutDataDetail查询条件
            // Payment conditions belong to the detail table, so they are collected separately and
            // applied as an IN subquery. A record matches when any one of its legs meets all of
            // them.
            string sqlTrailer = string.Empty;
            if (condition.PayType > 0)
            {
                sqlTrailer += string.Format(" AND PayType = {0}", condition.PayType);
            }
            if (!string.IsNullOrEmpty(condition.PayCardNo))
            {
                sqlTrailer += string.Format(" AND PayCardNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.PayCardNo));
            }
            if (condition.Charger > 0)
            {
                sqlTrailer += string.Format(" AND Charger = {0}", condition.Charger);
            }
            if (!DateUtil.IsEmpty(condition.ChargeDate))
            {
                // ChargeDate is an equality on the second-precision text, so it matches only legs
                // charged within that exact second.
                sqlTrailer += string.Format(" AND CONVERT(varchar,ChargeDateTime,120) = '{0}'", DateUtil.Format(condition.ChargeDate));
            }

            // When no payment condition is set, no subquery is added at all.
            if (!string.IsNullOrEmpty(sqlTrailer))
            {
                where += string.Format(" AND a.CardInOutId IN (SELECT CardInOutId FROM Park_InOutDataDetail WHERE 1 = 1 {0})", sqlTrailer);
            }

            #endregion

            return where;
        }

        /// <summary>
        /// 更新车辆出场最大图片上传状态
        /// </summary>
        public bool UpdateCarOutMaxPicUploadStatus(long cardInOutId, DateTime outDate, int status)
        {
            // Sets MaxPicUploadStatus on the summary matched by CardInOutId; the result is true
            // when at least one row changed.
            string sql = string.Format("Update Park_InOutData set MaxPicUploadStatus={1} where  CardInOutId={0}",
                cardInOutId, status);

            int effectCount = Db.Excute(sql);
            return effectCount > 0;
        }

        /// <summary>
        /// 查询待上传的出入场数据
        /// </summary>
        /// <param name="typeId">数据类型 1：在场数据 2：历史数据</param>
        /// <param name="topNum">最大记录数</param>
        /// <returns></returns>
        public List<CarOutModel> GetUploadParkInOut(int typeId, int topNum)
        {
            // typeId 1 reads the current summary table and any other value reads the history
            // table. Rows with SendFlag null or 0 are returned, unordered, and each is mapped by
            // ConvertToOutModel.
            string sql = "select top {0} * from {1} where SendFlag is null or SendFlag=0";
            string tableName = typeId == 1 ? "Park_InOutData" : "Park_InOutData2";
            sql = string.Format(sql, topNum, tableName);
            DataTable table = Db.QueryTable(sql.ToString());
            List<CarOutModel> list = new List<CarOutModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 是否存在PARK_INOUTDATA数据
        /// </summary>
        /// <param name="typeId">0：在场数据 1：历史数据</param>
        /// <param name="cardInOutID">入场ID</param>
        /// <returns>是否存在</returns>
        public bool ExistParkInOutByCardInOutID(int typeId, int cardInOutID)
        {
            string sql = "select count(1) from {0} where CardInOutID={1}";
            string tableName = "Park_InOutData";
            sql = string.Format(sql, tableName, cardInOutID);

            int count = Db.Excute(sql);

            return count > 0;
        }

        /// <summary>
        /// 更改发送状态
        /// </summary>
        /// <param name="typeId">数据类型 1：在场数据 2：历史数据</param>
        /// <param name="cardInOutID">CardInOutID</param>
        /// <returns></returns>
        public bool UpdateParkInOutUploadStatus(int typeId, int cardInOutID)
        {
            // Sets SendFlag to 1, which drops the record from what GetUploadParkInOut returns for
            // the same typeId.
            string sql = "update {0} set SendFlag=1 where CardInOutID={1}";
            string tableName = typeId == 1 ? "Park_InOutData" : "Park_InOutData2";
            sql = string.Format(sql, tableName, cardInOutID);
            int effectCount = Db.Excute(sql);

            return effectCount > 0;
        }

        /// <summary>
        /// 查询待上传的出入场数据
        /// </summary>
        /// <param name="typeId">数据类型 1：在场数据 2：历史数据</param>
        /// <param name="listCardInOutID">入场ID列表</param>
        /// <returns></returns>
        public List<CarOutDetailModel> GetUploadParkInOutDetail(int typeId, List<int> listCardInOutID)
        {
            string sql = "select * from {1} where CardInOutID in({0})";
            // typeId 1 reads the current detail table and any other value reads the history detail
            // table.
            string tableName = typeId == 1 ? "Park_InOutDataDetail" : "Park_InOutDataDetail2";
            StringBuilder strB = new StringBuilder();
            for (int i = 0; i < listCardInOutID.Count; i++)
            {
                strB.Append(listCardInOutID[i]);
                // A comma goes after every id except the last, so 5, 8 and 13 become '5,8,13'
                // inside the IN list.
                if (i != listCardInOutID.Count - 1)
                {
                    strB.Append(",");
                }
            }
            sql = string.Format(sql, strB.ToString(), tableName);
            DataTable table = Db.QueryTable(sql.ToString());
            List<CarOutDetailModel> list = new List<CarOutDetailModel>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(ConvertToOutDetail(row));
                }
            }
            return list;
        }
        
        /// <summary>
        /// 是否存在PARK_INOUTDETAIL数据
        /// </summary>
        /// <param name="typeId">0：在场数据 1：历史数据</param>
        /// <param name="autoId">AutoID</param>
        /// <returns>是否存在</returns>
        public bool ExistParkInOutDetailByCardInOutID(int typeId, int autoId)
        {
            string sql = "select count(1) from {0} where AutoID={1}";
            string tableName = "Park_InOutDataDetail";
            sql = string.Format(sql, tableName, autoId);

            int count = Db.Excute(sql);

            return count > 0;
        }

        /// <summary>
        /// 获取车辆出场详细信息
        /// <param name="cardInId"></param>
        /// <param name="sourceType"> 1-本地出场记录 2-本地出场历史记录</param>
        /// <returns></returns>
        /// </summary>
        public CarOutDetailModel GetCarOutDetail(long cardInId, int sourceType)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder where = new StringBuilder();
            // sourceType 1 starts its own WHERE on the plain detail template. sourceType 2 passes
            // an AND clause into the history template, where it applies to both union halves.
            // Either way a leg matches only when its OutDateTime equals the summary LeaveDateTime
            // for that id, so the returned leg is the one that ended at the recorded exit. Any
            // other sourceType leaves the query empty.
            switch (sourceType)
            {
                case 1:
                    where.AppendFormat(" WHERE EXISTS(SELECT TOP 1 1 FROM dbo.Park_InOutData b WHERE b.CardInOutID = {0} AND b.LeaveDateTime = a.OutDateTime) ", cardInId);
                    sb.Append(GetQueryDetailSQL(Config.LangID, 0));
                    sb.Append(where);
                    break;
                case 2:
                    where.AppendFormat(" and EXISTS(SELECT TOP 1 1 FROM dbo.Park_InOutData2 b WHERE b.CardInOutID = {0} AND b.LeaveDateTime = a.OutDateTime) ", cardInId);
                    sb.Append(GetQueryHistoryDetailSQL(Config.LangID, 0, where.ToString()));
                    break;
            }
            DataTable table = Db.QueryTable(sb.ToString());
            CarOutDetailModel record = null;
            if (table != null && table.Rows.Count > 0)
            {
                // Only the first matching leg is mapped; null is returned when no leg matches.
                record = ConvertToOutDetail(table.Rows[0]);
            }
            return record;
        }

        private string GetOutDetailWhere(CarOutDetailConditionModel condition)
        {
            // Uses the same WHERE 1=1 convention as GetWhere and returns empty text for a null
            // condition.
            string where = "WHERE 1=1";

            if (condition == null)
            {
                return string.Empty;
            }
            
            // Here InSeqNo filters on the leg's CardInOutID, not on Park_InDataID as it does in
            // GetWhere.
            if (condition.InSeqNo > 0)
            {
                where += string.Format(" AND a.CardInOutID = {0}", condition.InSeqNo);
            }
            if (!string.IsNullOrEmpty(condition.InLicensePlate))
            {
                where += string.Format(" AND a.InLicensePlate = '{0}'", SqlUtil.GetValue4SqlServer(condition.InLicensePlate));
            }
            // InDate is an exact equality on the entry time text produced by DateUtil.Format.
            // InBeginDateTime and InEndDateTime below give an inclusive range instead.
            if (!DateUtil.IsEmpty(condition.InDate))
            {
                where += string.Format(" AND a.InDateTime = '{0}'", DateUtil.Format(condition.InDate));
            }
            if (!DateUtil.IsEmpty(condition.InBeginDateTime))
            {
                where += string.Format(" AND a.InDateTime >= '{0}'", DateUtil.Format(condition.InBeginDateTime));
            }
            if (!DateUtil.IsEmpty(condition.InEndDateTime))
            {
                where += string.Format(" AND a.InDateTime <= '{0}'", DateUtil.Format(condition.InEndDateTime));
            }
            // LastDays rewrites the charge window in the caller's condition before it is applied:
            // from midnight at the start of the day LastDays days ago up to the current moment.
            if (condition.LastDays.HasValue)
            {
                DateTime now = DateTime.Now;
                DateTime startDate = now.AddDays(-1 * condition.LastDays.Value);
                condition.ChargeBeginDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                condition.ChargeEndDate = now;
            }
            if (!DateUtil.IsEmpty(condition.ChargeBeginDate))
            {
                where += string.Format(" AND a.ChargeDateTime >= '{0}'", DateUtil.Format(condition.ChargeBeginDate));
            }
            if (!DateUtil.IsEmpty(condition.ChargeEndDate))
            {
                where += string.Format(" AND a.ChargeDateTime <= '{0}'", DateUtil.Format(condition.ChargeEndDate));
            }
            // Uploaded 0 also matches null, as in GetWhere; any other value must match exactly.
            if (condition.Uploaded.HasValue)
            {
                if (condition.Uploaded == 0 && condition.Uploaded.HasValue)
                {
                    where += " AND (a.Uploaded = 0 OR a.Uploaded is null) ";
                }
                else
                {
                    where += string.Format(" AND a.Uploaded = {0} ", condition.Uploaded);
                }
            }
          
            return where;
        }
    }
}
