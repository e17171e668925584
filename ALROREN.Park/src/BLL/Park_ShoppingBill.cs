/*
 * Validates a shopping voucher code against a parking order and records its use, and also deletes
 * and lists voucher records. GetInfo and GetInfoold both strip an optional leading zero, parse a
 * length-prefixed voucher number and amount, and check the trailing MAC with CheckSum. They then
 * check a date window and pass the parsed fields, plus the money already used on the order, to a
 * stored procedure whose output code becomes the result. The class keeps no state, so every
 * instance behaves the same.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using ALROREN.Center.Comm.Data;
using ALROREN.Park.Entity;
using TordeNia.CardSystem.Function;

namespace ALROREN.Park.BLL
{
    /// <summary>
    /// Summary description for Park_ShoppingBill.
    /// </summary>
    public class Park_ShoppingBill
    {
        /// <summary>
        /// Returns a new instance on each call; with no fields, nothing is shared between calls.
        /// </summary>
        public static Park_ShoppingBill Instance() { return new Park_ShoppingBill(); }
        public Park_ShoppingBill()
        { }

        /// <summary>
        /// Codes not listed here, such as 6 to 9 or 12 to 24, give an empty string rather than a
        /// message.
        /// </summary>
        public string GetResultMsg(int result)
        {
            switch (result)
            {
                case 0:
                    return "成功";
                case 1:
                    return "非法卡号";
                case 2:
                    return "已作废";
                case 3:
                    return "小票已经到达最高优惠";
                case 4:
                    return "系统故障";
                case 5:
                    return "小票已过期";

                case 10:
                    return "该小票已使用";
                case 11:
                    return "该小票正在使用";

                case 25:
                    return "订单不存在";
                case 26:
                    return "订单已付费";
                case 27:
                    return "订单已取消";
                case 28:
                    return "该类型优惠劵一次只能使用一张";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds a three-character MAC from the first datalen digits of BarCode: the XOR of all
        /// digits, then that XOR with 9, then a fixed 0. A non-digit in that range makes
        /// Convert.ToInt32 throw, which the callers catch. Example: the digits
        /// 0,4,0,1,2,3,0,3,5,0,0 XOR to 2, which is written as 2; 2 XOR 9 is 11, which is written
        /// as 1; so the MAC is 210.
        /// </summary>
        private string CheckSum(string BarCode, int datalen)
        {
            int iESum = 0;
            string strSum = "";
            for (int index = 0; index < datalen; index++)
            {
                iESum ^= Convert.ToInt32(BarCode.Substring(index, 1));		// 逐位进行异或校验
            }

            // An XOR of digits 0 to 9 stays within 0 to 15, so values 10 to 15 are written as 0 to
            // 5 to keep one character per position.
            if (iESum < 10)
                strSum += iESum.ToString();
            else
                strSum += (iESum - 10).ToString();

            // Applied to the unreduced sum, so a sum of 12 becomes 5 here even though its first
            // character was written as 2.
            iESum ^= 9;					// 与 9 进行异或校验

            if (iESum < 10)
                strSum += iESum.ToString();
            else
                strSum += (iESum - 10).ToString();

            // The fixed trailing 0 lets callers accept a voucher whose last character was dropped,
            // by padding a two-character tail back to three.
            strSum += "0";

            return strSum;
        }
        /// <summary>
        /// 2015-07-08 查询小票无效
        /// </summary>
        /// <param name="Voucher">小票号</param>
        /// <param name="OrderNo">订单号</param>
        /// <param name="dt">时间</param>
        /// <returns></returns>
        public TollInfo GetInfoold(string Voucher, string OrderNo, DateTime dt)
        {
            // Starts as code 1 with its message, so exceptions and most early returns report code
            // 1 unless a later step overwrites it. Unlike GetInfo, this path checks expiry against
            // the current clock rather than dt. It also skips expiry for four fixed number
            // prefixes and takes its message from GetResultMsg.
            TollInfo ret = new TollInfo();
            ret.Result = 1;
            ret.Msg = GetResultMsg(ret.Result);

            if (string.IsNullOrWhiteSpace(Voucher) || string.IsNullOrWhiteSpace(OrderNo))
            {
                return ret;
            }

            try
            {
                // Only one leading zero is dropped, so a code whose length field starts with 0
                // must arrive with an extra 0. For example, 004012303500210 becomes
                // 04012303500210, which is read as length 04, number 0123, amount length 03,
                // amount 500 and MAC 210.
                if (Voucher.Substring(0, 1) == "0")
                {
                    Voucher = Voucher.Substring(1);
                }
                int toolType = 0;
                int len = Convert.ToInt32(Voucher.Substring(0, 2));
                string NumberNo = Voucher.Substring(2, len);
                int len2 = Convert.ToInt32(Voucher.Substring(2 + len, 2));
                if (len2 == 0)
                {
                    ret.Msg = "非法小票号";
                    return ret;
                }
                // Requires at least two MAC characters after the amount; a shorter code returns
                // code 1.
                if (Voucher.Length < 2 + len + 2 + len2 + 2)
                {
                    return ret;
                }
                int OffSet = 2 + len + 2 + len2;
                int MacLen = Voucher.Length - OffSet;
                string MacStr = Voucher.Substring(OffSet, MacLen);//小票最后一位不为0的情况
                if (MacLen == 2)
                    MacStr = MacStr + "0";
                string MAC = CheckSum(Voucher, OffSet);//小票最后一位为0的情况

                // A tail longer than three characters can never equal the three-character MAC, so
                // it fails here.
                if (MacStr != MAC)
                {
                    return ret;
                }

                // The amount field is in hundredths, so 500 becomes 5.00.
                double Money = Convert.ToInt32(Voucher.Substring(2 + len + 2, len2)) / 100d;
                DateTime sDateTime = new DateTime(2000, 1, 1);
                string Num = NumberNo.Substring(0, 4);

                // These four prefixes bypass the date window and record the current time. Any
                // other four digits are a day count from the base date above, and the voucher
                // stays valid until 30 hours after that day begins. Non-digit characters, or a
                // number shorter than four characters, throw and give code 1.
                if (Num == "1111" || Num == "2222" || Num == "3333" || Num == "4444")
                {
                    sDateTime = DateTime.Now;
                }
                else
                {
                    sDateTime = sDateTime.AddDays(Convert.ToInt32(Num));
                    if (DateTime.Now > sDateTime.AddHours(30))
                    {
                        ret.Result = 5;
                        ret.Msg = GetResultMsg(ret.Result);
                        return ret;
                    }
                }


                // A code that starts with 14 after the zero strip is sent as record type 14; all
                // others are sent as 0.
                if (Voucher.Substring(0, 2) == "14")
                {
                    toolType = 14;
                }
                // The order's charge is calculated at dt, so its ShoppingMoney can be sent as the
                // amount already used on that order.
                Entity.Calc_ParkingCharge calc_ParkingCharge = Calc_ParkingCharge.Instance().CalcParkingChargeByOrderNo(OrderNo, dt, 0);
                int result = 0;
                SqlParameter[] parameters = {
					new SqlParameter("@result", SqlDbType.Int,4),
					new SqlParameter("@BarCode", SqlDbType.VarChar,30),
					new SqlParameter("@ShoppingBillNumber", SqlDbType.VarChar,20),
					new SqlParameter("@ShoppingDateTime", SqlDbType.DateTime),
					new SqlParameter("@ShoppingMoney", SqlDbType.Decimal),
					new SqlParameter("@OrderNo", SqlDbType.VarChar,32),
                    new SqlParameter("@UsedShoppingMoney", SqlDbType.Decimal),
                    new SqlParameter("@RecordType", SqlDbType.Int,4)};

                parameters[0].Direction = ParameterDirection.Output;
                parameters[1].Value = Voucher;
                parameters[2].Value = NumberNo;
                parameters[3].Value = sDateTime;
                parameters[4].Value = Money;
                parameters[5].Value = OrderNo;
                parameters[6].Value = calc_ParkingCharge.ShoppingMoney;
                parameters[7].Value = toolType;
                DbHelperMSSQL.RunProcedure("Pay_Park_ShoppingBill_Check", parameters, out result);

                // The procedure's @result output replaces the default code and, through
                // GetResultMsg, the message.
                ret.Result = Convert.ToInt32(parameters[0].Value.ToString());
                ret.Money = Money;
                ret.Msg = GetResultMsg(ret.Result);
                ret.NumberNo = NumberNo;
            }
            catch
            {
                // Any parse, calculation or database exception returns the result as it stood at
                // that point.
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 获取小票中的数值字段（小时数）
        /// </summary>
        /// <param name="Voucher">小票号</param>
        /// <returns>解析失败时为0</returns>
        public static int GetHour(string Voucher)
        {
            // Applies the same zero strip and length fields as GetInfo and returns the amount
            // field as a whole number, without dividing by 100 and without a MAC check. Any
            // exception gives 0. For 004012303500210 it returns 500.
            int hour = 0;
            try
            {
                if (Voucher.Substring(0, 1) == "0")
                {
                    Voucher = Voucher.Substring(1);
                }
                int len = Convert.ToInt32(Voucher.Substring(0, 2));
                int len2 = Convert.ToInt32(Voucher.Substring(2 + len, 2));
                hour = Convert.ToInt32(Voucher.Substring(2 + len + 2, len2));
            }
            catch
            {
                hour = 0;
            }
            return hour;
        }

        /// <summary>
        /// 查询小票信息，有效
        /// 或使用幸运大派送在奖励小票(包括一次性使用小票或规则小票)
        /// </summary>
        /// <param name="Voucher"></param>
        /// <param name="OrderNo"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public TollInfo GetInfo(string Voucher, string OrderNo, DateTime dt)
        {
            // Uses the same parsing and MAC check as GetInfoold, but the MAC tail must be exactly
            // two or three characters. Expiry is always checked against dt, and the stored
            // procedure supplies both the result code and the message text.
            TollInfo ret = new TollInfo();
            ret.Result = 1;
            ret.Msg = GetResultMsg(ret.Result);

            if (string.IsNullOrWhiteSpace(Voucher) || string.IsNullOrWhiteSpace(OrderNo))
            {
                return ret;
            }

            try
            {
                if (Voucher.Substring(0, 1) == "0")
                {
                    Voucher = Voucher.Substring(1);
                }
                int toolType = 0;
                int len = Convert.ToInt32(Voucher.Substring(0, 2));
                string NumberNo = Voucher.Substring(2, len);
                int len2 = Convert.ToInt32(Voucher.Substring(2 + len, 2));
                if (len2 == 0)
                {
                    ret.Msg = "非法小票号";
                    return ret;
                }

                int OffSet = 2 + len + 2 + len2;
                int MacLen = Voucher.Length - OffSet;
                // A two-character tail is a MAC whose final 0 was dropped; any other length is
                // rejected with its own message while the code stays 1.
                if (MacLen != 2 && MacLen != 3)
                {
                    ret.Msg = "非法小票号";
                    return ret;
                }

                string MacStr = Voucher.Substring(OffSet, MacLen);//截取后的MAC
                if (MacLen == 2)//说明小票最后一位为0,用户可能截取了最后一位
                    MacStr = MacStr + "0";//这样接收到的数据始终为三位

                string MAC = CheckSum(Voucher, OffSet);//截取后的MAC

                #region 检查 报文中的MAC是否和根据报文数据计算的MAC一致
                if (MacStr != MAC)
                {
                    return ret;
                }
                #endregion

                double Money = Convert.ToInt32(Voucher.Substring(2 + len + 2, len2)) / 100d;
                DateTime sDateTime = new DateTime(2000, 1, 1);
                string Num = NumberNo.Substring(0, 4);

                sDateTime = sDateTime.AddDays(Convert.ToInt32(Num));
                // A dt later than 30 hours after the encoded day begins returns code 5 before any
                // database call.
                if (dt > sDateTime.AddHours(30))
                {
                    ret.Result = 5;
                    ret.Msg = GetResultMsg(ret.Result);
                    return ret;
                }

                if (Voucher.Substring(0, 2) == "14")
                {
                    toolType = 14;
                }
                Entity.Calc_ParkingCharge calc_ParkingCharge = Calc_ParkingCharge.Instance().CalcParkingChargeByOrderNo(OrderNo, dt, 0);
                int result = 0;
                SqlParameter[] parameters = {
					new SqlParameter("@result", SqlDbType.Int,4),
					new SqlParameter("@BarCode", SqlDbType.VarChar,30),
					new SqlParameter("@ShoppingBillNumber", SqlDbType.VarChar,20),
					new SqlParameter("@ShoppingDateTime", SqlDbType.DateTime),
					new SqlParameter("@ShoppingMoney", SqlDbType.Decimal),
					new SqlParameter("@OrderNo", SqlDbType.VarChar,32),
                    new SqlParameter("@UsedShoppingMoney", SqlDbType.Decimal),
                    new SqlParameter("@RecordType", SqlDbType.Int,4),
                    new SqlParameter("@msg", SqlDbType.VarChar,256)};

                parameters[0].Direction = ParameterDirection.Output;
                parameters[1].Value = Voucher;
                parameters[2].Value = NumberNo;
                parameters[3].Value = sDateTime;
                parameters[4].Value = Money;
                parameters[5].Value = OrderNo;
                parameters[6].Value = calc_ParkingCharge.ShoppingMoney;
                parameters[7].Value = toolType;
                // @msg is an output, and its text replaces the GetResultMsg message after the
                // call.
                parameters[8].Direction = ParameterDirection.Output;
                DbHelperMSSQL.RunProcedure("Pay_Park_ShoppingBill_Check1", parameters, out result);

                ret.Result = Convert.ToInt32(parameters[0].Value.ToString());
                ret.Money = Money;
                ret.Msg = parameters[8].Value.ToString();
                ret.NumberNo = NumberNo;
            }
            catch
            {
                return ret;
            }
            return ret;
        }

        // Delete
        public void Del(string BarCode)
        {
            // Passes the code to Pay_Commit_Shopping_Del; nothing is returned to the caller.
            int result = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@BarCode", SqlDbType.VarChar,20)};
            parameters[0].Value = BarCode;
            DbHelperMSSQL.RunProcedure("Pay_Commit_Shopping_Del", parameters, out result);
        }

        /// <summary>
        /// 根据订单号查询对应的小票信息
        /// </summary>
        /// <param name="OrderNo"></param>
        /// <returns></returns>
        public IList<Entity.Park_ShoppingBill> List(string OrderNo)
        {
            // Returned empty when the procedure yields no DataSet or no first table.
            IList<Entity.Park_ShoppingBill> ret = new List<Entity.Park_ShoppingBill>();
            // The order number is embedded as a literal with single quotes doubled; a null number
            // is queried as an empty literal.
            string where = string.Format(" where OrderNo='{0}' ", (OrderNo ?? string.Empty).Replace("'", "''"));
            SqlParameter[] parameters = {
                    new SqlParameter("@PageSize", SqlDbType.Int,4),
					new SqlParameter("@PageIndex", SqlDbType.Int,4),
					new SqlParameter("@Condition", SqlDbType.VarChar,8000),
					new SqlParameter("@TheTable", SqlDbType.VarChar,8000),
					new SqlParameter("@SelectField", SqlDbType.VarChar,8000),
					new SqlParameter("@OrderBy", SqlDbType.VarChar,8000),
					new SqlParameter("@TableID", SqlDbType.VarChar,8000)};
            // A page size of int.MaxValue with page 1 asks the paging procedure for every matching
            // row in one page, ordered by ShoppingBillID.
            parameters[0].Value = int.MaxValue;
            parameters[1].Value = 1;
            parameters[2].Value = where;
            parameters[3].Value = "Park_ShoppingBill";
            parameters[4].Value = "*";
            parameters[5].Value = "ShoppingBillID";
            parameters[6].Value = "OrderNo";
            DataSet ds = DbHelperMSSQL.RunProcedure("Pageation", parameters, "ds");
            if (ds != null)
            {
                if (ds.Tables[0] != null)
                {
                    ret = EntityBase<Entity.Park_ShoppingBill>.GetList(ds.Tables[0]);
                }
            }
            return ret;
        }
    }
}
