/*
 * Data access for parking discount records: Park_TollData rows, which tie a discount usage to a
 * card, barcode, plate and entry record, and Park_YC_Discount rows holding plate-based
 * time-limited discounts, plus single values read from Park_OutTollData, sys_infoset and Coupon.
 * Each method formats values into SQL text and runs it through the DbContext. Toll reads use
 * SQL_GET, which left-joins discount settings and card info so each row also carries discount
 * name, type, rate and NumNo, and map rows with ProcessResultSet. Counting helpers read the first
 * cell of the result and return 0 when there is no row or the cell is NULL.
 */
using System;
using System.Collections.Generic;
 

using System.Text;
using System.Data;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;
using ALROREN.Center.Comm.Data;
using ALROREN.Park.DiscountSet;

namespace ALROREN.Park.TollData
{
    /// <summary>
    /// 收费数据
    /// </summary>
    public class TollDataDaoSqlServer : TollDataDao
    {
        #region 定义sql语句
        /// <summary>
        /// LEFT JOINs keep toll rows that have no matching discount setting or card; the joined
        /// columns then read as DBNull and the mapper leaves defaults or empty strings.
        /// </summary>
        private const string SQL_GET = @"
            SELECT a.TollID,a.CardID,a.CardNo,a.BusinessID,a.DiscountID,a.RecordType,a.TollDateTime,a.CalcAmount,a.RealAmount,a.UsedType
                   ,a.TollDevID,a.BarCode,a.CalcDatetime,a.WorkstationNo,a.WritecardTime,a.ChargeSeqNo,a.Used,a.LicensePlate
                   ,b.DiscountName,b.PresentType,b.DiscountRate
                   ,c.NumNo
              FROM Park_TollData a LEFT JOIN Park_DiscountSet b ON a.BusinessID=b.BusinessID AND a.DiscountID=b.DiscountID 
         LEFT JOIN pub_cardinfo c ON a.CardNo=c.CardNo";

        /// <summary>
        /// {0} takes the whole comma-separated list from InsertTollData, which must follow these
        /// twelve columns in this order.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Park_TollData
                       (CardID
                       ,CardNo
                       ,BusinessID
                       ,DiscountID
                       ,RecordType
                       ,TollDateTime,TollDevID
                       ,WorkStationNo,BarCode,CardInId,operId,LicensePlate)
                 VALUES
                       ({0})";


        /// <summary>
        /// {0} takes nine values from InsertLicensePlateDiscount in this column order, ending with
        /// Status.
        /// </summary>
        private const string SQL_INSERT_LICENSEPLATE = @"insert    into Park_YC_Discount
                                        ([LicensePlate]
                                          ,[BusinessID]
                                          ,[DiscountID]
                                          ,[StartTime]
                                          ,[EndTime]
                                          ,[name]
                                          ,[mobile]
                                          ,[comment]
                                          ,[Status])
                                    values
                        ({0})";




        #endregion

        /// <summary>
        /// 数据库上下文
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db"></param>
        public TollDataDaoSqlServer( DbContext db )
        {
            // Stored as given; no null check is made.
            _db = db;
        }

        #region 属性
        /// <summary>
        /// 数据库上下文访问对象
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }

        #endregion

        #region 私有成员
        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        /// <param name="value">字符串</param>
        /// <returns>转义后的字符串</returns>
        private static string EscapeSql( string value )
        {
            // Doubles single quotes so a value such as it's is written as it''s; null stays null.
            return null == value ? null : value.Replace( "'", "''" );
        }

