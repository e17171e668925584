/*
 * Records toll payments for parked cards through stored procedures. The public Add overloads look
 * up the toll device by its address, build a toll-data entity with record type 1, and pass it to a
 * private Add that maps it onto the Pay_Park_TollData_Add parameters. A separate Add registers an
 * Alipay arrival and returns the discount settings the procedure yields. The ParkingCharge setting
 * is read once per instance and decides whether a bar code is sent.
 */
using System;
using System.Collections.Generic;
using ALROREN.Park.Entity;
using TordeNia.CardSystem.Function;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Linq;
namespace ALROREN.Park.BLL
{
    /// <summary>
    /// 缴费时间记录
    /// </summary>
    public class Park_TollData
    {

        /// <summary>
        /// Read from the ParkingCharge app setting in the constructor; when the value is 2, the bar
        /// code parameter is left out of the toll insert.
        /// </summary>
        public int ParkingCharge { get; private set; }

        public static Park_TollData Instance()
        {
            return new Park_TollData();
        }
        public Park_TollData()
        {
            // A missing or non-numeric setting throws inside the try and is swallowed, leaving
            // ParkingCharge at 0, which still sends the bar code.
            try
            {
                 this.ParkingCharge = Convert.ToInt32(ConfigurationManager.AppSettings["ParkingCharge"].ToString());   
            }
            catch { }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public void Add(int addr, string cardID, string cardNo, int discountID, DateTime? inTime1)
        {
            // Passes a null bar code, so the toll record carries none.
            this.Add(addr, cardID, cardNo, discountID, inTime1, null);
        }
        public void Add(int addr, string cardID, string cardNo, int discountID, DateTime? inTime1, string barCode)
        {
            var d = Park_TollDevice.Instance().Get(addr);

            // Nothing is written when no device matches the address or its BusinessID is zero or
            // less; the call then returns silently.
            if (d != null && d.BusinessID > 0)
            {
                var item = new ALROREN.Park.Entity.Park_TollData();
                item.CardID = cardID;
                item.CardNo = cardNo;
                item.BusinessID = d.BusinessID;
                item.DiscountID = discountID;
                item.RecordType = 1;
                // A null inTime1 uses the current time; otherwise the toll time is the
                // entry time plus 10 seconds, e.g. 08:00:00 becomes 08:00:10.
                item.TollDateTime = inTime1.HasValue ? inTime1.Value.AddSeconds(10) : DateTime.Now;
                item.TollDevID = d.TollDevID;
                item.BarCode = barCode;

                this.Add(item);
            }
        }

        private void Add(ALROREN.Park.Entity.Park_TollData parkTollData)
        {
            int iResult = 0;

            IList<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@CardId", SqlDbType.VarChar, 20));
            paramList.Add(new SqlParameter("@CardNo", SqlDbType.VarChar, 20));
            paramList.Add(new SqlParameter("@BusinessID", SqlDbType.SmallInt));
            paramList.Add(new SqlParameter("@DiscountID", SqlDbType.SmallInt));
            paramList.Add(new SqlParameter("@RecordType", SqlDbType.SmallInt));
            paramList.Add(new SqlParameter("@TollDateTime", SqlDbType.DateTime));
            paramList.Add(new SqlParameter("@TollDevId", SqlDbType.SmallInt));
            // @BarCode is appended as the eighth parameter, so it sits at index 7; with
            // ParkingCharge 2 the procedure receives only seven parameters.
            if (this.ParkingCharge != 2)
            {
                paramList.Add(new SqlParameter("@BarCode", SqlDbType.VarChar, 30));
                paramList[7].Value = parkTollData.BarCode;
            }
            paramList[0].Value = parkTollData.CardID;
            paramList[1].Value = parkTollData.CardNo;
            paramList[2].Value = parkTollData.BusinessID;
            paramList[3].Value = parkTollData.DiscountID;
            paramList[4].Value = parkTollData.RecordType;
            paramList[5].Value = parkTollData.TollDateTime;
            paramList[6].Value = parkTollData.TollDevID;
            DbHelperMSSQL.RunProcedure("Pay_Park_TollData_Add", paramList.ToArray(), out iResult);
        }


        /// <summary>
        /// 支付宝到场入库
        /// </summary>
        public Park_DiscountSet Add(string CardNo, string CardID, int SourceFlag)
        {
            // Starts as an empty object, so when the procedure returns no row the caller gets a
            // blank Park_DiscountSet rather than null.
            Park_DiscountSet item = new Park_DiscountSet();
            SqlParameter[] sp =
            {
                new SqlParameter("@CardNo",SqlDbType.VarChar,20),
                new SqlParameter("@CardID",SqlDbType.VarChar,20),
                new SqlParameter("@SourceFlag",SqlDbType.SmallInt)
            };
            sp[0].Value = CardNo;
            sp[1].Value = CardID;
            sp[2].Value = SourceFlag;
            IDataReader rdr = DbHelperMSSQL.RunProcedure("Pay_Alipay_TollData_Add", sp);
            // Only the first row is mapped, and the reader is disposed in finally even if mapping
            // throws.
            try
            {
                if (rdr.Read())
                {
                    item = EntityBase<Park_DiscountSet>.GetInfo(rdr);
                }
            }
            finally
            {
                if (rdr != null) rdr.Dispose();
            }
            return item;
        }
    }
}
