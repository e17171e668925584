/*
 * Supplies the SQL Server text for reading vehicle exit records, plugged into the base exit DAO
 * through two overrides. Both queries are composite format strings: slot {0} takes the language ID
 * used by the Sys_TypeList lookups that turn the entry and exit plate-type IDs into readable
 * labels, and slot {1} takes an optional TOP clause. The current-records query reads only
 * Park_InOutDataDetail and ends at its FROM clause, so any filter or ordering has to be appended
 * after it. The history query merges Park_InOutDataDetail2 and Park_InOutDataDetail with UNION ALL
 * inside a derived table and takes a condition fragment in slot {2}.
 */
using System.Linq;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 出场相关Dao
    /// </summary>
    public class CarOutDaoCsSqlServer : CarOutDaoSqlServer
    {
        #region SQL语句

        /// <summary>
        /// 获取出场明细
        /// </summary>
        private const string SQL_GET_CAR_OUT_DETAIL = @"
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
                  ,a.PlatePhoto_In,a.PlatePhoto_Out,a.OrderNo as BillSN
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
        /// 获取出场明细
        /// </summary>
        private const string SQL_GET_CAR_OUT_DETAIL_HISTORY = @"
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
                  ,a.PlatePhoto_In,a.PlatePhoto_Out,a.OrderNo as BillSN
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
                  ,a.PlatePhoto_In,a.PlatePhoto_Out,a.OrderNo as BillSN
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

        #region 父类接口实现

        /// <summary>
        /// Builds the current-records query; the text stops at FROM Park_InOutDataDetail a, so the
        /// returned string can be extended with a WHERE or ORDER BY clause. Its IsFree column is
        /// wrapped in isnull(...,0), so a missing flag reads as 0 here, while the history query
        /// returns the column unchanged.
        /// </summary>
        protected override string GetQueryDetailSQL(int langId, int topCount)
        {
            // Only a topCount of exactly 0 leaves slot {1} empty and returns every row; any other
            // value is written straight after TOP, so 20 yields SELECT TOP 20 a.AutoID,... and a
            // langId of 2 puts LangID = 2 into both plate-type subqueries.
            return string.Format(SQL_GET_CAR_OUT_DETAIL, langId, topCount == 0 ? string.Empty : "TOP " + topCount);
        }

        /// <summary>
        /// Builds the query over both detail tables; besides the columns of the current-records
        /// query it also returns hasSend, and because the halves are joined with UNION ALL a record
        /// present in both tables comes back twice.
        /// </summary>
        protected override string GetQueryHistoryDetailSQL(int langId, int topCount,string where)
        {
            // The where fragment is copied verbatim into both halves right after WHERE 1=1, as
            // text rather than as a parameter, so it must be empty or begin with AND, for example
            // " AND a.AreaID = 3". The TOP clause lands on the outer SELECT, so a topCount of 100
            // limits the combined result, not each table separately.
            return string.Format(SQL_GET_CAR_OUT_DETAIL_HISTORY, langId, topCount == 0 ? string.Empty : "TOP " + topCount,where);
        }

     
        #endregion

        /// <summary>
        /// Holds no state of its own; the DbContext is handed unchanged to the base constructor.
        /// </summary>
        public CarOutDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