        /// <summary>
        /// 解析DataRow对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>实体类</returns>
        public TollDataModel ProcessResultSet( DataRow row )
        {
            // DataRow column lookup ignores case, so CalcDateTime and WorkStationNo below find the
            // CalcDatetime and WorkstationNo columns named in SQL_GET.
            TollDataModel model = new TollDataModel();


            // TollID and BusinessID are converted unguarded, so a NULL there throws; unguarded
            // text columns such as CardNo come back as "" for NULL.
            model.TollID = Convert.ToInt64( row["TollID"] );
            model.CardID = Convert.ToString( row["CardID"] );
            model.CardNo = Convert.ToString( row["CardNo"] );
            model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            model.BusinessID = Convert.ToInt32( row["BusinessID"] );

            if( DBNull.Value != row["DiscountID"] )
            {
                model.DiscountID = Convert.ToInt32( row["DiscountID"] );
            }

            if( DBNull.Value != row["RecordType"] )
            {
                model.RecordType = Convert.ToInt32( row["RecordType"] );
            }

            if( DBNull.Value != row["TollDateTime"] )
            {
                model.TollDateTime = Convert.ToDateTime( row["TollDateTime"] );
            }

            if( DBNull.Value != row["CalcAmount"] )
            {
                model.CalcAmount = Convert.ToDecimal( row["CalcAmount"] );
            }

            if( DBNull.Value != row["RealAmount"] )
            {
                model.RealAmount = Convert.ToDecimal( row["RealAmount"] );
            }

            if( DBNull.Value != row["UsedType"] )
            {
                model.UsedType = Convert.ToInt32( row["UsedType"] );
            }

            if( DBNull.Value != row["TollDevID"] )
            {
                model.TollDevID = Convert.ToInt32( row["TollDevID"] );
            }

            model.BarCode = Convert.ToString( row["BarCode"] );

            if( DBNull.Value != row["CalcDateTime"] )
            {
                model.CalcDateTime = Convert.ToDateTime( row["CalcDateTime"] );
            }

            // WorkStationNo is guarded, so it stays null for NULL, unlike BarCode or NumNo, which
            // become "".
            if( DBNull.Value != row["WorkStationNo"] )
            {
                model.WorkStationNo = Convert.ToString( row["WorkStationNo"] );
            }

            if( DBNull.Value != row["WritecardTime"] )
            {
                model.WritecardTime = Convert.ToDateTime( row["WritecardTime"] );
            }

            if( DBNull.Value != row["ChargeSeqNo"] )
            {
                model.ChargeSeqNo = Convert.ToInt32( row["ChargeSeqNo"] );
            }

            if( DBNull.Value != row["Used"] )
            {
                model.Used = Convert.ToBoolean( row["Used"] );
            }

            // NumNo and the discount columns come from the joined tables and are DBNull when no
            // row matched.
            model.NumNo = Convert.ToString( row["NumNo"] );

            model.DiscountName = Convert.ToString( row["DiscountName"] );
            if( DBNull.Value != row["PresentType"] )
            {
                model.PresentType = Convert.ToInt32( row["PresentType"] );
            }
            if( DBNull.Value != row["DiscountRate"] )
            {
                model.DiscountRate = Convert.ToInt32( row["DiscountRate"] );
            }
            return model;
        }

        /// <summary>
        /// 解析DataRow对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>实体类</returns>
        public ParkYCDiscountModel ParkYcProcessResultSet(DataRow row)
        {
            // Maps a row from "select *" on Park_YC_Discount; every field is guarded, so NULL
            // columns keep model defaults, and columns such as Status are not read.
            ParkYCDiscountModel model = new ParkYCDiscountModel();
            if (DBNull.Value != row["AutoID"])
            {
                model.AutoID = Convert.ToInt32(row["AutoID"]);
            }
             

            if (DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate =row["LicensePlate"].ToString();
            }
            if (DBNull.Value != row["StartTime"])
            {
                model.StartTime = Convert.ToDateTime(row["StartTime"]);
            }
            if (DBNull.Value != row["EndTime"])
            {
                model.EndTime = Convert.ToDateTime(row["EndTime"]);
            }
            if (DBNull.Value != row["BusinessID"])
            {
                model.BusinessID = Convert.ToInt32(row["BusinessID"]);
            }
            if (DBNull.Value != row["DiscountID"])
            {
                model.DiscountID = Convert.ToInt32(row["DiscountID"]);
            }
            if (DBNull.Value != row["Comment"])
            {
                model.Comment = row["Comment"].ToString();
            }
            if (DBNull.Value != row["Name"])
            {
                model.Name = row["Name"].ToString();
            }
            if (DBNull.Value != row["Mobile"])
            {
                model.Mobile = row["Mobile"].ToString();
            }
           
            return model;
        }

