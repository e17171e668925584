/*
 * Maps Pub_HR_User rows to UserModel and back through one shared column list. That list supplies
 * the SELECT columns, the INSERT column and parameter names, and the UPDATE SET clause, and
 * Parameters builds one named parameter for each column. Single-column lookups go through GetOne,
 * which returns the first matching row or null. ToModel turns DBNull into null, 0 or
 * default(DateTime), and P turns null and default(DateTime) back into DBNull when writing, so
 * unset values round-trip as NULL. It also reads the default visited user from Sys_InfoSet and
 * operator names from Pub_Operator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using TordeNia.Common.Data;

namespace ALROREN.Pub.User
{
    /// <summary>
    /// 人员服务
    /// </summary>
    public class UserService : IUserService
    {
        private const string COLUMNS = "UserNo,FstName,SndName,Gender,Birthday,IdentityTypeID,IdentityNo,CompanyName,OfficePhone,CompanyAddr,CompanyPCode"
            + ",DeptID,DutyID,PositionID,HomePhone,Mobile,HomeAddr,HomePCode,RoomID,Email,SOSName,SOSPhone,SOSAddr,UpdateDate"
            + ",IdentityType,Remark,Status,CreateDate";

        private readonly DbContext _db;

        public UserService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// default(DateTime) is what Date() gives for a NULL column. Writing it as DBNull keeps
        /// year 1 out of SQL Server datetime, whose range starts in 1753.
        /// </summary>
        private static SqlParameter P(string name, object value)
        {
            if (value == null || (value is DateTime && (DateTime)value == default(DateTime)))
            {
                value = DBNull.Value;
            }
            return new SqlParameter(name, value);
        }

        private static SqlParameter[] Parameters(UserModel m)
        {
            return new SqlParameter[]
            {
                P("@UserNo", m.UserNo), P("@FstName", m.FstName), P("@SndName", m.SndName), P("@Gender", m.Gender), P("@Birthday", m.Birthday),
                P("@IdentityTypeID", m.IdentityTypeID), P("@IdentityNo", m.IdentityNo), P("@CompanyName", m.CompanyName), P("@OfficePhone", m.OfficePhone),
                P("@CompanyAddr", m.CompanyAddr), P("@CompanyPCode", m.CompanyPCode), P("@DeptID", m.DeptID), P("@DutyID", m.DutyID),
                P("@PositionID", m.PositionID), P("@HomePhone", m.HomePhone), P("@Mobile", m.Mobile), P("@HomeAddr", m.HomeAddr),
                P("@HomePCode", m.HomePCode), P("@RoomID", m.RoomID), P("@Email", m.Email), P("@SOSName", m.SOSName), P("@SOSPhone", m.SOSPhone),
                P("@SOSAddr", m.SOSAddr), P("@UpdateDate", m.UpdateDate), P("@IdentityType", m.IdentityType), P("@Remark", m.Remark),
                P("@Status", m.Status), P("@CreateDate", m.CreateDate)
            };
        }

        public UserModel GetUser(string userNo)
        {
            return GetOne("UserNo", userNo);
        }

        public UserModel GetUserByIDCard(string idCard)
        {
            return GetOne("IdentityNo", idCard);
        }

        public UserModel GetUserByMobile(string mobile)
        {
            return GetOne("Mobile", mobile);
        }

        public List<UserModel> GetUserList(string mobile, string name, int deptId)
        {
            // The "1=1" lets every optional condition start with " and ". With all criteria empty
            // and deptId 0 or less, every user is returned.
            var where = new StringBuilder("1=1");
            if (!string.IsNullOrEmpty(mobile))
                where.Append(" and Mobile=@Mobile");
            if (!string.IsNullOrEmpty(name))
                where.Append(" and FstName=@FstName");
            if (deptId > 0)
                where.Append(" and DeptID=@DeptID");
            var list = new List<UserModel>();
            // All three parameters are always passed, even those the WHERE clause does not use.
            foreach (DataRow row in _db.QueryTable("select " + COLUMNS + " from Pub_HR_User where " + where,
                P("@Mobile", mobile ?? string.Empty), P("@FstName", name ?? string.Empty), P("@DeptID", deptId)).Rows)
            {
                list.Add(ToModel(row));
            }
            return list;
        }

        public UserModel GetDefaultVisitedUser()
        {
            // A blank or whitespace-only setting returns null without a second query. Otherwise
            // the value is trimmed before the lookup.
            string userNo = _db.GetSingle<string>("select ItemValue from Sys_InfoSet where SysType='Guest' and ItemName='DefaultVisitedUserNo'");
            return string.IsNullOrWhiteSpace(userNo) ? null : GetUser(userNo.Trim());
        }

        private UserModel GetOne(string column, string value)
        {
            // The column name comes only from the three fixed names used by GetUser,
            // GetUserByIDCard and GetUserByMobile. With no ORDER BY, which duplicate row "top 1"
            // returns is up to the database.
            DataTable dt = _db.QueryTable("select top 1 " + COLUMNS + " from Pub_HR_User where " + column + "=@Value", P("@Value", value ?? string.Empty));
            if (dt.Rows.Count == 0)
                return null;
            return ToModel(dt.Rows[0]);
        }

        private static UserModel ToModel(DataRow row)
        {
            var m = new UserModel();
            m.UserNo = Str(row["UserNo"]);
            m.FstName = Str(row["FstName"]);
            m.SndName = Str(row["SndName"]);
            m.Gender = Int(row["Gender"]);
            m.Birthday = Date(row["Birthday"]);
            m.IdentityTypeID = Int(row["IdentityTypeID"]);
            m.IdentityNo = Str(row["IdentityNo"]);
            m.CompanyName = Str(row["CompanyName"]);
            m.OfficePhone = Str(row["OfficePhone"]);
            m.CompanyAddr = Str(row["CompanyAddr"]);
            m.CompanyPCode = Str(row["CompanyPCode"]);
            m.DeptID = Int(row["DeptID"]);
            m.DutyID = Int(row["DutyID"]);
            m.PositionID = Int(row["PositionID"]);
            m.HomePhone = Str(row["HomePhone"]);
            m.Mobile = Str(row["Mobile"]);
            m.HomeAddr = Str(row["HomeAddr"]);
            m.HomePCode = Str(row["HomePCode"]);
            m.RoomID = Int(row["RoomID"]);
            m.Email = Str(row["Email"]);
            m.SOSName = Str(row["SOSName"]);
            m.SOSPhone = Str(row["SOSPhone"]);
            m.SOSAddr = Str(row["SOSAddr"]);
            m.UpdateDate = Date(row["UpdateDate"]);
            m.IdentityType = Str(row["IdentityType"]);
            m.Remark = Str(row["Remark"]);
            m.Status = Int(row["Status"]);
            m.CreateDate = Date(row["CreateDate"]);
            return m;
        }

        public void AddUser(UserModel model)
        {
            // When no number is given, the next one is max+1 over the numeric UserNo values,
            // padded to 8 digits. For "00000042" and "A001" the result is "00000043", and an empty
            // table gives "00000001". Values past 8 digits just grow longer.
            if (string.IsNullOrEmpty(model.UserNo))
            {
                long max = 0;
                foreach (DataRow row in _db.QueryTable("select UserNo from Pub_HR_User").Rows)
                {
                    long no;
                    if (long.TryParse(Convert.ToString(row["UserNo"]), out no) && no > max)
                        max = no;
                }
                model.UserNo = (max + 1).ToString("D8");
            }
            model.UpdateDate = DateTime.Now;
            // Replace puts "@" after each comma, and the leading "@" covers the first column, so
            // "UserNo,FstName,..." becomes "@UserNo,@FstName,...".
            _db.Excute("insert into Pub_HR_User(" + COLUMNS + ") values(@" + COLUMNS.Replace(",", ",@") + ")", Parameters(model));
        }

        public int UpdateUser(UserModel model)
        {
            model.UpdateDate = DateTime.Now;
            var builder = new System.Text.StringBuilder();
            // The loop builds "FstName=@FstName,SndName=@SndName,..." from every column except
            // UserNo, which identifies the row. Every other column, CreateDate included, is
            // overwritten from the model, so unset fields are written as NULL or 0.
            foreach (string column in COLUMNS.Split(','))
            {
                if (column == "UserNo")
                    continue;
                builder.Append(builder.Length == 0 ? "" : ",").Append(column).Append("=@").Append(column);
            }
            return _db.Excute("update Pub_HR_User set " + builder + " where UserNo=@UserNo", Parameters(model));
        }

        public void UpdateUserMobile(string userNo, string mobile)
        {
            // This stamps UpdateDate with the database clock, while AddUser and UpdateUser use the
            // local DateTime.Now.
            _db.Excute("update Pub_HR_User set Mobile=@Mobile,UpdateDate=getdate() where UserNo=@UserNo", P("@UserNo", userNo), P("@Mobile", mobile));
        }

        public string GetOperName(int operId)
        {
            return _db.GetSingle<string>("select OperName from Pub_Operator where OperID=@OperID", P("@OperID", operId));
        }

        private static string Str(object value)
        {
            // DBNull becomes null, Int gives 0 and Date gives default(DateTime), matching what P
            // writes back as DBNull.
            return DBNull.Value == value ? null : Convert.ToString(value);
        }

        private static int Int(object value)
        {
            return DBNull.Value == value ? 0 : Convert.ToInt32(value);
        }

        private static DateTime Date(object value)
        {
            return DBNull.Value == value ? default(DateTime) : Convert.ToDateTime(value);
        }
    }
}
