/*
 * Creates and queries parking booking orders by formatting SQL text and running it on the
 * DbContext given to the constructor. String arguments placed inside quoted SQL literals pass
 * through EscapeSql first, and dates pass through DateUtil.Format. Both AddOrder overloads insert
 * a row only when the plate has no order with Status 0 or 1, and they turn a zero row count into
 * an exception, so callers detect duplicates by catching it. The existence, in-park and monthly
 * checks return true when the query yields a row. Lookups by order number or plate are delegated
 * to a BookingOrderDao created on first use over the same context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;

namespace ALROREN.Park.BookingOrder
{
    public class BookingOrderService : IBookingOrderService
    {
        /// <summary>
        /// Set once in the constructor and shared by the raw SQL calls here and by the DAO built
        /// from it.
        /// </summary>
        private DbContext _db;
        private BookingOrderDao _bookingOrderDao;

        protected DbContext Db
        {
            get { return _db; }
        }

        private BookingOrderDao BookingOrderDao
        {
            get
            {
                // The DAO is created from Db on the first access and the same instance is reused
                // for every later call on this service.
                if (_bookingOrderDao == null)
                {
                    _bookingOrderDao = ParkFactory.GetDao<BookingOrderDao>(Db);
                }
                return _bookingOrderDao;
            }
        }

        public BookingOrderService(DbContext db)
        {
            this._db = db;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' literal, for example O'Neil
        /// becomes O''Neil. A null stays null, which string.Format renders as empty text, giving
        /// ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 新增预约
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public string AddOrder(string licensePlate, DateTime startDate, DateTime endDate)
        {
            // Only a start strictly later than the end is rejected, so equal start and end times
            // are accepted.
            if (startDate > endDate)
            {
                throw new Exception("预约有效的开始时间大于结束时间");
            }
            // The order number is a fresh GUID string, so this overload never needs to check it
            // for uniqueness.
            string orderNo = Guid.NewGuid().ToString();

            // INSERT ... SELECT ... WHERE NOT EXISTS puts the duplicate-plate check and the insert
            // in one statement. InOutCount comes from the AllowEnterTimes4ParkBooking setting: a
            // value of '5' gives 5, while a missing row or a null, empty or '0' value gives 1000.
            string sql = string.Format(@"
                INSERT INTO Park_BookingOrder(
                    [OrderNo],[StoreNo],[Credential],[CredentialType],[StartTime],[EndTime],[Type],[Status],[CDateTime],[LMDateTime],[CardInId],InOutCount)
                select '{0}' as OrderNo
                    ,'' as StoreNo
                    ,'{1}' as Credential
                    ,1 as CredentialType
                    ,'{2}' as StartTime
                    ,'{3}' as EndTime
                    ,1 as Type
                    ,1 as Status
                    ,getdate() as CDateTime
                    ,null LMDateTime
                    ,0 as CardInId
                    ,(cast(isnull((Select top 1 (case when ItemValue is null or ItemValue='' or ItemValue='0' then '1000' else ItemValue end) from sys_infoset where SysType='Parking' and ItemName='AllowEnterTimes4ParkBooking'),'1000') as int)) as InOutCount
                where not exists (
                    select Credential 
                    from Park_BookingOrder 
                    where Credential='{1}' 
                    and CredentialType=1
                    and Status in (0,1)
                );", orderNo, EscapeSql(licensePlate), DateUtil.Format(startDate), DateUtil.Format(endDate));

            int excRecords = Db.Excute(sql);
            // Zero affected rows means the NOT EXISTS filter found an active order (Status 0 or 1)
            // for this plate, so nothing was inserted.
            if (excRecords == 0)
            {
                throw new Exception("重复的预约车牌");
            }
            return orderNo;
        }

        /// <summary>
        /// 用来修改预约已到期且未被使用过的预约单置为已过期
        /// </summary>
        /// <returns></returns>
        public int UpdateTimeoutOrder()
        {
            // EndTime is converted with style 120 to 'yyyy-MM-dd HH:mm:ss' and compared as text
            // with the current local time in the same format. Both strings have fixed width and
            // field order, so text order matches time order. Only Type 1 orders in Status 0 or 1
            // change.
            string sql = string.Format(@"
                update Park_BookingOrder 
                   set Status=4 
                 where Type=1 
                   and (Status=0 or Status=1) 
                   and CONVERT(varchar,EndTime,120)<'{0}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // Returns how many orders were moved to Status 4. The result is 0 when none had
            // expired.
            return Db.Excute(sql);
        }

        /// <summary>
        /// 预约的车辆是否已存在未使用的预约
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="starTime"></param>
        /// <returns></returns>
        public bool ExistsBookingOrder(string plate, string starTime)
        {
            // Compares only the calendar date of StartTime with the date SQL Server parses from
            // starTime, so any time on the same day matches. Completed or expired orders are
            // ignored through Status in (0,1).
            string sql = string.Format(@"select	Credential 
				        from	Park_BookingOrder 
				        where	Credential='{0}' 
				        and		CredentialType=1 
				        and		Status in (0,1) 
				        and		CONVERT(DATE,StartTime,20) = CONVERT(date,'{1}',20)", EscapeSql(plate), EscapeSql(starTime));
            string credential = Db.GetSingle<string>(sql);
            // A missing row and a blank credential both give false.
            return !string.IsNullOrWhiteSpace(credential);
        }

        /// <summary>
        /// 预约车辆是否已在场内
        /// </summary>
        /// <param name="plate"></param>
        /// <returns></returns>
        public bool BookingCarInPark(string plate)
        {
            // Any row in Park_InData with this plate counts as the car being in the park, whatever
            // the row's other values.
            string sql = string.Format(@"select LicensePlate from Park_InData where LicensePlate='{0}'", EscapeSql(plate));
            DataTable dt = Db.QueryTable(sql);
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// 预约车辆是否为月租车
        /// </summary>
        /// <param name="plate"></param>
        /// <returns></returns>
        public bool BookingCarIsMonthlyCar(string plate)
        {
            // Requires a park_cardInfo row with ParkCardTypeID 26 whose ExpiryDate is still in the
            // future, joined by CardNo to a Park_CarInfo row with this plate.
            string sql = string.Format(@"select	1 from park_cardInfo a inner join Park_CarInfo b on b.CardNo=a.CardNo where a.ParkCardTypeID=26  and a.ExpiryDate>getdate() and	b.LicensePlateNo='{0}'", EscapeSql(plate));
            DataTable dt = Db.QueryTable(sql);
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// 新增预约
        /// </summary>
        /// <param name="orderNo"></param>
        /// <param name="licensePlate"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="isFree"></param>
        /// <param name="inControllerNoGroup"></param>
        /// <returns></returns>
        public string AddOrder(string orderNo, string licensePlate, DateTime startDate, DateTime endDate, int isFree, string inControllerNoGroup)
        {
            // This overload takes the order number from the caller and returns it unchanged. The
            // duplicate check covers only the plate, not orderNo.
            if (startDate > endDate)
            {
                throw new Exception("预约有效的开始时间大于结束时间");
            }

            // isFree is inserted as an unquoted number, and inControllerNoGroup and orderNo are
            // escaped into quoted literals. The remaining columns, including the InOutCount
            // fallback to 1000, match the first overload.
            string sql = string.Format(@"
                INSERT INTO Park_BookingOrder(
                    [InControllerNoGroup],[IsFree],[OrderNo],[StoreNo],[Credential],[CredentialType],[StartTime],[EndTime],[Type],[Status],[CDateTime],[LMDateTime],[CardInId],InOutCount)
                select
                    '{5}' as InControllerNoGroup
                    ,{4} as  IsFree
                    ,'{0}' as OrderNo
                    ,'' as StoreNo
                    ,'{1}' as Credential
                    ,1 as CredentialType
                    ,'{2}' as StartTime
                    ,'{3}' as EndTime
                    ,1 as Type
                    ,1 as Status
                    ,getdate() as CDateTime
                    ,null LMDateTime
                    ,0 as CardInId
                    ,(cast(isnull((Select top 1 (case when ItemValue is null or ItemValue='' or ItemValue='0' then '1000' else ItemValue end) from sys_infoset where SysType='Parking' and ItemName='AllowEnterTimes4ParkBooking'),'1000') as int)) as InOutCount
                where not exists (
                    select Credential 
                    from Park_BookingOrder 
                    where Credential='{1}' 
                    and CredentialType=1
                    and Status in (0,1)
                );", EscapeSql(orderNo), EscapeSql(licensePlate), DateUtil.Format(startDate), DateUtil.Format(endDate), isFree, EscapeSql(inControllerNoGroup));

            int excRecords = Db.Excute(sql);
            if (excRecords == 0)
            {
                throw new Exception("重复的预约车牌");
            }
            return orderNo;
        }

        /// <summary>
        /// Delegates to the DAO, which is created on this first call if needed.
        /// </summary>
        public BookingOrderModel GetBookingOderByOrderNo(string no)
        {
            return this.BookingOrderDao.GetBookingOderByOrderNo(no);

        }

        /// <summary>
        /// Delegates to the DAO and passes visitTime through as a DateTime rather than as formatted
        /// text.
        /// </summary>
        public List<BookingOrderModel> GetBookingOderList(string plate, DateTime visitTime)
        {
            return this.BookingOrderDao.GetBookingOderList(plate, visitTime);

        }


    }

}