        #endregion

        #region 插入数据

        /// <summary>
        /// 插入TollData表数据
        /// </summary>
        /// <param name="tollDataModel">TollData表数据实体</param>
        /// <returns>> 0成功，=0失败</returns>
        public int InsertTollData(TollDataModel tollDataModel)
        {
            // Values are built in SQL_INSERT column order: text is escaped and quoted, numbers are
            // unquoted. A null text field becomes '' rather than SQL NULL, because concatenating
            // null yields an empty string.
            StringBuilder pocValues = new StringBuilder();


            pocValues.Append( "'" + EscapeSql( tollDataModel.CardID ) + "'," );
            pocValues.Append("'" + EscapeSql( tollDataModel.CardNo ) + "',");
            pocValues.Append( "" + tollDataModel.BusinessID + "," );
            pocValues.Append( "" + tollDataModel.DiscountID + "," );
            pocValues.Append( "" + tollDataModel.RecordType + "," );

            // An empty TollDateTime is stored as SQL NULL.
            if( DateUtil.IsEmpty( tollDataModel.TollDateTime ) )
            {
                pocValues.Append( "null," );
            }
            else
            {
                pocValues.Append( "" + TSqlBuilder.GetValue4SqlServer( tollDataModel.TollDateTime ) + "," );
            }

            pocValues.Append( "" + tollDataModel.TollDevID + "," );

            pocValues.Append( "'" + EscapeSql( tollDataModel.WorkStationNo ) + "'," );
            // BarCode goes through TSqlBuilder.GetValue4SqlServer instead of EscapeSql and is
            // wrapped in quotes here.
            pocValues.Append("'" + TSqlBuilder.GetValue4SqlServer(tollDataModel.BarCode) + "',");

            pocValues.Append( "" + tollDataModel.CardInId + "," ); 

            pocValues.Append( "" + tollDataModel.OperId + "," );
            pocValues.Append("'" + EscapeSql( tollDataModel.LicensePlate ) + "'");
            // Returns the count Db.Excute reports; per the summary, 0 means nothing was inserted.
            return Db.Excute( string.Format( SQL_INSERT, pocValues ) );
        }

        /// <summary>
        /// 根据优惠券条形码删除优惠使用记录(未使用的)
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public  int DeleteTollDataByBarCode(String barcode)
        {
            // ISNULL(Used,0)<>1 keeps used records and treats a NULL Used as unused, so such rows
            // are deleted; the deleted-row count is returned.
            return Db.Excute( string.Format( "DELETE FROM Park_TollData WHERE BarCode='{0}' AND ISNULL(Used,0)<>1", TSqlBuilder.GetValue4SqlServer( barcode ) ) );
        }

        /// <summary>
        /// 根据车卡ID删除优惠使用记录(未使用的)
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public  int DeleteTollDataByCardId(String cardId)
        {
            return Db.Excute( string.Format( "DELETE FROM Park_TollData WHERE CardID='{0}' AND ISNULL(Used,0)<>1", EscapeSql( cardId ) ) );
        }

        /// <summary>
        /// 根据车牌和优惠券条形码删除优惠使用记录(未使用的)
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public int DeleteCoupon4LicensePlate(string licensePlate, string barcode)
        {
            // Only unused rows matching both the plate and the barcode are removed.
            return Db.Excute(string.Format("DELETE FROM Park_TollData WHERE LicensePlate='{0}' AND BarCode='{1}' AND ISNULL(Used,0)<>1",TSqlBuilder.GetValue4SqlServer( licensePlate), TSqlBuilder.GetValue4SqlServer(barcode)));
        }
        #endregion


        #region 查询数据

        /// <summary>
        /// 获取用户的所有优惠数据
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns></returns>
        public List<TollDataModel> GetTollDataList( string userID )
        {
            // 创建SQL查询
            DataTable dt = Db.QueryTable( string.Format( "{0} WHERE a.BusinessID = '{1}' ORDER BY a.TollDateTime DESC,a.CardNo", SQL_GET, EscapeSql( userID ) ) );
            // Rows are those whose BusinessID equals the userID text, newest TollDateTime first
            // with ties ordered by CardNo; used and unused records are both returned.
            List<TollDataModel> tollDataList = new List<TollDataModel>();

            // 解析查询内容
            if( dt != null && dt.Rows.Count > 0 )
            {
                foreach( DataRow row in dt.Rows )
                {
                    tollDataList.Add( ProcessResultSet( row ) );
                }
            }
            return tollDataList;

        }

        /// <summary>
        /// 获取用户的所有优惠数据
        /// </summary>
        /// <param name="cardInId">当前记录ID</param>
        /// <returns></returns>
        public List<TollDataModel> GetTollDataListByCardInId( long cardInId )
        {
            // 创建SQL查询
            DataTable dt = Db.QueryTable( string.Format( @"{0} 
                    WHERE ISNULL(a.Used,0) <>1 AND a.CardInId={1} ORDER BY a.TollDateTime DESC,a.CardNo", SQL_GET, cardInId ) );
            // Only unused records for that entry record ID are returned; the numeric ID is
            // formatted directly into the text.
            List<TollDataModel> tollDataList = new List<TollDataModel>();

            // 解析查询内容
            if( dt != null && dt.Rows.Count > 0 )
            {
                foreach( DataRow row in dt.Rows )
                {
                    tollDataList.Add( ProcessResultSet( row ) );
                }
            }
            return tollDataList;
        }


        /// <summary>
        /// 获取用户的所有优惠数据
        /// </summary>
        /// <param name="cardId">车卡ID</param>
        /// <returns></returns>
        public List<TollDataModel> GetTollDataListByCardId( string cardId )
        {
            // 创建SQL查询
            DataTable dt = Db.QueryTable( string.Format( @"{0}
                    WHERE ISNULL(a.Used,0) <>1 AND a.CardId='{1}' ORDER BY a.TollDateTime DESC,a.CardNo", SQL_GET, EscapeSql( cardId ) ) );
            // Same filter and order as above, keyed by card ID instead of entry record.
            List<TollDataModel> tollDataList = new List<TollDataModel>();

            // 解析查询内容
            if( dt != null && dt.Rows.Count > 0 )
            {
                foreach( DataRow row in dt.Rows )
                {
                    tollDataList.Add( ProcessResultSet( row ) );
                }
            }
            return tollDataList;
        }

        /// <summary>
        /// 根据优惠券条形码获取优惠数据
        /// </summary>
        /// <param name="barcode">条码</param>
        /// <returns></returns>
        public TollDataModel GetTollDataByBarCode(string barcode)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.BarCode='{1}' ORDER BY a.TollDateTime DESC", SQL_GET, TSqlBuilder.GetValue4SqlServer(barcode)));

            if (null != dt && dt.Rows.Count > 0)
            {
                // When several rows share a barcode, the one with the latest TollDateTime is
                // returned.
                return ProcessResultSet(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 根据id获取车牌临时优惠记录
        /// </summary>
        /// <param name="autoId">id</param>
        /// <returns></returns>
        public ParkYCDiscountModel GetParkYcDiscount(int autoId)
        {
            // The "select *" result feeds ParkYcProcessResultSet, which relies on the table's own
            // column names.
            DataTable dt = Db.QueryTable(String.Format("select * from Park_YC_Discount where autoId = {0}",autoId));
             
            if (null != dt && dt.Rows.Count > 0)
            {
                return ParkYcProcessResultSet(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 更新车牌临时优惠记录
        /// </summary>
        /// <param name="model">车牌临时优惠记录</param>
        /// <returns></returns>
        public int UpdateParkYcDiscount(ParkYCDiscountModel model)
        {
            // StartTime and EndTime are inserted through their default DateTime string form inside
            // quotes, so the database has to parse that text; Status is left unchanged.
            string sql = String.Format("UPDATE Park_YC_Discount SET LicensePlate = '{0}', StartTime = '{1}', EndTime = '{2}',BusinessID={3},DiscountID={4},Comment='{5}',Name='{6}',Mobile='{7}' WHERE AutoId = {8};",
                EscapeSql(model.LicensePlate),model.StartTime,model.EndTime,model.BusinessID,model.DiscountID,EscapeSql(model.Comment),EscapeSql(model.Name),EscapeSql(model.Mobile),model.AutoID);
            return Db.Excute(sql);
        }
        /// <summary>
        /// 根据id删除车牌临时优惠记录
        /// </summary>
        /// <param name="autoId">id</param>
        /// <returns></returns>
        public int DeleteParkYcDiscount(int autoId)
        {
            // Returns the deleted-row count, 0 when the ID does not exist.
            return Db.Excute(String.Format("DELETE FROM Park_YC_Discount WHERE AutoId={0}",autoId));
        }


        /// <summary>
        /// 根据优惠券条形码获取其已经成功优惠数
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public int GetCouponUsagedNumByBarCode(string barcode)
        {
            int ret = 0;
            // sum(1) over no rows is NULL, and the outer SUM skips NULLs: 2 rows in Park_TollData
            // and 1 in Park_OutTollData give 3, while none in either gives NULL and the result
            // stays 0.
            DataTable dt = Db.QueryTable(string.Format(@"select SUM(cnt)from (
	                        select sum(1) as cnt from Park_TollData where BarCode='{0}'
	                        union all 
	                        select sum(1) as cnt from Park_OutTollData where BarCode='{0}'
                        ) as temp",ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(barcode)));

            if (null != dt && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                ret = Convert.ToInt32(dt.Rows[0][0]);
            }
            return ret;
        }



        /// <summary>
        ///  获取车辆的已使用优惠次数
        /// </summary>
        /// <param name="cardID"></param>
        /// <returns></returns>
        public int GetCarCouponsNumber(string cardID)
        {
            int usedCount = 0;
            String sql = string.Empty;


            // Counts every record for the card, used or not.
            sql = string.Format(" select COUNT(*) from Park_TollData where CardID='{0}' ", EscapeSql(cardID));
            

            DataTable dt = Db.QueryTable(sql);

            if (null != dt && dt.Rows.Count > 0 && dt.Rows[0][0] !=System.DBNull.Value)
            {
                usedCount = Convert.ToInt32(dt.Rows[0][0]);
            }
            return usedCount;
        }

        /// <summary>
        /// 获取系统优惠次数配置
        /// </summary>
        /// <returns></returns>
        public int GetSysCouponsNumberParam()
        {
            int param = 0;
            String sql = string.Empty;



            // Reads one setting by fixed system type and item name. Convert.ToInt32 parses text
            // such as "5" as 5 and throws on non-numeric text; a missing row gives 0.
            sql = " select ItemValue from sys_infoset where systype='Parking' and ItemName='VoucherCount'";
            
           
            DataTable dt = Db.QueryTable(sql);

            if (null != dt && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                param = Convert.ToInt32(dt.Rows[0][0]);
            }
            return param;
        }


        /// <summary>
        /// 查询目前为止的优惠数量
        /// </summary>
        /// <param name="cardID"></param>
        /// <param name="userID"></param>
        /// <param name="discountID"></param>
        /// <returns></returns>
        public int GetDiscountTypeNumber(string cardID, int userID, int discountID)
        {
            int usedCount = 0;
            String sql = string.Empty;
            // The userID parameter is matched against the BusinessID column, and records are
            // counted whatever their Used state.
            sql = string.Format("select COUNT(*) from Park_TollData where CardID='{0}' and BusinessID={1} and DiscountID={2}", EscapeSql(cardID),userID,discountID);
            DataTable dt = Db.QueryTable(sql);

            if (null != dt && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                usedCount = Convert.ToInt32(dt.Rows[0][0]);
            }
            return usedCount;
        }


        /// <summary>
        ///  获取优惠券状态
        /// </summary>
        /// <param name="barCode"></param>
        /// <returns></returns>
        public int GetCouponStatus(string barCode)
        {
            int status = 0;
            String sql = string.Empty;


            // The barcode is matched against Coupon.CouponNumber; a missing coupon returns 0, the
            // same as a stored status of 0.
            sql = string.Format("select Status from Coupon where CouponNumber='{0}'", EscapeSql(barCode));


            DataTable dt = Db.QueryTable(sql);

            if (null != dt && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                status = Convert.ToInt32(dt.Rows[0][0]);
            }
            return status;
        }

        //记录优惠使用情况
        public int InsertParkYCDiscount(TollDataModel tollDataModel, string startTime, string endTime)
        {
            string sql = string.Empty;
            // BusinessID and DiscountID are written as quoted text, COperID repeats BusinessID,
            // and CDateTime takes DateTime.Now's default string form. Status and OnlyOne start at
            // 0, the used and modified columns at NULL, and startTime and endTime are inserted as
            // given after escaping.
            sql = @"insert    into Park_YC_Discount
                                        ([LicensePlate]
                                          ,[StartTime]
                                          ,[EndTime]
                                          ,[BusinessID]
                                          ,[DiscountID]
                                          ,[Status]
                                          ,[UsedTime]
                                          ,[InOutID]
                                          ,[COperID]
                                          ,[CDateTime]
                                          ,[OnlyOne]
                                          ,[MOperID]
                                          ,[MDateTime])
                                    values
                                      ('"+ EscapeSql(tollDataModel.LicensePlate) +"','"+ EscapeSql(startTime)+"','"+EscapeSql(endTime)+"','"+tollDataModel.BusinessID+"','"+tollDataModel.DiscountID+"',0,null,null,'"+ tollDataModel.BusinessID+"','"+DateTime.Now+"',0,null,null)";

            int result = Db.Excute(sql);
            return result;
        }

        /// <summary>
        /// Inserts one Park_YC_Discount row, then reads AutoId back by querying on plate, business
        /// and discount; returns -1 when the insert affects no rows.
        /// </summary>
        public long InsertLicensePlateDiscount(string licensePlate, int businessId, int discountId, DateTime startTime, DateTime endTime, string name, string mobile, string comment)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("'{0}'", EscapeSql(licensePlate));
            sb.AppendFormat(",{0}", businessId);
            sb.AppendFormat(",{0}", discountId); 
            // Both times are written in their default DateTime string form inside quotes.
            sb.AppendFormat(",'{0}'", startTime);
            sb.AppendFormat(",'{0}'", endTime);
            sb.AppendFormat(",'{0}'", EscapeSql(name));
            sb.AppendFormat(",'{0}'", EscapeSql(mobile));
            sb.AppendFormat(",'{0}'", EscapeSql(comment));
            // Status is always 0 for a new record.
            sb.AppendFormat(",{0}", 0);
            if (Db.Excute(string.Format(SQL_INSERT_LICENSEPLATE, sb)) > 0)
            {
                // No ORDER BY is given, so if several rows share plate, business and discount, the
                // query itself decides which AutoId GetSingle returns.
                var autoid = Db.GetSingle<long>(string.Format("SELECT AutoId FROM Park_YC_Discount WHERE licensePlate = '{0}' and businessId={1} and discountId={2}", EscapeSql(licensePlate), businessId, discountId));
                return autoid;
            }
            return -1;
        }

        /// <summary>
        /// 优惠查询时间内优惠次数
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public int GetDiscountTimes(string plate, DateTime time)
        {
            int count = 0;
            String sql = string.Empty;
            // The plate is compared with the CardID column, and only records strictly later than
            // the given time are counted.
            sql = string.Format("select COUNT(*) from Park_TollData where CardID = '{0}' and TollDateTime > '{1}'", EscapeSql(plate),time);
            DataTable dt = Db.QueryTable(sql);
            if (null != dt && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                count = Convert.ToInt32(dt.Rows[0][0]);
            }
            return count;

        }

        #endregion
    }
}
